/*
 * Simulates a rolling character on a grid of 64-pixel tiles, storing its position as a cell index
 * plus a float offset inside that cell. The static constructor builds per-tile lookup tables: a
 * surface height for each of a tile's 64 columns, a vertical wall position for each of its 64
 * rows, and several boolean flags. Each frame, updateCharacter runs timers and handles pickups,
 * hazards and enemies in the 3x3 cells around the character. It then either slides along the
 * ground using speed and angle or steps along a 256-point jump path that characterInAir
 * precomputed. After that it snaps to the nearest surface point found in the tables, applies slope
 * physics, springs and walls, and scrolls the camera. moveCharacter applies player input between
 * frames. The class reads and writes shared static state in Game1 (level tiles, camera position,
 * score, sounds), and it edits Game1.levelData directly when items are collected or springs fire.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace OnARoll
{
    /// <summary>
    /// While on the ground, characterOffGround is -1. While airborne it is the index of the next
    /// point in the jump arrays, and it advances by one each frame. xOffset and yOffset are kept in
    /// [0,64) by realignX and realignY after each move.
    /// </summary>
    class character
    {
        /// <summary>
        /// Caps ground speed each frame, caps the length of each jump step in characterInAir, and
        /// scales how many past angles getCharacterPosition averages.
        /// </summary>
        const float terminalVelocity = 30;
        const float characterAcceleration = 0.3f;
        /// <summary>
        /// Subtracted from the speed magnitude only on ground frames where the snapped position
        /// actually changed.
        /// </summary>
        const float friction = 0.1f;

        /// <summary>
        /// Cell coordinates into Game1.levelData; the matching offsets are pixel positions within
        /// that cell, with y growing downward.
        /// </summary>
        public int xPos;
        public int yPos;
        public float xOffset;
        public float yOffset;
        /// <summary>
        /// Precomputed jump path of 256 absolute positions written by characterInAir; moveCharacter
        /// shifts the points not yet reached to steer in the air.
        /// </summary>
        int[] jumpXPos = new int[256];
        float[] jumpXOffset = new float[256];
        int[] jumpYPos = new int[256];
        float[] jumpYOffset = new float[256];
        /// <summary>
        /// -1 on the ground; characterInAir sets it to 1, and updateCharacter increments it after
        /// consuming each point.
        /// </summary>
        public int characterOffGround = -1;
        /// <summary>
        /// Tile id whose surface or wall the character snapped to this frame, or -1 when none;
        /// reset before each search and read by characterInAir to decide whether a jump is allowed.
        /// </summary>
        int characterLastTerrain = -1;

        /// <summary>
        /// Signed speed along the surface in pixels per frame; positive means moving right when
        /// upright, and the sign is flipped on upside-down surfaces.
        /// </summary>
        public float characterSpeed;
        /// <summary>
        /// Surface angle in radians used with cos/sin to split ground speed into x and y movement;
        /// positive y is downward.
        /// </summary>
        public float characterAngle;
        /// <summary>
        /// Last ten angles, newest at index 0, averaged by getCharacterPosition so the drawn
        /// position lags less at high speed.
        /// </summary>
        float[] previousAngles = new float[10];
        /// <summary>
        /// Drawing rotation, kept within [0, 2π] by updateCharacter.
        /// </summary>
        public float characterRotation;
        public bool characterUpsideDown;
        public bool characterFacingRight = true;
        /// <summary>
        /// Selects layer 0 or 1 of levelData for surface and wall collisions; tiles 245 to 248 on
        /// layer 0 switch it.
        /// </summary>
        public byte characterZIndex;
        public bool characterCanDestroyEnemies;
        bool characterJumping;
        /// <summary>
        /// 100 marks a hit that is still waiting to land; it counts down only on the ground until
        /// 99, then counts down every frame. Any nonzero value makes characterHit(false) return
        /// early, and exactly 100 blocks input and enemy destruction.
        /// </summary>
        public int characterFlashing;
        /// <summary>
        /// characterLevelEnd and characterLoseLife store Game1.animationLoopCounter at the moment
        /// they are set; any nonzero value makes updateCharacter return at once.
        /// </summary>
        public int characterLevelEnd;
        /// <summary>
        /// Spin used for rotation instead of speed when its magnitude is above 0.1; set for slow
        /// jumps and wall drops, and cleared on landing.
        /// </summary>
        float characterSpinSpeed;
        public int characterLoseLife;
        /// <summary>
        /// Set to 1000 by tile 243 and decremented each frame; odd values spawn item 2000 as a
        /// trail, and reaching 1 starts 99 frames of flashing.
        /// </summary>
        int characterInvincible;

        /// <summary>
        /// Index 0 to 3 for each star scattered by characterHit; starsFromCharacterValue is the
        /// next index to emit, or -1 when none remain.
        /// </summary>
        sbyte[] starsFromCharacter = new sbyte[50];
        sbyte starsFromCharacterValue = -1;

        /// <summary>
        /// Frames since the last ceiling bounce; the ceiling check needs more than 2, and an enemy
        /// rebound sets it to 999 so the next ceiling is honoured at once.
        /// </summary>
        int characterCollidedWithCeiling;

        /// <summary>
        /// Extra points added to each enemy kill; grows by 25 per airborne kill and is cleared on
        /// any ground frame or on tile 201.
        /// </summary>
        int enemyPointsExtra;

        /// <summary>
        /// Counts still ground frames up to 50, after which the rotation eases upright.
        /// </summary>
        int characterStillDelay;

        /// <summary>
        /// bossDefeated is false only on levels that are a multiple of 4, and it holds the
        /// character at the right edge until set. inBossArea locks the camera and adds a left
        /// barrier at column xSize-22.
        /// </summary>
        public bool bossDefeated;
        public bool inBossArea;

        /// <summary>
        /// Half of the 64x64 sprite, subtracted from the centre position to get the top-left corner
        /// of the collision rectangle.
        /// </summary>
        public static Vector2 characterCentre = new Vector2(32, 32);

        /// <summary>
        /// fallThrough[tile, column] is the y offset of the surface in that column, and wall[tile,
        /// row] is the x offset of a vertical surface in that row. Int16.MaxValue means none.
        /// Values may lie outside 0..63 for shapes that extend into neighbouring cells, because
        /// callers add them to the tile's cell position.
        /// </summary>
        public static short[,] fallThrough = new short[221, 64];
        static short[,] wall = new short[221, 64];

        /// <summary>
        /// Flag tables indexed by tile id, filled once by the static constructor from the shape
        /// tables or from explicit id lists.
        /// </summary>
        static bool[] upsideDown;
        static bool[] canJumpFrom;
        static bool[] canFallOff;
        static bool[] isSolidWallL;
        static bool[] isSolidWallR;
        static bool[] canFallFromVerticalWallOrCliff;

        static character()
        {
            // The outer loop runs over tile ids, so every entry that copies or shifts a lower tile
            // id reads a row that has already been filled for all 64 columns.
            for (int i = 0; i < 221; i++)
            {
                for (int j = 0; j < 64; j++)
                {
                    // Tiles 2, 91, 94 and 95 take the else branch below and get a flat surface at
                    // y=32 in every column.
                    if (i != 2 && i != 91 && i != 94 && i != 95)
                    {
                        // Integer division makes the steps. For tile 3, column 0 gives 32 and
                        // column 63 gives 31+32=63; tile 9 rises from 32 to 95 across the cell.
                        // The arc for tile 13 with column 60 gives sin(acos(0.9375))*64 = 22.27,
                        // rounded to 22, minus 32 = -10. Later branches derive whole ranges: [i-4,
                        // 63-j] and [i-9, 63-j] mirror left to right, and 64 minus an entry flips
                        // top to bottom.
                        if (i == 3) fallThrough[i, j] = Convert.ToInt16(j / 2 + 32);
                        else if (i == 5) fallThrough[i, j] = Convert.ToInt16(j / 2);
                        else if (i == 6) fallThrough[i, j] = Convert.ToInt16(-j / 2 + 64 - 1);
                        else if (i == 8) fallThrough[i, j] = Convert.ToInt16(32 - j / 2 - 1);
                        else if (i == 9) fallThrough[i, j] = Convert.ToInt16(j + 32);
                        else if (i == 10) fallThrough[i, j] = Convert.ToInt16(j - 32);
                        else if (i == 11) fallThrough[i, j] = Convert.ToInt16(96 - j);
                        else if (i == 12) fallThrough[i, j] = Convert.ToInt16(32 - j);
                        else if (i == 13) fallThrough[i, j] = Convert.ToInt16(Math.Round(Math.Sin(Math.Acos(Math.Min(j, 60) / (float)64)) * 64) - 32);
                        else if (i == 16) fallThrough[i, j] = Convert.ToInt16(fallThrough[13, 63 - j]);
                        else if (i == 19) fallThrough[i, j] = Convert.ToInt16(64 - Math.Round(Math.Sin(Math.Acos((63 - j) / (float)64)) * 64) + 32);
                        else if (i == 20) fallThrough[i, j] = Convert.ToInt16(fallThrough[19, j] - 64);
                        else if (i == 21) fallThrough[i, j] = Convert.ToInt16(fallThrough[19, 63 - j]);
                        else if (i == 22) fallThrough[i, j] = Convert.ToInt16(fallThrough[21, j] - 64);
                        else if (i == 23) fallThrough[i, j] = Convert.ToInt16(Math.Round(Math.Sin(Math.Acos(j / (float)128)) * 128) - 96);
                        else if (i == 24) fallThrough[i, j] = Convert.ToInt16(Math.Round(Math.Sin(Math.Acos((Math.Min(j, 60) + 64) / (float)128)) * 128) - 96);
                        else if (i == 25) fallThrough[i, j] = Convert.ToInt16(fallThrough[24, j] + 64);
                        else if (i == 26) fallThrough[i, j] = Convert.ToInt16(fallThrough[24, j] + 128);
                        else if (i >= 27 && i <= 30) fallThrough[i, j] = Convert.ToInt16(fallThrough[i - 4, 63 - j]);
                        else if (i == 31) fallThrough[i, j] = Convert.ToInt16(160 - Math.Round(Math.Sin(Math.Acos(j / (float)128)) * 128));
                        else if (i == 32) fallThrough[i, j] = Convert.ToInt16(160 - Math.Round(Math.Sin(Math.Acos((j + 64) / (float)128)) * 128));
                        else if (i == 33 || i == 34) fallThrough[i, j] = Convert.ToInt16(fallThrough[i - 1, j] - 64);
                        else if (i >= 35 && i <= 38) fallThrough[i, j] = Convert.ToInt16(fallThrough[i - 4, 63 - j]);
                        else if (i == 39) fallThrough[i, j] = Convert.ToInt16(Math.Round(Math.Sin(Math.Acos(j / (float)256)) * 256) - 224);
                        else if (i == 40) fallThrough[i, j] = Convert.ToInt16(Math.Round(Math.Sin(Math.Acos((j + 64) / (float)256)) * 256) - 224);
                        else if (i == 41) fallThrough[i, j] = Convert.ToInt16(Math.Round(Math.Sin(Math.Acos((j + 128) / (float)256)) * 256) - 224);
                        else if (i == 42 || i == 43) fallThrough[i, j] = Convert.ToInt16(fallThrough[i - 2, j] + 64);
                        else if (i == 44) fallThrough[i, j] = Convert.ToInt16(Math.Round(Math.Sin(Math.Acos((j + 192) / (float)256)) * 256) - 160);
                        else if (i >= 45 && i <= 47) fallThrough[i, j] = Convert.ToInt16(fallThrough[i - 1, j] + 64);
                        else if (i >= 48 && i <= 56) fallThrough[i, j] = Convert.ToInt16(fallThrough[i - 9, 63 - j]);
                        else if (i >= 57 && i <= 65) fallThrough[i, j] = Convert.ToInt16(64 - fallThrough[i - 18, j]);
                        else if (i >= 66 && i <= 74) fallThrough[i, j] = Convert.ToInt16(fallThrough[i - 9, 63 - j]);
                        else if (i == 75) fallThrough[i, j] = Convert.ToInt16(Math.Round(Math.Sin(Math.Acos((j + 64) / (float)128)) * 128) + 32);
                        else if (i == 76) fallThrough[i, j] = Convert.ToInt16(fallThrough[75, j] - 64);
                        else if (i == 77) fallThrough[i, j] = Convert.ToInt16(fallThrough[75, j] - 128);
                        else if (i == 78) fallThrough[i, j] = Convert.ToInt16(Math.Round(Math.Sin(Math.Acos(j / (float)128)) * 128) - 96);
                        else if (i >= 79 && i <= 82) fallThrough[i, j] = Convert.ToInt16(fallThrough[i - 4, 63 - j]);
                        else if (i == 83) fallThrough[i, j] = Convert.ToInt16(160 - Math.Round(Math.Sin(Math.Acos(j / (float)128)) * 128));
                        else if (i == 84) fallThrough[i, j] = Convert.ToInt16(160 - Math.Round(Math.Sin(Math.Acos((j + 64) / (float)128)) * 128));
                        else if (i == 85) fallThrough[i, j] = Convert.ToInt16(fallThrough[84, j] - 64);
                        else if (i == 86) fallThrough[i, j] = Convert.ToInt16(fallThrough[84, j] - 128);
                        else if (i >= 87 && i <= 90) fallThrough[i, j] = Convert.ToInt16(fallThrough[i - 4, 63 - j]);
                        else if (i == 198)
                        {
                            // Tile 198 is flat at y=48, below the centre line that other flat
                            // tiles use.
                            fallThrough[i, j] = Convert.ToInt16(48);
                        }
                        else if (i == 199)
                        {
                            // Slopes from 48 at column 0 to 36 at column 63, because (63-j)/5 runs
                            // from 12 down to 0.
                            fallThrough[i, j] = Convert.ToInt16(32 + (63 - j) / 5 + 4);
                        }
                        else if (i == 200)
                        {
                            // The mirror of tile 199: 36 at column 0 rising to 48 at column 63.
                            fallThrough[i, j] = Convert.ToInt16(32 + j / 5 + 4);
                        }
                        else if (i == 205 || i == 209)
                        {
                            // Tiles 205 and 209 get a flat surface at y=32, like the four ids
                            // handled in the else branch below.
                            fallThrough[i, j] = Convert.ToInt16(32);
                        }
                        else if (i == 201)
                        {
                            fallThrough[i, j] = 51;
                        }
                        else
                        {
                            // Every remaining id below 221 without its own branch has no surface
                            // in any column, including 0, 1, 14, 15, 17 and 18.
                            fallThrough[i, j] = Int16.MaxValue;
                        }
                    }
                    else
                    {
                        fallThrough[i, j] = Convert.ToInt16(32);
                    }

                    // Tiles 15, 38 and 79, and tile 20 below row 16, have a wall at x=0; tiles 18,
                    // 34 and 75, and tile 22 below row 16, have one at x=63.
                    if (i == 15 || (i == 20 && j > 16) || i == 38 || i == 79)
                    {
                        wall[i, j] = 0;
                    }
                    else if (i == 18 || (i == 22 && j > 16) || i == 34 || i == 75)
                    {
                        wall[i, j] = 63;
                    }
                    else
                    {
                        wall[i, j] = Int16.MaxValue;
                    }
                }
            }

            upsideDown = new bool[221];
            // Ids 57 to 91 are treated as ceilings that the character rolls along upside down.
            for (int i = 0; i < 221; i++) upsideDown[i] = (i >= 57 && i <= 91);

            canJumpFrom = new bool[221];
            // A tile can be jumped from if it is upright, has no wall in its bottom row, and its
            // two end columns are within 64 pixels of each other or one of them has no surface.
            // Ids 13, 14, 16 and 17 are excluded by hand.
            for (int i = 0; i < 221; i++) canJumpFrom[i] = (!upsideDown[i] && wall[i, 63] == Int16.MaxValue && (fallThrough[i, 0] == Int16.MaxValue || fallThrough[i, 63] == Int16.MaxValue || Math.Abs(fallThrough[i, 0] - fallThrough[i, 63]) < 65) && i != 13 && i != 14 && i != 16 && i != 17);

            canFallOff = new bool[221];
            // Only these flat tiles let updateCharacter drop the character off a cell edge into a
            // fall.
            for (int i = 0; i < 221; i++) canFallOff[i] = (i == 2 || i == 94 || i == 95 || (i >= 198 && i <= 200) || i == 205 || i == 209);

            // These arrays are 256 long, so every byte tile value can index them; ids from 221 to
            // 255 keep the default false.
            isSolidWallL = new bool[256];
            isSolidWallR = new bool[256];
            for (int i = 0; i < 221; i++)
            {
                isSolidWallL[i] = (i == 93 || i == 99 || (i >= 198 && i <= 201) || i == 205 || i == 209);
                isSolidWallR[i] = (i == 92 || i == 98 || (i >= 198 && i <= 201) || i == 205 || i == 209);
            }

            canFallFromVerticalWallOrCliff = new bool[221];
            // Callers treat any tile id at or above this array's length of 221 as true as well.
            for (int i = 0; i < 221; i++) canFallFromVerticalWallOrCliff[i] = (i == 0 || i == 1 || i == 92 || i == 93 || (i >= 98 && i <= 100) || i > 110);

        }

        /// <summary>
        /// Starts at offset (0,32) in the given cell, with a flat angle and an empty angle history.
        /// </summary>
        public character(int xPos, int yPos)
        {
            this.xPos = xPos;
            this.yPos = yPos;
            this.xOffset = 0;
            this.yOffset = 32;
            characterAngle = 0;

            for (int i = 0; i < 10; i++)
            {
                previousAngles[i] = 0;
            }

            // bossDefeated starts true on every level except multiples of 4, so only those levels
            // block the right edge until a boss is beaten.
            bossDefeated = (Game1.level % 4 != 0);
        }

        /// <summary>
        /// Returns the character's centre in screen pixels. Away from the level edges the view
        /// scrolls by the character's own sub-cell offset, so the character sits at a cell-aligned
        /// spot one cell in from levelXPos. At levelXPos 0 or xSize-21 (and likewise for y) the
        /// view stops, so the offset is added to the margin instead. The centre is then lifted 32
        /// pixels along the averaged surface normal, and the sign flips when upside down.
        /// </summary>
        public Vector2 getCharacterPosition()
        {
            int xMargin = 64, yMargin = 64;
            if (Game1.levelXPos == 0) xMargin = (int)xOffset;
            else if (Game1.levelXPos == Game1.xSize - 21) xMargin = (int)xOffset + 64;
            if (Game1.levelYPos == 0) yMargin = (int)yOffset;
            else if (Game1.levelYPos == Game1.ySize - 11) yMargin = (int)yOffset + 64;

            short signChar;
            if (characterUpsideDown) signChar = -1;
            else signChar = 1;

            // The faster the character, the fewer angles are averaged: speed 0 uses 10, speed 15
            // uses 5, and speed 30 uses 0, which is raised to 1. A negative count, from speed
            // above 30, also falls back to 1.
            int anglesAveraged = (int)(((terminalVelocity - Math.Abs(characterSpeed)) / terminalVelocity) * 10);
            float averageAngle = 0;
            for (int i = 0; i < Math.Max(anglesAveraged, 1); i++)
            {
                averageAngle += previousAngles[i];
            }
            averageAngle /= Math.Max(anglesAveraged, 1);
            return new Vector2(xPos * 64 + xMargin - Game1.levelXPos * 64 + (float)(Math.Sin(averageAngle) * 32 * signChar), yPos * 64 + yMargin - Game1.levelYPos * 64 - (float)(Math.Cos(averageAngle) * 32 * signChar));
        }

        /// <summary>
        /// Runs one frame in this order: early exits and timers, contact with items, hazards and
        /// enemies, layer switching, the movement step, the surface search and snap, boundaries and
        /// landing, slope physics on the ground, rotation, then tile triggers and camera scroll.
        /// The snap replaces the position outright, so anything changed before it only matters
        /// through speed, angle and the jump arrays.
        /// </summary>
        public void updateCharacter()
        {
            // Once a level-end or life-loss timestamp is set, the character is frozen until other
            // code clears it.
            if (characterLevelEnd > 0 || characterLoseLife > 0)
            {
                return;
            }
            // Falling past the middle of the row just below the last row costs a life through
            // characterHit(true), which ignores flashing and invincibility.
            if (yPos == Game1.ySize && yOffset >= 32)
            {
                characterHit(true);
                return;
            }
            // While flashing is 100 or more it counts down only on the ground, so the knockback
            // jump after a hit keeps it at 100 until landing.
            if (characterFlashing >= 100)
            {
                if (characterOffGround == -1) characterFlashing--;
            }
            else if (characterFlashing > 0)
            {
                characterFlashing--;
            }

            if (characterInvincible > 0)
            {
                characterInvincible--;
                // Invincibility ending hands over to 99 frames of ordinary flashing, which still
                // shields from characterHit(false).
                if (characterInvincible == 1)
                {
                    characterFlashing = 99;
                }
            }


            // Emits one scattered star per frame, from the last index down to 0. characterSpeed is
            // swapped for a random value in [-15, 15) around the newFallingItem call and then
            // restored, so the random value is in effect only for that call.
            if (starsFromCharacterValue > -1)
            {
                float speed = characterSpeed;
                characterSpeed = ((float)Game1.random.NextDouble() * 30 - 15);
                Game1.newFallingItem(249 + starsFromCharacter[starsFromCharacterValue], xPos, yPos - 1, xOffset - 48, yOffset - 16);
                starsFromCharacterValue--;
                characterSpeed = speed;
            }

            // After 50 still ground frames the rotation eases 5% per frame toward upright: π when
            // upside down, otherwise 0 or 2π, whichever half it is in. For example, a rotation of
            // 1.0 moves to 0.95.
            if (Math.Abs(characterSpeed) < 0.001f && characterOffGround == -1)
            {
                if (characterStillDelay < 50) characterStillDelay++;
                else if (characterStillDelay == 50)
                {
                    float characterEffRotation;
                    if (characterUpsideDown) characterEffRotation = MathHelper.Pi;
                    else
                    {
                        if (characterRotation < MathHelper.Pi) characterEffRotation = 0;
                        else characterEffRotation = MathHelper.Pi * 2;
                    }

                    characterRotation += (characterEffRotation - characterRotation) * 0.05f;
                }
            }
            else
            {
                characterStillDelay = 0;
            }

            // On surfaces flatter than 30 degrees, speeds below 1 snap to 0 so the character
            // stops; on steeper surfaces small speeds remain and it slides.
            if (Math.Abs(characterSpeed) < 1 && Math.Abs(characterAngle) < Math.PI / 6)
            {
                characterSpeed = 0;
            }

            if (Math.Abs(characterSpeed) > terminalVelocity) characterSpeed = Math.Sign(characterSpeed) * terminalVelocity;

            // The collision rectangle is in screen pixels, so the tile and enemy boxes below are
            // converted into the same space.
            Vector2 screenPosition = getCharacterPosition() - characterCentre;
            Rectangle characterRectangle = new Rectangle((int)screenPosition.X, (int)screenPosition.Y, 64, 64);

            // These match the margins in getCharacterPosition: tiles shift by the character's
            // sub-cell offset only while the view is not pinned at an edge.
            float effectiveLevelXOffset = 0;
            float effectiveLevelYOffset = 0;

            if (Game1.levelXPos == Game1.xSize - 21) effectiveLevelXOffset = 0;
            else if (Game1.levelXPos > 0) effectiveLevelXOffset = (int)xOffset;

            if (Game1.levelYPos == Game1.ySize - 11) effectiveLevelYOffset = 0;
            else if (Game1.levelYPos > 0) effectiveLevelYOffset = (int)yOffset;

            bool enemyTouched = false;

            // Scans the 3x3 cells around the character's cell, skipping cells outside the level.
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    if (xPos + dx >= 0 && yPos + dy >= 0 && xPos + dx < Game1.xSize && yPos + dy < Game1.ySize)
                    {
                        // Item and hazard ids on layer 0 trigger contact tests here. The cell
                        // above is also checked for 234, 235, 238 and 239, which are tested with
                        // the second box at 380.
                        if (Game1.levelData[xPos + dx, yPos + dy, 0] >= 249 || Game1.levelData[xPos + dx, yPos + dy, 0] == 244 || Game1.levelData[xPos + dx, yPos + dy, 0] == 243 || (Game1.levelData[xPos + dx, yPos + dy, 0] >= 238 && Game1.levelData[xPos + dx, yPos + dy, 0] <= 240) || Game1.levelData[xPos + dx, yPos + dy, 0] == 237 || Game1.levelData[xPos + dx, yPos + dy, 0] == 236 || (Game1.levelData[xPos + dx, yPos + dy, 0] >= 234 && Game1.levelData[xPos + dx, yPos + dy, 0] <= 235) || (yPos + dy - 1 >= 0 && Game1.levelData[xPos + dx, yPos + dy - 1, 0] >= 238 && Game1.levelData[xPos + dx, yPos + dy - 1, 0] <= 239) || (yPos + dy - 1 >= 0 && Game1.levelData[xPos + dx, yPos + dy - 1, 0] >= 234 && Game1.levelData[xPos + dx, yPos + dy - 1, 0] <= 235))
                        {
                            // Each item's hitbox is a 44x44 square inset 10 pixels into its cell,
                            // measured from column max(levelXPos-1, 0) of the visible area.
                            int x = (int)(((xPos + dx) - Math.Max(Game1.levelXPos - 1, 0)) * 64 - effectiveLevelXOffset) + 10;
                            int y = (int)(((yPos + dy) - Math.Max(Game1.levelYPos - 1, 0)) * 64 - effectiveLevelYOffset) + 10;
                            if (characterRectangle.Intersects(new Rectangle(x, y, 44, 44)))
                            {
                                // Ids 234 to 236 and 238 to 240 hurt. 237 gives 1000 points, 243
                                // gives 1000 frames of invincibility, and 244 gives an extra life.
                                // 249 to 255 give 1, 2, 5, 10, 20, 50 or 100 stars, and the other
                                // ids do nothing here.
                                switch (Game1.levelData[xPos + dx, yPos + dy, 0])
                                {
                                    case 234:
                                    case 235:
                                    case 236:
                                    case 238:
                                    case 239:
                                    case 240:
                                        characterHit(false);
                                        break;
                                    case 237:
                                        Game1.addToScore(1000);
                                        Game1.newRisingItem(xPos + dx, yPos + dy, 1000, Game1.characterSecondaryColours[Game1.gameSaveData.characterColourIndex]);
                                        Game1.setSingleCollection(xPos + dx, yPos + dy);
                                        Game1.bonusSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0, 0);
                                        break;
                                    case 241:
                                        break;
                                    case 242:
                                        break;
                                    case 243:
                                        characterInvincible = 1000;
                                        Game1.bonusSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0, 0);
                                        break;
                                    case 244:
                                        Game1.extraLife(true);
                                        Game1.newRisingItem(xPos + dx, yPos + dy, -1, Color.White);
                                        Game1.setSingleCollection(xPos + dx, yPos + dy);
                                        break;
                                    case 245:
                                        break;
                                    case 246:
                                        break;
                                    case 247:
                                        break;
                                    case 248:
                                        break;
                                    case 249:
                                        Game1.collectStars(1, xPos + dx, yPos + dy);
                                        break;
                                    case 250:
                                        Game1.collectStars(2, xPos + dx, yPos + dy);
                                        break;
                                    case 251:
                                        Game1.collectStars(5, xPos + dx, yPos + dy);
                                        break;
                                    case 252:
                                        Game1.collectStars(10, xPos + dx, yPos + dy);
                                        break;
                                    case 253:
                                        Game1.collectStars(20, xPos + dx, yPos + dy);
                                        break;
                                    case 254:
                                        Game1.collectStars(50, xPos + dx, yPos + dy);
                                        break;
                                    case 255:
                                        Game1.collectStars(100, xPos + dx, yPos + dy);
                                        break;
                                    default:
                                        break;
                                }
                                // Collected ids (237, 243, 244 and 249 or above) are removed from
                                // layer 0 and respawned as a falling item of the same id, so each
                                // is collected once; hazards stay in place.
                                if (Game1.levelData[xPos + dx, yPos + dy, 0] >= 249 || Game1.levelData[xPos + dx, yPos + dy, 0] == 244 || Game1.levelData[xPos + dx, yPos + dy, 0] == 243 || Game1.levelData[xPos + dx, yPos + dy, 0] == 237)
                                {
                                    Game1.newFallingItem(Game1.levelData[xPos + dx, yPos + dy, 0], xPos + dx, yPos + dy);
                                    Game1.levelData[xPos + dx, yPos + dy, 0] = 0;
                                }
                            }
                            // Only 234, 235, 238 and 239 in the cell above hurt through this
                            // shifted box; 236 and 237 there do nothing.
                            if (yPos + dy - 1 >= 0 && characterRectangle.Intersects(new Rectangle(x, y + 64, 44, 44)))
                            {
                                switch (Game1.levelData[xPos + dx, yPos + dy - 1, 0])
                                {
                                    case 234:
                                    case 235:
                                    case 238:
                                    case 239:
                                        characterHit(false);
                                        break;
                                    case 236:
                                        break;
                                    case 237:
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // After the first 200 animation frames, tile 242 in this cell or the
                            // cell above is decremented to 241 and becomes the restart point,
                            // offset by one in each axis. Because the id changes, each one fires
                            // once.
                            if (Game1.animationLoopCounter >= 200)
                            {
                                if (Game1.levelData[xPos + dx, yPos + dy, 0] == 242 || (yPos + dy - 1 >= 0 && Game1.levelData[xPos + dx, yPos + dy - 1, 0] == 242))
                                {
                                    sbyte change = 0;
                                    if (Game1.levelData[xPos + dx, yPos + dy, 0] != 242) change = -1;
                                    Game1.levelData[xPos + dx, yPos + dy + change, 0]--;
                                    Game1.restartPointX = xPos + dx + 1;
                                    Game1.restartPointY = yPos + dy + change + 1;
                                    Game1.restartPointCounter = 50;
                                    Game1.restartPointSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0, 0);
                                }
                            }
                        }

                        // At most one enemy is handled per frame across the whole scan, and only
                        // enemies whose cell equals the scanned cell are compared, using a 64x64
                        // box centred on the enemy's screen position.
                        if (!enemyTouched)
                        {
                            for (int c = 0; c < Game1.enemies.Length; c++)
                            {
                                if (Game1.enemies[c].inUse && Game1.enemies[c].xPos == xPos + dx && Game1.enemies[c].yPos == yPos + dy)
                                {
                                    if (characterRectangle.Intersects(new Rectangle((int)Game1.enemies[c].screenPosition.X - 32, (int)Game1.enemies[c].screenPosition.Y - 32, 64, 64)))
                                    {
                                        // A kill needs characterCanDestroyEnemies (fast, or
                                        // airborne and not knocked back) and an enemy that is not
                                        // invincible; touching any other enemy hurts.
                                        if (characterCanDestroyEnemies && !Game1.enemies[c].enemyInvincible)
                                        {
                                            Game1.enemies[c].inUse = false;

                                            Game1.newFallingItem(Game1.enemies[c].enemyType + 1000, xPos + dx, yPos + dy, Game1.enemies[c].xOffset - 32, Game1.enemies[c].yOffset - 32, characterSpeed, Game1.enemies[c].rotation);
                                            // The award is capped; for example, if
                                            // pointsForEnemyKill plus 50 bonus exceeds
                                            // maxPointsForEnemyKill, the cap is awarded instead.
                                            int newScore = Math.Min(Game1.pointsForEnemyKill + enemyPointsExtra, Game1.maxPointsForEnemyKill);
                                            Game1.newRisingItem(xPos + dx, yPos + dy - 1, newScore, Game1.characterSecondaryColours[Game1.gameSaveData.characterColourIndex]);
                                            Game1.addToScore(newScore);

                                            if (characterOffGround != -1) enemyPointsExtra += 25;

                                            Game1.statsEnemiesKilled++;

                                            // Landing on an enemy while the current jump step
                                            // moves downward rebounds the character.
                                            // characterInAir only starts from the ground, so
                                            // characterOffGround is reset first, and the new jump
                                            // uses half the speed.
                                            if (characterOffGround != -1 && (float)(jumpYPos[characterOffGround] - jumpYPos[characterOffGround - 1]) * 64 + (float)(jumpYOffset[characterOffGround] - jumpYOffset[characterOffGround - 1]) > 0)
                                            {
                                                characterOffGround = -1;
                                                characterSpeed /= 2;
                                                characterInAir(1);
                                                characterCollidedWithCeiling = 999;
                                            }

                                            enemyTouched = true;
                                            Game1.enemyHitSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0, 0);
                                            break;
                                        }
                                        else
                                        {
                                            characterHit(false);
                                            enemyTouched = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Tiles 245/246 in the character's row switch the layer by the half of the cell the
            // character is in vertically, and 247/248 in its column switch it by the horizontal
            // half. A later match in the loop overwrites an earlier one.
            for (int d = -1; d <= 1; d++)
            {
                if (xPos + d >= 0 && xPos + d < Game1.xSize && yPos < Game1.ySize)
                {
                    if (Game1.levelData[xPos + d, yPos, 0] == 245)
                    {
                        if (yOffset < 32) characterZIndex = 0;
                        else characterZIndex = 1;
                    }
                    else if (Game1.levelData[xPos + d, yPos, 0] == 246)
                    {
                        if (yOffset < 32) characterZIndex = 1;
                        else characterZIndex = 0;
                    }
                }
                if (yPos + d >= 0 && yPos + d < Game1.ySize)
                {
                    if (Game1.levelData[xPos, yPos + d, 0] == 247)
                    {
                        if (xOffset < 32) characterZIndex = 0;
                        else characterZIndex = 1;
                    }
                    else if (Game1.levelData[xPos, yPos + d, 0] == 248)
                    {
                        if (xOffset < 32) characterZIndex = 1;
                        else characterZIndex = 0;
                    }
                }
            }

            // The starting position is kept so that, once the snap is done, the effective movement
            // can give the new slope angle.
            int initialXPos = xPos;
            float initialXOffset = xOffset;
            int initialYPos = yPos;
            float initialYOffset = yOffset;

            float xMove;
            float yMove;

            if (characterOffGround == -1)
            {
                // The ground step follows the surface angle; speed 10 at π/6 moves 8.66 pixels in
                // x and 5 in y.
                xMove = (float)(characterSpeed * Math.Cos(characterAngle));
                yMove = (float)(characterSpeed * Math.Sin(characterAngle));

                xOffset += xMove;
                yOffset += yMove;
                realignX(0);
                realignY(0);
            }
            else if (characterOffGround < jumpXPos.Length)
            {
                // In the air, the step is the difference between the current trajectory point and
                // the one before it, in pixels.
                xMove = (float)(jumpXPos[characterOffGround] - jumpXPos[characterOffGround - 1]) * 64 + (float)(jumpXOffset[characterOffGround] - jumpXOffset[characterOffGround - 1]);
                yMove = (float)(jumpYPos[characterOffGround] - jumpYPos[characterOffGround - 1]) * 64 + (float)(jumpYOffset[characterOffGround] - jumpYOffset[characterOffGround - 1]);
            }
            else
            {
                // After all 256 points are used up, a new plain fall is computed from the present
                // state and this frame ends.
                characterOffGround = -1;
                characterInAir(0);
                return;
            }

            // On the ground, a surface up to 128 pixels away can capture the character; in the air
            // the limit becomes twice the step length.
            float shortestDistance = 128;

            int fallThroughX = -1;
            float fallThroughXOffset = -1;
            int fallThroughY = -1;
            float fallThroughYOffset = -1;
            float newCharacterAngle = -1;
            bool newUpSideDown = false;
            float xDistFromLast = 0;

            characterLastTerrain = -1;

            // In the air, the default destination is the next trajectory point. A surface only
            // wins if it is within twice that step, so a step of 3 by 4 pixels gives a 10 pixel
            // reach.
            if (characterOffGround >= 0 && characterOffGround < 256)
            {
                fallThroughX = jumpXPos[characterOffGround];
                fallThroughXOffset = jumpXOffset[characterOffGround];
                fallThroughY = jumpYPos[characterOffGround];
                fallThroughYOffset = jumpYOffset[characterOffGround];
                // xDistFromLast is the negated horizontal step, which becomes the ground speed if
                // the character lands this frame.
                xDistFromLast = (xPos - fallThroughX) * 64 + (xOffset - fallThroughXOffset);
                float yDistFromLast = (yPos - fallThroughY) * 64 + (yOffset - fallThroughYOffset);
                shortestDistance = (float)Math.Sqrt(xDistFromLast * xDistFromLast + yDistFromLast * yDistFromLast) * 2;

                characterOffGround = characterOffGround + 1;
            }

            // On the first frames of a jump (index 2 and 3 after the increment) the surface search
            // is skipped, so the character can leave the surface it jumped from.
            if (characterOffGround < 2 || characterOffGround > 3)
            {
                for (int fallCheckX = -1; fallCheckX <= 1; fallCheckX++)
                {
                    for (int fallCheckY = -1; fallCheckY <= 1; fallCheckY++)
                    {
                        // Tiles 221 and above are not in the tables and have no collision.
                        if (xPos + fallCheckX >= 0 && yPos + fallCheckY >= 0 && xPos + fallCheckX < Game1.xSize && yPos + fallCheckY < Game1.ySize && Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex] < 221)
                        {
                            // Each column of each nearby tile is a candidate surface point. f and
                            // g are the offsets from the character to that point in pixels,
                            // measured within the 3x3 block.
                            for (int fallCheckTranslate = 0; fallCheckTranslate < 64; fallCheckTranslate++)
                            {
                                // While rising in the air, tiles 0 to 2 never catch the character.
                                // Tiles 3 to 8 catch only if the climb is at most half the
                                // horizontal step, 9 to 12 only at up to 45 degrees, and any id
                                // above 12 always catches.
                                if (characterOffGround == -1 || (yMove >= 0 || ((Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex] >= 3 && Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex] <= 8 && Math.Abs(yMove) <= Math.Abs(xMove) / 2) || (Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex] >= 9 && Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex] <= 12 && Math.Abs(yMove) <= Math.Abs(xMove)) || Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex] > 12)))
                                {
                                    if (fallThrough[Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex], fallCheckTranslate] != Int16.MaxValue)
                                    {
                                        float f = fallCheckX * 64 - (xOffset - fallCheckTranslate);
                                        float g = fallCheckY * 64 - (yOffset - fallThrough[Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex], fallCheckTranslate]);
                                        float h = (float)Math.Sqrt(f * f + g * g);
                                        // The test uses <=, so among equally close points the last
                                        // one scanned (by dx, then dy, then column) wins.
                                        if (h <= shortestDistance)
                                        {
                                            shortestDistance = h;
                                            fallThroughX = xPos + fallCheckX;
                                            fallThroughXOffset = fallCheckTranslate;
                                            fallThroughY = yPos + fallCheckY;
                                            fallThroughYOffset = fallThrough[Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex], fallCheckTranslate];
                                            // -100 marks a floor hit whose angle is worked out
                                            // later from the movement; a wall hit stores ±π/2
                                            // directly.
                                            newCharacterAngle = -100;
                                            newUpSideDown = upsideDown[Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex]];
                                            characterLastTerrain = Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex];
                                        }
                                    }
                                }
                                // Wall rows are checked for every tile whatever the jump
                                // direction. In the air, a wall within 32 pixels is shifted 32
                                // pixels against the direction of travel, so walls ahead count as
                                // closer and walls behind as farther.
                                if (wall[Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex], fallCheckTranslate] != Int16.MaxValue)
                                {
                                    float f = fallCheckX * 64 - (xOffset - wall[Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex], fallCheckTranslate]);
                                    float g = fallCheckY * 64 - (yOffset - fallCheckTranslate);
                                    if (characterOffGround != -1 && Math.Abs(f) < 32)
                                    {
                                        f -= Math.Sign(characterSpeed) * 64 * 0.5f;
                                    }
                                    float h = (float)Math.Sqrt(f * f + g * g);
                                    if (h <= shortestDistance)
                                    {
                                        shortestDistance = h;
                                        fallThroughX = xPos + fallCheckX;
                                        fallThroughXOffset = wall[Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex], fallCheckTranslate];
                                        fallThroughY = yPos + fallCheckY;
                                        fallThroughYOffset = fallCheckTranslate;
                                        // A wall in the left half of its cell gives -π/2, one in
                                        // the right half gives +π/2.
                                        if (fallThroughXOffset < 32) newCharacterAngle = -(float)(Math.PI / 2);
                                        else newCharacterAngle = (float)(Math.PI / 2);
                                        newUpSideDown = false;
                                        characterLastTerrain = Game1.levelData[xPos + fallCheckX, yPos + fallCheckY, characterZIndex];
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Tile 198 cannot catch a rising character: the position stays on the jump path and
            // the terrain is cleared, so the damage check at 974 does not fire.
            if (characterLastTerrain == 198 && characterOffGround != -1 && yMove < 0)
            {
                fallThroughX = jumpXPos[characterOffGround];
                fallThroughXOffset = jumpXOffset[characterOffGround];
                fallThroughY = jumpYPos[characterOffGround];
                fallThroughYOffset = jumpYOffset[characterOffGround];
                characterLastTerrain = -1;
            }

            // The found point replaces the position outright; if nothing was found in the air,
            // this is the next trajectory point.
            xPos = fallThroughX;
            xOffset = fallThroughXOffset;
            yPos = fallThroughY;
            yOffset = fallThroughYOffset;

            // Until the boss is defeated, the character is held at the middle of column xSize-3
            // and bounced back. Otherwise, passing the middle of column xSize-2 ends the level on
            // every level except 17.
            if (!bossDefeated && xPos >= Game1.xSize - 3 && xOffset > 32)
            {
                xOffset = 32;
                if (characterOffGround == -1) bounceCharacterOnGround();
                else bounceCharacterBack(false, -1);
            }
            else if (xPos >= Game1.xSize - 2 && xOffset > 32 && Game1.level != 17)
            {
                characterLevelEnd = Game1.animationLoopCounter;
                return;
            }
            else if (xPos == 0 || (xPos == Game1.xSize - 22 && inBossArea))
            {
                if (xOffset < 32 && characterSpeed < 0)
                {
                    xOffset = 32;
                    if (characterOffGround == -1) bounceCharacterOnGround();
                    else bounceCharacterBack(false, 1);
                }
            }

            // Row 0 acts as a ceiling: the character is put at the top of row 1 and dropped into a
            // new fall.
            if (yPos == 0)
            {
                yPos = 1;
                yOffset = 0;
                characterOffGround = -1;
                characterInAir(0);
            }

            bool nonStandardFalloff = false;

            // Catching any surface in the air ends the jump. A wall hit on tiles 15 or 18 bounces
            // the character away with a 32 pixel shift; other landings go flat with speed equal to
            // the last horizontal step, so a path moving 6 pixels right per frame lands at speed
            // 6.
            if (characterLastTerrain != -1 && characterOffGround != -1)
            {
                characterOffGround = -1;
                characterJumping = false;
                nonStandardFalloff = true;
                if (newCharacterAngle != -100)
                {
                    if (characterLastTerrain == 15 || characterLastTerrain == 18)
                    {
                        if (characterLastTerrain == 15) bounceCharacterBack(true, -1, yMove);
                        else bounceCharacterBack(true, 1, yMove);
                    }
                    else
                    {
                        characterAngle = 0;
                        characterSpeed = -xDistFromLast;
                    }
                }
                else
                {
                    characterAngle = 0;
                    characterSpeed = -xDistFromLast;
                }
            }

            if (characterOffGround == -1)
            {
                // The four flat ids force a level angle and skip the angle estimate below.
                if (characterLastTerrain == 2 || characterLastTerrain == 91 || characterLastTerrain == 94 || characterLastTerrain == 95)
                {
                    characterAngle = 0;
                    nonStandardFalloff = true;
                }

                // Moving between upright and upside-down surfaces negates the angle and the speed.
                // It also refills the whole history so the drawn position turns at once instead of
                // blending.
                if (characterUpsideDown != newUpSideDown)
                {
                    characterAngle = -characterAngle;
                    characterSpeed = -characterSpeed;
                    characterUpsideDown = newUpSideDown;
                    for (int i = 0; i < 10; i++)
                    {
                        previousAngles[i] = characterAngle;
                    }
                }
                if ((int)xOffset == (int)fallThroughXOffset && Math.Abs(xOffset - fallThroughXOffset) > 0.01f)
                {
                    if (xOffset > fallThroughXOffset) xOffset -= 1;
                    else xOffset += 1;
                }
                if ((int)yOffset == (int)fallThroughYOffset && Math.Abs(yOffset - fallThroughYOffset) > 0.01f)
                {
                    if (yOffset > fallThroughYOffset) yOffset -= 1;
                    else yOffset += 1;
                }
                // Bounces above may have moved the offset out of [0,64), so it is normalised
                // before the movement is measured.
                realignX(0);
                realignY(0);
                // The effective move is start minus end; the sign cancels in the ratio. Moving 8
                // pixels right and 4 down gives atan(-4/-8) = 0.46 radians.
                float effXMove = (initialXPos - xPos) * 64 + initialXOffset - xOffset;
                float effYMove = (initialYPos - yPos) * 64 + initialYOffset - yOffset;
                // Wall angles are used as they are, and a zero speed becomes ±1 so the character
                // keeps moving along the wall.
                if (newCharacterAngle > -50)
                {
                    characterAngle = newCharacterAngle;
                    if (Math.Abs(characterSpeed) == 0) characterSpeed = Math.Sign(characterAngle);
                }
                else if (effXMove != 0 && !nonStandardFalloff) characterAngle = (float)Math.Atan(effYMove / effXMove);
                // Going down the slope adds yMove/20 to the speed magnitude, and climbing takes
                // away at half that rate. With speed 10, 5 pixels down adds 0.25 and 5 up removes
                // 0.125; Math.Sign(0) is 0, so a stopped character gets nothing.
                if (yMove > 0)
                {
                    characterSpeed += Math.Sign(characterSpeed) * (yMove / 20);
                }
                else
                {
                    characterSpeed += Math.Sign(characterSpeed) * (yMove / 40);
                }

                // Moving against the slope costs a further |cos(angle)|/6, about 0.167 on level
                // ground and near 0 on near-vertical ground.
                if (characterSpeed > 0 && characterAngle < 0) characterSpeed -= (float)Math.Abs(Math.Cos(characterAngle) / 6);
                else if (characterSpeed < 0 && characterAngle > 0) characterSpeed += (float)Math.Abs(Math.Cos(characterAngle) / 6);

                // In the bottom quarter of a cell and moving toward a neighbouring steep-curve
                // tile (25/26 or 13/14 on the left, 29/30 or 16/17 on the right), the angle is set
                // to 30 degrees and the offset nudged 3 pixels into that tile, so the next ground
                // step heads into it.
                if (xPos - 1 >= 0 && yPos < Game1.ySize && characterSpeed < 0 && yOffset > 48 && (Game1.levelData[xPos - 1, yPos, characterZIndex] == 25 || Game1.levelData[xPos - 1, yPos, characterZIndex] == 26))
                {
                    characterAngle = -MathHelper.Pi / 6;
                    xOffset -= 3;
                }
                else if (xPos + 1 < Game1.xSize && yPos < Game1.ySize && characterSpeed > 0 && yOffset > 48 && (Game1.levelData[xPos + 1, yPos, characterZIndex] == 29 || Game1.levelData[xPos + 1, yPos, characterZIndex] == 30))
                {
                    characterAngle = MathHelper.Pi / 6;
                    xOffset += 3;
                }
                else if (xPos - 1 >= 0 && yPos < Game1.ySize && characterSpeed < 0 && yOffset > 48 && (Game1.levelData[xPos - 1, yPos, characterZIndex] == 13 || Game1.levelData[xPos - 1, yPos, characterZIndex] == 14))
                {
                    characterAngle = -MathHelper.Pi / 6;
                    xOffset -= 3;
                }
                else if (xPos + 1 < Game1.xSize && yPos < Game1.ySize && characterSpeed > 0 && yOffset > 48 && (Game1.levelData[xPos + 1, yPos, characterZIndex] == 16 || Game1.levelData[xPos + 1, yPos, characterZIndex] == 17))
                {
                    characterAngle = MathHelper.Pi / 6;
                    xOffset += 3;
                }

                // When the snap left the character exactly where it started, tile-specific nudges
                // break the stall. 46 and 55 lift it 3 pixels onto a vertical angle; 86, 90, 65
                // and 74 shove it sideways; the curve ids set a fixed angle and speed of 3 in the
                // matching direction.
                if (effXMove == 0 && effYMove == 0 && yPos < Game1.ySize)
                {
                    if (yPos < Game1.ySize && Game1.levelData[xPos, yPos, characterZIndex] == 46)
                    {
                        yOffset -= 3;
                        realignY(-1);
                        characterAngle = -MathHelper.PiOver2;
                    }
                    else if (yPos < Game1.ySize && Game1.levelData[xPos, yPos, characterZIndex] == 55)
                    {
                        yOffset -= 3;
                        realignY(-1);
                        characterAngle = MathHelper.PiOver2;
                    }
                    if (xPos - 1 >= 0 && Game1.levelData[xPos - 1, yPos, characterZIndex] == 86)
                    {
                        xOffset -= 4;
                        realignX(-1);
                    }
                    else if (xPos + 1 < Game1.xSize && Game1.levelData[xPos + 1, yPos, characterZIndex] == 90)
                    {
                        xOffset += 4;
                        realignX(1);
                    }
                    else if (xPos - 1 >= 0 && Game1.levelData[xPos - 1, yPos, characterZIndex] == 65 && characterSpeed > 0)
                    {
                        xOffset -= 2;
                        realignX(-1);
                    }
                    else if (xPos + 1 < Game1.xSize && Game1.levelData[xPos + 1, yPos, characterZIndex] == 74 && characterSpeed < 0)
                    {
                        xOffset += 2;
                        realignX(1);
                    }
                    if (Game1.levelData[xPos, yPos, characterZIndex] == 13 || Game1.levelData[xPos, yPos, characterZIndex] == 14 || Game1.levelData[xPos, yPos, characterZIndex] == 19 || Game1.levelData[xPos, yPos, characterZIndex] == 20)
                    {
                        characterAngle = -1;
                        characterSpeed = -3;
                    }
                    else if (Game1.levelData[xPos, yPos, characterZIndex] == 16 || Game1.levelData[xPos, yPos, characterZIndex] == 17 || Game1.levelData[xPos, yPos, characterZIndex] == 21 || Game1.levelData[xPos, yPos, characterZIndex] == 22)
                    {
                        characterAngle = 1;
                        characterSpeed = 3;
                    }
                    // If it is still slow on a slope steeper than 30 degrees, its direction is
                    // reversed at speed 3; a speed of exactly 0 stays 0 because its sign is 0.
                    if (Math.Abs(characterSpeed) < 1.5 && Math.Abs(characterAngle) > Math.PI / 6)
                    {
                        characterSpeed = -Math.Sign(characterSpeed) * 3;
                    }
                }
                else
                {
                    characterSpeed -= Math.Sign(characterSpeed) * friction;
                }

                // On a tile that allows falling off, sitting exactly at the cell edge and moving
                // outward starts a fall with speed at least 2. This happens only if the
                // neighbouring tile allows a drop (id 221 or above, or flagged) and the tile below
                // that neighbour is not 94 or 95.
                if (canFallOff[characterLastTerrain] && yPos + 1 < Game1.ySize)
                {
                    if (xPos + 1 < Game1.xSize && xOffset == 63)
                    {
                        if (Game1.levelData[xPos + 1, yPos, characterZIndex] >= canFallFromVerticalWallOrCliff.Length || canFallFromVerticalWallOrCliff[Game1.levelData[xPos + 1, yPos, characterZIndex]])
                        {
                            if (Game1.levelData[xPos + 1, yPos + 1, characterZIndex] != 94 && Game1.levelData[xPos + 1, yPos + 1, characterZIndex] != 95 && characterSpeed > 0)
                            {
                                characterSpeed = Math.Max(characterSpeed, 2);
                                characterInAir(0);
                            }
                        }
                    }
                    else if (xPos - 1 >= 0 && xOffset == 0 && (Game1.levelData[xPos - 1, yPos, characterZIndex] >= canFallFromVerticalWallOrCliff.Length || canFallFromVerticalWallOrCliff[Game1.levelData[xPos - 1, yPos, characterZIndex]]) && (Game1.levelData[xPos - 1, yPos + 1, characterZIndex] != 94 && Game1.levelData[xPos - 1, yPos + 1, characterZIndex] != 95 && characterSpeed < 0))
                    {
                        characterSpeed = Math.Min(characterSpeed, -2);
                        characterInAir(0);
                    }
                }
            }
            else
            {
                characterAngle = 0;
            }

            // Rotation advances by speed/35 radians per frame, or by spin speed while that is set,
            // reversed when upside down, and is then wrapped into [0, 2π].
            if (characterUpsideDown)
            {
                if (Math.Abs(characterSpinSpeed) > 0.1) characterRotation -= characterSpinSpeed / 35;
                else characterRotation -= characterSpeed / 35;
            }
            else
            {
                if (Math.Abs(characterSpinSpeed) > 0.1) characterRotation += characterSpinSpeed / 35;
                else characterRotation += characterSpeed / 35;
            }
            while (characterRotation > Math.PI * 2)
            {
                characterRotation -= (float)(Math.PI * 2);
            }
            while (characterRotation < 0)
            {
                characterRotation += (float)(Math.PI * 2);
            }

            if (characterOffGround == -1) characterSpinSpeed = 0;

            // The angle history is shifted each frame, so index 0 is always this frame's angle.
            for (int i = 9; i >= 1; i--)
            {
                previousAngles[i] = previousAngles[i - 1];
            }
            previousAngles[0] = characterAngle;

            if (characterSpeed > 0) characterFacingRight = true;
            else if (characterSpeed < 0) characterFacingRight = false;

            // Enemies can be destroyed at speed 15 or more, or while airborne, but not while
            // flashing at 100 or above.
            characterCanDestroyEnemies = (Math.Abs(characterSpeed) >= 15 || characterOffGround != -1) && characterFlashing < 100;

            // Tiles 199 and 200 in the row above hurt, including from the neighbouring cell on the
            // side of the cell the character is in.
            if (yPos - 1 >= 0)
            {
                if (Game1.levelData[xPos, yPos - 1, characterZIndex] == 199 || (xPos + 1 < Game1.xSize && Game1.levelData[xPos + 1, yPos - 1, characterZIndex] == 199 && xOffset > 32) || Game1.levelData[xPos, yPos - 1, characterZIndex] == 200 || (xPos - 1 >= 0 && Game1.levelData[xPos - 1, yPos - 1, characterZIndex] == 200 && xOffset < 32))
                {
                    characterHit(false);
                }
            }

            // A solid right wall at the upper right, or one reached through tile 2 stacked above
            // it, stops a character in the right half that is not moving left faster than 3. On
            // the ground it is centred and bounced at a quarter of its speed. In the air it is
            // bounced left unless the cell two rows above is tile 15.
            if (xPos + 1 < Game1.xSize && yPos - 1 >= 0 && yPos + 1 < Game1.ySize && characterSpeed > -3 && xOffset > 32)
            {
                if (isSolidWallR[Game1.levelData[xPos + 1, yPos - 1, characterZIndex]] || (Game1.levelData[xPos + 1, yPos - 1, characterZIndex] == 2 && isSolidWallR[Game1.levelData[xPos + 1, yPos, characterZIndex]]) || (Game1.levelData[xPos + 1, yPos, characterZIndex] == 2 && isSolidWallR[Game1.levelData[xPos + 1, yPos + 1, characterZIndex]] && yOffset > 32))
                {
                    if (xOffset > 32) xOffset--;
                    if (characterOffGround == -1)
                    {
                        xOffset = 32;
                        bounceCharacterOnGround();
                    }
                    else
                    {
                        if (yPos - 2 >= 0 && Game1.levelData[xPos + 1, yPos - 2, characterZIndex] != 15) bounceCharacterBack(false, -1, yMove);
                    }
                }
            }

            // The mirror of the right-wall check, for solid left walls, a character in the left
            // half and speed below 3.
            if (xPos - 1 >= 0 && yPos - 1 >= 0 && yPos + 1 < Game1.ySize && characterSpeed < 3 && xOffset < 32)
            {
                if (isSolidWallL[Game1.levelData[xPos - 1, yPos - 1, characterZIndex]] || (Game1.levelData[xPos - 1, yPos - 1, characterZIndex] == 2 && isSolidWallL[Game1.levelData[xPos - 1, yPos, characterZIndex]]) || (Game1.levelData[xPos - 1, yPos, characterZIndex] == 2 && isSolidWallL[Game1.levelData[xPos - 1, yPos + 1, characterZIndex]] && yOffset > 32))
                {
                    if (xOffset < 32) xOffset++;
                    if (characterOffGround == -1)
                    {
                        xOffset = 32;
                        bounceCharacterOnGround();
                    }
                    else
                    {
                        if (yPos - 2 >= 0 && Game1.levelData[xPos - 1, yPos - 2, characterZIndex] != 18) bounceCharacterBack(false, 1, yMove);
                    }
                }
            }

            // Tile 209 at the upper right turns into 210 and launches the character left at speed
            // 30. If airborne, the jump is rebuilt as a fall with that speed; level 17 plays no
            // sound and counts no spring.
            if (xPos + 1 < Game1.xSize && yPos - 1 >= 0 && Game1.levelData[xPos + 1, yPos - 1, characterZIndex] == 209)
            {
                Game1.levelData[xPos + 1, yPos - 1, characterZIndex] = 210;
                characterSpeed = -30;
                if (characterOffGround != -1)
                {
                    characterOffGround = -1;
                    characterInAir(0);
                }
                if (Game1.level != 17)
                {
                    Game1.springSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0, 0);
                    Game1.statsSprings++;
                }
            }
            // Tile 205 at the upper left turns into 206 and launches the character right at
            // terminal speed, otherwise like the 209 spring.
            if (xPos - 1 >= 0 && yPos - 1 >= 0 && Game1.levelData[xPos - 1, yPos - 1, characterZIndex] == 205)
            {
                Game1.levelData[xPos - 1, yPos - 1, characterZIndex] = 206;
                characterSpeed = terminalVelocity;
                if (characterOffGround != -1)
                {
                    characterOffGround = -1;
                    characterInAir(0);
                }
                if (Game1.level != 17)
                {
                    Game1.springSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0, 0);
                    Game1.statsSprings++;
                }
            }

            // Tiles 92 and 93 in the character's own cell always bounce it left and right
            // respectively.
            if (yPos < Game1.ySize)
            {
                if (Game1.levelData[xPos, yPos, characterZIndex] == 92)
                {
                    bounceCharacterBack(false, -1);
                }
                if (Game1.levelData[xPos, yPos, characterZIndex] == 93)
                {
                    bounceCharacterBack(false, 1);
                }
            }

            // At the bottom row of a wall tile 15 or 20, with an empty cell down-left and a tile
            // below that allows a drop, the character is moved 32 pixels off the wall and dropped.
            // Its speed becomes spin, and its angle history is cleared.
            if (yPos + 1 < Game1.ySize)
            {
                if (xPos - 1 >= 0 && yOffset == 63 && (Game1.levelData[xPos, yPos, characterZIndex] == 15 || Game1.levelData[xPos, yPos, characterZIndex] == 20) && Game1.levelData[xPos - 1, yPos + 1, characterZIndex] == 0 && (Game1.levelData[xPos, yPos + 1, characterZIndex] >= canFallFromVerticalWallOrCliff.Length || canFallFromVerticalWallOrCliff[Game1.levelData[xPos, yPos + 1, characterZIndex]]))
                {
                    xOffset -= 32;
                    realignX(1);
                    // Any jumping value outside -1 to 2 skips the jump-eligibility check and, with
                    // no extra movement given, starts with zero vertical push.
                    characterInAir(-999);
                    characterAngle = 0;
                    characterSpinSpeed = characterSpeed;
                    characterSpeed = 0;
                    for (int i = 0; i < 10; i++)
                    {
                        previousAngles[i] = 0;
                    }
                }
                else if (xPos + 1 < Game1.xSize && yOffset == 63 && (Game1.levelData[xPos, yPos, characterZIndex] == 18 || Game1.levelData[xPos, yPos, characterZIndex] == 22) && Game1.levelData[xPos + 1, yPos + 1, characterZIndex] == 0 && (Game1.levelData[xPos, yPos + 1, characterZIndex] >= canFallFromVerticalWallOrCliff.Length || canFallFromVerticalWallOrCliff[Game1.levelData[xPos, yPos + 1, characterZIndex]]))
                {
                    xOffset += 32;
                    realignX(-1);
                    characterInAir(-999);
                    characterAngle = 0;
                    characterSpinSpeed = characterSpeed;
                    characterSpeed = 0;
                    for (int i = 0; i < 10; i++)
                    {
                        previousAngles[i] = 0;
                    }
                }
            }

            // Landing on tile 198 hurts. Landing on tile 201 fires the big upward jump, turns the
            // tile into 202 and clears the kill bonus.
            if (characterLastTerrain == 198)
            {
                characterHit(false);
            }
            else if (characterLastTerrain == 201)
            {
                enemyPointsExtra = 0;
                characterInAir(2);
                Game1.levelData[fallThroughX, fallThroughY, characterZIndex] = 202;
                if (Game1.level != 17)
                {
                    Game1.springSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0, 0);
                    Game1.statsSprings++;
                }
            }

            // In the air, hitting a ceiling tile (98, 99 or 100 in the own cell or above, or 100
            // beside on the near side) more than two frames after the last ceiling hit rebuilds
            // the path as a flat fall. Moving into 98 or 99 also bounces the character back.
            if (xPos - 1 >= 0 && xPos + 1 < Game1.xSize && yPos - 1 > 0 && yPos < Game1.ySize && characterOffGround != -1 && characterCollidedWithCeiling > 2)
            {
                if (Game1.levelData[xPos, yPos, characterZIndex] == 100 || Game1.levelData[xPos, yPos, characterZIndex] == 98 || Game1.levelData[xPos, yPos, characterZIndex] == 99 || Game1.levelData[xPos, yPos - 1, characterZIndex] == 98 || Game1.levelData[xPos, yPos - 1, characterZIndex] == 99 || (Game1.levelData[xPos - 1, yPos, characterZIndex] == 100 && xOffset > 32) || (Game1.levelData[xPos + 1, yPos, characterZIndex] == 100 && xOffset < 32))
                {
                    characterOffGround = -1;
                    characterInAir(-999);
                    if (characterSpeed > 0)
                    {
                        if (Game1.levelData[xPos, yPos - 1, characterZIndex] == 98 || Game1.levelData[xPos, yPos, characterZIndex] == 98) bounceCharacterBack(false, -1);
                    }
                    else if (characterSpeed < 0)
                    {
                        if (Game1.levelData[xPos, yPos - 1, characterZIndex] == 99 || Game1.levelData[xPos, yPos, characterZIndex] == 99) bounceCharacterBack(false, 1);
                    }
                    characterCollidedWithCeiling = 0;
                }
            }
            characterCollidedWithCeiling++;

            // Tile 213 overhead, while the character is in the upper half of its cell, turns into
            // 214. On the ground this reverses the direction at full speed; in the air it restarts
            // the fall already moving down at terminal speed.
            if (yPos - 1 >= 0 && yOffset <= 32)
            {
                bool spring = false;
                if (Game1.levelData[xPos, yPos - 1, 0] == 213)
                {
                    Game1.levelData[xPos, yPos - 1, 0]++;
                    spring = true;
                }
                else if (xPos - 1 >= 0 && xOffset < 32 && Game1.levelData[xPos - 1, yPos - 1, 0] == 213)
                {
                    Game1.levelData[xPos - 1, yPos - 1, 0]++;
                    spring = true;
                }
                else if (xPos + 1 < Game1.xSize && xOffset > 32 && Game1.levelData[xPos + 1, yPos - 1, 0] == 213)
                {
                    Game1.levelData[xPos + 1, yPos - 1, 0]++;
                    spring = true;
                }
                if (spring)
                {
                    if (characterOffGround == -1) characterSpeed = -Math.Sign(characterSpeed) * terminalVelocity;
                    else
                    {
                        characterOffGround = -1;
                        characterInAir(-1);
                    }
                    if (Game1.level != 17)
                    {
                        Game1.springSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0, 0);
                        Game1.statsSprings++;
                    }
                }
            }

            // Odd invincibility frames spawn item 2000 near the character with horizontal drift of
            // xMove ±5.
            if (characterInvincible % 2 == 1)
            {
                if (characterUpsideDown) Game1.newFallingItem(2000, xPos - 1, yPos, Game1.random.Next(64) + xOffset, 32, xMove + (float)(Game1.random.NextDouble() * 10) - 5);
                else Game1.newFallingItem(2000, xPos - 1, yPos - 1, Game1.random.Next(64) + xOffset, 32, xMove + (float)(Game1.random.NextDouble() * 10) - 5);
            }

            // The kill bonus resets on every ground frame, so only chains of airborne kills grow
            // it.
            if (characterOffGround == -1) enemyPointsExtra = 0;

            // The camera follows with the character 8 columns from the left and 6 rows from the
            // top, clamped to [0, xSize-21] and [0, ySize-11]. Reaching the right clamp on the
            // ground on a multiple-of-4 level enters the boss area, and from then on the camera
            // stops updating.
            if (!inBossArea)
            {
                Game1.levelXPos = xPos - 8;
                if (Game1.levelXPos < 0) Game1.levelXPos = 0;
                else if (Game1.levelXPos > Game1.xSize - 21)
                {
                    Game1.levelXPos = Game1.xSize - 21;
                    if (Game1.level % 4 == 0 && characterOffGround == -1) inBossArea = true;
                }
                Game1.levelYPos = yPos - 6;
                if (Game1.levelYPos < 0) Game1.levelYPos = 0;
                else if (Game1.levelYPos > Game1.ySize - 11) Game1.levelYPos = Game1.ySize - 11;
            }
        }

        /// <summary>
        /// Truncation toward zero after adding 0.49999 gives 2.6 → 3 but 2.5 → 2.
        /// </summary>
        private static int round(float f)
        {
            return (int)(f + 0.49999f);
        }

        /// <summary>
        /// Applies one frame of input; the sign of direction picks the side and its size scales the
        /// push. It is ignored during knockback (flashing exactly 100), and it is inverted upside
        /// down so input matches the screen.
        /// </summary>
        public void moveCharacter(int direction)
        {
            if (characterFlashing == 100) return;
            if (characterUpsideDown) direction = -direction;

            // A speed weaker than the input first jumps to ±1, so from rest with direction 1 the
            // speed becomes 1 and then 1.3 on the ground.
            if (Math.Abs(characterSpeed) < Math.Abs(direction)) characterSpeed = Math.Sign(direction);
            if (characterOffGround != -1)
            {
                characterSpeed += direction * 0.2f;
                // In the air, each remaining point from the current index to 254 is shifted by
                // 10*direction*i/100 pixels, and the shift grows with i. Point 50 moves 5 pixels
                // per call and point 200 moves 20, so the later part of the path bends most.
                for (int i = characterOffGround; i < 255; i++)
                {
                    jumpXOffset[i] += 10 * direction * ((float)i / 100);
                    while (jumpXOffset[i] > 64)
                    {
                        jumpXOffset[i] -= 64;
                        jumpXPos[i]++;
                    }
                    while (jumpXOffset[i] < 0)
                    {
                        jumpXOffset[i] += 64;
                        jumpXPos[i]--;
                    }
                }
            }
            else
            {
                characterSpeed += characterAcceleration * direction;
            }

            // Spin is dropped once real speed overtakes it, so rotation follows speed again.
            if (Math.Abs(characterSpeed) > Math.Abs(characterSpinSpeed)) characterSpinSpeed = 0;
        }

        /// <summary>
        /// Moves one cell when the offset leaves [0,64). A sign of -1 handles only underflow, +1
        /// only overflow, and 0 both; an offset more than 64 out of range is only partly corrected.
        /// </summary>
        private void realignX(sbyte sign)
        {
            if (sign <= 0 && xOffset < 0)
            {
                xOffset += 64;
                xPos--;
            }
            if (sign >= 0 && xOffset >= 64)
            {
                xOffset -= 64;
                xPos++;
            }
        }
        private void realignY(sbyte sign)
        {
            if (sign <= 0 && yOffset < 0)
            {
                yOffset += 64;
                yPos--;
            }
            if (sign >= 0 && yOffset >= 64)
            {
                yOffset -= 64;
                yPos++;
            }
        }

        /// <summary>
        /// Starts a jump or fall with no extra vertical movement; the returned value is false when
        /// nothing was started.
        /// </summary>
        public bool characterInAir(int jumping)
        {
            return characterInAir(jumping, 0);
        }

        /// <summary>
        /// Fails if already airborne, or if a jump (jumping &gt; 0) is asked for from terrain that
        /// canJumpFrom rejects. Otherwise it simulates the whole path of 256 points ahead of time;
        /// updateCharacter then follows it one point per frame.
        /// </summary>
        public bool characterInAir(int jumping, float characterYMovement)
        {
            if (characterOffGround != -1 || (jumping > 0 && characterLastTerrain != -1 && !canJumpFrom[characterLastTerrain])) return false;
            if (characterFlashing == 100) characterFlashing = 99;

            float xMove = (float)(characterSpeed * Math.Cos(characterAngle));
            // Only a quarter of the slope's vertical speed carries into the jump.
            float yMove = (float)(characterSpeed * Math.Sin(characterAngle) * 0.25);


            float yMovement;

            // -1 starts falling at terminal speed; 0 is a plain fall; 1 is a normal jump of 16 up,
            // or 8 down from tile 91; 2 is a big jump of 30 up. Any other value uses the given
            // movement, with downward values cut to 0.
            if (jumping == -1) yMovement = terminalVelocity;
            else if (jumping == 0) yMovement = 0;
            else if (jumping == 1)
            {
                if (characterLastTerrain == 91) yMovement = 8;
                else yMovement = -16;
            }
            else if (jumping == 2) yMovement = -30;
            else yMovement = Math.Min(characterYMovement, 0);

            // Each step adds the current movement, then decays horizontal movement by 2% and slope
            // movement by 5%, and adds 0.5 of gravity. A normal jump from rest therefore peaks
            // after 32 steps. Before each step, any movement longer than 30 pixels is scaled down
            // until it fits.
            for (int jt = 0; jt < 256; jt++)
            {
                while (Math.Sqrt((xMove * xMove) + ((yMove + yMovement) * (yMove + yMovement))) > terminalVelocity)
                {
                    xMove *= 0.98f;
                    yMove *= 0.95f;
                    yMovement *= 0.98f;
                }
                xOffset += xMove;
                yOffset += yMove + yMovement;
                xMove *= 0.98f;
                yMove *= 0.95f;
                realignX(0);
                realignY(0);
                jumpXPos[jt] = xPos;
                jumpXOffset[jt] = xOffset;
                jumpYPos[jt] = yPos;
                jumpYOffset[jt] = yOffset;
                yMovement += 0.5f;
            }

            // The loop leaves the position at the last point, so it is put back to the first
            // point; characterOffGround=1 makes the next frame step from point 0 to point 1.
            xPos = jumpXPos[0];
            xOffset = jumpXOffset[0];
            yPos = jumpYPos[0];
            yOffset = jumpYOffset[0];
            float xTempMove = (jumpXPos[1] - xPos) * 64 + (jumpXOffset[1] - xOffset);
            float yTempMove = (jumpYPos[1] - yPos) * 64 + (jumpYOffset[1] - yOffset);
            // The angle comes from the first step. A purely vertical step gives ±π/2 through the
            // infinite float ratio.
            characterAngle = (float)Math.Atan(yTempMove / xTempMove);
            characterOffGround = 1;
            characterJumping = (jumping > 0);

            // Slow jumps get a fixed spin of 3.44 in the facing direction so the character still
            // turns visibly in the air.
            if (Math.Abs(characterSpeed) < 3.44)
            {
                if (characterFacingRight) characterSpinSpeed = 3.44f;
                else characterSpinSpeed = -3.44f;
            }

            return true;
        }
        public void bounceCharacterBack(bool adjustXPosition, int direction)
        {
            bounceCharacterBack(adjustXPosition, direction, 0);
        }
        /// <summary>
        /// Halves the speed magnitude and points it in the given direction, optionally shifting 32
        /// pixels that way. It then rebuilds the path from the ground state: a plain fall, or 90%
        /// of yMove when yMove is nonzero.
        /// </summary>
        public void bounceCharacterBack(bool adjustXPosition, int direction, float yMove)
        {
            characterSpeed = Math.Abs(characterSpeed) * direction * 0.5f;
            if (adjustXPosition) xOffset += Math.Sign(characterSpeed) * 32;
            characterOffGround = -1;
            if (yMove == 0) characterInAir(0);
            else characterInAir(-999, yMove * 0.9f);
        }
        /// <summary>
        /// loseLife=true always costs a life. Otherwise the hit is ignored while flashing or
        /// invincible; with 100 or more stars it costs 100 stars and a knockback, and with fewer it
        /// costs a life.
        /// </summary>
        public void characterHit(bool loseLife)
        {
            if (!loseLife && (characterFlashing != 0 || characterInvincible != 0)) return;
            Game1.characterHitOnce = true;
            Game1.statsTimesHit++;
            Game1.vibration = 1;
            Game1.characterHitSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0, 0);
            if (Game1.stars >= 100 && !loseLife)
            {
                Game1.stars -= 100;
                byte starLoop = 0;
                byte starValue = 0;

                // Entries are reset to -1 so only this hit's picks are kept.
                for (int i = 0; i < 50; i++) starsFromCharacter[i] = -1;

                // Picks star values 1, 2, 5 or 10 with odds 4, 3, 2 and 1 in 10, redrawing until
                // the total after n picks lies in [2n, 4n] and stays at most 100. The first pick
                // must therefore be 2, and the count lies between 25 and 50, matching the 50-entry
                // array. Indices 0 to 3 become items 249 to 252, the same ids that are collected
                // as 1, 2, 5 and 10 stars.
                while (starValue < 100)
                {
                    byte p;
                    sbyte i = 0;
                    do
                    {
                        p = Convert.ToByte(Game1.random.Next(10));
                        if (p < 4)
                        {
                            p = 1;
                            i = 0;
                        }
                        else if (p < 7)
                        {
                            p = 2;
                            i = 1;
                        }
                        else if (p < 9)
                        {
                            p = 5;
                            i = 2;
                        }
                        else
                        {
                            p = 10;
                            i = 3;
                        }
                    } while (starValue + p < (starLoop + 1) * 2 || starValue + p > (starLoop + 1) * 4 || starValue + p > 100);
                    starsFromCharacter[starLoop] = i;
                    starLoop++;
                    starValue += p;
                }

                // updateCharacter emits these one per frame, from this last index down to 0.
                starsFromCharacterValue = Convert.ToSByte(starLoop - 1);

                // Knockback sends the character at speed 10 away from the side it faces, as a
                // normal jump.
                if (characterFacingRight) characterSpeed = -10;
                else characterSpeed = 10;

                characterOffGround = -1;
                characterInAir(1);
                characterFlashing = 100;
            }
            else
            {
                // Stores the current animation frame; from then on updateCharacter does nothing.
                characterLoseLife = Game1.animationLoopCounter;
            }
        }
        /// <summary>
        /// Reverses direction at a quarter of the speed, so 12 becomes -3.
        /// </summary>
        public void bounceCharacterOnGround()
        {
            characterSpeed = -characterSpeed / 4;
        }
    }
}
