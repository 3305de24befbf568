/*
 * Drives the title screen: the options screen and when it saves, and the timed cycle of the
 * high-score table. It also covers the statistics shown while Y is held, the start level choice
 * and exiting. Checks read fields, the save on storage and lit pixels in fixed regions of captured
 * frames.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static OnARoll.Tests.GameDriver;

namespace OnARoll.Tests
{
    public class TitleTests
    {
        [Fact]
        public void OptionsChangeTheColourAndVolumesAndAreSavedWhenChanged()
        {
            // The storage root is kept so a second game can load what the first one saved.
            string root;
            using (var game = new GameDriver())
            {
                root = game.StorageRoot;
                game.RunUntil(() => GameState == 0, 500, "the title screen");
                game.Press(Keys.A);
                Assert.Equal(3, GameState);
                // Leaving the options with nothing changed starts no save.
                game.Press(Keys.B);
                Assert.Equal(0, GameState);
                Assert.Equal(0, Get<int>("saveOperation"));

                game.Press(Keys.A);
                // Up, Down, Left and Right move through and change the option rows. The net result
                // checked after the save is colour index 11, music volume 4 and sound effects
                // volume 0.
                game.Press(Keys.Left);
                game.Press(Keys.Down, Keys.Right);
                game.Press(Keys.Down, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right);
                game.Press(Keys.Down, Keys.Up, Keys.Up);
                game.Press(Keys.Left, Keys.Left);
                // S leaves the options and, since something changed, starts a save that the wait
                // below lets finish.
                game.Press(Keys.S);
                Assert.Equal(0, GameState);
                game.RunUntil(() => Get<int>("saveOperation") == 0, 60, "the end of the save");
                Game1.GameSaveData saved = game.Save();
                Assert.Equal(11, saved.characterColourIndex);
                Assert.Equal(4, saved.musicVolume);
                Assert.Equal(0, saved.soundEffectsVolume);
            }
            using (var game = new GameDriver(root))
            {
                // The second game loads the options back into Game1.gameSaveData and counts a
                // second run.
                game.RunUntil(() => LoadStorage == 6, 10, "the load");
                Assert.Equal(11, Game1.gameSaveData.characterColourIndex);
                Assert.Equal(4, Game1.gameSaveData.musicVolume);
                Assert.Equal(0, Game1.gameSaveData.soundEffectsVolume);
                Assert.Equal(2, game.Save().gameRuns);
            }
        }

        [Fact]
        public void TitleCyclesTheHighScoresShowsStatisticsChoosesTheLevelGroupAndExitsWithASave()
        {
            string root = NewStorageRoot();
            // gameProgress 2 lets startLevel reach 2.
            var progress = new Game1.GameSaveData(true) { gameProgress = 2, totalScore = 1234 };
            WriteSave(root, progress);
            using (var game = new GameDriver(root))
            {
                game.RunUntil(() => GameState == 0, 500, "the title screen");
                var table = new Rectangle(400, 245, 390, 140);
                // The table is sampled at two points of animationLoopCounter: hidden at 300 and
                // shown at 700, where more than 1000 lit pixels counts as shown.
                game.RunUntil(() => Get<int>("animationLoopCounter") == 300, 400);
                Assert.Equal(0, LitPixels(game.Capture(), table));
                game.RunUntil(() => Get<int>("animationLoopCounter") == 700, 500);
                Assert.True(LitPixels(game.Capture(), table) > 1000, "the high-score table is shown");
                // Waiting for 100 again gives a frame from a new turn of the cycle, where the
                // statistics area starts empty.
                game.RunUntil(() => Get<int>("animationLoopCounter") == 100, 700, "the next turn of the title cycle");

                var statistics = new Rectangle(300, 244, 490, 30);
                Assert.Equal(0, LitPixels(game.Capture(), statistics));
                game.Down(Keys.Y);
                Assert.True(LitPixels(game.Capture(), statistics) > 200, "the statistics are shown while Y is held");
                game.Up(Keys.Y);
                game.Step();
                Assert.Equal(0, LitPixels(game.Capture(), statistics));

                // Three presses of Right stop at 2, the limit set by gameProgress 2.
                game.Press(Keys.Right, Keys.Right, Keys.Right);
                Assert.Equal(2, Get<int>("startLevel"));
                game.Press(Keys.Left);
                Assert.Equal(1, Get<int>("startLevel"));

                long runningAtStart = game.Save().timeRunning;
                // Escape on the title exits, and the larger timeRunning shows it saved first.
                game.Press(Keys.Escape);
                game.RunUntil(() => game.Exited, 60, "the exit");
                Assert.True(game.Save().timeRunning > runningAtStart, "the exit saved");
            }
        }
    }
}
