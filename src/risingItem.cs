/*
 * A floating label that rises from a tile and then fades. A positive value is shown as a number,
 * and a negative value picks risingText[-value - 1], so -1 shows 1UP. generateNew centres the
 * label in the 64-wide cell: value 500 has 3 digits, giving xOffset 32 - 28 = 4.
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
    internal class risingItem
    {
        public static String[] risingText = {"1UP" };
        public bool inUse = false;
        public int xPos = 0;
        public int yPos = 0;
        public float xOffset = 0;
        public float yOffset = 0;
        public int value = 0;
        public int digits = 0;
        public Color colour = Color.White;
        int counter = 0;

        public void generateNew(int xPos, int yPos, int value, Color colour)
        {
            inUse = true;
            this.xPos = xPos;
            this.yPos = yPos - 1;
            this.value = value;
            this.colour = colour;
            if (value > 0)
            {
                digits = (int)Math.Log10(value) + 1;
                xOffset = 32 - (int)((float)digits * 9.5);
            }
            else
                xOffset = 32 - Game1.smallFont.MeasureString(risingText[-value-1]).X;
            yOffset = 63;
            counter = 0;
        }

        /// <summary>
        /// On frames 1 to 32 the label rises 2 per frame, 64 in all, then holds until frame 64.
        /// From frame 65 to 89 alpha drops 10 per frame, and frame 90 frees the slot.
        /// </summary>
        public void updateLogic()
        {
            counter++;
            if (counter <= 32)
            {
                yOffset -= 2;
            }
            else if (counter > 64 && counter <= 64 + 25)
            {
                colour.A -= 10;
            }
            else if (counter == 64 + 26)
                inUse = false;
        }
    }
}
