/*
 * A level boss whose start tile, hit count and colours are picked by level number (4, 8, 12 or 16)
 * and which the caller advances one frame per updateBoss call. Each call fades the boss in over
 * its first 128 frames. After that it checks the character's distance for contact, moves the boss
 * by one of four patterns chosen by bossType, and fades the boss out after its last hit. The
 * return value is 0 when nothing happened and 1 or 2 on contact, with 2 meaning the airborne
 * character landed a hit. It is 3 once no hits remain and the death flash has run out.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace OnARoll {
    class boss {
        public int xPos;
        public int yPos;

        public float xOffset;
        public float yOffset;
        public float rotation;

        int xMove;
        int yMove;

        int bossType;

        /// <summary>
        /// Frames left of the flash that follows a hit; while above zero, contact is not checked
        /// and the boss cannot be hit again.
        /// </summary>
        public int bossFlashing;
        public int totalHits;
        public int hits;
        /// <summary>
        /// The boss's own frame count since it was created; it drives the fade-in and the timing of
        /// types 1, 2 and 4's ground-pound window.
        /// </summary>
        public int animationLoopCounter;

        public Color primary;
        public Color secondary;
        public Color white;

        /// <summary>
        /// Set by the caller; updateBoss measures the character's distance from it, so it must be
        /// current before each call.
        /// </summary>
        public Vector2 bossDrawPosition;

        /// <summary>
        /// Only levels 4, 8, 12 and 16 set anything; any other level leaves totalHits and hits at 0
        /// and the colours at their defaults. Colours start at alpha 0 so the fade-in can raise
        /// them.
        /// </summary>
        public boss( int level ) {
            switch ( level ) {
                case 4:
                    xPos = 50;
                    yPos = 13;
                    xOffset = 0;
                    yOffset = 32;
                    bossType = 1;
                    totalHits = 8;
                    primary = new Color( Game1.enemyPrimaryColours[0].R, Game1.enemyPrimaryColours[0].G, Game1.enemyPrimaryColours[0].B, ( byte )0 );
                    secondary = new Color( Game1.enemySecondaryColours[0].R, Game1.enemySecondaryColours[0].G, Game1.enemySecondaryColours[0].B, ( byte )0 );
                    break;
                case 8:
                    xPos = 99;
                    yPos = 40;
                    xOffset = 0;
                    yOffset = 32;
                    bossType = 2;
                    totalHits = 12;
                    primary = new Color( Game1.enemyPrimaryColours[1].R, Game1.enemyPrimaryColours[1].G, Game1.enemyPrimaryColours[1].B, ( byte )0 );
                    secondary = new Color( Game1.enemySecondaryColours[1].R, Game1.enemySecondaryColours[1].G, Game1.enemySecondaryColours[1].B, ( byte )0 );
                    break;
                case 12:
                    xPos = 70;
                    yPos = 23;
                    xOffset = 0;
                    yOffset = 32;
                    bossType = 3;
                    totalHits = 16;
                    primary = new Color( Game1.enemyPrimaryColours[4].R, Game1.enemyPrimaryColours[4].G, Game1.enemyPrimaryColours[4].B, ( byte )0 );
                    secondary = new Color( Game1.enemySecondaryColours[4].R, Game1.enemySecondaryColours[4].G, Game1.enemySecondaryColours[4].B, ( byte )0 );
                    break;
                case 16:
                    xPos = 90;
                    yPos = 12;
                    xOffset = 0;
                    yOffset = 32;
                    bossType = 4;
                    totalHits = 24;
                    primary = new Color( Game1.enemyPrimaryColours[5].R, Game1.enemyPrimaryColours[5].G, Game1.enemyPrimaryColours[5].B, ( byte )0 );
                    secondary = new Color( Game1.enemySecondaryColours[5].R, Game1.enemySecondaryColours[5].G, Game1.enemySecondaryColours[5].B, ( byte )0 );
                    xMove = 1;
                    yMove = -1;
                    break;
            }
            hits = totalHits;
        }

        public int updateBoss( int charXPos, int charYPos, float charXOffset, float charYOffset, bool characterInAir, Vector2 characterPosition, bool characterJustHit ) {
            // A defeated boss reports 3 only after bossFlashing has counted down to zero.
            if ( hits == 0 && bossFlashing == 0 ) {
                return 3;
            }
            int bossAttacking = 0;

            animationLoopCounter++;

            // Fade-in: alpha rises by 2 a frame, e.g. frame 64 gives 128 and frame 128 gives 255
            // through the Min cap, and the method returns 0 with no movement or contact.
            if ( animationLoopCounter <= 128 ) {
                primary = new Color( primary.R, primary.G, primary.B, Convert.ToByte( Math.Min( animationLoopCounter * 2, 255 ) ) );
                secondary = new Color( secondary.R, secondary.G, secondary.B, Convert.ToByte( Math.Min( animationLoopCounter * 2, 255 ) ) );
                white = new Color( 255, 255, 255, ( int )Convert.ToByte( Math.Min( animationLoopCounter * 2, 255 ) ) );
                return bossAttacking;
            }

            float characterDistance = Vector2.Distance( bossDrawPosition, characterPosition );

            // On contact within 160 units, an airborne character scores a hit (2) against type 1
            // at any time, and against other types only while animationLoopCounter % 256 is below
            // 192; otherwise the result is 1.
            if ( bossFlashing == 0 && hits > 0 ) {
                if ( characterDistance < 160 && !characterJustHit ) {
                    if ( characterInAir && ( bossType == 1 || animationLoopCounter % 256 < 192 ) ) {
                        bossAttacking = 2;
                    }
                    else {
                        bossAttacking = 1;
                    }
                }
            }
            else if ( bossFlashing > 0 ) { bossFlashing--; }

            if ( hits > 0 ) {
                if ( bossType == 1 ) {
                    // Type 1 also gives 1 from farther away (285 units) when the character's row
                    // is at or below the boss's, replacing whatever contact result was set above.
                    if ( charYPos >= yPos && characterDistance < 285 && !characterJustHit ) {
                        bossAttacking = 1;
                    }
                    // Type 1 rolls 8 pixels a frame: right for 128 frames, then left for 128,
                    // carrying each 64-pixel overflow into xPos and tilting with the direction.
                    if ( animationLoopCounter % 256 >= 128 ) {
                        xOffset += 8;
                        rotation += 0.1f;
                    }
                    else {
                        xOffset -= 8;
                        rotation -= 0.1f;
                    }
                    if ( xOffset > 64 ) {
                        xOffset -= 64;
                        xPos++;
                    }
                    else if ( xOffset < 0 ) {
                        xOffset += 64;
                        xPos--;
                    }
                }
                else if ( bossType == 2 ) {
                    yPos = 40;
                    // A hop height of |sin| times 300 pixels, peaking when xOffset is 128 past a
                    // multiple of 256 and back at 32 on each multiple of 256; xOffset is never
                    // carried into xPos.
                    yOffset = ( float )-Math.Abs( Math.Sin( xOffset * Math.PI / 256 ) * 300 ) + 32;
                    // Over each 512 frames, type 2 goes left for 128 frames, right for 256 and
                    // left for 128, so the net drift is 4·(256 − 256) = 0.
                    if ( animationLoopCounter % 512 < 128 || animationLoopCounter % 512 >= 384 ) {
                        xOffset -= 4;
                        rotation -= 0.1f;
                    }
                    else {
                        xOffset += 4;
                        rotation += 0.1f;
                    }
                }
                else if ( bossType == 3 ) {
                    // Pixel distance to the character using 64-pixel tiles; the larger axis moves
                    // 5 pixels and the other moves in proportion, e.g. X = 200 and Y = −100 give
                    // xOffset +5 and yOffset −2.5.
                    float X = ( charXPos - xPos ) * 64 + ( int )charXOffset - ( int )xOffset;
                    float Y = ( charYPos - yPos ) * 64 + ( int )charYOffset - ( int )yOffset;
                    int chaseDirection;
                    // This uses the global Game1 counter, not the boss's own; for 64 of every 256
                    // global frames the horizontal step is reversed, while the vertical step is
                    // not.
                    if ( Game1.animationLoopCounter % 256 >= 96 && Game1.animationLoopCounter % 256 < 160 ) {
                        chaseDirection = -1;
                    }
                    else {
                        chaseDirection = 1;
                    }
                    if ( Math.Abs( X ) > Math.Abs( Y ) ) { if ( X != 0 ) { xOffset += Math.Sign( X ) * 5 * chaseDirection; yOffset += Math.Abs( Y ) / Math.Abs( X ) * Math.Sign( Y ) * 5; } }
                    else { if ( Y != 0 ) { xOffset += Math.Abs( X ) / Math.Abs( Y ) * Math.Sign( X ) * 5 * chaseDirection; yOffset += Math.Sign( Y ) * 5; } }
                    rotation += 0.1f;
                }
                else if ( bossType == 4 ) {
                    // Speed grows with damage taken: with 24 total hits and 18 left, (24 − 18) /
                    // 1.5 + 1 = 5 pixels a frame on each axis.
                    float speedModifier = ( totalHits - hits ) / 1.5f + 1;
                    xOffset += xMove * speedModifier;
                    yOffset += yMove * speedModifier;
                    // Type 4 bounces inside a box of xOffset 0–1024 and yOffset −256–32, starting
                    // rightwards and upwards.
                    if ( ( yMove < 0 && yOffset <= -256 ) || ( yMove > 0 && yOffset >= 32 ) ) {
                        yMove = -yMove;
                    }
                    if ( ( xMove < 0 && xOffset <= 0 ) || ( xMove > 0 && xOffset >= 1024 ) ) {
                        xMove = -xMove;
                    }
                    rotation += 0.02f * speedModifier;
                }
            }

            // After the last hit, the fade starts once bossFlashing falls below 128, so alpha goes
            // from 254 down to 0 over the flash's final 128 frames.
            if ( hits == 0 && bossFlashing < 128 ) {
                primary = new Color( primary.R, primary.G, primary.B, Convert.ToByte( bossFlashing * 2 ) );
                secondary = new Color( secondary.R, secondary.G, secondary.B, Convert.ToByte( bossFlashing * 2 ) );
                white = new Color( 255, 255, 255, ( int )Convert.ToByte( bossFlashing * 2 ) );
            }

            //Ground pound
            if ( bossAttacking == 2 ) {
                // A hit costs one point and starts a flash of 200 frames on the final hit, or 75
                // otherwise.
                hits--;
                if ( hits == 0 ) { bossFlashing = 200; }
                else { bossFlashing = 75; }
                Game1.enemyHitSound.Play( Game1.gameSaveData.soundEffectsVolume / 10f, 0, 0 ); //Play the enemy hit sound
            }

            return bossAttacking;
        }
    }
}
