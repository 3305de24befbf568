/*
 * A short-lived particle that is launched upward and falls away, spinning and fading. generateNew
 * starts it with half the character's speed sideways and an upward speed of 15. Each updateLogic
 * call then moves it under gravity until inUse goes false. Its position is a tile coordinate plus
 * an offset within a 64-unit cell.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace OnARoll
{
    internal class fallingItem
    {
        
        public bool inUse = false;
        float xMove = 0;
        float yMove = 0;
        public int xPos = 0;
        public float xOffset = 0;
        public int yPos = 0;
        public float yOffset = 0;
        public int tileIndex = 0;
        public float sizeAndAlpha = 1.0f;
        public float rotation = 0.0f;
        float rotationChange = 0.0f;
        public Color colour = Color.White;
        public Color colour2 = Color.White;
        public Color colour3 = Color.White;

        public void generateNew(int tileIndex, int xPos, int yPos, float characterSpeed, float xOffset, float yOffset, float rotation)
        {
            inUse = true;
            xMove = characterSpeed / 2;
            yMove = -15;
            this.xPos = xPos;
            this.yPos = yPos;
            this.xOffset = xOffset;
            this.yOffset = yOffset;
            sizeAndAlpha = 1;
            this.rotation = rotation;
            this.tileIndex = tileIndex;
            // Tile indices below 1000 take a static tile colour. From 1000 to 1999 they take an
            // enemy type's two colours. Anything higher is white and gets a random spin.
            if (tileIndex < 1000)
            {
                
                colour = Game1.getStaticTileColour(tileIndex);
                rotationChange = 0;
            }
            else if (tileIndex < 2000)
            {
                colour = Game1.enemyPrimaryColours[tileIndex-1000];
                colour2 = Game1.enemySecondaryColours[tileIndex - 1000];
                colour3 = Color.White;
                rotationChange = 0;
            }
            else
            {
                colour = Color.White;
                // Spin per frame is random in the range -0.5 to 0.5.
                rotationChange = (float)(Game1.random.NextDouble() - 0.5);
            }
        }

        public void updateLogic()
        {
            xOffset += xMove;
            yOffset += yMove;
            // Gravity: yMove starts at -15 and gains 0.8 each frame, so the item rises for about
            // 19 frames before falling.
            yMove += 0.8f;
            // Carries offset overflow into the tile coordinate; for example, xOffset 70 becomes 6
            // with xPos one higher. An offset of exactly 64 is left in place.
            while (xOffset < 0)
            {
                xOffset += 64;
                xPos--;
            }
            while (xOffset > 64)
            {
                xOffset -= 64;
                xPos++;
            }

            while (yOffset < 0)
            {
                yOffset += 64;
                yPos--;
            }
            while (yOffset > 64)
            {
                yOffset -= 64;
                yPos++;
            }
            rotation += rotationChange;

            // Loses 0.01 per frame, so an item lives about 100 frames. The alpha of all three
            // colours tracks what remains.
            sizeAndAlpha -= 0.01f;
            if (sizeAndAlpha <= 0)
                inUse = false;
            else
            {
                colour.A = Convert.ToByte(sizeAndAlpha * 255);
                colour2.A = Convert.ToByte(sizeAndAlpha * 255);
                colour3.A = Convert.ToByte(sizeAndAlpha*255);

            }

        }

    }
}
