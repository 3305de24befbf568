/*
 * Creates the game, calls GamePadPorts.Fill before starting it, and disposes the game when Run
 * returns.
 */
namespace OnARoll {
    static class Program {
        static void Main( string[] args ) {
            using ( var game = new Game1() ) {
                GamePadPorts.Fill();
                game.Run();
            }
        }
    }
}
