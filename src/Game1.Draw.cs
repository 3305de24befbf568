/*
 * Draws one frame for whichever screen the game is on, all inside a single sprite batch that opens
 * at the top and closes at the bottom. When no save is running and loadStorage is 6 or more, the
 * title and options states first get the title backdrop, a fading overlay and the spinning logo
 * with two figures, so later branches draw over them. One else-if chain then draws at most one
 * screen. It checks storage errors and the wait message by loadStorage first, then the save flash,
 * then the checkpoint banner, then the screen for gameState. The fades are computed from
 * animationLoopCounter or from countdown fields and turned into alpha bytes. The dimmingValue set
 * by the title block carries over into the alpha of the title menu text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace OnARoll
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        protected override void Draw(GameTime gameTime)
        {
            // Clearing to black gives a plain black backdrop to the error and wait screens for
            // loadStorage 2, 3, 4 and other values below 6, because the title block skips them.
            GraphicsDevice.Clear(Color.Black);

            //Draws the menu
            // The colours give straight (not premultiplied) alpha, as XNA 3.1 blended them.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            //Draws the game's title screen if it is not performing another task
            byte dimmingValue = 0;
            // The title layer is skipped during a save and while loadStorage is below 6, so
            // neither the storage prompts nor the save flash are ever drawn over the logo.
            if (saveOperation == 0 && loadStorage >= 6)
            {
                if (gameState == 0 || gameState == 3)
                {
                    // A local copy lets the options screen pin the animation without changing the
                    // shared counter that other branches read.
                    int animationCounter = animationLoopCounter;
                    // On the options screen the title animation is held at counter 100 instead of
                    // following animationLoopCounter.
                    if (gameState == 3) animationCounter = 100;
                    spriteBatch.Draw(titleScreen, Vector2.Zero, Color.White);

                    //The dimming effect on the title screen which has a delay before it begins
                    dimmingValue = Convert.ToByte(255 - (Math.Min(Math.Max(animationCounter - 75, 0), 25) * 10.20));
                    // dimmingValue comes from the line above. It is 255 up to counter 75, then
                    // drops by 10.2 per step to 0 at counter 100, so counter 85 gives 255 - 102 =
                    // 153. This black overlay fades the backdrop in, and the same byte later sets
                    // the title menu text alpha as 255 - dimmingValue.
                    spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color(0, 0, 0, (int)dimmingValue));

                    //Draws the logo, character and top-left/top-right bosses
                    if (animationCounter >= 50 && animationCounter <= 1000050)
                    {
                        //This gives the effect of the symbol spinning round once and finishing square
                        float logoRotation = (float)(Math.Min(animationCounter - 50, 50) / (25 / Math.PI));
                        //This gives the effect of the symbol growing large then shrinking down to its final size
                        float logoSize = (float)(Math.Sin(Math.Min(animationCounter * 2 - 100, 100) * Math.PI / 133.333333) + (1.0 - Math.Sqrt(2) / 2));
                        // Rotation and scaling pivot on this origin, so both figures spin and grow
                        // in place.
                        Vector2 bossCentre = new Vector2(128, 128);
                        // Starts unflipped; the second loop pass sets FlipHorizontally and it
                        // stays set for the rest of that pass.
                        SpriteEffects bossEffects = 0;
                        for (int i = 0; i <= 1; i++)
                        {
                            // i = 0 places a figure at x = 215 and i = 1 places one at x = 1065,
                            // both at y = 300.
                            Vector2 bossCoords = new Vector2(215 + i * 850, 300);
                            if (i == 1) bossEffects = SpriteEffects.FlipHorizontally;
                            // logoRotation goes into the rotation argument and logoSize into the
                            // scale argument. Rotation is min(counter-50, 50)/(25/π), which
                            // reaches 2π at counter 100, one full turn ending square. Scale is
                            // sin(min(2·counter-100, 100)·π/133.33) + (1 - √2/2). It peaks near
                            // 1.29 at counter ~83 and settles at 0.707 + 0.293 = 1.0 from counter
                            // 100.
                            spriteBatch.Draw(bossLayer1, bossCoords, null, characterPrimaryColours[gameSaveData.characterColourIndex], logoRotation, bossCentre, logoSize, 0, 0f);
                            // The layers stack in call order: the first is tinted with the chosen
                            // primary colour, this one with the secondary colour, and the last is
                            // left untinted. They share rotation, origin and scale, so they stay
                            // aligned while spinning.
                            spriteBatch.Draw(characterLayer2Large, bossCoords, null, characterSecondaryColours[gameSaveData.characterColourIndex], logoRotation, bossCentre, logoSize, bossEffects, 0f);
                            spriteBatch.Draw(bossLayer3, bossCoords, null, Color.White, logoRotation, bossCentre, logoSize, bossEffects, 0f);
                        }
                        //Draws the game logo which spins in while growing and shrinking
                        spriteBatch.Draw(gameLogo, new Vector2(SW / 2, 237), null, Color.White, logoRotation * 2, new Vector2(227, 205), (float)Math.Pow(logoSize, 4), 0, 0f);
                    }
                }
            }
            //Draws an error/message screen if required
            if (loadStorage == -1)
            {
                //Trial mode informing the player that this is the end of the trial
                spriteBatch.Draw(titleScreen, Vector2.Zero, Color.White);
                // Alpha 225 darkens the title backdrop heavily so the block of text reads over it.
                spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color(0, 0, 0, 225));
                drawText("END OF TRIAL", 1, -999999, 133, Color.White, Color.Black, 1f, 0f, false);
                drawText("The trial version of \"On a Roll\" only allows you to play the first level.", 0, -999999, 193, Color.White, Color.Black, 1f, 0f, false);
                drawText("Press A to return to the title screen", 0, -999999, 253, buttonAColour, Color.Black, 1f, 0f, false);
                drawText("Press B to exit the game", 0, -999999, 283, buttonBColour, Color.Black, 1f, 0f, false);
                drawText("Press X to purchase the full game (and continue from level 2)", 0, -999999, 313, buttonXColour, Color.Black, 1f, 0f, false);
                drawText("The full version of \"On a Roll\" includes...", 0, -999999, 373, Color.White, Color.Black, 1f, 0f, false);
                drawText("Hours of gameplay in 12 huge, challenging levels across 4 themes", 0, -999999, 433, Color.White, Color.Black, 1f, 0f, false);
                drawText("4 increasingly-difficult bosses to defeat", 0, -999999, 463, Color.White, Color.Black, 1f, 0f, false);
                drawText("6 unique enemy types and plently more avoidable nasties", 0, -999999, 493, Color.White, Color.Black, 1f, 0f, false);
                drawText("6 full music tracks and loads more graphics", 0, -999999, 523, Color.White, Color.Black, 1f, 0f, false);
                // The purchase prompt below shows while useLiveController % 50 is 12 or more,
                // which is 38 of every 50 values, so it blinks. Its alpha is 255 - dimmingValue,
                // and dimmingValue is still 0 here because the title block needs loadStorage >= 6,
                // so the prompt is fully opaque.
                drawText("Tons of hidden extras!", 0, -999999, 553, Color.White, Color.Black, 1f, 0f, false);

                //Shows a prompt on how to buy the game
                if (useLiveController % 50 >= 12) drawText("Please use a controller signed into XBox Live to buy the game!", 0, -999999, 583, new Color((byte)255, (byte)0, (byte)0, (byte)(255 - dimmingValue)), new Color((byte)0, (byte)0, (byte)0, (byte)(255 - dimmingValue)), 1f, 0f, false);
            }
            else if (loadStorage == 2)
            {
                //Failure to pick a storage device
                drawText("FAILED TO SELECT A STORAGE DEVICE", 1, -999999, 190, Color.White, Color.Black, 1f, 0f, false);
                // Lines are spaced 30 pixels apart within a group and 60 pixels between groups,
                // the same spacing the other message screens in this chain use.
                drawText("There was a problem selecting a storage device to save the game data.", 0, -999999, 250, Color.White, Color.Black, 1f, 0f, false);
                drawText("Press A to try selecting the storage device again", 0, -999999, 310, buttonAColour, Color.Black, 1f, 0f, false);
                drawText("Press B to play the game without saving data", 0, -999999, 340, buttonBColour, Color.Black, 1f, 0f, false);
                drawText("Press X to exit the game", 0, -999999, 370, buttonXColour, Color.Black, 1f, 0f, false);
                drawText("IF YOU PRESS B:", 0, -999999, 430, buttonBColour, Color.Black, 1f, 0f, false);
                drawText("You can still play without saving, but checkpoints, options and", 0, -999999, 460, Color.White, Color.Black, 1f, 0f, false);
                drawText("high scores will not be recorded.", 0, -999999, 490, Color.White, Color.Black, 1f, 0f, false);
            }
            else if (loadStorage == 3)
            {
                //Failure to load the game save data from disk
                drawText("FAILED TO LOAD GAME DATA", 1, -999999, 85, Color.White, Color.Black, 1f, 0f, false);
                // This block runs from y = 85 to y = 595, higher up than the other error screens,
                // to fit four choices and two warnings.
                drawText("There was a problem loading the game data.", 0, -999999, 145, Color.White, Color.Black, 1f, 0f, false);
                drawText("This could occur if you removed the storage device after selecting", 0, -999999, 175, Color.White, Color.Black, 1f, 0f, false);
                drawText("it, or the data has somehow become corrupted.", 0, -999999, 205, Color.White, Color.Black, 1f, 0f, false);
                drawText("Press A to reselect a storage device and try loading the data again", 0, -999999, 265, buttonAColour, Color.Black, 1f, 0f, false);
                drawText("Press B to play the game without saving data", 0, -999999, 295, buttonBColour, Color.Black, 1f, 0f, false);
                drawText("Press X to reset the save file if it is corrupted", 0, -999999, 325, buttonXColour, Color.Black, 1f, 0f, false);
                drawText("Press Y to exit the game", 0, -999999, 355, buttonYColour, Color.Black, 1f, 0f, false);
                drawText("IF YOU PRESS B:", 0, -999999, 415, buttonBColour, Color.Black, 1f, 0f, false);
                drawText("You can still play without saving, but checkpoints, options and", 0, -999999, 445, Color.White, Color.Black, 1f, 0f, false);
                drawText("high scores will not be recorded.", 0, -999999, 475, Color.White, Color.Black, 1f, 0f, false);
                drawText("IF YOU PRESS X:", 0, -999999, 535, buttonXColour, Color.Black, 1f, 0f, false);
                drawText("You will lose all high scores, options and checkpoints.", 0, -999999, 565, Color.White, Color.Black, 1f, 0f, false);
                drawText("This should be a last resort!", 0, -999999, 595, Color.White, Color.Black, 1f, 0f, false);
            }
            else if (loadStorage == 4)
            {
                //Failure to save to the disk drive
                int yLoc;
                // saveOperation 101 gives a shorter message with only A and B, so it starts lower
                // at 250. Otherwise the longer list starts at 175. Every line below is placed
                // relative to yLoc. The save flash further down needs loadStorage >= 6, so here
                // saveOperation only picks the layout.
                if (saveOperation == 101) yLoc = 250; else yLoc = 175;
                drawText("FAILED TO SAVE GAME DATA", 1, -999999, yLoc, Color.White, Color.Black, 1f, 0f, false);
                drawText("There was a problem saving the game data.", 0, -999999, yLoc + 60, Color.White, Color.Black, 1f, 0f, false);
                drawText("This could occur if you removed a storage device.", 0, -999999, yLoc + 90, Color.White, Color.Black, 1f, 0f, false);
                drawText("Press A to try saving again", 0, -999999, yLoc + 150, buttonAColour, Color.Black, 1f, 0f, false);
                if (saveOperation == 101)
                {
                    drawText("Press B to exit game without saving (you have selected to exit anyway)", 0, -999999, yLoc + 180, buttonBColour, Color.Black, 1f, 0f, false);
                }
                else
                {
                    drawText("Press B to turn off saving and continue the game", 0, -999999, yLoc + 180, buttonBColour, Color.Black, 1f, 0f, false);
                    drawText("Press X to exit the game", 0, -999999, yLoc + 210, buttonXColour, Color.Black, 1f, 0f, false);
                    drawText("IF YOU PRESS B:", 0, -999999, yLoc + 270, buttonBColour, Color.Black, 1f, 0f, false);
                    drawText("You can still play without saving, but checkpoints, options and", 0, -999999, yLoc + 300, Color.White, Color.Black, 1f, 0f, false);
                    drawText("high scores will not be recorded.", 0, -999999, yLoc + 330, Color.White, Color.Black, 1f, 0f, false);
                }
            }
            else if (loadStorage < 6)
            {
                //Display wait message if storage device is loading/saving
                drawText("Please Wait...", 1, -999999, 300, Color.White, Color.Black, 1f, 0f, false);
            }
            else if (saveOperation > 0)
            {
                //Flashing save message
                if (saveOperation % 100 > 21)
                {
                    // The phase is saveOperation % 100. Above 21 the text fades out
                    // at (40 - phase)·14, so 22 gives 252 and 40 gives 0. Convert.ToByte throws
                    // OverflowException outside 0..255, so the phase must stay at 40 or below
                    // here.
                    dimmingValue = Convert.ToByte((40 - saveOperation % 100) * 14);
                }
                else if (saveOperation % 100 < 20)
                {
                    // This is the fade-in half: phase 1 gives 0 and phase 19 gives 252, while
                    // phases 20 and 21 fall through to a full 255. Phase 0, as with saveOperation
                    // 100, would give -14 and Convert.ToByte would throw, so the phase must be at
                    // least 1 when this runs.
                    dimmingValue = Convert.ToByte((saveOperation % 100 - 1) * 14);
                }
                else
                {
                    dimmingValue = 255;
                }
                // Both lines use the same alpha, so the headline and the warning pulse together.
                drawText("SAVING...", 2, -999999, 250, new Color(255, 255, 255, (int)dimmingValue), Color.Black, 1f, 0f, false);
                drawText("Please do not turn off your console!", 1, -999999, 400, new Color(128, 192, 255, (int)dimmingValue), Color.Black, 1f, 0f, false);
            }
            else if (checkpointReached > 0)
            {
                //Display the text to say a checkpoint has been reached
                if (checkpointReached < 150) dimmingValue = Convert.ToByte(Math.Min(checkpointReached * 10, 255));
                else dimmingValue = Convert.ToByte(Math.Min((300 - checkpointReached) * 10, 255));
                // The checkpoint banner fades in as checkpointReached counts down from 300, and
                // fades out as it nears 0.
                Color greyScale = new Color(255, 255, 255, (int)dimmingValue);
                //Two lines of blue tiles run across the screen
                for (int i = -64; i < SW + tileSize; i = i + 128)
                {
                    // Strips are placed every 128 pixels from x = -64 until x reaches SW +
                    // tileSize. The top row, at y = 81, is shifted right by tileSize relative to
                    // the bottom row at y = SH - 285. The source rectangle takes a slice of
                    // staticTiles[14] that is tileSize wide and 166 pixels tall.
                    spriteBatch.Draw(staticTiles[14], new Vector2(i + tileSize, 81), new Rectangle(0, 0, tileSize, 166), greyScale, 0f, Vector2.Zero, 1.0f, 0, 0f);
                    spriteBatch.Draw(staticTiles[14], new Vector2(i, SH - 285), new Rectangle(0, 0, tileSize, 166), greyScale, 0f, Vector2.Zero, 1.0f, 0, 0f);
                }
                // dimmingValue was set above. Below 150 it is checkpointReached * 10 capped at
                // 255, so 10 gives 100 and 26 or more gives 255. From 150 it is (300 -
                // checkpointReached) * 10, so 300 gives 0 and 290 gives 100.
                drawText("CHECKPOINT REACHED", 1, -999999, 279, new Color(128, 192, 255, (int)dimmingValue), Color.Black, 1f, 0f, false);
                // levelNames is indexed by gameProgress - 1, so gameProgress must be at least 1
                // and within the array whenever this banner is shown.
                drawText(levelNames[gameSaveData.gameProgress - 1] + " COMPLETED!", 1, -999999, 379, greyScale, Color.Black, 1f, 0f, false);
            }
            else if (gameState == -1)
            {
                //In-game fading between levels/when game loaded
                spriteBatch.Draw(companyLogo, Vector2.Zero, Color.White);
                // Below counter 0 the overlay is solid black and hides the logo completely.
                if (animationLoopCounter < 0)
                {
                    dimmingValue = 255;
                }
                else if (animationLoopCounter < 100)
                {
                    // From 0 to 99 the overlay lightens by 2.5 per step: 0 gives 255, 40 gives 155
                    // and 99 gives about 8.
                    dimmingValue = Convert.ToByte(255 - (animationLoopCounter * 2.5));
                }
                else if (animationLoopCounter > 350)
                {
                    // After 350 it darkens by 5 per step, so 351 gives 5 and 401 gives 255. Past
                    // 401 the product exceeds 255 and Convert.ToByte throws, so this state must
                    // have ended by then.
                    dimmingValue = Convert.ToByte((animationLoopCounter - 350) * 5);
                }
                else
                {
                    // Between counters 100 and 350 the logo is fully visible.
                    dimmingValue = 0;
                }
                spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color(0, 0, 0, (int)dimmingValue));
            }
            else if (gameState == 0)
            {
                //Draws text to enter
                byte screenDimming;
                // Counters up to 1000050 show the title menu and the high scores, and higher
                // counters draw the help screen instead. The title block's logo stops at the same
                // limit.
                if (animationLoopCounter <= 1000050)
                {
                    //Dims the title screen while the high scores are shown
                    if (animationLoopCounter < 675)
                    {
                        // Before 675 the overlay ramps from 0 at counter 575 up to its cap of 220
                        // at counter 630, as the high score table arrives.
                        screenDimming = Convert.ToByte(Math.Max(Math.Min((animationLoopCounter - 575) * 4, 220), 0));
                    }
                    else if (animationLoopCounter < 1000000)
                    {
                        // From 675 it stays at 220 until counter 1145, then falls to 0 at 1200 as
                        // the table leaves. Counters of 1000000 and above take the next branch.
                        screenDimming = Convert.ToByte(Math.Max(Math.Min((1200 - animationLoopCounter) * 4, 220), 0));
                    }
                    else
                    {
                        screenDimming = 0;
                    }
                    spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color(0, 0, 0, (int)screenDimming));
                    // Menu text alpha is 255 - dimmingValue, taken from the title overlay, so the
                    // text fades in with the backdrop: 0 at counter 75 and 255 from counter 100.
                    // The border fades the same way.
                    drawText("Press START to Play", 1, -999999, 440, new Color((byte)255, (byte)255, (byte)255, (byte)(255 - dimmingValue)), new Color((byte)0, (byte)0, (byte)0, (byte)(255 - dimmingValue)), 1f, 0f, false);
                    drawText("Press A for Options", 0, -999999, 496, new Color(buttonAColour.R, buttonAColour.G, buttonAColour.B, (byte)(255 - dimmingValue)), new Color((byte)0, (byte)0, (byte)0, (byte)(255 - dimmingValue)), 1f, 0f, false);
                    drawText("Press B to Exit", 0, -999999, 526, new Color(buttonBColour.R, buttonBColour.G, buttonBColour.B, (byte)(255 - dimmingValue)), new Color((byte)0, (byte)0, (byte)0, (byte)(255 - dimmingValue)), 1f, 0f, false);
                    //Trial mode information as well as start level selector
                    if (Guide.IsTrialMode)
                    {
                        drawText("Press X to Purchase the Full Game", 0, -999999, 556, new Color(buttonXColour.R, buttonXColour.G, buttonXColour.B, (byte)(255 - dimmingValue)), new Color((byte)0, (byte)0, (byte)0, (byte)(255 - dimmingValue)), 1f, 0f, false);
                        // This prompt blinks on the same 38-of-50 pattern as on the trial screen.
                        if (useLiveController % 50 >= 12) drawText("Please use a controller signed into XBox Live to buy the game!", 0, -999999, 586, new Color((byte)255, (byte)0, (byte)0, (byte)(255 - dimmingValue)), new Color((byte)0, (byte)0, (byte)0, (byte)(255 - dimmingValue)), 1f, 0f, false);
                        // TRIAL VERSION shows for the first 25 of every 50 counter values, so it
                        // flashes at the four corners.
                        if ((animationLoopCounter % 50) < 25)
                        {
                            string trialText = "TRIAL VERSION";
                            drawText(trialText, 0, 128, 72, new Color((byte)255, (byte)255, (byte)255, (byte)(255 - dimmingValue)), Color.Black, 1f, 0f, false);
                            // The right-hand copies end at x = 1152 because their measured width
                            // is subtracted; the left-hand copies start at x = 128.
                            drawText(trialText, 0, (int)(1152 - smallFont.MeasureString(trialText).X), 72, new Color((byte)255, (byte)255, (byte)255, (byte)(255 - dimmingValue)), Color.Black, 1f, 0f, false);
                            drawText(trialText, 0, 128, 494, new Color((byte)255, (byte)255, (byte)255, (byte)(255 - dimmingValue)), Color.Black, 1f, 0f, false);
                            drawText(trialText, 0, (int)(1152 - smallFont.MeasureString(trialText).X), 494, new Color((byte)255, (byte)255, (byte)255, (byte)(255 - dimmingValue)), Color.Black, 1f, 0f, false);
                        }
                    }
                    // The starting level selector appears only once gameProgress is above 0.
                    if (gameSaveData.gameProgress > 0)
                    {
                        drawText("Press LEFT/RIGHT to select starting level", 0, -999999, 566, new Color((byte)255, (byte)255, (byte)255, (byte)(255 - dimmingValue)), new Color((byte)0, (byte)0, (byte)0, (byte)(255 - dimmingValue)), 1f, 0f, false);
                        // startLevel 4 shows END SEQUENCE instead of indexing levelNames. Other
                        // values show startLevel + 1 followed by levelNames[startLevel], so
                        // startLevel 0 shows as level 1.
                        if (startLevel == 4)
                        {
                            drawText("END SEQUENCE", 1, -999999, 605, new Color((byte)255, (byte)255, (byte)255, (byte)(255 - dimmingValue)), new Color((byte)0, (byte)0, (byte)0, (byte)(255 - dimmingValue)), 1f, 0f, false);
                        }
                        else
                        {
                            drawText((startLevel + 1) + " - " + levelNames[startLevel], 1, -999999, 605, new Color((byte)255, (byte)255, (byte)255, (byte)(255 - dimmingValue)), new Color((byte)0, (byte)0, (byte)0, (byte)(255 - dimmingValue)), 1f, 0f, false);
                        }
                    }
                    //Scrolls the high scores into position on the right, showing how people have scored
                    int scrollLocation;
                    if (animationLoopCounter < 675)
                    {
                        // Before 675 the offset is 5400 - 8 * counter, which reaches 0 exactly at
                        // 675. For example, counter 600 gives 600, which pushes the table right,
                        // since the name column adds the offset to SW / 2.
                        scrollLocation = 5400 - (animationLoopCounter * 8);
                    }
                    else if (animationLoopCounter > 1100)
                    {
                        // After 1100 the offset goes negative and slides the table left: 1100
                        // gives 0 and 1200 gives -800. Between 675 and 1100 it rests at 0.
                        scrollLocation = 8800 - (animationLoopCounter * 8);
                    }
                    else
                    {
                        scrollLocation = 0;
                    }
                    // Every column adds scrollLocation to its x position, so the heading, names,
                    // scores, dates and icons all move together.
                    drawText("HIGH SCORES", 0, -999999 + scrollLocation, 71, Color.White, Color.Black, 1f, 0f, false);
                    for (int hsId = 0; hsId < 10; hsId++)
                    {
                        // Rows start at y = 115 and are 30 pixels apart, so the ten rows reach y =
                        // 385.
                        int hsScrollLocation = hsId * 30 + 115;
                        // Each row is 8 steps darker than the one above, from white in row 0 down
                        // to 183 grey in row 9.
                        Color hsColour = new Color((byte)(255 - (hsId * 8)), (byte)(255 - (hsId * 8)), (byte)(255 - (hsId * 8)));
                        // Names are right-aligned by subtracting their measured width, so each
                        // name ends 80 pixels left of SW / 2 plus the scroll offset.
                        drawText(gameSaveData.hsNames[hsId], 0, SW / 2 + scrollLocation - (int)smallFont.MeasureString(gameSaveData.hsNames[hsId]).X - 80, hsScrollLocation, hsColour, Color.Black, 1f, 0f, false);
                        drawText(gameSaveData.hsScores[hsId].ToString(), 0, -999999 + scrollLocation + 10, hsScrollLocation, hsColour, Color.Black, 1f, 0f, false);
                        // Dates are written as a two-digit day, an abbreviated month name and a
                        // four-digit year.
                        drawText(gameSaveData.hsDateTimes[hsId].ToString("dd-MMM-yyyy"), 0, -999999 + scrollLocation + 190, hsScrollLocation, hsColour, Color.Black, 1f, 0f, false);
                        // hsColours holds one colour index per entry, used to look up both tint
                        // arrays. The three layers draw at 0.4 scale at x = 954 plus the offset, 6
                        // pixels below the row's text.
                        spriteBatch.Draw(characterLayer1, new Vector2(scrollLocation + 954, hsScrollLocation + 6), null, characterPrimaryColours[gameSaveData.hsColours[hsId]], 0, Vector2.Zero, 0.4f, 0, 0f);
                        spriteBatch.Draw(characterLayer2, new Vector2(scrollLocation + 954, hsScrollLocation + 6), null, characterSecondaryColours[gameSaveData.hsColours[hsId]], 0, Vector2.Zero, 0.4f, 0, 0f);
                        spriteBatch.Draw(characterLayer3, new Vector2(scrollLocation + 954, hsScrollLocation + 6), null, Color.White, 0, Vector2.Zero, 0.4f, 0, 0f);
                    }
                    //Shows the total score record
                    if (stateY(false))
                    {
                        // When stateY(false) is true, a nearly opaque overlay covers everything
                        // drawn so far, and the lifetime totals are drawn on top of it.
                        spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color(0, 0, 0, 240));
                        drawText("Game runs: " + gameSaveData.gameRuns, 1, -999999, 169, new Color(156, 206, 255), Color.Black, 1f, 0f, false);
                        drawText("Total points scored: " + gameSaveData.totalScore, 1, -999999, 244, new Color(206, 231, 255), Color.Black, 1f, 0f, false);
                        drawText("Total stars collected: " + gameSaveData.starsCollected, 1, -999999, 319, Color.White, Color.Black, 1f, 0f, false);
                        drawText("Game time: " + timeString(gameSaveData.timeRunning), 1, -999999, 394, new Color(206, 231, 255), Color.Black, 1f, 0f, false);
                        drawText("Play time: " + timeString(gameSaveData.timePlayed), 1, -999999, 469, new Color(156, 206, 255), Color.Black, 1f, 0f, false);
                        // versionNumber goes in the same top-left spot as a TRIAL VERSION label,
                        // but it is drawn later and over the 240 overlay.
                        drawText(versionNumber, 0, 128, 72, Color.White, Color.Black, 1f, 0f, false);
                    }
                    //Dims the screen back to black in preparation for the level intro
                    if (animationLoopCounter >= 1000000)
                    {
                        // From counter 1000000 the screen darkens by 7 per step: 1000010 gives 70
                        // and 1000037 gives 259, capped to 255. Math.Min keeps the value within
                        // Convert.ToByte's range.
                        dimmingValue = Convert.ToByte(Math.Min(255, (animationLoopCounter - 1000000) * 7));
                        spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color(0, 0, 0, (int)dimmingValue));
                    }
                }
                else
                {
                    //Draws help information
                    //HELP SCREEN
                    spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color(0, 0, 0, 225));
                    // This is drawn over a 225 alpha overlay and is only reached when the counter
                    // is above 1000050.
                    drawText("WHICH BUTTONS DO I PRESS?!", 1, -999999, 77, new Color(128, 192, 255), Color.Black, 1f, 0f, false);
                    drawText("Use LEFT and RIGHT on the left stick or directional pad", 0, -999999, 167, new Color(153, 205, 255), Color.Black, 1f, 0f, false);
                    drawText("to move, and press A, B, X or Y (up to you!) to jump.", 0, -999999, 197, new Color(153, 205, 255), Color.Black, 1f, 0f, false);
                    drawText("Enemies can be killed by either jumping on top", 0, -999999, 257, new Color(179, 218, 255), Color.Black, 1f, 0f, false);
                    drawText("of them or rolling into them at top speed.", 0, -999999, 287, new Color(179, 218, 255), Color.Black, 1f, 0f, false);
                    drawText("Collect as many stars as you can - you will lose 100 stars", 0, -999999, 347, new Color(205, 230, 255), Color.Black, 1f, 0f, false);
                    drawText("if you get hit by an enemy or land on something sharp.", 0, -999999, 377, new Color(205, 230, 255), Color.Black, 1f, 0f, false);
                    drawText("If you are hit with less than 100 stars, you will lose", 0, -999999, 407, new Color(205, 230, 255), Color.Black, 1f, 0f, false);
                    drawText("a life, and you will also lose a life if you fall off the", 0, -999999, 437, new Color(205, 230, 255), Color.Black, 1f, 0f, false);
                    drawText("bottom of the level.", 0, -999999, 467, new Color(205, 230, 255), Color.Black, 1f, 0f, false);
                    drawText("The rest of it you can work out for yourself!", 0, -999999, 527, new Color(230, 243, 255), Color.Black, 1f, 0f, false);
                    drawText("PRESS START TO PLAY", 1, -999999, 587, Color.White, Color.Black, 1f, 0f, false);

                    //Shows each of the characters
                    spriteBatch.Draw(characterLayer1, new Vector2(160, 202), null, characterPrimaryColours[gameSaveData.characterColourIndex], 0, character.characterCentre, 1f, 0, 0f);
                    // Each figure is three layers drawn at one spot with character.characterCentre
                    // as the origin. The left figures are at x = 160 and the mirrored ones at SW -
                    // 160. The y = 202 row uses the player's chosen colours.
                    spriteBatch.Draw(characterLayer2, new Vector2(160, 202), null, characterSecondaryColours[gameSaveData.characterColourIndex], 0, character.characterCentre, 1f, 0, 0f);
                    spriteBatch.Draw(characterLayer3, new Vector2(160, 202), null, Color.White, 0, character.characterCentre, 1f, 0, 0f);
                    spriteBatch.Draw(characterLayer1, new Vector2(SW - 160, 202), null, characterPrimaryColours[gameSaveData.characterColourIndex], 0, character.characterCentre, 1f, SpriteEffects.FlipHorizontally, 0f);
                    spriteBatch.Draw(characterLayer2, new Vector2(SW - 160, 202), null, characterSecondaryColours[gameSaveData.characterColourIndex], 0, character.characterCentre, 1f, SpriteEffects.FlipHorizontally, 0f);
                    spriteBatch.Draw(characterLayer3, new Vector2(SW - 160, 202), null, Color.White, 0, character.characterCentre, 1f, SpriteEffects.FlipHorizontally, 0f);
                    // The y = 292 row shows an enemy by swapping in enemyPrimaryColours[0],
                    // enemySecondaryColours[0] and enemyLayer2 for the middle layer.
                    spriteBatch.Draw(characterLayer1, new Vector2(160, 292), null, enemyPrimaryColours[0], 0, character.characterCentre, 1f, 0, 0f);
                    spriteBatch.Draw(enemyLayer2, new Vector2(160, 292), null, enemySecondaryColours[0], 0, character.characterCentre, 1f, 0, 0f);
                    spriteBatch.Draw(characterLayer3, new Vector2(160, 292), null, Color.White, 0, character.characterCentre, 1f, 0, 0f);
                    spriteBatch.Draw(characterLayer1, new Vector2(SW - 160, 292), null, enemyPrimaryColours[0], 0, character.characterCentre, 1f, SpriteEffects.FlipHorizontally, 0f);
                    spriteBatch.Draw(enemyLayer2, new Vector2(SW - 160, 292), null, enemySecondaryColours[0], 0, character.characterCentre, 1f, SpriteEffects.FlipHorizontally, 0f);
                    spriteBatch.Draw(characterLayer3, new Vector2(SW - 160, 292), null, Color.White, 0, character.characterCentre, 1f, SpriteEffects.FlipHorizontally, 0f);

                    //Draws a spike-block on either side to show you to avoid them
                    spriteBatch.Draw(staticTiles[0], new Vector2(160, 412), new Rectangle(0, 0, tileSize, tileSize), getStaticTileColour(249), 0f, character.characterCentre, 1f, SpriteEffects.FlipHorizontally, 0f);
                    // The two spike tiles sit at y = 412 and take their tints from
                    // getStaticTileColour with arguments 249 and 250.
                    spriteBatch.Draw(staticTiles[0], new Vector2(SW - 160, 412), new Rectangle(0, 0, tileSize, tileSize), getStaticTileColour(250), 0f, character.characterCentre, 1f, SpriteEffects.FlipHorizontally, 0f);

                    //Hides the view back to the main screen
                    if (animationLoopCounter < 1000070)
                    {
                        // The help screen fades from black to a minimum at counter 1000070, then
                        // back to black after it. The product with 13 must stay within
                        // 0..255 or Convert.ToByte throws.
                        screenDimming = Convert.ToByte((1000070 - animationLoopCounter) * 13);
                    }
                    else if (animationLoopCounter > 1000070)
                    {
                        // The help screen starts at counter 1000051, which gives 19 * 13 = 247,
                        // nearly black, and clears to 0 at 1000070. Counting past that, 1000089
                        // gives 247 again and 1000090 would give 260, beyond the byte range.
                        screenDimming = Convert.ToByte((animationLoopCounter - 1000070) * 13);
                    }
                    else
                    {
                        screenDimming = 0;
                    }
                    spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color(0, 0, 0, (int)screenDimming));
                }
            }
            else if (gameState == 1)
            {
                //The main game is being played so draw it all
                if (animationLoopCounter >= 174)
                {
                    //Background
                    drawLevel(1);
                    // The background layer comes first. With c.characterZIndex 1 the character is
                    // drawn before layer 0, so layer 0 covers it; with 0 it is drawn after layer
                    // 0.
                    if (c.characterZIndex == 1) drawCharacter();
                    drawLevel(0);
                    // Level 17 draws its snow and end-sequence fade after layer 0 and before the
                    // enemies and the foreground.
                    if (level == 17)
                    {
                        if (tileSet == 2) drawSnow();
                        drawEndSequenceFading();
                    }
                    if (c.characterZIndex == 0) drawCharacter();
                    // The enemies, then the boss on levels whose number is a multiple of 4, such
                    // as 4, 8, 12 and 16, are drawn before the foreground layer.
                    drawEnemies();
                    //Draws the boss if we are on a boss level
                    if (level % 4 == 0) drawBoss();
                    //Foreground
                    drawLevel(-1);
                    drawFallingItems();
                    drawRisingItems();
                    //Extra graphical effects for specific things
                    if (tileSet == 2 && level != 17)
                    {
                        // Snow on other tileSet 2 levels goes over the foreground; level 17 has
                        // already drawn its snow further back.
                        drawSnow();
                    }
                    else if (level == 15)
                    {
                        // Sand appears only on level 15.
                        drawSand();
                    }
                    else if (level == 17)
                    {
                        // Level 17's end sequence is drawn over every level layer and under the
                        // status items.
                        drawEndSequence();
                    }
                    // Status items come after all level layers and effects, so they stay on top.
                    drawStatusItems(gameTime);
                }
                // The level is drawn from counter 174 and the intro up to 288. Between 174 and 288
                // both appear, with the intro on top; before 174 the intro is drawn alone.
                if (animationLoopCounter <= 288) levelIntro();
                //Show the pause screen
                if (paused > 0) showPausedScreen();
                //Last bit of drawing is if we end the level or lose a life
                if (c.characterLevelEnd > 0)
                {
                    // End-of-level drawing wins over lose-life when both counters are set. Both
                    // come after the pause screen, so they cover it.
                    drawEndOfLevel();
                }
                else if (c.characterLoseLife > 0)
                {
                    drawLoseLife();
                }
            }
            else if (gameState == 2)
            {
                //Draw the game over screen if all lives have been lost
                spriteBatch.Draw(whiteScreen, Vector2.Zero, Color.Black);
                // The figure is centred on screen; origin 32, 32 and scale 10 enlarge it around
                // that point.
                Vector2 figureCoords = new Vector2(SW / 2, SH / 2);
                Vector2 figureCentre = new Vector2(32, 32);
                // Integer division halves the counter and caps it at 32, so counter 40 gives 20
                // and 64 or more gives 32. The base and grey layers use this as alpha. The outline
                // uses it as brightness, up to 64, at full alpha.
                dimmingValue = Convert.ToByte(Math.Min(animationLoopCounter / 2, 32));
                //The character's base layer fading in
                spriteBatch.Draw(characterLayer1, figureCoords, null, new Color((byte)64, (byte)64, (byte)64, dimmingValue), 0, figureCentre, 10f, 0, 0f);
                //The grey overlay
                spriteBatch.Draw(characterLayer2, figureCoords, null, new Color(192, 192, 192, (int)dimmingValue), 0, figureCentre, 10f, 0, 0f);
                //The white outline
                spriteBatch.Draw(characterLayer3, figureCoords, null, new Color((byte)(dimmingValue * 2), (byte)(dimmingValue * 2), (byte)(dimmingValue * 2), (byte)255), 0, figureCentre, 10f, 0, 0f);
                //Drawing the Game Over text that swirls in straight ahead then slows to a stop with a jump from large to small
                int gameOverLoc = -999999 - (Math.Min(Math.Max(animationLoopCounter - 180, 0), 90));
                // With c being the counter capped at 158, the scale is |sin(c / 20)| * c / 158. It
                // grows while pulsing, dips to 0 near c ≈ 63 and c ≈ 126, and ends near 1.0, since
                // |sin 7.9| ≈ 0.999. The rotation is c * 4π / 158, two full turns ending upright.
                // The y argument shifts by up to 90 between counters 180 and 270.
                drawText(
                    "GAME OVER", 2, -999999, gameOverLoc, Color.White, Color.Black,
                    (float)Math.Abs(Math.Sin((double)(Math.Min(animationLoopCounter, 158) / 20f))) * (float)(Math.Min(animationLoopCounter, 158) / 158f),
                    (float)(Math.Min(animationLoopCounter, 158) * Math.PI * 4 / 158),
                    true
                );
                //Draws the final score beneath
                dimmingValue = (byte)(Math.Min(255, Math.Max(0, (animationLoopCounter - 220) * 4)));
                // The score alpha is (counter - 220) * 4 clamped to 0 to 255: it is 0 until 220,
                // 128 at 252 and full from 284.
                Color dimScoreColour = new Color(255, 255, 255, (int)dimmingValue);
                Color dimScoreBorder = new Color(0, 0, 0, (int)dimmingValue);
                drawText("SCORE: " + score, 1, -999999, -999939, dimScoreColour, dimScoreBorder, 1f, 0f, true);
                //Fading the screen to black before returning to main menu
                if (animationLoopCounter >= 650)
                {
                    // From counter 650, black covers the screen at 2 per step and reaches 255 at
                    // 778; Math.Min keeps the cast in range.
                    spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color(0, 0, 0, (int)(Math.Min(255, (animationLoopCounter - 650) * 2))));
                }
            }
            else if (gameState == 3)
            {
                //OPTIONS SCREEN
                //Dimming layer
                spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color(0, 0, 0, 224));
                // The options text uses light blue with a dark blue border. The title backdrop
                // under it is pinned at counter 100 by the title block.
                Color greyScale = new Color(128, 192, 255);
                Color greyBorder = new Color(0, 0, 64);
                drawText("Press up/down to select an option and right/left to change it", 0, -999999, 100, greyScale, greyBorder, 1f, 0f, false);
                drawText("Press start to return to the title screen", 0, -999999, 130, greyScale, greyBorder, 1f, 0f, false);
                int selectorLoc;
                // Selection 0 is the colour row, 1 is music and any other value is sound effects.
                // selectorLoc is that row's y, which also places the highlight and the arrows.
                switch (optionsScreenMenuSelection)
                {
                    case 0:
                        selectorLoc = 239;
                        drawText("Select the character's colour (this makes absolutely no difference)", 0, -999999, 553, greyScale, greyBorder, 1f, 0f, false);
                        break;
                    case 1:
                        selectorLoc = 343;
                        drawText("Select the volume of the game music", 0, -999999, 553, greyScale, greyBorder, 1f, 0f, false);
                        break;
                    default:
                        selectorLoc = 433;
                        drawText("Select the volume of the game sound effects", 0, -999999, 553, greyScale, greyBorder, 1f, 0f, false);
                        break;
                }
                // The highlight is an SW by 80 slice of whiteScreen tinted translucent green,
                // starting 8 pixels above the row.
                spriteBatch.Draw(whiteScreen, new Vector2(0, selectorLoc - 8), new Rectangle(0, 0, SW, 80), new Color(0, 255, 0, 40));
                // optionsArrowRight sits near the left edge at x = 100 and optionsArrowLeft near
                // the right edge at SW - 100.
                spriteBatch.Draw(optionsArrowRight, new Vector2(100, selectorLoc), Color.White);
                spriteBatch.Draw(optionsArrowLeft, new Vector2(SW - 100, selectorLoc), Color.White);
                int j;
                // There is one swatch per colour, 70 pixels apart starting at x = 223. The chosen
                // one gets selectBox drawn 4 pixels up and left of it.
                for (j = 0; j < characterColours; j++)
                {
                    spriteBatch.Draw(characterLayer1, new Vector2(j * 70 + 223, 238), characterPrimaryColours[j]);
                    spriteBatch.Draw(characterLayer2, new Vector2(j * 70 + 223, 238), characterSecondaryColours[j]);
                    spriteBatch.Draw(characterLayer3, new Vector2(j * 70 + 223, 238), Color.White);
                    if (gameSaveData.characterColourIndex == j) spriteBatch.Draw(selectBox, new Vector2(j * 70 + 219, 234), Color.White);
                }
                string optionsLabel = "Music Volume";
                // The labels are right-aligned to x = 542 by subtracting their measured width; the
                // volume icons start 25 pixels further right, at x = 567.
                drawText(optionsLabel, 0, 542 - (int)smallFont.MeasureString(optionsLabel).X, 356, Color.White, Color.Black, 1f, 0f, false);
                optionsLabel = "Sound Effects Volume";
                drawText(optionsLabel, 0, 542 - (int)smallFont.MeasureString(optionsLabel).X, 446, Color.White, Color.Black, 1f, 0f, false);
                for (j = 0; j < 10; j++)
                {
                    // There are ten slots, 50 pixels apart, and slot j is lit when j is below the
                    // volume. So volume 3 lights slots 0 to 2, volume 0 lights none and 10 or more
                    // lights all ten.
                    if (j >= gameSaveData.musicVolume)
                    {
                        spriteBatch.Draw(soundOff, new Vector2(j * 50 + 567, 359), Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(soundOn, new Vector2(j * 50 + 567, 359), Color.White);
                    }
                    if (j >= gameSaveData.soundEffectsVolume)
                    {
                        spriteBatch.Draw(soundOff, new Vector2(j * 50 + 567, 449), Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(soundOn, new Vector2(j * 50 + 567, 449), Color.White);
                    }
                }
            }
            // Deferred mode queues every sprite until End, which renders them in call order, so
            // later draws in this method cover earlier ones.
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
