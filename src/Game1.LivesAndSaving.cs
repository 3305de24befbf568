/*
 * Runs the in-game side of a life lost, a level restart or a level change, and stores scores and
 * settings. The static state it shares includes lives, score, level, gameSaveData, levelData and
 * animationLoopCounter. When a life is lost, loseLife either restarts the level and schedules a
 * save, or records a high score and moves to game state 2. nextLevel saves progress and raises
 * restartLevelFlag, and restartLevel clears it. Drawing helpers turn tile coordinates into screen
 * positions using the level scroll values. Saving and loading serialise GameSaveData as XML in a
 * storage container that is opened and disposed on each call.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Timers;
using System.Xml.Serialization;

namespace OnARoll
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        private void drawLoseLife()
        {
            // t counts frames since the life was lost. The first fade adds 3 alpha per frame, so
            // the screen is fully black at t = 85.
            int t = animationLoopCounter - c.characterLoseLife;
            spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color((byte)0, (byte)0, (byte)0, (byte)Math.Min(t * 3, 255)));

            Vector2 position = c.getCharacterPosition();

            if (t < 47)
            {
                // For t below 47 the character rises and falls along a sine arc of height 200 px.
                position = new Vector2(position.X, position.Y - (float)(Math.Sin((double)(t / 15f)) * 200));
            }
            else
            {
                // This line picks up where the arc ends. At t = 47 it gives 47 * 15 - 706 = -1,
                // which matches the sine offset near zero there, and from then on the character
                // falls 15 px per frame.
                position = new Vector2(position.X, position.Y + t * 15 - 706);
            }
            float rotation = c.characterRotation + t / 5f;

            // Scale stays at 1 until t = 10, then grows by 0.1 per frame.
            float scale = Math.Max(t / 10f, 1);

            if (cheatCharacter == 0)
            {
                // Layer 1 is drawn with rotation 0, so only layers 2 and 3 spin.
                spriteBatch.Draw(characterLayer1, position, null, characterPrimaryColours[gameSaveData.characterColourIndex], 0f, character.characterCentre, scale, SpriteEffects.None, 0f);
                spriteBatch.Draw(characterLayer2, position, null, characterSecondaryColours[gameSaveData.characterColourIndex], rotation, character.characterCentre, scale, SpriteEffects.None, 0f);
                spriteBatch.Draw(characterLayer3, position, null, Color.White, rotation, character.characterCentre, scale, SpriteEffects.None, 0f);
            }
            else if (cheatCharacter == 1)
            {
                spriteBatch.Draw(joey, position, null, Color.White, rotation, new Vector2(32, 43), scale, SpriteEffects.None, 0f);
            }
            else if (cheatCharacter == 2)
            {
                spriteBatch.Draw(sauber, position, null, Color.White, rotation, new Vector2(32, 39), scale, SpriteEffects.None, 0f);
            }

            if (t > 80)
            {
                int midX = SW / 2;
                int midY = SH / 2;

                // The icon sits to the left of the screen centre by the width of the "x" + lives
                // text plus 20 px. The counters are then drawn 168 px to the right of the icon.
                int livesIconX = midX - (int)largeFont.MeasureString("x" + lives).X - 20;

                if (cheatCharacter == 0)
                {
                    spriteBatch.Draw(characterLayer1, new Vector2(livesIconX, midY - tileSize), null, characterPrimaryColours[gameSaveData.characterColourIndex], 0f, Vector2.Zero, 2, SpriteEffects.None, 0f);
                    spriteBatch.Draw(characterLayer2, new Vector2(livesIconX, midY - tileSize), null, characterSecondaryColours[gameSaveData.characterColourIndex], 0f, Vector2.Zero, 2, SpriteEffects.None, 0f);
                    spriteBatch.Draw(characterLayer3, new Vector2(livesIconX, midY - tileSize), null, Color.White, 0f, Vector2.Zero, 2, SpriteEffects.None, 0f);
                }
                else if (cheatCharacter == 1)
                {
                    spriteBatch.Draw(joey, new Vector2(livesIconX, midY - 87), null, Color.White, 0f, Vector2.Zero, 2, SpriteEffects.None, 0f);
                }
                else if (cheatCharacter == 2)
                {
                    spriteBatch.Draw(sauber, new Vector2(livesIconX, midY - 79), null, Color.White, 0f, Vector2.Zero, 2, SpriteEffects.None, 0f);
                }

                // The old count holds at midY - tileSize. Once (t - 110) * 20 passes that value,
                // it slides down off the screen.
                drawText("x" + lives, 2, livesIconX + 128 + 40, Math.Max(midY - tileSize, (t - 110) * 20), Color.White, Color.Black, 1, 0, false);

                // lives has not been decremented yet while this animation plays, so the new count
                // is shown as lives - 1. With infinite lives it stays the same.
                int numberOfLives = infiniteLives ? lives : lives - 1;

                // The new count starts above the screen, because (t - 140) * 20 is negative. It
                // drops 20 px per frame until it settles at midY - tileSize, where the old count
                // was.
                drawText("x" + numberOfLives, 2, livesIconX + 128 + 40, Math.Min(midY - tileSize, (t - 140) * 20), Color.White, Color.Black, 1, 0, false);
            }

            if (t > 200)
            {
                // After t = 200, a second fade to black runs at 5 alpha per frame.
                spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color((byte)0, (byte)0, (byte)0, (byte)Math.Min((t - 200) * 5, 255)));
            }
        }

        /// <summary>
        /// Rebuilds the current level from its content file. firstTime is true on level entry. It
        /// is false after a lost life, and in that case checkpoint data, the single-collection list
        /// and music are left as they were.
        /// </summary>
        private void restartLevel(bool firstTime)
        {
            restartLevelFlag = false;

            if (firstTime)
            {
                // -1 in both coordinates marks that no restart point has been reached.
                restartPointX = -1;
                restartPointY = -1;
                restartPointTime = 0;
                characterHitOnce = false;

                animationLoopCounter = 0;

                // Each tile set covers four levels. For example, levels 1 to 4 give set 0 and
                // level 5 gives (5 - 1) / 4 = 1.
                tileSet = (level - 1) / 4;

                // -1 marks a free slot, which is the sentinel setSingleCollection looks for.
                for (int i = 0; i < 100; i++)
                {
                    singleCollectionTiles[i, 0] = -1;
                    singleCollectionTiles[i, 1] = -1;
                }

                levelEndTime = 0;

                // Every fourth level is a boss level and plays the boss track instead of the tile
                // set's music.
                if (level % 4 == 0)
                {
                    MediaPlayer.Play(bossMusic);
                }
                else
                {
                    MediaPlayer.Play(gameMusic[tileSet]);
                }

                setMediaPlayerVolume();

                // Music repeats on every level except level 17.
                MediaPlayer.IsRepeating = !(level == 17);
            }
            else
            {
                // A restart after a lost life resumes the frame counter at 140 rather than 0.
                animationLoopCounter = 140;
            }

            pausedAnimationLoopCounter = 0;

            stars = 0;
            totalStars = 0;
            displayStars = 0;

            paused = 0;
            pauseTime = 0;

            // The old boss and character are dropped and garbage is collected before the level is
            // loaded, so their memory can be reclaimed first.
            if (gameBoss != null)
            {
                gameBoss = null;
            }
            if (c != null)
            {
                c = null;
            }

            forceGarbageCollection();
            
            // loadLevel parses the level text and returns the character's start tile, which is
            // then used to place the new character.
            Vector2 resetPosition = loadLevel(Content.Load<String>("levels\\level" + level));

            c = new character((int)resetPosition.X, (int)resetPosition.Y);

            if (level % 4 == 0)
            {
                gameBoss = new boss(level);
            }
        }

        /// <summary>
        /// Blocks until a full collection has run and pending finalizers have finished.
        /// </summary>
        private static void forceGarbageCollection()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }




        /// <summary>
        /// fromHeart separates lives collected in the level from lives earned by score, and only
        /// the former are counted in statsHiddenLives.
        /// </summary>
        public static void extraLife(bool fromHeart)
        {
            lives++;
            if (fromHeart)
            {
                statsHiddenLives++;
            }

            // The sound volume setting is divided by 10, so a setting of 10 plays at full volume
            // 1.0.
            bonusSound.Play(gameSaveData.soundEffectsVolume / 10f, 0, 0);
        }

        /// <summary>
        /// The colour table is indexed in reverse. Tile 255 reads element 0 and tile 254 reads
        /// element 1.
        /// </summary>
        public static Color getStaticTileColour(int tileIndex)
        {
            return staticTileColours[255 - tileIndex];
        }

        public static void addToScore(int value)
        {
            // A life is awarded when score crosses a multiple of pointsForExtraLife. With a
            // threshold of 1000, going from 950 to 1050 compares 0 with 1 and awards a life. A
            // single large addition that crosses two multiples still awards only one life.
            if (score / pointsForExtraLife != (score + value) / pointsForExtraLife)
            {
                extraLife(false);
            }
            score += value;
            gameSaveData.totalScore += value;
        }

        private static void pauseGame(GameTime gameTime)
        {
            paused = 1;
            // The pause start is kept in ticks, so unpauseGame can remove the paused span from the
            // level timer.
            pauseTime = gameTime.TotalGameTime.Ticks;

            // Pausing resets any cheat sequence in progress and clears the pause message.
            cheatProgress = 0;
            statsPaused++;
            pausedMessage = "";

            MediaPlayer.Pause();
        }

        private static void unpauseGame(GameTime gameTime)
        {
            paused = 0;
            // levelStartTime moves forward by the paused duration, so elapsed level time leaves
            // out the pause. For example, a pause from tick 5,000 to 8,000 adds 3,000 to
            // levelStartTime.
            levelStartTime = levelStartTime + gameTime.TotalGameTime.Ticks - pauseTime;

            pauseTime = 0;

            MediaPlayer.Resume();
        }

        /// <summary>
        /// Steps animated tile codes on every other frame, only within 20 tiles of the character
        /// and clamped to the level bounds.
        /// </summary>
        private static void updateTileState()
        {
            if (animationLoopCounter % 2 == 0)
            {
                for (int j = Math.Max(0, c.yPos - 20); j < Math.Min(c.yPos + 20, ySize); j++)
                {
                    for (int i = Math.Max(0, c.xPos - 20); i < Math.Min(c.xPos + 20, xSize); i++)
                    {
                        // These codes step up by one within three cycles: 202→203→204→201,
                        // 206→207→208→205 and 214→215→216→213. 201, 205 and 213 are not advanced
                        // here, so they act as resting states.
                        if (levelData[i, j, 0] == 202 || levelData[i, j, 0] == 203 || levelData[i, j, 0] == 206 || levelData[i, j, 0] == 207 || levelData[i, j, 0] == 214 || levelData[i, j, 0] == 215)
                        {
                            levelData[i, j, 0]++;
                        }
                        else if (levelData[i, j, 0] == 210)
                        {
                            // A 210 tile moves one cell left as 211. The left cell has already
                            // been scanned on this row, so it is not processed again in the same
                            // pass.
                            levelData[i - 1, j, 0] = 211;
                            levelData[i, j, 0] = 0;
                        }
                        else if (levelData[i, j, 0] == 204)
                        {
                            levelData[i, j, 0] = 201;
                        }
                        else if (levelData[i, j, 0] == 208)
                        {
                            levelData[i, j, 0] = 205;
                        }
                        else if (levelData[i, j, 0] == 211)
                        {
                            // A 211 tile clears itself and places 212 to its right. i++ skips that
                            // new 212, so it is not turned into 209 in the same pass. Traced from
                            // the cell that held 210, the sequence is 210, then 0 with 211 on its
                            // left, then 212, then 209.
                            levelData[i, j, 0] = 0;
                            levelData[i + 1, j, 0] = 212;

                            i++;
                        }
                        else if (levelData[i, j, 0] == 212)
                        {
                            levelData[i, j, 0] = 209;
                        }
                        else if (levelData[i, j, 0] == 216)
                        {
                            levelData[i, j, 0] = 213;
                        }
                    }
                }
            }
        }

        private void drawRisingItems()
        {
            for (int i = 0; i < risingItems.Length; i++)
            {
                if (risingItems[i].inUse)
                {
                    // Tile coordinates are converted to pixels relative to the scroll position.
                    // One extra tile is added when the scroll position is positive, and the item's
                    // own pixel offsets are added last.
                    Vector2 xy = new Vector2((risingItems[i].xPos - levelXPos + Math.Sign(levelXPos)) * tileSize - levelXOffset + risingItems[i].xOffset, (risingItems[i].yPos - levelYPos + Math.Sign(levelYPos)) * tileSize - levelYOffset + risingItems[i].yOffset);

                    // Positive values are drawn as numbers, and zero or negative values select a
                    // text entry.
                    if (risingItems[i].value > 0)
                    {
                        for (int j = 0; j < risingItems[i].digits; j++)
                        {
                            // Each decimal digit picks an 18 px wide cell from the numbers sheet,
                            // and digits are spaced 19 px apart. For example, 250 uses source x =
                            // 36, 90 and 0.
                            Byte value = Convert.ToByte(risingItems[i].value.ToString().Substring(j, 1));

                            spriteBatch.Draw(numbers, new Vector2(xy.X + j * 19, xy.Y), new Rectangle(value * 18, 0, 18, 26), risingItems[i].colour);
                        }
                    }
                    else
                    {
                        // Value -1 reads risingText[0] and -2 reads risingText[1]. The outline is
                        // black with the same alpha as the item, so the two fade together.
                        drawText(risingItem.risingText[-risingItems[i].value - 1], 1, (int)xy.X, (int)xy.Y, risingItems[i].colour, new Color((byte)0, (byte)0, (byte)0, risingItems[i].colour.A), 1, 0, false);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the first free of 100 slots. If all slots are in use, the item is not shown.
        /// </summary>
        public static void newRisingItem(int xPos, int yPos, int value, Color colour)
        {
            for (int i = 0; i < 100; i++)
            {
                if (!risingItems[i].inUse)
                {
                    risingItems[i].generateNew(xPos, yPos, value, colour);
                    break;
                }
            }
        }

        private static Color oppositeColour(Color c)
        {
            // Inverts each colour channel and keeps alpha. For example, (255, 0, 0) becomes (0,
            // 255, 255).
            return new Color((byte)(255 - c.R), (byte)(255 - c.G), (byte)(255 - c.B), c.A);
        }

        private void loseLife()
        {
            // With infinite lives the count never falls, but the loss is still counted in the
            // statistics.
            if (!infiniteLives)
            {
                lives--;
            }
            statsLivesLost++;

            if (lives > 0)
            {
                // The level restarts in place with firstTime false, then a save is scheduled.
                restartLevel(false);
                performSave(false);
            }
            else
            {
                checkHighScore();

                // With no lives left the score is checked against the high score table before the
                // game switches to state 2.
                gameState = 2;
                animationLoopCounter = 0;
            }
        }

        private static void resetGameVariables()
        {
            score = 0;
            lives = 3;
            // Starting worlds are four levels apart. startLevel 0 gives level 1 and startLevel 2
            // gives level 9.
            level = startLevel * 4 + 1;

            cheatCharacter = 0;
            infiniteLives = false;

            statsHiddenLives = 0;
            statsStars = 0;
            statsLivesLost = 0;
            statsEnemiesKilled = 0;
            statsJumps = 0;
            statsPlayingTime = 0;
            statsTimesHit = 0;
            statsPaused = 0;
            statsSprings = 0;
        }

        private void nextLevel()
        {
            // In trial mode the level does not advance. Only loadStorage is set to -1.
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                loadStorage = -1;
            }
            else
            {
                // Finishing boss level 4n records progress n, and only when it is higher than the
                // saved progress. For example, level 8 stores 2.
                if (level % 4 == 0 && gameSaveData.gameProgress < level / 4) //boss levels: 4, 8, 12, 16
                {
                    if (level != 16)
                    {
                        // checkpointReached is set after every boss level except level 16.
                        checkpointReached = 300;
                    }
                    gameSaveData.gameProgress = level / 4;
                }

                level++;

                // The restart point is cleared because it belongs to the level just finished.
                restartPointX = -1;
                restartPointY = -1;

                performSave(false);

                // The new level is not loaded here. restartLevelFlag asks for a rebuild, and
                // restartLevel clears the flag.
                restartLevelFlag = true;
            }
        }

        /// <summary>
        /// Counts restartPointCounter down to zero. On every third tick it spawns a falling item
        /// one tile up and left of the restart point, with a random value in the range -8 to 8.
        /// </summary>
        private static void updateRestartPointState()
        {
            if (restartPointCounter > 0)
            {
                restartPointCounter--;

                if (restartPointCounter % 3 == 0)
                {
                    newFallingItem(2000, restartPointX - 1, restartPointY - 1, 0, 32, (float)(random.NextDouble() * 16) - 8);
                }
            }
        }

        private static void backToTitleScreen(bool rightBackToStart)
        {
            // A full return to the start clears the chosen starting world and restarts the title
            // animation from 0. Otherwise the title animation resumes at frame 100.
            if (rightBackToStart)
            {
                animationLoopCounter = 0;
                startLevel = 0;
            }
            else
            {
                animationLoopCounter = 100;
            }

            // The controller choice is reset, so a controller is chosen again on the title screen.
            useLiveController = 0;
            gameState = 0;
        }

        /// <summary>
        /// optionsChanged starts false each time the options screen is opened.
        /// </summary>
        private static void showOptionsScreen()
        { 
            optionsScreenMenuSelection = 0;
            optionsChanged = false;

            gameState = 3;
        }

        /// <summary>
        /// Returns the texture for one tile layer cell. Codes 198 and above come from
        /// semiStaticTiles, offset by 198, so code 201 gives element 3. Only tile set 1 swaps in
        /// edge variants based on neighbouring cells, and the first matching rule wins in this
        /// order: left neighbour, right neighbour, cell below. Every neighbour read is guarded by a
        /// bounds check.
        /// </summary>
        private static Texture2D getTile(int i, int j, int zIndex)
        {
            if (levelData[i, j, zIndex] >= 198)
            {
                return semiStaticTiles[levelData[i, j, zIndex] - 198];
            }

            if (tileSet == 1)
            {
                if (i - 1 >= 0)
                {
                    switch (levelData[i - 1, j, zIndex])
                    {
                        case 2:
                            // Tile 92 next to a left neighbour of 2, without another 92 below it,
                            // gets its end variant. If that test fails, the break moves on to the
                            // next checks instead of returning.
                            if (levelData[i, j, zIndex] == 92 && j + 1 < ySize && levelData[i, j + 1, zIndex] != 92)
                            {
                                return tiles[tileSet, 153];
                            }
                            else
                            {
                                break;
                            }
                        case 14:
                            return tiles[tileSet, 197];
                        case 25:
                            return tiles[tileSet, 194];
                        case 26:
                            return tiles[tileSet, 195];
                        case 46:
                            return tiles[tileSet, 190];
                        case 47:
                            return tiles[tileSet, 191];
                        case 64:
                            return tiles[tileSet, 184];
                        case 65:
                            return tiles[tileSet, 185];
                        case 85:
                            return tiles[tileSet, 182];
                        case 86:
                            return tiles[tileSet, 183];
                    }

                    if (j + 1 < ySize)
                    {
                        // A cell whose left side is 98 (or whose lower-left is 100), with 98 or 92
                        // below it, takes a joining tile. The joining tile depends on whether the
                        // cell itself is 4, 10 or any other code.
                        if ((levelData[i - 1, j, zIndex] == 98 || levelData[i - 1, j + 1, zIndex] == 100) && (levelData[i, j + 1, zIndex] == 98 || levelData[i, j + 1, zIndex] == 92))
                        {
                            switch (levelData[i, j, zIndex])
                            {
                                case 4:
                                    return tiles[tileSet, 149];
                                case 10:
                                    return tiles[tileSet, 151];
                                default:
                                    return tiles[tileSet, 178];
                            }
                        }
                    }
                }

                if (i + 1 < xSize)
                {
                    switch (levelData[i + 1, j, zIndex])
                    {
                        case 2:
                            // This mirrors the left-side rules for tile 93 and a right neighbour
                            // of 2.
                            if (levelData[i, j, zIndex] == 93 && j + 1 < ySize && levelData[i, j + 1, zIndex] != 93)
                            {
                                return tiles[tileSet, 152];
                            }
                            else
                            {
                                break;
                            }
                        case 17:
                            return tiles[tileSet, 196];
                        case 29:
                            return tiles[tileSet, 192];
                        case 30:
                            return tiles[tileSet, 193];
                        case 55:
                            return tiles[tileSet, 188];
                        case 56:
                            return tiles[tileSet, 189];
                        case 73:
                            return tiles[tileSet, 186];
                        case 74:
                            return tiles[tileSet, 187];
                        case 89:
                            return tiles[tileSet, 180];
                        case 90:
                            return tiles[tileSet, 181];
                    }

                    if (j + 1 < ySize)
                    {
                        // This mirrors the joining rule for the right side, using 99 and 93, with
                        // special cases for 7 and 12.
                        if ((levelData[i + 1, j, zIndex] == 99 || levelData[i + 1, j + 1, zIndex] == 100) && (levelData[i, j + 1, zIndex] == 99 || levelData[i, j + 1, zIndex] == 93))
                        {
                            switch (levelData[i, j, zIndex])
                            {
                                case 7:
                                    return tiles[tileSet, 148];
                                case 12:
                                    return tiles[tileSet, 150];
                                default:
                                    return tiles[tileSet, 177];
                            }
                        }
                    }
                }

                if (j + 1 < ySize)
                {
                    // Here only the cell below is checked. Tile 2 above 92 or 98 gets a different
                    // variant than tile 2 above 93 or 99, and any cell above 100 becomes tile 179.
                    switch (levelData[i, j + 1, zIndex])
                    {
                        case 92:
                        case 98:
                            if (levelData[i, j, zIndex] == 2)
                            {
                                return tiles[tileSet, 154];
                            }
                            break;
                        case 93:
                        case 99:
                            if (levelData[i, j, zIndex] == 2)
                            {
                                return tiles[tileSet, 155];
                            }
                            break;
                        case 100:
                            return tiles[tileSet, 179];
                    }
                }
            }

            // If no neighbour rule matched, the tile's own code indexes the tile set directly.
            return tiles[tileSet, levelData[i, j, zIndex]];
        }

        /// <summary>
        /// Stores the position in the first slot whose x column holds -1. If all 100 slots are
        /// used, the call has no effect.
        /// </summary>
        public static void setSingleCollection(int xPos, int yPos)
        {
            for (int i = 0; i < 100; i++)
            {
                if (singleCollectionTiles[i, 0] == -1)
                {
                    singleCollectionTiles[i, 0] = xPos;
                    singleCollectionTiles[i, 1] = yPos;
                    break;
                }
            }
        }

        private void drawBoss()
        {
            if (gameBoss != null)
            {
                // The boss's tile coordinates are turned into pixels relative to the scroll
                // position, plus its pixel offsets.
                gameBoss.bossDrawPosition = new Vector2((gameBoss.xPos - levelXPos) * tileSize + gameBoss.xOffset, (gameBoss.yPos - levelYPos) * tileSize + gameBoss.yOffset);

                Vector2 bossTileCentre = new Vector2(128, 128);

                // On level 4, eight tile pairs orbit the boss, spaced π/4 apart and turning 1/20
                // radian per frame. Those with a negative cosine are drawn here, before the boss,
                // so they appear behind it.
                if (level == 4)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        float rotation = animationLoopCounter / 20f + (float)(Math.PI * i / 4.0);
                        Vector2 xy = new Vector2(gameBoss.bossDrawPosition.X + (float)(Math.Sin(rotation) * 192) - 64, gameBoss.bossDrawPosition.Y);

                        if (Math.Cos(rotation) < 0.0)
                        {
                            // The orbiting tiles keep showing while the boss has hits left. Once
                            // hits reaches 0, they blink with bossFlashing.
                            if (gameBoss.hits > 0 || gameBoss.bossFlashing % 2 == 0)
                            {
                                spriteBatch.Draw(staticTiles[16], xy, gameBoss.white);
                                spriteBatch.Draw(staticTiles[17], new Vector2(xy.X + 64f, xy.Y), gameBoss.white);
                            }
                        }
                    }
                }

                // The boss is skipped on odd bossFlashing values, and this makes it flash.
                if (gameBoss.bossFlashing % 2 == 0)
                {
                    spriteBatch.Draw(bossLayer1, gameBoss.bossDrawPosition, null, gameBoss.primary, gameBoss.rotation, bossTileCentre, 1, SpriteEffects.None, 1);
                    spriteBatch.Draw(bossLayer2, gameBoss.bossDrawPosition, null, gameBoss.secondary, gameBoss.rotation, bossTileCentre, 1, SpriteEffects.None, 1);
                    spriteBatch.Draw(bossLayer3, gameBoss.bossDrawPosition, null, gameBoss.white, gameBoss.rotation, bossTileCentre, 1, SpriteEffects.None, 1);
                }

                if (level == 4)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        float rotation = animationLoopCounter / 20f + (float)(Math.PI * i / 4.0);
                        Vector2 xy = new Vector2(gameBoss.bossDrawPosition.X + (float)(Math.Sin(rotation) * 192) - 64, gameBoss.bossDrawPosition.Y);

                        // The rest of the orbit, where the cosine is zero or more, is drawn after
                        // the boss so those pairs appear in front.
                        if (Math.Cos(rotation) >= 0.0)
                        {
                            if (gameBoss.hits > 0 || gameBoss.bossFlashing % 2 == 0)
                            {
                                spriteBatch.Draw(staticTiles[16], xy, gameBoss.white);
                                spriteBatch.Draw(staticTiles[17], new Vector2(xy.X + 64f, xy.Y), gameBoss.white);
                            }
                        }
                    }
                }
                else if (gameBoss.hits > 0 && level != 4)
                {
                    // Spikes follow a 256-frame cycle. They are hidden below 122, shown every 4th
                    // frame from 122 to 161, every 2nd frame from 162 to 191, and every frame from
                    // 192 to 255.
                    if (gameBoss.animationLoopCounter % 256 >= 192 || (gameBoss.animationLoopCounter % 256 >= 162 && gameBoss.animationLoopCounter % 2 == 0) || (gameBoss.animationLoopCounter % 256 >= 122 && gameBoss.animationLoopCounter % 4 == 0))
                    {
                        spriteBatch.Draw(bossSpikes, gameBoss.bossDrawPosition, null, gameBoss.white, gameBoss.rotation, new Vector2(190, 185), 1, SpriteEffects.None, 1);
                    }
                }

                if (c.inBossArea)
                {
                    // The row of hit icons, 38 px apart, is centred on the screen. For example,
                    // with 3 hits and SW = 1280, the icons start at 640 - 57 - 1 = 582, then 620
                    // and 658.
                    int xPos = SW / 2 - gameBoss.totalHits * 19 - 1;
                    for (int i = 0; i < gameBoss.totalHits; i++)
                    {
                        // Icons below hits show as on. The icon at index hits blinks on odd
                        // bossFlashing values.
                        if (gameBoss.hits > i || (gameBoss.hits == i && gameBoss.bossFlashing % 2 == 1))
                        {
                            spriteBatch.Draw(soundOn, new Vector2(xPos, GraphicsDevice.Viewport.TitleSafeArea.Top + 42), null, gameBoss.white, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                        }
                        else
                        {
                            spriteBatch.Draw(soundOff, new Vector2(xPos, GraphicsDevice.Viewport.TitleSafeArea.Top + 42), null, gameBoss.white, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                        }

                        xPos += 38;
                    }
                }
            }
        }

        private void drawSnow()
        {
            for (int i = 0; i < snowFlakes.Length; i++)
            {
                // Each flake is drawn at its own position, colour and scale, with its origin at
                // scale * 4 in both axes.
                spriteBatch.Draw(snow, new Vector2(snowFlakes[i].X, snowFlakes[i].Y), null, snowFlakes[i].colour, 0, new Vector2(snowFlakes[i].scale * 4, snowFlakes[i].scale * 4), snowFlakes[i].scale, SpriteEffects.None, 0);
            }
        }



        /// <summary>
        /// Returns false if any step throws. A missing save file is not an error: the method
        /// returns true and leaves gameSaveData unchanged.
        /// </summary>
        private static Boolean loadGameData()
        {
            Boolean success = true;

            FileStream fs = null;
            StorageContainer container = null;

            try
            {
                container  = storageDevice.OpenContainer(storageContainerName);
                
                String filename = Path.Combine(container.Path, gameSaveDataFilename);

                if (File.Exists(filename))
                {
                    fs = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);

                    XmlSerializer serializer = new XmlSerializer(typeof(GameSaveData));
                    gameSaveData = (GameSaveData)serializer.Deserialize(fs);
                    
                    // Music volume is applied straight away from the loaded settings.
                    setMediaPlayerVolume();
                }
            }
            catch (Exception)
            {
                success = false;
            }
            finally
            {
                // The stream is closed and the container disposed whether or not loading
                // succeeded.
                if (fs != null)
                {
                    fs.Close();
                }
                if (container != null)
                {
                    container.Dispose();
                }
            }

            return success;
        }

        /// <summary>
        /// Writes gameSaveData as XML and returns false if any step throws.
        /// </summary>
        private static Boolean saveGameData()
        {
            Boolean success = true;

            FileStream fs = null;
            StorageContainer container = null;

            try
            {
                container = storageDevice.OpenContainer(storageContainerName);
                
                String filename = Path.Combine(container.Path, gameSaveDataFilename);

                // FileMode.Create replaces any existing save file rather than adding to it.
                fs = File.Open(filename, FileMode.Create);

                XmlSerializer serializer = new XmlSerializer(typeof(GameSaveData));
                serializer.Serialize(fs, gameSaveData);
            }
            catch (Exception)
            {
                success = false;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
                if (container != null)
                {
                    container.Dispose();
                }
            }

            return success;
        }



        /// <summary>
        /// Nothing is written here. A save is scheduled by setting saveOperation: 140 when the game
        /// should exit afterwards, 40 otherwise.
        /// </summary>
        private void performSave(Boolean andExitGame)
        {
            if (andExitGame)
            {
                // With saving disabled, an exit request exits at once, and a plain save request
                // does nothing.
                if (disableSaving)
                {
                    Exit();
                }
                else
                {
                    saveOperation = 140;
                }
            }
            else
            {
                if (!disableSaving)
                {
                    saveOperation = 40;
                }
            }
        }

        /// <summary>
        /// Inserts score into the ten-entry table, which is sorted from highest to lowest.
        /// </summary>
        private void checkHighScore()
        {
            int newIndex = 10;

            // The scan starts at the bottom and moves up while score beats the entry, so newIndex
            // ends at the insert position. For example, with 500 at index 8 and 300 at index 9, a
            // score of 400 gives index 9. Equal scores do not move up, because the test is
            // strictly greater than.
            for (int i = 9; i >= 0; i--)
            {
                if (score > gameSaveData.hsScores[i])
                {
                    newIndex--;
                }
                else
                {
                    break;
                }
            }

            if (newIndex < 10)
            {
                // Entries are shifted down from index 8, which drops the old last entry. When
                // newIndex is 9, nothing is shifted and entry 9 is overwritten.
                for (Int32 i = 8; i >= newIndex; i--)
                {
                    gameSaveData.hsNames[i + 1] = gameSaveData.hsNames[i];
                    gameSaveData.hsScores[i + 1] = gameSaveData.hsScores[i];
                    gameSaveData.hsDateTimes[i + 1] = gameSaveData.hsDateTimes[i];
                    gameSaveData.hsColours[i + 1] = gameSaveData.hsColours[i];
                }

                gameSaveData.hsScores[newIndex] = score;
                gameSaveData.hsDateTimes[newIndex] = System.DateTime.Now;
                gameSaveData.hsColours[newIndex] = gameSaveData.characterColourIndex;

                String gamertag = "";

                // The gamertag of the signed-in gamer on this controller is used as the name if
                // there is one.
                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    if (playerIndexToInt(Gamer.SignedInGamers[i].PlayerIndex) == thisPlayerIndex)
                    {
                        gamertag = Gamer.SignedInGamers[i].Gamertag;
                        break;
                    }
                }

                // With no gamertag, the player is asked for a name through the on-screen keyboard.
                // highScoreIndex tells the callback which slot to fill. Until the callback runs,
                // hsNames[newIndex] still holds the name that was shifted down.
                if (gamertag == "")
                {
                    highScoreIndex = newIndex;
                    String title = "You have achieved a high score!";
                    String description = "Please enter your name.";

                    switch (thisPlayerIndex)
                    {
                        case 0:
                            Guide.BeginShowKeyboardInput(PlayerIndex.One, title, description, "", setHighScoreName, null);
                            break;
                        case 1:
                            Guide.BeginShowKeyboardInput(PlayerIndex.Two, title, description, "", setHighScoreName, null);
                            break;
                        case 2:
                            Guide.BeginShowKeyboardInput(PlayerIndex.Three, title, description, "", setHighScoreName, null);
                            break;
                        case 3:
                            Guide.BeginShowKeyboardInput(PlayerIndex.Four, title, description, "", setHighScoreName, null);
                            break;
                    }
                }
                else
                {
                    gameSaveData.hsNames[newIndex] = gamertag;
                }
            }
        }

        /// <summary>
        /// PlayerIndex.One to Three map to 0 to 2, and any other value maps to 3.
        /// </summary>
        private static int playerIndexToInt(PlayerIndex p)
        {
            switch (p)
            {
                case PlayerIndex.One:
                    return 0;
                case PlayerIndex.Two:
                    return 1;
                case PlayerIndex.Three:
                    return 2;
                default:
                    return 3;
            }
        }

        private void setHighScoreName(IAsyncResult result)
        {
            String input = Guide.EndShowKeyboardInput(result);

            if (input != null)
            {
                // Padding with 20 spaces before taking 20 characters caps the name at 20
                // characters without failing on short input. Trim then removes the padding, so
                // "Sam" stays "Sam".
                gameSaveData.hsNames[highScoreIndex] = (input + "                    ").Substring(0, 20).Trim();
            }
            else
            {
                // A null result, which Guide returns when the input is cancelled, stores an empty
                // name.
                gameSaveData.hsNames[highScoreIndex] = "";
            }
        }

        private static void setMediaPlayerVolume()
        {
            // A music volume setting of 0 mutes playback, and other settings scale by tenths. For
            // example, 7 gives 0.7.
            MediaPlayer.IsMuted = gameSaveData.musicVolume == 0;
            MediaPlayer.Volume = gameSaveData.musicVolume / 10f;
        }

        private static String timeString(long time)
        {
            // Ticks of 100 ns divided by 100,000 give hundredths of a second. For example,
            // 37,234,500,000 ticks give 372,345, so hours = 1, minutes = 62 % 60 = 2, seconds =
            // 3723 % 60 = 3 and hundredths = 45, which formats as "01:02:03.45".
            time = time / 100000;
            int subsec = Convert.ToInt16(time % 100);
            int seconds = Convert.ToInt16((time / 100) % 60);
            int mins = Convert.ToInt16((time / 6000) % 60);
            int hours = Convert.ToInt16((time / 360000) % 24);
            // A day is 8,640,000 hundredths. Days are only written out when there is at least one,
            // with "day" for one and "days" for more.
            long days = time / 8640000;

            String daysDisp = "";

            if (days == 1)
            {
                daysDisp = "1 day ";
            }
            else if (days > 1)
            {
                daysDisp = days + " days ";
            }

            return daysDisp + hours.ToString("00") + ":" + mins.ToString("00") + ":" + seconds.ToString("00") + "." + subsec.ToString("00");
        }
    }
}
