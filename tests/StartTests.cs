/*
 * Checks a fresh start: within 10 frames storage is selected and loaded, shown by LoadStorage 6.
 * GameState is still -1 for the logo, the title follows 400 to 430 frames later, and gameRuns
 * becomes 1.
 */
using Xunit;

namespace OnARoll.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheLogoThenTheTitleAndCountsTheRun()
        {
            using (var game = new GameDriver())
            {
                game.RunUntil(() => GameDriver.LoadStorage == 6, 10, "the storage selection and the save");
                Assert.Equal(-1, GameDriver.GameState);
                int logoFrame = game.Frame;
                game.RunUntil(() => GameDriver.GameState == 0, 500, "the title screen");
                Assert.InRange(game.Frame - logoFrame, 400, 430);
                Assert.Equal(1, game.Save().gameRuns);
            }
        }
    }
}
