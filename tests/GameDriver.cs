using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// One game at a time: the game keeps its state in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OnARoll.Tests
{
    /// <summary>
    /// Runs the real Game1 as Program.Main does (the game, the controller ports, Run) on a thread of
    /// its own, headless, with its storage in a folder of the test's, and holds it after every frame
    /// so that the test can read its state and press keys between frames.
    /// </summary>
    sealed class GameDriver : IDisposable
    {
        public readonly string StorageRoot;
        public int Frame { get; private set; }
        public bool Exited { get; private set; }

        private readonly SemaphoreSlim frameDone = new SemaphoreSlim(0);
        private readonly SemaphoreSlim nextFrame = new SemaphoreSlim(0);
        private readonly ManualResetEventSlim finished = new ManualResetEventSlim();
        private Exception failure;
        private Color[] capture;

        public GameDriver(string storageRoot = null)
        {
            StorageRoot = storageRoot ?? NewStorageRoot();
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", StorageRoot);
            // The game keeps its state in static fields: each game starts from their first values.
            foreach (var (field, value) in initialState)
                field.SetValue(null, value is Array array ? array.Clone() : value);
            games.Add(RunGame);
            Step();
        }

        private static readonly (FieldInfo, object)[] initialState = typeof(Game1)
            .GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(field => !field.IsLiteral)
            .Select(field => (field, field.GetValue(null) is Array array ? array.Clone() : field.GetValue(null)))
            .ToArray();

        // MonoGame keeps to the thread that made its first graphics device, so every game runs on
        // this one thread, one after the other.
        private static readonly BlockingCollection<Action> games = StartGameThread();

        private static BlockingCollection<Action> StartGameThread()
        {
            // SDL unloads the GL libraries when a game ends, and the next game's graphics device
            // then at times finds no GL entry points. Held loaded for the whole run, they stay.
            NativeLibrary.Load("libEGL.so.1");
            NativeLibrary.Load("libGL.so.1");
            var queue = new BlockingCollection<Action>();
            new Thread(() =>
            {
                foreach (Action game in queue.GetConsumingEnumerable())
                    game();
            }) { IsBackground = true }.Start();
            return queue;
        }

        private void RunGame()
        {
            try
            {
                using (var game = new Game1())
                {
                    // Frames follow each other without waiting for the clock.
                    game.IsFixedTimeStep = false;
                    game.Components.Add(new FrameHook(game, this));
                    GamePadPorts.Fill();
                    game.Run();
                }
            }
            catch (Exception e)
            {
                failure = e;
            }
            Exited = true;
            finished.Set();
            frameDone.Release();
        }

        private sealed class FrameHook : DrawableGameComponent
        {
            private readonly GameDriver driver;

            public FrameHook(Game game, GameDriver driver) : base(game)
            {
                this.driver = driver;
            }

            public override void Draw(GameTime gameTime)
            {
                if (driver.capture != null)
                    GraphicsDevice.GetBackBufferData(driver.capture);
                driver.Frame++;
                driver.frameDone.Release();
                driver.nextFrame.Wait();
            }
        }

        /// <summary>Lets the game run the given number of frames (fewer if it exits).</summary>
        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !Exited; i++)
            {
                if (Frame > 0)
                    nextFrame.Release();
                frameDone.Wait();
            }
            if (failure != null)
                throw new Exception("The game failed", failure);
        }

        /// <summary>Runs frames until the condition holds; fails after maxFrames.</summary>
        public void RunUntil(Func<bool> condition, int maxFrames, string what = "the awaited state")
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return;
                Assert.False(Exited, "The game exited before " + what);
                Step();
            }
            Assert.True(condition(), what + " was not reached in " + maxFrames + " frames");
        }

        public void Down(Keys key) => PushKey(0x300, key);

        public void Up(Keys key) => PushKey(0x301, key);

        /// <summary>Presses and releases a key: one frame down, one frame up.</summary>
        public void Press(Keys key)
        {
            Down(key);
            Step();
            Up(key);
            Step();
        }

        public void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
                Press(key);
        }

        /// <summary>
        /// Runs one frame and returns what it drew, row by row (1280 by 720). SDL's offscreen window
        /// keeps its first size, 800 by 480, so only the part below y 240 and left of x 800 is seen.
        /// </summary>
        public Color[] Capture()
        {
            capture = new Color[1280 * 720];
            Step();
            Color[] frame = capture;
            capture = null;
            return frame;
        }

        /// <summary>How many pixels of the area are bright.</summary>
        public static int LitPixels(Color[] frame, Rectangle area) => Pixels(frame, area, pixel => pixel.R + pixel.G + pixel.B > 384);

        /// <summary>How many pixels of the area are red.</summary>
        public static int RedPixels(Color[] frame, Rectangle area) => Pixels(frame, area, pixel => pixel.R > 128 && pixel.G < 64);

        private static int Pixels(Color[] frame, Rectangle area, Func<Color, bool> matches)
        {
            int count = 0;
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                    if (matches(frame[y * 1280 + x]))
                        count++;
            return count;
        }

        /// <summary>The stand-in's trial mode: only a test turns it off.</summary>
        public static void SetTrialMode(bool on) =>
            typeof(Microsoft.Xna.Framework.GamerServices.Guide).GetProperty("IsTrialMode").SetValue(null, on);

        /// <summary>A new empty folder for a game's storage.</summary>
        public static string NewStorageRoot() => Directory.CreateTempSubdirectory("onaroll-").FullName;

        /// <summary>Where the game keeps its save in a storage folder.</summary>
        public static string SavePath(string storageRoot) => Path.Combine(storageRoot, "On A Roll", "save.dat");

        /// <summary>Writes a save file into a storage folder, as the game writes it.</summary>
        public static void WriteSave(string storageRoot, Game1.GameSaveData save)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SavePath(storageRoot)));
            using (var file = File.Create(SavePath(storageRoot)))
                new XmlSerializer(typeof(Game1.GameSaveData)).Serialize(file, save);
        }

        /// <summary>Runs the test with the given text as the program's standard input.</summary>
        public static void WithStandardInput(string text, Action test)
        {
            TextReader input = Console.In;
            Console.SetIn(new StringReader(text));
            try
            {
                test();
            }
            finally
            {
                Console.SetIn(input);
            }
        }

        public static T Get<T>(string field) => (T)FieldOf(field).GetValue(null);

        public static void Set(string field, object value) => FieldOf(field).SetValue(null, value);

        public static T Get<T>(object instance, string field) =>
            (T)instance.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(instance);

        private static FieldInfo FieldOf(string field) =>
            typeof(Game1).GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

        public static int GameState => Get<int>("gameState");

        public static int Counter => Get<int>("animationLoopCounter");

        internal static character Character => Get<character>("c");

        /// <summary>From the title: Start, the help screen, Start again, and the level's intro.</summary>
        public void StartPlaying()
        {
            RunUntil(() => GameState == 0, 500, "the title screen");
            Press(Keys.S);
            RunUntil(() => Counter == 1000070, 100, "the help screen");
            Press(Keys.S);
            RunUntil(() => GameState == 1, 100, "the level");
            Assert.True(Counter < 200, "the level intro is running");
            RunUntil(() => Counter >= 200, 200, "the end of the level intro");
        }

        /// <summary>Rolls right through level 1, jumping once over the hazard and the pit.</summary>
        public void RollThroughLevelOne()
        {
            Down(Keys.Right);
            RunUntil(() => Character.xPos == 31 && Character.characterOffGround == -1, 300, "the run-up to the jump");
            Press(Keys.A);
            RunUntil(() => Character.characterLevelEnd > 0, 300, "the end of level 1");
            Up(Keys.Right);
        }

        public static int LoadStorage => Get<int>("loadStorage");

        /// <summary>The save file as the game last wrote it.</summary>
        public Game1.GameSaveData Save() => ReadSave(StorageRoot);

        public static Game1.GameSaveData ReadSave(string storageRoot)
        {
            using (var file = File.OpenRead(SavePath(storageRoot)))
                return (Game1.GameSaveData)new XmlSerializer(typeof(Game1.GameSaveData)).Deserialize(file);
        }

        public void Dispose()
        {
            if (!Exited)
            {
                var quit = new SdlEvent { type = 0x100 };
                SDL_PushEvent(ref quit);
                while (!Exited)
                {
                    nextFrame.Release();
                    frameDone.Wait();
                }
            }
            finished.Wait();
        }

        private void PushKey(uint type, Keys key)
        {
            if (Exited)
                return;
            int sym = key switch
            {
                Keys.Escape => 27,
                Keys.Right => 0x4000004F,
                Keys.Left => 0x40000050,
                Keys.Down => 0x40000051,
                Keys.Up => 0x40000052,
                _ => char.ToLowerInvariant((char)key),
            };
            var keyEvent = new SdlEvent { type = type, state = (byte)(type == 0x300 ? 1 : 0), sym = sym };
            Assert.Equal(1, SDL_PushEvent(ref keyEvent));
        }

        [StructLayout(LayoutKind.Explicit, Size = 56)]
        private struct SdlEvent
        {
            [FieldOffset(0)] public uint type;
            [FieldOffset(12)] public byte state;
            [FieldOffset(20)] public int sym;
        }

        [DllImport("libSDL2-2.0.so.0")]
        private static extern int SDL_PushEvent(ref SdlEvent e);
    }
}
