/*
 * Turns raw gamepad and keyboard snapshots into game actions, animates moving platforms, draws the
 * status bar, and runs the end-of-level bonus sequence. Every input helper compares the static
 * current and previous snapshots (currentGP, previousGP, currentKB, previousKB), so a "single
 * press" is true only on the frame a control goes from up to down, and each gamepad check also
 * accepts a fixed keyboard key. The end of a level is timed in frames since c.characterLevelEnd.
 * calculateBonuses fills the bonus counters, updateEndOfLevel drains them into the score between
 * frames 200 and 300 and moves on at 650, and drawEndOfLevel fades its panels in and fades to
 * black from 550. Star pickups feed the same counters through collectStars.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace OnARoll
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        // Get whether one of the buttons being X is in a certain state for some player.
        private static bool stateX(bool singlePress, int playerIndex)
        {
            // True when X is held on pad playerIndex (with singlePress, only if it was up in the
            // previous snapshot), or when the X key qualifies; the keyboard half ignores
            // playerIndex, so a keyboard press is reported for every player index.
            return (currentGP[playerIndex].IsButtonDown(Buttons.X) && (!singlePress
                || previousGP[playerIndex].IsButtonDown(Buttons.X) == false)) || keyX(singlePress);
        }
        // Get whether the X key is in a certain state.
        // For customizing the keyboard controls...
        private static bool keyX(bool singlePress)
        {
            // With singlePress false this is simply "held"; with true it is a rising edge, so
            // holding X for three frames gives true, false, false.
            return (currentKB.IsKeyDown(Keys.X) && (!singlePress
                || previousKB.IsKeyDown(Keys.X) == false));
        }
        // Get whether one of the buttons being Y is in a certain state for some player.
        private static bool stateY(bool singlePress)
        {
            // Checks pads 0 to 3 in order and stops at the first match; the keyboard Y key is
            // tested inside each per-pad call, so a keyboard press alone makes this true.
            return stateY(singlePress, 0) || stateY(singlePress, 1) ||
                stateY(singlePress, 2) || stateY(singlePress, 3);
        }
        private static bool stateY(bool singlePress, int playerIndex)
        {
            // Same held/rising-edge rule as stateX, for the Y button on one pad, with the keyboard
            // Y key as an alternative.
            return (currentGP[playerIndex].IsButtonDown(Buttons.Y) && (!singlePress
                || previousGP[playerIndex].IsButtonDown(Buttons.Y) == false)) || keyY(singlePress);
        }
        // Get whether the Y key is in a certain state.
        // For customizing the keyboard controls...
        private static bool keyY(bool singlePress)
        {
            // Rising edge when singlePress is true, plain held state otherwise.
            return (currentKB.IsKeyDown(Keys.Y) && (!singlePress
                || previousKB.IsKeyDown(Keys.Y) == false));
        }
        // Get whether one of the buttons being Back is in a certain state for some player.
        private static bool stateBack(bool singlePress)
        {
            // Any of the four pads or the Escape key counts as Back.
            return stateBack(singlePress, 0) || stateBack(singlePress, 1) ||
                stateBack(singlePress, 2) || stateBack(singlePress, 3);
        }
        private static bool stateBack(bool singlePress, int playerIndex)
        {
            // Back on pad playerIndex, or the Escape key through keyBack, under the same
            // singlePress rule.
            return (currentGP[playerIndex].IsButtonDown(Buttons.Back) && (!singlePress
                || previousGP[playerIndex].IsButtonDown(Buttons.Back) == false)) || keyBack(singlePress);
        }
        // Get whether the Escape key is in a certain state.
        // For customizing the keyboard controls...
        private static bool keyBack(bool singlePress)
        {
            return (currentKB.IsKeyDown(Keys.Escape) && (!singlePress
                || previousKB.IsKeyDown(Keys.Escape) == false));
        }
        // Get whether one of the buttons being DPadUp is in a certain state for some player.
        private static bool stateDPadUp(bool singlePress, int playerIndex)
        {
            // DPad up on one pad, with the up-arrow key as the keyboard alternative.
            return (currentGP[playerIndex].IsButtonDown(Buttons.DPadUp) && (!singlePress
                || previousGP[playerIndex].IsButtonDown(Buttons.DPadUp) == false)) || keyUp(singlePress);
        }
        // Get whether the up-arrow key is in a certain state.
        // For customizing the keyboard controls...
        private static bool keyUp(bool singlePress)
        {
            // The up arrow is shared by stateDPadUp and stateLeftThumbstickUp, so movingUp can
            // test it twice; the OR makes the repeat harmless.
            return (currentKB.IsKeyDown(Keys.Up) && (!singlePress
                || previousKB.IsKeyDown(Keys.Up) == false));
        }
        // Get whether one of the buttons being DPadDown is in a certain state for some player.
        private static bool stateDPadDown(bool singlePress, int playerIndex)
        {
            // DPad down on one pad, with the down-arrow key as the keyboard alternative.
            return (currentGP[playerIndex].IsButtonDown(Buttons.DPadDown) && (!singlePress
                || previousGP[playerIndex].IsButtonDown(Buttons.DPadDown) == false)) || keyDown(singlePress);
        }
        // Get whether the down-arrow key is in a certain state.
        // For customizing the keyboard controls...
        private static bool keyDown(bool singlePress)
        {
            return (currentKB.IsKeyDown(Keys.Down) && (!singlePress
                || previousKB.IsKeyDown(Keys.Down) == false));
        }
        // Get whether one of the buttons being DPadLeft is in a certain state for some player.
        private static bool stateDPadLeft(bool singlePress, int playerIndex)
        {
            // DPad left on one pad, with the left-arrow key as the keyboard alternative.
            return (currentGP[playerIndex].IsButtonDown(Buttons.DPadLeft) && (!singlePress
                || previousGP[playerIndex].IsButtonDown(Buttons.DPadLeft) == false)) || keyLeft(singlePress);
        }
        // Get whether the left-arrow key is in a certain state.
        // For customizing the keyboard controls...
        private static bool keyLeft(bool singlePress)
        {
            return (currentKB.IsKeyDown(Keys.Left) && (!singlePress
                || previousKB.IsKeyDown(Keys.Left) == false));
        }
        // Get whether one of the buttons being DPadRight is in a certain state for some player.
        private static bool stateDPadRight(bool singlePress, int playerIndex)
        {
            // DPad right on one pad, with the right-arrow key as the keyboard alternative.
            return (currentGP[playerIndex].IsButtonDown(Buttons.DPadRight) && (!singlePress
                || previousGP[playerIndex].IsButtonDown(Buttons.DPadRight) == false)) || keyRight(singlePress);
        }
        // Get whether the right-arrow key is in a certain state.
        // For customizing the keyboard controls...
        private static bool keyRight(bool singlePress)
        {
            return (currentKB.IsKeyDown(Keys.Right) && (!singlePress
                || previousKB.IsKeyDown(Keys.Right) == false));
        }
        // Get whether one of the buttons being moving the left thumbstick up is in a certain state for some player.
        private static bool stateLeftThumbstickUp(bool singlePress, int playerIndex)
        {
            // XNA exposes thumbstick directions as virtual buttons, so the same edge test works on
            // the stick; the arrow key is the keyboard fallback here as it is for the DPad.
            return (currentGP[playerIndex].IsButtonDown(Buttons.LeftThumbstickUp) && (!singlePress
                || previousGP[playerIndex].IsButtonDown(Buttons.LeftThumbstickUp) == false)
                || keyUp(singlePress));
        }
        // Get whether one of the buttons being moving the left thumbstick down is in a certain state for some player.
        private static bool stateLeftThumbstickDown(bool singlePress, int playerIndex)
        {
            // Stick-down virtual button, or the down-arrow key.
            return (currentGP[playerIndex].IsButtonDown(Buttons.LeftThumbstickDown) && (!singlePress
                || previousGP[playerIndex].IsButtonDown(Buttons.LeftThumbstickDown) == false)
                || keyDown(singlePress));
        }
        // Get whether one of the buttons being moving the left thumbstick to the left is in a certain state for some player.
        private static bool stateLeftThumbstickLeft(bool singlePress, int playerIndex)
        {
            // Stick-left virtual button, or the left-arrow key.
            return (currentGP[playerIndex].IsButtonDown(Buttons.LeftThumbstickLeft) && (!singlePress
                || previousGP[playerIndex].IsButtonDown(Buttons.LeftThumbstickLeft) == false)
                || keyLeft(singlePress));
        }
        // Get whether one of the buttons being moving the left thumbstick to the right is in a certain state for some player.
        private static bool stateLeftThumbstickRight(bool singlePress, int playerIndex)
        {
            // Stick-right virtual button, or the right-arrow key.
            return (currentGP[playerIndex].IsButtonDown(Buttons.LeftThumbstickRight) && (!singlePress
                || previousGP[playerIndex].IsButtonDown(Buttons.LeftThumbstickRight) == false)
                || keyRight(singlePress));
        }
        // Get whether one of the buttons being Start is in a certain state for some player.
        private static bool stateStart(bool singlePress)
        {
            // Start on any pad 0 to 3, or the S key.
            return stateStart(singlePress, 0) || stateStart(singlePress, 1) ||
                stateStart(singlePress, 2) || stateStart(singlePress, 3);
        }
        private static bool stateStart(bool singlePress, int playerIndex)
        {
            // Start on one pad, or the S key through keyStart.
            return (currentGP[playerIndex].IsButtonDown(Buttons.Start) && (!singlePress
                || previousGP[playerIndex].IsButtonDown(Buttons.Start) == false)) || keyStart(singlePress);
        }
        // Get whether the S key is in a certain state.
        // For customizing the keyboard controls...
        private static bool keyStart(bool singlePress)
        {
            return (currentKB.IsKeyDown(Keys.S) && (!singlePress
                || previousKB.IsKeyDown(Keys.S) == false));
        }
        // Get whether one of the buttons being moving up, left, right, or down is in a certain state for some player.
        private static bool movingUp(bool singlePress)
        {
            // Up from any of the four players; for example, pad 2 pushing its stick up while the
            // other pads are idle makes this true.
            return movingUp(singlePress, 0) || movingUp(singlePress, 1)
                || movingUp(singlePress, 2) || movingUp(singlePress, 3);
        }
        private static bool movingUp(bool singlePress, int playerIndex)
        {
            // A player moves up by DPad, stick or up arrow; with singlePress each source is
            // edge-tested on its own, so moving from DPad to stick in one frame can count as a new
            // press.
            return stateDPadUp(singlePress, playerIndex) || stateLeftThumbstickUp(singlePress, playerIndex);
        }
        private static bool movingDown(bool singlePress)
        {
            return movingDown(singlePress, 0) || movingDown(singlePress, 1)
                || movingDown(singlePress, 2) || movingDown(singlePress, 3);
        }
        private static bool movingDown(bool singlePress, int playerIndex)
        {
            // Down by DPad, stick or down arrow for one player.
            return stateDPadDown(singlePress, playerIndex) || stateLeftThumbstickDown(singlePress, playerIndex);
        }
        private static bool movingLeft(bool singlePress)
        {
            return movingLeft(singlePress, 0) || movingLeft(singlePress, 1)
                || movingLeft(singlePress, 2) || movingLeft(singlePress, 3);
        }
        private static bool movingLeft(bool singlePress, int playerIndex)
        {
            // Left by DPad, stick or left arrow for one player.
            return stateDPadLeft(singlePress, playerIndex) || stateLeftThumbstickLeft(singlePress, playerIndex);
        }
        private static bool movingRight(bool singlePress)
        {
            return movingRight(singlePress, 0) || movingRight(singlePress, 1)
                || movingRight(singlePress, 2) || movingRight(singlePress, 3);
        }
        private static bool movingRight(bool singlePress, int playerIndex)
        {
            // Right by DPad, stick or right arrow for one player.
            return stateDPadRight(singlePress, playerIndex) || stateLeftThumbstickRight(singlePress, playerIndex);
        }
        
        /// <summary>
        /// Moves platform tiles within a 40-by-40 window around c.xPos and c.yPos, then rewrites
        /// character.fallThrough entries for codes 94 and 95. Both steps follow the same 192-frame
        /// cycle of animationLoopCounter, split into six 32-frame steps. Layer 2 of levelData holds
        /// a fixed marker code, and layer 0 gets that code copied up to 3 rows above the marker.
        /// </summary>
        private static void advanceMovingPlatforms()
        {
            // The upper bounds are exclusive, so the window runs from xPos-20 to xPos+19, clipped
            // to the level edges.
            for (int x = Math.Max(0, c.xPos - 20); x < Math.Min(c.xPos + 20, xSize); x++)
            {
                for (int y = Math.Max(0, c.yPos - 20); y < Math.Min(c.yPos + 20, ySize); y++)
                {
                    if (levelData[x, y, 2] == 94 || levelData[x, y, 2] == 96)
                    {
                        // Step index 0 to 5 within the 192-frame cycle; for example, a counter of
                        // 100 gives 100 % 192 = 100, then 100 / 32 = 3.
                        int totalOffsetUp = (animationLoopCounter % 192) / 32;
                        // Folds steps 0..5 into 3,2,1,0,1,2, a triangle wave, so the platform
                        // rises and falls one row per step; step 3 puts it on the marker row
                        // itself.
                        totalOffsetUp = Math.Abs(totalOffsetUp - 3);
                        for (int i = 0; i < 4; i++)
                        {
                            if (i == totalOffsetUp)
                            {
                                // Places the platform i rows toward smaller y from the marker,
                                // using the marker's own code as the tile.
                                levelData[x, y - i, 0] = levelData[x, y, 2];
                            }
                            else if (levelData[x, y - i, 0] == levelData[x, y, 2])
                            {
                                // Clears only cells that still hold this platform's code, so other
                                // tiles in the 4-cell column are left alone when the platform
                                // moves away.
                                levelData[x, y - i, 0] = 0;
                            }
                        }
                    }
                    else if (levelData[x, y, 2] == 95 || levelData[x, y, 2] == 97)
                    {
                        int totalOffsetUp = (animationLoopCounter % 192) / 32;
                        totalOffsetUp = Math.Abs(totalOffsetUp - 3);
                        // Reverses the phase to 0,1,2,3,2,1, so codes 95 and 97 are at the top of
                        // their range when 94 and 96 sit on the marker; at counter 100 these go to
                        // offset 3 while the others are at 0.
                        totalOffsetUp = 3 - totalOffsetUp;
                        for (int i = 0; i < 4; i++)
                        {
                            if (i == totalOffsetUp)
                            {
                                levelData[x, y - i, 0] = levelData[x, y, 2];
                            }
                            else if (levelData[x, y - i, 0] == levelData[x, y, 2])
                            {
                                levelData[x, y - i, 0] = 0;
                            }
                        }
                    }
                }
            }
            // About 0.7071, the cosine or sine of a quarter pi, which is where the curved segments
            // below begin or end.
            float inverseRootTwo = 1 / (float)Math.Sqrt(2);
            // Writes one value, chosen by the current 32-frame segment, into every row entry of
            // fallThrough for code 94; code 95 gets tileSize minus that value.
            for (int y = 0; y < tileSize; y++)
            {
                if (animationLoopCounter % 192 < 32)
                {
                    // Segment 0, frames 0..31: a cosine curve; at frame 0 it gives (-1 - 0.7071) *
                    // 128 + 278 ≈ 59.49, which rounds to 59.
                    character.fallThrough[94, y] = Convert.ToInt16((-Math.Cos(((animationLoopCounter % 192) / 128f) * Math.PI) - inverseRootTwo) * 64 * 2 + 278);
                }
                else if (animationLoopCounter % 192 < 64)
                {
                    // Segment 1, frames 32..63: linear, 2 per frame from 32; frame 40 gives 8 * 2
                    // + 32 = 48.
                    character.fallThrough[94, y] = Convert.ToInt16((((animationLoopCounter % 32)) * 2) + 32);
                }
                else if (animationLoopCounter % 192 < 96)
                {
                    // Segment 2, frames 64..95: a sine curve; at frame 64 sin(pi/4) cancels the
                    // 0.7071 and the value is 32.
                    character.fallThrough[94, y] = Convert.ToInt16((Math.Sin((((animationLoopCounter % 192) - 32) / 128f) * Math.PI) - inverseRootTwo) * 64 * 2 + 32);
                }
                else if (animationLoopCounter % 192 < 128)
                {
                    // Segment 3, frames 96..127: a cosine curve; at frame 96 it gives (1 - 0.7071)
                    // * 128 - 32 ≈ 5.49, which rounds to 5.
                    character.fallThrough[94, y] = Convert.ToInt16((Math.Cos((((animationLoopCounter % 192) - 96) / 128f) * Math.PI) - inverseRootTwo) * 64 * 2 - 32);
                }
                else if (animationLoopCounter % 192 < 160)
                {
                    // Segment 4, frames 128..159: linear, falling 2 per frame from 32 to -30.
                    character.fallThrough[94, y] = Convert.ToInt16(32 - ((animationLoopCounter % 32) * 2));
                }
                else
                {
                    // Segment 5, frames 160..191: a negated sine curve offset by 214.
                    character.fallThrough[94, y] = Convert.ToInt16((-Math.Sin((((animationLoopCounter % 192) - 128) / 128f) * Math.PI) - inverseRootTwo) * 64 * 2 + 214);
                }
                // Code 95 mirrors code 94 across the tile height; with the 48 from frame 40 it
                // becomes tileSize - 48.
                character.fallThrough[95, y] = Convert.ToInt16(tileSize - character.fallThrough[94, y]);
            }
        }
        
        /// <summary>
        /// Draws the top line (score, stars, timer) and the bottom-right lives icon and count.
        /// Everything fades out once the level has ended; nothing is drawn on level 17.
        /// </summary>
        private void drawStatusItems(GameTime gameTime)
        {
            if (level == 17)
            {
                return;
            }

            byte opacity = 255;
            // A characterLevelEnd of 0 means the level has not ended; after that, alpha drops 8
            // per frame, so 10 frames in it is 175 and from 32 frames it is clamped at 0.
            if (c.characterLevelEnd > 0)
            {
                opacity = Convert.ToByte(Math.Max(255 - ((animationLoopCounter - c.characterLevelEnd)
                    * 8), 0));
            }

            int minutes, seconds;
            // Before frameLevelStart the timer reads 0:00; the score line below is hidden for the
            // same frames.
            if (animationLoopCounter < frameLevelStart)
            {
                minutes = 0;
                seconds = 0;
            }
            else
            {
                long timeDifference;
                // A non-zero pauseTime freezes the clock at the moment of pausing instead of
                // reading live game time.
                if (pauseTime > 0)
                {
                    timeDifference = pauseTime - levelStartTime;
                }
                else
                {
                    timeDifference = gameTime.TotalGameTime.Ticks - levelStartTime;
                }
                // Ticks are 100 ns, 600,000,000 per minute; for example, 754,000,000 ticks is 75.4
                // s, giving minutes 1, and 75 % 60 gives seconds 15, shown as "1:15".
                minutes = (int)(timeDifference / 600000000);
                seconds = (int)(timeDifference / 10000000) % 60;
            }

            if (animationLoopCounter >= frameLevelStart)
            {
                // Score is zero-padded to six digits and stars to three, so 1234 points and 7
                // stars show as "001234" and "007".
                drawText("SCORE: " + score.ToString("000000") + "     STARS: " + displayStars.ToString("000") +
                    "      TIME: " + minutes + ":" + seconds.ToString("00"), 0, -999999,
                    GraphicsDevice.Viewport.TitleSafeArea.Top, new Color((byte)255, (byte)255, (byte)255, opacity),
                    new Color((byte)0, (byte)0, (byte)0, opacity), 1f, 0, false);
            }
            
            // The icon is anchored to the bottom of the title-safe area and drawn at half scale;
            // each sprite choice has its own vertical offset to line up with the count.
            int characterTop = GraphicsDevice.Viewport.TitleSafeArea.Bottom;
            // cheatCharacter 0 stacks three layers tinted primary, secondary and white from the
            // saved colour index; 1 and 2 each draw one untinted texture; any other value draws no
            // icon but still draws the lives count.
            if (cheatCharacter == 0)
            {
                Vector2 characterLocation = new Vector2(605, characterTop - 32);
                spriteBatch.Draw(characterLayer1, characterLocation, null, new Color(
                    characterPrimaryColours[gameSaveData.characterColourIndex].R,
                    characterPrimaryColours[gameSaveData.characterColourIndex].G,
                    characterPrimaryColours[gameSaveData.characterColourIndex].B, opacity),
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.Draw(characterLayer2, characterLocation, null, new Color(
                    characterSecondaryColours[gameSaveData.characterColourIndex].R,
                    characterSecondaryColours[gameSaveData.characterColourIndex].G,
                    characterSecondaryColours[gameSaveData.characterColourIndex].B, opacity),
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.Draw(characterLayer3, characterLocation, null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            }
            else if (cheatCharacter == 1)
            {
                Vector2 characterLocation = new Vector2(605, characterTop - 45);
                spriteBatch.Draw(joey, characterLocation, null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            }
            else if (cheatCharacter == 2)
            {
                Vector2 characterLocation = new Vector2(605, characterTop - 41);
                spriteBatch.Draw(sauber, characterLocation, null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            }
            // The lives count sits just right of the icon at x 642 and fades with the same
            // opacity.
            drawText("x" + lives, 0, 642, characterTop - 34, new Color(
                (byte)255, (byte)255, (byte)255, opacity), new Color(
                (byte)0, (byte)0, (byte)0, opacity), 1f, 0, false);
        }
        
        /// <summary>
        /// Advances the level-end tally by one frame. Bonuses are moved into the score a little at
        /// a time, and the tick sounds are driven by the same counters.
        /// </summary>
        private void updateEndOfLevel()
        {
            // All timing is in frames since the level ended. Tallying runs from frame 200 until
            // 300, anything left is flushed at 300, and the game moves on from frame 650.
            int frameOffset = animationLoopCounter - c.characterLevelEnd;
            if (frameOffset >= 200 && frameOffset < 300)
            {
                bool tallyingPointsFromThisLevel = false;
                // Each counter drains by an eighth of what is left, but at least 1 per frame, so
                // large amounts shrink quickly and small ones finish one at a time; for example,
                // 100 goes to 88, 77, 68 and so on.
                if (totalStars > 0)
                {
                    int bonusAmount = Math.Max((totalStars / 8), 1);
                    totalStars -= bonusAmount;
                    addToScore(bonusAmount);
                    tallyingPointsFromThisLevel = true;
                }
                if (stars > 0)
                {
                    int bonusAmount = Math.Max((stars / 8), 1);
                    stars -= bonusAmount;
                    addToScore(bonusAmount);
                    tallyingPointsFromThisLevel = true;
                }
                if (timeBonus > 0)
                {
                    int bonusAmount = Math.Max((timeBonus / 8), 1);
                    timeBonus -= bonusAmount;
                    addToScore(bonusAmount);
                    tallyingPointsFromThisLevel = true;
                }
                if (allStarsBonus > 0)
                {
                    int bonusAmount = Math.Max((allStarsBonus / 8), 1);
                    allStarsBonus -= bonusAmount;
                    addToScore(bonusAmount);
                    tallyingPointsFromThisLevel = true;
                }
                if (allEnemiesBonus > 0)
                {
                    int bonusAmount = Math.Max((allEnemiesBonus / 8), 1);
                    allEnemiesBonus -= bonusAmount;
                    addToScore(bonusAmount);
                    tallyingPointsFromThisLevel = true;
                }
                if (characterNotHitBonus > 0)
                {
                    int bonusAmount = Math.Max((characterNotHitBonus / 8), 1);
                    characterNotHitBonus -= bonusAmount;
                    addToScore(bonusAmount);
                    tallyingPointsFromThisLevel = true;
                }
                // Sound plays only on frames where something was drained, so once every counter is
                // empty the tally goes quiet.
                if (tallyingPointsFromThisLevel)
                {
                    // Checked after this frame's draining, so the closing sound plays once, on the
                    // frame the last counter reaches zero.
                    if (allStarsBonus == 0 && allEnemiesBonus == 0 && characterNotHitBonus == 0 &&
                        timeBonus == 0 && stars == 0 && totalStars == 0)
                    {
                        // The volume setting is divided by 10, so a setting of 10 plays at full
                        // volume 1.0.
                        levelEndBonusEndSound.Play(gameSaveData.soundEffectsVolume / 10f, 0, 0f);
                    }
                    else if (frameOffset % 8 == 0)
                    {
                        // While counting continues, a tick plays on every 8th frame rather than
                        // every frame.
                        levelEndBonusSound.Play(gameSaveData.soundEffectsVolume / 10f, 0, 0f);
                    }
                }
            }
            else if (frameOffset == 300)
            {
                // Anything still untallied at frame 300 is added in one step, so the score is
                // final even if the counters had not finished.
                addToScore(stars);
                // Only stars and timeBonus are flushed here; the other counters keep whatever they
                // hold.
                stars = 0;
                addToScore(timeBonus);
                timeBonus = 0;
            }
            else if (frameOffset >= 650)
            {
                // The comparison is >=, so the level still advances if the exact frame 650 is
                // skipped.
                nextLevel();
            }
        }
        
        /// <summary>
        /// Draws the level-complete screen over the level, with each part fading in on its own
        /// frame offset and a final fade to black.
        /// </summary>
        private void drawEndOfLevel()
        {
            int frameOffset = animationLoopCounter - c.characterLevelEnd;
            // The backdrop darkens by 4 alpha per frame and stops at 210 (reached at frame 53), so
            // the level stays faintly visible.
            spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color((byte)0, (byte)0, (byte)0, (byte)Math.Min(frameOffset * 4, 210)));
            // The title fades in at 4 per frame and is fully opaque from frame 64.
            byte opacity = Convert.ToByte(Math.Min(frameOffset * 4, 255));
            spriteBatch.Draw(levelIntroOval, new Vector2(800, 10), new Color(
                (byte)0, (byte)91, (byte)183, opacity));
            drawText("LEVEL COMPLETED", 2, -999999, 149, new Color((byte)128, (byte)192, (byte)255, opacity), new Color(
                (byte)0, (byte)0, (byte)64, opacity), 1f, 0, true);

            // Total Stars
            opacity = Convert.ToByte(Math.Max(Math.Min(((frameOffset - 40) * 4), 255), 0));
            // The following lines each start 20 frames after the one before (40, 60, 80, 100, 120)
            // and take 64 frames to reach full alpha; at frame 50 this line has alpha 40 and the
            // next is still 0.
            drawText("TOTAL STARS COLLECTED: " + totalStars, 1, -999999, 309, new Color(
                (byte)255, (byte)255, (byte)255, opacity), new Color(
                (byte)0, (byte)0, (byte)0, opacity), 1f, 0, true);

            // Remaining Stars
            opacity = Convert.ToByte(Math.Max(Math.Min(((frameOffset - 60) * 4), 255), 0));
            // Shows stars as it drains, so the number counts down live during updateEndOfLevel's
            // tally.
            drawText("STARS REMAINING: " + stars, 1, -999999, 369, new Color(
                (byte)255, (byte)255, (byte)255, opacity), new Color(
                (byte)0, (byte)0, (byte)0, opacity), 1f, 0, true);

            // Time Bonus
            opacity = Convert.ToByte(Math.Max(Math.Min(((frameOffset - 80) * 4), 255), 0));
            // Also counts down live during the tally.
            drawText("TIME BONUS: " + timeBonus, 1, -999999, 429, new Color(
                (byte)255, (byte)255, (byte)255, opacity), new Color(
                (byte)0, (byte)0, (byte)0, opacity), 1f, 0, true);

            // All Stars Bonus
            int top = 513;
            // The three bonus icons and their values share one opacity starting at frame 100.
            opacity = Convert.ToByte(Math.Max(Math.Min(((frameOffset - 100) * 4), 255), 0));
            // Seven static tiles, 10 px apart, each in its own staticTileColours tint, form the
            // all-stars icon; the loop reads indices 0 to 6 of both arrays.
            for (int i = 0; i < 7; i++)
            {
                spriteBatch.Draw(staticTiles[i], new Vector2(SW / 2 + i * 10 - 409,
                    top), new Rectangle(0, 0, tileSize, tileSize), new Color(
                    staticTileColours[i].R, staticTileColours[i].G,
                    staticTileColours[i].B, opacity), 0f, character.characterCentre,
                    1f, SpriteEffects.None, 0f);
            }
            drawText(allStarsBonus.ToString(), 1, SW / 2 - 249, top, new Color(
                (byte)255, (byte)255, (byte)255, opacity), new Color(
                (byte)0, (byte)0, (byte)0, opacity), 1f, 0, true);

            // All Enemies Bonus
            for (int i = 0; i < 7; i++)
            {
                // Seven enemy figures built like the character: layer 1 tinted, layer 2 in the
                // oppositeColour of that tint, and layer 3 white.
                Vector2 enemyLocation = new Vector2(SW / 2 + i * 10 - 60, top);
                Color enemyColour = new Color(staticTileColours[i].R, staticTileColours[i].G,
                    staticTileColours[i].B, opacity);
                spriteBatch.Draw(characterLayer1, enemyLocation, null, enemyColour,
                    0, character.characterCentre, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(enemyLayer2, enemyLocation, null, oppositeColour(
                    enemyColour),
                    0, character.characterCentre, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(characterLayer3, enemyLocation, null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    0, character.characterCentre, 1f, SpriteEffects.None, 0);
            }
            drawText(allEnemiesBonus.ToString(), 1, SW / 2 + 101, top, new Color(
                (byte)255, (byte)255, (byte)255, opacity), new Color(
                (byte)0, (byte)0, (byte)0, opacity), 1f, 0, true);

            // Character Not Hit Bonus
            Vector2 characterLocation2 = new Vector2(SW / 2 + 291, top);
            // The not-hit icon uses the same cheatCharacter choice as the status bar, but at full
            // scale around its centre.
            Color characterColour = new Color(characterPrimaryColours[gameSaveData.characterColourIndex].R,
                characterPrimaryColours[gameSaveData.characterColourIndex].G,
                characterPrimaryColours[gameSaveData.characterColourIndex].B, opacity);
            if (cheatCharacter == 0)
            {
                spriteBatch.Draw(characterLayer1, characterLocation2, null, characterColour,
                    0, character.characterCentre, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(characterLayer2, characterLocation2, null, new Color(
                    characterSecondaryColours[gameSaveData.characterColourIndex].R,
                    characterSecondaryColours[gameSaveData.characterColourIndex].G,
                    characterSecondaryColours[gameSaveData.characterColourIndex].B, opacity),
                    0, character.characterCentre, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(characterLayer3, characterLocation2, null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    0, character.characterCentre, 1f, SpriteEffects.None, 0);
            }
            else if (cheatCharacter == 1)
            {
                // This texture uses its own origin height (43) instead of characterCentre to sit
                // on the same line.
                spriteBatch.Draw(joey, characterLocation2, null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    0, new Vector2(tileSize / 2, 43),
                    1f, SpriteEffects.None, 0);
            }
            else if (cheatCharacter == 2)
            {
                // This texture uses its own origin height (39) instead of characterCentre to sit
                // on the same line.
                spriteBatch.Draw(sauber, characterLocation2, null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    0, new Vector2(tileSize / 2, 39),
                    1f, SpriteEffects.None, 0);
            }
            // Seven sparkles are drawn at fixed offsets and fixed rotations in radians around the
            // not-hit icon.
            spriteBatch.Draw(sparkle, new Vector2(characterLocation2.X - 10, characterLocation2.Y + 20), null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    2f, character.characterCentre,
                    1f, SpriteEffects.None, 0);
            spriteBatch.Draw(sparkle, new Vector2(characterLocation2.X - 22, characterLocation2.Y + 30), null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    -1f, character.characterCentre,
                    1f, SpriteEffects.None, 0);
            spriteBatch.Draw(sparkle, new Vector2(characterLocation2.X + 13, characterLocation2.Y - 18), null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    2.8f, character.characterCentre,
                    1f, SpriteEffects.None, 0);
            spriteBatch.Draw(sparkle, new Vector2(characterLocation2.X - 19, characterLocation2.Y - 24), null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    -2.2f, character.characterCentre,
                    1f, SpriteEffects.None, 0);
            spriteBatch.Draw(sparkle, new Vector2(characterLocation2.X + 39, characterLocation2.Y + 4), null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    3f, character.characterCentre,
                    1f, SpriteEffects.None, 0);
            spriteBatch.Draw(sparkle, new Vector2(characterLocation2.X + 23, characterLocation2.Y + 25), null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    -0.5f, character.characterCentre,
                    1f, SpriteEffects.None, 0);
            spriteBatch.Draw(sparkle, new Vector2(characterLocation2.X - 14, characterLocation2.Y - 2), null, new Color(
                    (byte)255, (byte)255, (byte)255, opacity),
                    -0.5f, character.characterCentre,
                    1f, SpriteEffects.None, 0);
            drawText(characterNotHitBonus.ToString(), 1, SW / 2 + 391, top, new Color(
                (byte)255, (byte)255, (byte)255, opacity), new Color(
                (byte)0, (byte)0, (byte)0, opacity), 1f, 0, true);

            // Score
            opacity = Convert.ToByte(Math.Max(Math.Min(((frameOffset - 120) * 4), 255), 0));
            // The score updates live as the bonuses drain into it.
            drawText("SCORE: " + score.ToString("000000"), 1, -999999, 599, new Color((byte)128, (byte)192, (byte)255, opacity), new Color(
                (byte)0, (byte)0, (byte)64, opacity), 1f, 0, true);
            // From frame 550 the screen fades to black at 3 alpha per frame and is opaque by frame
            // 635, before updateEndOfLevel calls nextLevel at 650.
            if (frameOffset >= 550)
            {
                spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color((byte)0, (byte)0, (byte)0, (byte)Math.Min((frameOffset - 550) * 3, 255)));
            }
        }
        
        /// <summary>
        /// Sets the four bonus counters that updateEndOfLevel later drains. The time bonus uses
        /// whole seconds s = (levelEndTime - levelStartTime) / 10,000,000 and r = max(0, 600 - s),
        /// then (int)((1 - cos(r / 1200 * pi)) * 100) * 10. At s = 0 that is 1000, at s = 300 it is
        /// (int)29.29 * 10 = 290, and at 600 seconds or more it is 0.
        /// </summary>
        private static void calculateBonuses()
        {
            // Get the time bonus.
            timeBonus = (int)((1 - Math.Cos((float)(Math.Max(0f, 600f - (levelEndTime - levelStartTime) / 10000000)
                / 1200f * Math.PI))) * 100) * 10;
            // Awarded in full unless some enemy is still in use and not invincible; invincible
            // enemies never cancel it.
            allEnemiesBonus = pointsForLevelEndBonuses;
            for (int i = 0; i < enemies.Length; i++)
            {
                if (enemies[i].inUse && !enemies[i].enemyInvincible)
                {
                    allEnemiesBonus = 0;
                    break;
                }
            }
            // Any layer-0 tile with code 249 or above cancels the bonus. The break leaves only the
            // inner loop, so scanning goes on, but the bonus stays 0.
            allStarsBonus = pointsForLevelEndBonuses;
            for (int x = 0; x < xSize; x++)
            {
                for (int y = 0; y < ySize; y++)
                {
                    if (levelData[x, y, 0] >= 249)
                    {
                        allStarsBonus = 0;
                        break;
                    }
                }
            }
            // Getting hit even once during the level cancels this bonus entirely.
            if (characterHitOnce)
            {
                characterNotHitBonus = 0;
            }
            else
            {
                characterNotHitBonus = pointsForLevelEndBonuses;
            }
        }

        /// <summary>
        /// Adds picked-up stars to the per-level count that is drained at level end, to the running
        /// totals and to the saved count. It then spawns a rising number in the character's primary
        /// colour and plays a sound whose pan depends on the amount.
        /// </summary>
        public static void collectStars(int starsToCollect, int xPos, int yPos)
        {
            // For the end of level bonus.
            stars += starsToCollect;
            // totalStars is also drained into the score by updateEndOfLevel, alongside stars.
            totalStars += starsToCollect;
            statsStars += starsToCollect;
            gameSaveData.starsCollected += starsToCollect;
            newRisingItem(xPos, yPos, starsToCollect, characterPrimaryColours[gameSaveData.characterColourIndex]);
            float pan;
            // The amounts 1, 2, 5, 10, 20 and 50 pan from -0.5 toward the right in steps of about
            // 1/6; any other amount pans fully to 0.5, so picking up 20 plays at 0.167.
            switch (starsToCollect)
            {
                case 1:
                    pan = -0.5f;
                    break;
                case 2:
                    pan = -0.333f;
                    break;
                case 5:
                    pan = -0.167f;
                    break;
                case 10:
                    pan = 0;
                    break;
                case 20:
                    pan = 0.167f;
                    break;
                case 50:
                    pan = 0.333f;
                    break;
                default:
                    pan = 0.5f;
                    break;
            }
            starSound.Play(gameSaveData.soundEffectsVolume / 10f, pan, 0f);
        }
        
        private void updateLoseLife()
        {
            // Frames since c.characterLoseLife. The equality test fires loseLife once, on frame
            // 260, provided this runs on that exact frame.
            int frameOffset = animationLoopCounter - c.characterLoseLife;
            if (frameOffset == 260)
            {
                loseLife();
            }
        }
    }
}
