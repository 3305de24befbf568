/*
 * One reusable enemy slot. generateNew fills it with a position, type and parameter, and
 * updateEnemy advances it one frame using the shared tile grid Game1.levelData and the character's
 * position. Type values of 100 or more mark the enemy invincible and are reduced modulo 100. Each
 * of types 0 to 5 adjusts its own speed in its own way. Every type then adds that speed to pixel
 * offsets within 64-pixel tiles, carries whole tiles into xPos and yPos, and spins.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace OnARoll {
    public class enemy {
        //Level data
        static bool[] enemyTurnTile;

        //Actual enemy data
        public bool inUse;
        public int xPos;
        public int yPos;
        public float xOffset;
        public float yOffset;
        float xMove;
        float yMove;
        /// <summary>
        /// The row type 1 is reset to on every frame, so its hop shows only through yOffset.
        /// </summary>
        int originalYPos;

        public byte enemyType;
        public bool enemyInvincible;
        byte enemyParameter;
        public float rotation;

        /// <summary>
        /// Builds the table of tile values that block walking enemies: 3–105 except 100, 198–215
        /// and 238–240. It is checked against the tiles above the row ahead.
        /// </summary>
        static enemy() {
            enemyTurnTile = new bool[256];
            for ( int i = 0; i < 256; i++ ) {
                enemyTurnTile[i] = ( i > 2 && i <= 105 && i != 100 ) || ( i >= 198 && i <= 215 ) || ( i >= 238 && i <= 240 );
            }
        }

        public Vector2 screenPosition;

        /// <summary>
        /// Reinitialises every per-enemy field, so a slot can be reused. It then runs enemyDelay
        /// updates with the character at tile 0,0 on the ground. This loop does not advance
        /// Game1.animationLoopCounter, so type 2's timed steps and the 200-frame gates of types 4
        /// and 5 see one fixed value throughout.
        /// </summary>
        public void generateNew( int xPos, int yPos, byte enemyType, byte enemyDelay, byte enemyParameter ) {
            inUse = true;

            this.xPos = xPos;
            this.yPos = yPos;
            originalYPos = yPos;
            xOffset = 0;
            yOffset = 0;
            rotation = 0;

            // For example, 103 gives type 3, invincible.
            this.enemyType = Convert.ToByte( enemyType % 100 );
            enemyInvincible = enemyType >= 100;
            this.enemyParameter = enemyParameter;
            // Types 0 and 5 start at 2 × parameter to the right, with type 5 also moving down.
            // Type 1 starts left at 1 pixel a frame, and the rest start still.
            if ( this.enemyType == 0 || this.enemyType == 5 ) { xMove = enemyParameter * 2; }
            else if ( this.enemyType == 1 ) { xMove = -1; }
            else { xMove = 0; }
            if ( this.enemyType == 5 ) { yMove = enemyParameter * 2; }
            else { yMove = 0; }

            for ( int i = 0; i < enemyDelay; i++ ) {
                updateEnemy( 0, 0, 0, 0, false );
            }
        }

        public void updateEnemy( int charXPos, int charYPos, float charXOffset, float charYOffset, bool charInAir ) {
            if ( enemyType == 0 ) {
                // Type 0 steers with acceleration parameter / 4. It brakes when the way ahead is
                // blocked by the level edge, a tile other than 2 in its row, or a turn tile one or
                // two rows up, so it slows, stops and then reverses. Otherwise it speeds up in its
                // current direction, capped at 2 × parameter; e.g. parameter 4 gives steps of 1 up
                // to 8.
                if ( xMove > -1 && ( xPos + 1 >= Game1.xSize - 1 || Game1.levelData[xPos + 1, yPos, 0] != 2 || enemyTurnTile[Game1.levelData[xPos + 1, yPos - 1, 0]] || ( yPos - 2 >= 0 && enemyTurnTile[Game1.levelData[xPos + 1, yPos - 2, 0]] ) ) )
                    xMove -= enemyParameter / 4f;
                else if ( xMove < 1 && ( xPos - 1 <= 0 || Game1.levelData[xPos - 1, yPos, 0] != 2 || enemyTurnTile[Game1.levelData[xPos - 1, yPos - 1, 0]] || ( yPos - 2 >= 0 && enemyTurnTile[Game1.levelData[xPos - 1, yPos - 2, 0]] ) ) )
                    xMove += enemyParameter / 4f;
                else {
                    xMove += Math.Sign( xMove ) * ( enemyParameter / 4f );
                    if ( Math.Abs( xMove ) > enemyParameter * 2 )
                        xMove = Math.Sign( xMove ) * enemyParameter * 2;
                }
            }
            else if ( enemyType == 1 ) {
                yPos = originalYPos;
                // One sine arc per tile, peaking at 60 × parameter pixels when xOffset is 32;
                // turning is only tested at xOffset 0, which the whole-pixel speed of 1 reaches
                // exactly.
                yOffset = ( float )-( Math.Sin( xOffset * Math.PI / 64 ) * ( 60 * enemyParameter ) );
                if ( xOffset == 0 && ( xPos - 2 < 0 || ( ( xMove > 0 && ( xPos + 1 >= Game1.xSize || Game1.levelData[xPos + 1, yPos, 0] != 2 || enemyTurnTile[Game1.levelData[xPos + 1, yPos - 1, 0]] || enemyTurnTile[Game1.levelData[xPos + 1, yPos - 2, 0]] ) )
                                                         || ( xMove < 0 && ( Game1.levelData[xPos - 2, yPos, 0] != 2 || enemyTurnTile[Game1.levelData[xPos - 2, yPos - 1, 0]] || enemyTurnTile[Game1.levelData[xPos - 2, yPos - 2, 0]] ) ) ) ) )
                    xMove = -xMove;
            }
            else if ( enemyType == 2 ) {
                // Type 2 runs a global 128-frame cycle. At 0 it stops; at 64 it aims at the
                // character with 2 × parameter on the larger axis; at 96 it reverses. It therefore
                // moves 32 frames out and 32 frames back. For example, parameter 2 with X = 300
                // and Y = 150 gives xMove 4 and yMove 2.
                if ( Game1.animationLoopCounter % 128 == 0 ) {
                    xMove = 0;
                    yMove = 0;
                }
                else if ( Game1.animationLoopCounter % 128 == 64 ) {
                    float X = ( charXPos - xPos ) * 64 + ( int )charXOffset - ( int )xOffset;
                    float Y = ( charYPos - yPos ) * 64 + ( int )charYOffset - ( int )yOffset;
                    if ( Math.Abs( X ) > Math.Abs( Y ) ) { if ( X != 0 ) { xMove = Math.Sign( X ) * enemyParameter * 2; yMove = ( ( float )Math.Abs( Y ) / Math.Abs( X ) ) * enemyParameter * Math.Sign( Y ) * 2; } }
                    else { if ( Y != 0 ) { xMove = ( ( float )Math.Abs( X ) / Math.Abs( Y ) ) * enemyParameter * Math.Sign( X ) * 2; yMove = enemyParameter * Math.Sign( Y ) * 2; } }
                }
                else if ( Game1.animationLoopCounter % 128 == 96 ) {
                    xMove = -xMove;
                    yMove = -yMove;
                }
            }
            else if ( enemyType == 3 ) {
                // The XOR makes type 3 accelerate towards the character horizontally, but away
                // from it while the character is in the air.
                if ( ( charXPos > xPos || ( charXPos == xPos && charXOffset > xOffset ) ) ^ charInAir ) xMove += enemyParameter / 10f;
                else xMove -= enemyParameter / 10f;

                if ( xMove < 0 ) {
                    // Past the tile centre towards a blocked side, type 3 is pinned to xOffset 32
                    // and bounces back at half speed.
                    if ( ( xPos - 1 < 0 && xOffset < 32 ) || ( xPos - 1 >= 0 && xOffset < 32 && ( Game1.levelData[xPos - 1, yPos, 0] != 2 || enemyTurnTile[Game1.levelData[xPos - 1, yPos - 1, 0]] ) ) ) {
                        xMove = -xMove / 2;
                        xOffset = 32;
                    }
                }
                if ( xMove > 0 ) {
                    if ( ( xPos + 1 >= Game1.xSize && xOffset > 32 ) || ( xPos + 1 < Game1.xSize && xOffset > 32 && ( Game1.levelData[xPos + 1, yPos, 0] != 2 || enemyTurnTile[Game1.levelData[xPos + 1, yPos - 1, 0]] ) ) ) {
                        xMove = -xMove / 2;
                        xOffset = 32;
                    }
                }

                if ( Math.Abs( xMove ) > enemyParameter ) { xMove = Math.Sign( xMove ) * enemyParameter; }
            }
            else if ( enemyType == 4 && Game1.animationLoopCounter >= 200 ) {
                // Only after 200 global frames: within 8 tiles on both axes it heads straight at
                // the character at 2 × parameter on the larger axis, otherwise it holds still.
                if ( Math.Abs( xPos - charXPos ) < 8 && Math.Abs( yPos - charYPos ) < 8 ) {
                    float X = ( charXPos - xPos ) * 64 + ( int )charXOffset - ( int )xOffset;
                    float Y = ( charYPos - yPos ) * 64 + ( int )charYOffset - ( int )yOffset;
                    if ( Math.Abs( X ) > Math.Abs( Y ) ) { if ( X != 0 ) { xMove = Math.Sign( X ) * enemyParameter * 2; yMove = ( ( float )Math.Abs( Y ) / Math.Abs( X ) ) * enemyParameter * Math.Sign( Y ) * 2; } else { xMove = 0; yMove = 0; } }
                    else { if ( Y != 0 ) { xMove = ( ( float )Math.Abs( X ) / Math.Abs( Y ) ) * enemyParameter * Math.Sign( X ) * 2; yMove = enemyParameter * Math.Sign( Y ) * 2; } else { xMove = 0; yMove = 0; } }
                }
                else { xMove = 0; yMove = 0; }
            }
            else if ( enemyType == 5 && Game1.animationLoopCounter >= 200 ) {
                // Bounces off the level edges; x is tested first, so at a corner only the
                // horizontal direction flips that frame.
                if ( ( xMove < 0 && xPos <= 0 ) || ( xMove > 0 && xPos >= Game1.xSize - 1 ) ) { xMove = -xMove; }
                else if ( ( yMove < 0 && yPos <= 0 ) || ( yMove > 0 && yPos >= Game1.ySize - 1 ) ) { yMove = -yMove; }
            }

            // The while loops carry any number of whole tiles, keeping offsets in 0–64; e.g.
            // xOffset 62 plus xMove 5 is 67, which becomes xOffset 3 with xPos + 1.
            xOffset += xMove;
            while ( xOffset >= 64 ) {
                xOffset -= 64;
                xPos++;
            }
            while ( xOffset < 0 ) {
                xOffset += 64;
                xPos--;
            }
            yOffset += yMove;
            while ( yOffset >= 64 ) {
                yOffset -= 64;
                yPos++;
            }
            while ( yOffset < 0 ) {
                yOffset += 64;
                yPos--;
            }

            // Types 2 and 4 spin by their total speed whatever their direction; the others turn
            // with the sign of xMove so they roll the way they move. The angle is kept within 0 to
            // 2π.
            if ( enemyType == 2 || enemyType == 4 ) { rotation += ( Math.Abs( xMove ) + Math.Abs( yMove ) ) / 70; }
            else { rotation += xMove / 35f; }
            while ( rotation > Math.PI * 2 ) { rotation -= ( float )Math.PI * 2; }
            while ( rotation < 0 ) { rotation += ( float )Math.PI * 2; }
        }
    }
}
