// Stand-in for the Xbox 360 controllers, a device that this machine lacks. Each of the four
// controller ports with no pad gets an SDL virtual game controller, so MonoGame reports the pads
// connected and the keyboard, which the game reads for every pad, drives play.
using System.Runtime.InteropServices;

namespace OnARoll
{
    static class GamePadPorts
    {
        private const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;

        [DllImport("libSDL2-2.0.so.0")]
        private static extern int SDL_NumJoysticks();

        [DllImport("libSDL2-2.0.so.0")]
        private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        // Call after the Game is constructed (SDL is then started) and before Run.
        public static void Fill()
        {
            for (int pad = SDL_NumJoysticks(); pad < 4; pad++)
                SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, 15, 0);
        }
    }
}
