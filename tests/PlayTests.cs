/*
 * Plays level 1 and the pause menu with trial mode on. Checks cover stars, score, lives, the stats
 * counters, saves on storage and pixels of captured frames. Each test opens a GameDriver, starts
 * play or loads a prepared save, and holds or presses keys. It then waits with RunUntil for a
 * field to reach a value within a frame limit, naming what it waits for. One test writes into
 * levelData and an enemy slot to build its own scene. Another turns trial mode off and restores it
 * in a finally block, so tests run after it still find it on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static OnARoll.Tests.GameDriver;

namespace OnARoll.Tests
{
    public class PlayTests
    {
        [Fact]
        public void LevelOneIsPlayedThroughToItsBonusTally()
        {
            using (var game = new GameDriver())
            {
                game.StartPlaying();
                Assert.Equal(1, Get<int>("level"));
                game.Down(Keys.Right);
                // With only Right held, the character has collected 18 stars by column 9.
                game.RunUntil(() => Character.xPos == 9, 200, "the first stars");
                Assert.Equal(18, Get<int>("stars"));
                // The first kill leaves the score at exactly 100, so stars collected so far add
                // nothing to it.
                game.RunUntil(() => Get<int>("statsEnemiesKilled") == 1, 100, "the walker rolled into at top speed");
                Assert.Equal(100, Get<int>("score"));
                game.RunUntil(() => Character.xPos == 31, 100, "the run-up to the hazard");
                // Column 31 is the run-up the test uses to clear the hazard; the one press counts
                // once in statsJumps and leaves the ground.
                game.Press(Keys.A);
                Assert.Equal(1, Get<int>("statsJumps"));
                Assert.NotEqual(-1, Character.characterOffGround);
                game.RunUntil(() => Character.characterLevelEnd > 0, 300, "the end of the level");
                // Having no hits on the way is what earns the no-hit bonus counted below.
                Assert.Equal(0, Get<int>("statsTimesHit"));
                Assert.True(Get<int>("displayStars") > 0, "the status bar counts the stars");

                // stars and score are read before the tally starts, to measure what the tally
                // adds.
                int stars = Get<int>("stars"), score = Get<int>("score");
                // The tally is taken as finished 301 frames after characterLevelEnd was set; by
                // then stars must be emptied to 0.
                game.RunUntil(() => Counter - Character.characterLevelEnd == 301, 400, "the bonus tally");
                Assert.Equal(0, Get<int>("stars"));
                // The stars count twice (collected and remaining), with the bonuses for the enemies
                // and for not being hit, and the time bonus.
                Assert.True(Get<int>("score") >= score + 2 * stars + 1000 + Get<int>("timeBonus"));
            }
        }

        [Fact]
        public void StarsAreDrawnInTheirCellsHoppersTurnAtTheEdgeAndCurvesAndWallsAreRidden()
        {
            using (var game = new GameDriver())
            {
                game.StartPlaying();
                // Level 1's first star stands above the floor at x 320 to 384 and y 576 to 640: the
                // floor below it looks as the floor with no star above it does.
                Color[] frame = game.Capture();
                // Frames are 1280 pixels wide and stored row by row, so pixel (x, y) is at index y
                // * 1280 + x. Pixel (352, 672) lies under the star and (608, 672) does not.
                Assert.Equal(frame[672 * 1280 + 608], frame[672 * 1280 + 352]);

                // The floor runs to the last column. A hopper by the edge, sent right by a turning
                // tile two columns to its left, turns back at the edge.
                int xSize = Get<int>("xSize");
                // Writes to this array change the level being played; its indices are x column, y
                // row and then a layer, here always 0.
                byte[,,] level = Get<byte[,,]>("levelData");
                level[xSize - 4, 9, 0] = 101;
                // The hopper takes the first enemy slot not in use; Find returns null if every
                // slot is taken.
                enemy hopper = System.Array.Find(Get<enemy[]>("enemies"), enemy => !enemy.inUse);
                hopper.generateNew(xSize - 2, 10, 1, 0, 1);
                game.Step(200);
                // After 200 frames the hopper is still on one of the last two columns, so it
                // turned back instead of leaving the level.
                Assert.InRange(hopper.xPos, xSize - 2, xSize - 1);

                // Up a slope (11, 12) to row 8, down the curve 29 to a floor on row 9, round the
                // corner 21 and down the wall 22, whose foot has a star below it, into a pit.
                level[3, 9, 0] = 11;
                level[4, 9, 0] = 12;
                level[5, 8, 0] = 2;
                level[6, 8, 0] = 29;
                level[7, 9, 0] = level[8, 9, 0] = 2;
                level[9, 9, 0] = 21;
                level[9, 10, 0] = 22;
                level[9, 11, 0] = 255;
                // The two cells right of the wall are cleared so nothing catches the fall below
                // its foot.
                level[10, 10, 0] = level[10, 11, 0] = 0;
                // Row 10 under columns 3 to 8 is filled in to carry the route.
                for (int x = 3; x <= 8; x++)
                    level[x, 10, 0] = 1;
                level[5, 9, 0] = level[6, 9, 0] = 1;
                game.Down(Keys.Right);
                // Column 7, row 9 is the floor reached after coming down the curve.
                game.RunUntil(() => Character.xPos == 7 && Character.yPos == 9, 150, "the floor below the curve");
                game.RunUntil(() => Character.characterLoseLife > 0, 100, "the fall past the wall's foot");
                // The fall happens in column 10, the one right of the wall in column 9.
                Assert.Equal(10, Character.xPos);
            }
        }

        [Fact]
        public void TheTrialEndsAfterLevelOne()
        {
            // First run: at END OF TRIAL, LoadStorage is -1. X tries to buy, which fails here, and
            // useLiveController is set.
            using (var game = new GameDriver())
            {
                game.StartPlaying();
                game.RollThroughLevelOne();
                game.RunUntil(() => LoadStorage == -1, 700, "END OF TRIAL");
                game.Press(Keys.X);
                Assert.True(Get<int>("useLiveController") > 0, "buying failed");
                // The capture waits until useLiveController mod 50 is at least 12, so 62 passes
                // and 55 does not.
                game.RunUntil(() => Get<int>("useLiveController") % 50 >= 12, 50);
                Color[] frame = game.Capture();
                // More than 100 red pixels in the prompt's area counts as the prompt being shown.
                Assert.True(RedPixels(frame, new Rectangle(300, 583, 490, 25)) > 100, "the prompt to use a controller signed into XBox Live is shown");
                game.Press(Keys.A);
                // A returns to the title with storage loaded again (LoadStorage 6).
                Assert.Equal(6, LoadStorage);
                Assert.Equal(0, GameState);
            }
            // Second run: B on the same screen exits, and a larger timeRunning in the save shows
            // that it saved.
            using (var game = new GameDriver())
            {
                game.StartPlaying();
                game.RollThroughLevelOne();
                game.RunUntil(() => LoadStorage == -1, 700, "END OF TRIAL");
                long running = game.Save().timeRunning;
                game.Press(Keys.B);
                Assert.True(game.Exited);
                Assert.True(game.Save().timeRunning > running, "B saved");
            }
            // The third run turns trial mode off after play starts, so level 1's end leads on to
            // level 2. The finally block turns it back on even when an assert fails.
            try
            {
                using (var game = new GameDriver())
                {
                    game.StartPlaying();
                    SetTrialMode(false);
                    game.RollThroughLevelOne();
                    game.RunUntil(() => Get<int>("level") == 2, 700, "level 2");
                    Assert.True(Get<int>("saveOperation") > 0, "the game saves");
                    long running = game.Save().timeRunning;
                    // The save that began as level 2 loads has written a larger timeRunning by the
                    // time level 2 starts at Counter 1.
                    game.RunUntil(() => GameState == 1 && Counter == 1, 100, "the start of level 2");
                    Assert.True(game.Save().timeRunning > running, "the game saved");
                }
            }
            finally
            {
                SetTrialMode(true);
            }
        }

        [Fact]
        public void ThePauseMenuReturnsLosesALifeExitsAndTakesTheHiddenCodes()
        {
            using (var game = new GameDriver())
            {
                game.StartPlaying();
                game.Press(Keys.S);
                // S opens the menu with paused at 1. Up moves it to 4 and Down back to 1, while
                // Counter stays put because the game is frozen.
                Assert.Equal(1, Get<byte>("paused"));
                int counter = Counter;
                game.Press(Keys.Up);
                Assert.Equal(4, Get<byte>("paused"));
                game.Press(Keys.Down);
                Assert.Equal(1, Get<byte>("paused"));
                Assert.Equal(counter, Counter);
                game.Press(Keys.A);
                Assert.Equal(0, Get<byte>("paused"));
                // Escape opens the menu with paused at 3, and B closes it.
                game.Press(Keys.Escape);
                Assert.Equal(3, Get<byte>("paused"));
                game.Press(Keys.B);
                Assert.Equal(0, Get<byte>("paused"));

                game.Press(Keys.S);
                // Each ten-key code entered while paused sets cheatCharacter; these two codes give
                // 1 and 2.
                game.Press(Keys.X, Keys.Left, Keys.Y, Keys.X, Keys.Right, Keys.Left, Keys.Y, Keys.Y, Keys.X, Keys.Y);
                Assert.Equal(1, Get<int>("cheatCharacter"));
                game.Press(Keys.B);
                game.Press(Keys.S);
                game.Press(Keys.Y, Keys.Y, Keys.Right, Keys.X, Keys.Right, Keys.X, Keys.Y, Keys.Left, Keys.X, Keys.Right);
                Assert.Equal(2, Get<int>("cheatCharacter"));
                game.Press(Keys.B);

                // The menu row one below the first loses a life: lives fall from 3 to 2 and the
                // level restarts.
                game.Press(Keys.S, Keys.Down, Keys.A);
                Assert.Equal(0, Get<byte>("paused"));
                game.RunUntil(() => Get<int>("lives") == 2, 300, "the life lost from the menu");
                game.RunUntil(() => Counter >= 200, 100, "the restart");

                game.Press(Keys.S);
                // This code sets infiniteLives, so losing a life from the menu again leaves lives
                // at 2.
                game.Press(Keys.Left, Keys.Left, Keys.Left, Keys.Y, Keys.Right, Keys.X, Keys.X, Keys.X, Keys.Left, Keys.Y);
                Assert.True(Get<bool>("infiniteLives"));
                game.Press(Keys.Down, Keys.A);
                game.RunUntil(() => Character.characterLoseLife == 0 && Counter == 200, 400, "the restart");
                Assert.Equal(2, Get<int>("lives"));

                long running = game.Save().timeRunning;
                // Two rows down is the exit to the title and one row up is the exit from the game.
                // Both save, which shows as timeRunning growing.
                game.Press(Keys.S, Keys.Down, Keys.Down, Keys.A);
                Assert.Equal(0, GameState);
                game.RunUntil(() => Get<int>("saveOperation") == 0, 60, "the save");
                Assert.True(game.Save().timeRunning > running, "exit to title saved");

                game.StartPlaying();
                running = game.Save().timeRunning;
                game.Press(Keys.S, Keys.Up, Keys.A);
                game.RunUntil(() => game.Exited, 60, "the exit");
                Assert.True(game.Save().timeRunning > running, "exit altogether saved");
            }
        }

        [Fact]
        public void LostLivesRestartAtTheCheckpointUntilTheGameIsOverAndTheHighScoreIsNamed()
        {
            // The tenth high score is lowered to 50 so this game's score can take the last place
            // in the table.
            string root = NewStorageRoot();
            var save = new Game1.GameSaveData(true);
            save.hsScores[9] = 50;
            WriteSave(root, save);
            // The line given on standard input is the name expected in the tenth high-score place.
            WithStandardInput("Tester\n", () =>
            {
                using (var game = new GameDriver(root))
                {
                    game.StartPlaying();
                    game.Down(Keys.Right);
                    // restartPointX becomes 29 when the checkpoint is passed; lives lost later
                    // restart at that column.
                    game.RunUntil(() => Get<int>("restartPointX") == 29, 300, "the checkpoint");
                    game.RunUntil(() => Get<int>("statsTimesHit") == 1, 100, "the hazard");
                    Assert.Equal(3, Get<int>("lives"));
                    // The first hit costs 100 stars and no life, so stars equals statsStars minus
                    // 100.
                    Assert.Equal(Get<int>("statsStars") - 100, Get<int>("stars"));

                    game.RunUntil(() => Character.characterLoseLife > 0, 400, "the fall into the pit");
                    game.RunUntil(() => Get<int>("lives") == 2, 300, "the life lost");
                    Assert.Equal(29, Character.xPos);
                    // Losing a life empties stars to 0.
                    Assert.Equal(0, Get<int>("stars"));

                    // With no stars left, the next hit costs a life, and the restart is again at
                    // column 29.
                    game.RunUntil(() => Get<int>("lives") == 1, 700, "the hit with no stars");
                    Assert.Equal(29, Character.xPos);
                    game.RunUntil(() => GameState == 2, 700, "the game over");
                    Assert.Equal(0, Get<int>("lives"));
                    game.Up(Keys.Right);
                    game.RunUntil(() => GameState == 0, 900, "the title after the game over");
                    // This game's name and score replace the tenth entry of the table.
                    Assert.Equal("Tester", game.Save().hsNames[9]);
                    Assert.Equal(Get<int>("score"), game.Save().hsScores[9]);
                }
            });
        }
    }
}
