// Stand-in for Microsoft.Xna.Framework.GamerServices, the Xbox LIVE sign-in, marketplace and
// system UI service, which MonoGame does not have. Nobody is signed in and the game is a trial:
// the marketplace cannot be reached, so buying fails as it does for a player who is not signed in.
// The storage device selector gives the folder-backed device of Storage.cs at once, and the
// on-screen keyboard reads the text typed on the program's standard input.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum NotificationPosition
    {
        CenterRight
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }

    public static class Guide
    {
        // Trial mode stays on; the private setter is there for a test's own call only.
        public static bool IsTrialMode { get; private set; } = true;

        public static NotificationPosition NotificationPosition { get; set; }

        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("No gamer who may buy the game is signed in on controller " + player + ".");
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            Task<StorageDevice> selection = Task.FromResult(StorageDevice.Select());
            if (callback != null)
                callback(selection);
            return selection;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        // The title and description are printed, then the first line typed is the answer. At the
        // end of the input the answer is null, as it is for a cancelled prompt.
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            Console.WriteLine(title);
            Console.WriteLine(description);
            // The read waits on a thread of its own, and the answer is handed on from that thread.
            Task<string> input = Task.Factory.StartNew(() => Console.In.ReadLine(), TaskCreationOptions.LongRunning);
            if (callback != null)
                input.ContinueWith(typed => callback(typed), TaskContinuationOptions.ExecuteSynchronously);
            return input;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }
    }

    public class Gamer
    {
        // Nobody is signed in.
        public static readonly ReadOnlyCollection<SignedInGamer> SignedInGamers = new List<SignedInGamer>().AsReadOnly();

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; protected set; }
    }
}
