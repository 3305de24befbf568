/*
 * One sand particle blown leftwards, placed at a random point with a random yellow shade.
 * advanceSand jitters each velocity by up to ±0.5 a frame. The x speed is clamped to −15…−3, so it
 * always moves left, and the y speed to −15…3. A particle more than 10 pixels past the left, top
 * or bottom edge reappears at the opposite edge with a new, brighter shade.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace OnARoll {
    class sandstorm {
        public float X;
        public float Y;
        float xMove;
        float yMove;
        public Color colour;

        public sandstorm() {
            X = Game1.random.Next( Game1.SW );
            Y = Game1.random.Next( Game1.SH );
            byte tempColourNumber = Convert.ToByte( Game1.random.Next( 64, 192 ) );
            colour = new Color( tempColourNumber, tempColourNumber, 0 );
            // The starting x speed lies in −15…−3 and the y speed in −15…3, matching the clamps
            // used by advanceSand.
            xMove = ( float )( Game1.random.NextDouble() * 12 ) - 15;
            yMove = ( float )( Game1.random.NextDouble() * 18 ) - 15;
        }

        public void advanceSand() {
            xMove += ( float )( Game1.random.NextDouble() - 0.5 );
            if ( xMove < -15 ) { xMove = -15; }
            else if ( xMove > -3 ) { xMove = -3; }
            X += xMove;
            yMove += ( float )( Game1.random.NextDouble() - 0.5 );
            if ( yMove < -15 ) { yMove = -15; }
            else if ( yMove > 3 ) { yMove = 3; }
            Y += yMove;

            bool newColour = false;
            if ( X < -10 ) { X = Game1.SW - 1; newColour = true; }
            if ( Y < -10 ) { Y = Game1.SH - 1; newColour = true; }
            else if ( Y > Game1.SH + 10 ) { Y = 0; newColour = true; }
            if ( newColour ) {
                byte tempColourNumber = Convert.ToByte( Game1.random.Next( 128, 256 ) );
                colour = new Color( tempColourNumber, tempColourNumber, 0 );
            }
        }
    }
}
