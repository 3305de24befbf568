/*
 * Drives the game through the levels after the first, with trial mode off. The constructor turns
 * trial mode off and Dispose turns it back on; xUnit builds a new instance for every test, so each
 * test runs between the two. Each test either starts a fresh game or seeds storage with a save
 * whose gameProgress unlocks later start levels. It then moves between levels by writing game
 * fields through Set and waiting on Counter. Results are checked through fields, the save on
 * storage and lit pixels in captured frames.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static OnARoll.Tests.GameDriver;

namespace OnARoll.Tests
{
    // These levels follow the trial's first level, so trial mode is turned off for them.
    public class LaterLevelsTests : IDisposable
    {
        public LaterLevelsTests() => SetTrialMode(false);

        /// <summary>
        /// Trial mode goes back on after every test here, because PlayTests expects it on unless it
        /// turns it off itself.
        /// </summary>
        public void Dispose() => SetTrialMode(true);

        /// <summary>
        /// Makes a fresh storage root holding a default save with only gameProgress changed, so the
        /// title allows later start levels from the first frame.
        /// </summary>
        private static string RootWithProgress(int progress)
        {
            string root = NewStorageRoot();
            WriteSave(root, new Game1.GameSaveData(true) { gameProgress = progress });
            return root;
        }

        /// <summary>Loads the given level in place of the one being played, as the level's end does.</summary>
        private static void GoToLevel(GameDriver game, int level)
        {
            Set("level", level);
            // Setting level alone changes nothing until the restart flag asks for a reload;
            // waiting for Counter to reach 200 then lets the level's intro pass before the caller
            // plays on.
            Set("restartLevelFlag", true);
            game.RunUntil(() => Counter >= 200, 300, "level " + level);
        }

        [Fact]
        public void TheFirstBossBeatenEndsItsLevelAndRecordsTheCheckpoint()
        {
            using (var game = new GameDriver())
            {
                game.StartPlaying();
                // Level 4 is the level with the first boss, and the run starts there without
                // playing levels 1 to 3.
                GoToLevel(game, 4);
                game.Down(Keys.Right);
                game.RunUntil(() => Character.inBossArea, 600, "the boss's arena");
                // On entering the arena the view stops with levelXPos at xSize minus 21; for
                // example, an xSize of 200 gives 179.
                Assert.Equal(Get<int>("xSize") - 21, Get<int>("levelXPos"));

                // Jump at the boss again and again: each hit on it costs it one of its eight.
                Keys held = Keys.Right;
                game.RunUntil(() =>
                {
                    boss boss = Get<boss>("gameBoss");
                    // The character heads right while its X is left of the boss's draw X plus 64,
                    // and heads left otherwise.
                    Keys toward = boss.bossDrawPosition.X + 64 > Character.getCharacterPosition().X ? Keys.Right : Keys.Left;
                    // The old direction is released before the new one is pressed, so Left and
                    // Right are never held together.
                    if (toward != held)
                    {
                        game.Up(held);
                        game.Down(held = toward);
                    }
                    // A is held only while characterOffGround is -1 and released at all other
                    // times, so every landing can give a fresh press and a new jump.
                    if (Character.characterOffGround == -1)
                        game.Down(Keys.A);
                    else
                        game.Up(Keys.A);
                    // The loop ends when boss.hits has counted down to zero; the 4000-frame limit
                    // allows for many jumps.
                    return boss.hits == 0;
                }, 4000, "the boss beaten");
                // Every key is let go, then Right alone is held to roll out of the arena to the
                // level's end.
                game.Up(held);
                game.Up(Keys.A);
                game.Down(Keys.Right);
                game.RunUntil(() => Character.characterLevelEnd > 0, 300, "the end of the level");
                // Lives start at 3 in a new game, so this shows the fight cost none.
                Assert.Equal(3, Get<int>("lives"));

                // The wait also requires no save to be running, so the save read next is the one
                // written for the checkpoint.
                game.RunUntil(() => Get<int>("checkpointReached") > 0 && Get<int>("saveOperation") == 0, 1000, "CHECKPOINT REACHED");
                // gameProgress moves from 0 to 1, which is what lets startLevel reach 1 at the end
                // of this test.
                Assert.Equal(1, game.Save().gameProgress);
                // At checkpointReached 150 the message is on screen; more than 100 lit pixels in
                // its rectangle counts as shown.
                game.RunUntil(() => Get<int>("checkpointReached") == 150, 200);
                Assert.True(LitPixels(game.Capture(), new Rectangle(470, 279, 320, 30)) > 100, "CHECKPOINT REACHED is shown");
                // restartLevelFlag clearing marks the switch into the next level.
                game.RunUntil(() => !Get<bool>("restartLevelFlag"), 200, "level 5");
                Assert.Equal(5, Get<int>("level"));
                game.RunUntil(() => Counter >= 200, 300, "the end of level 5's intro");

                game.Up(Keys.Right);
                // This sequence pauses with S, moves down two rows and confirms with A, which is
                // the pause menu's exit to the title.
                game.Press(Keys.S, Keys.Down, Keys.Down, Keys.A);
                game.RunUntil(() => GameState == 0 && Get<int>("saveOperation") == 0, 100, "the title");
                // Two presses of Right try to raise startLevel twice, but it stops at 1, the value
                // the new gameProgress allows.
                game.Press(Keys.Right, Keys.Right);
                Assert.Equal(1, Get<int>("startLevel"));
            }
        }

        [Fact]
        public void SnowFallsOnTheThirdLandAndSandBlowsOnLevelFifteen()
        {
            // gameProgress 3 lets startLevel reach 2, which starts at level 9.
            using (var game = new GameDriver(RootWithProgress(3)))
            {
                game.RunUntil(() => GameState == 0, 500, "the title screen");
                // The tests pair startLevel 1 with level 5, 2 with level 9 and 4 with level 17, so
                // each group spans four levels.
                game.Press(Keys.Right, Keys.Right, Keys.S);
                game.RunUntil(() => GameState == 1 && Counter >= 200, 400, "level 9");
                Assert.Equal(9, Get<int>("level"));
                // Only the first flake and the first grain are sampled. On level 9 the flake's Y
                // must change over three frames while the grain's X stays the same; on level 15
                // the reverse holds.
                snow flake = Get<snow[]>("snowFlakes")[0];
                sandstorm grain = Get<sandstorm[]>("sandGrains")[0];
                int flakeY = flake.Y;
                float grainX = grain.X;
                game.Step(3);
                Assert.NotEqual(flakeY, flake.Y);
                Assert.Equal(grainX, grain.X);

                // The same two objects are read again after the level change, against the values
                // taken just before the step.
                GoToLevel(game, 15);
                flakeY = flake.Y;
                grainX = grain.X;
                game.Step(3);
                Assert.Equal(flakeY, flake.Y);
                Assert.NotEqual(grainX, grain.X);
            }
        }

        [Fact]
        public void TheEndSequenceRollsThroughTheFourLandsThenChecksTheHighScoreAndSaves()
        {
            // gameProgress 4 lets startLevel reach 4, which starts at level 17, the end sequence.
            string root = RootWithProgress(4);
            // The line given on standard input is the name expected in the first high-score place.
            WithStandardInput("Finisher\n", () =>
            {
                using (var game = new GameDriver(root))
                {
                    game.RunUntil(() => GameState == 0, 500, "the title screen");
                    game.Press(Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right);
                    Assert.Equal(4, Get<int>("startLevel"));
                    game.Press(Keys.S);
                    game.RunUntil(() => GameState == 1 && Counter >= 200, 400, "the end sequence");
                    Assert.Equal(17, Get<int>("level"));
                    // The score of a whole game played through to here.
                    Set("score", 60000);

                    // A sets the sequence going. From here the test only waits, with a limit of
                    // 3000 frames for each stage.
                    game.Press(Keys.A);
                    Assert.Equal(-1, Character.characterOffGround);
                    // tileSet must reach 1, 2 and 3 in that order, one land after another.
                    foreach (int tileSet in new[] { 1, 2, 3 })
                        game.RunUntil(() => Get<int>("tileSet") == tileSet, 3000, "tile set " + tileSet);
                    // xPos equal to xSize minus 1 is the level's last column.
                    game.RunUntil(() => Character.xPos == Get<int>("xSize") - 1, 3000, "the last column");
                    Assert.True(Get<int>("statsStars") > 0, "stars are collected on the way");

                    // The credits are allowed up to 12000 frames before the title returns.
                    game.RunUntil(() => GameState == 0, 12000, "the title after the credits");
                    // The test waits out the save started on the return to the title before
                    // reading hsScores.
                    game.RunUntil(() => Get<int>("saveOperation") == 0, 60, "the save");
                    Assert.Equal(60000, game.Save().hsScores[0]);
                    // The typed name comes in after that save, as a player's would; the next save keeps it.
                    game.RunUntil(() => Get<Game1.GameSaveData>("gameSaveData").hsNames[0] == "Finisher", 600, "the typed name");
                    // B on the title exits, and the save made on exit is what carries the typed
                    // name to storage.
                    game.Press(Keys.B);
                    game.RunUntil(() => game.Exited, 60, "the exit");
                    Assert.Equal("Finisher", game.Save().hsNames[0]);
                }
            });
        }
    }
}
