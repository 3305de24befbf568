/*
 * One snowflake that falls 2 pixels a frame from the row it is given, with random x, transparency,
 * scale and drift. advanceSnow changes the drift by up to ±0.05 a frame, within ±5. A flake more
 * than 20 pixels off either side reappears at that side's edge. A flake past the bottom restarts
 * at the top at a random x, and any reset rerolls its alpha, scale and drift.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace OnARoll {
    class snow {
        public float X;
        public int Y;
        public Color colour;
        public float scale;
        float xMove;

        public snow( int Y ) {
            X = Game1.random.Next( Game1.SW );
            this.Y = Y;
            colour = new Color( 255, 255, 255, Game1.random.Next( 256 ) );
            scale = ( float )Game1.random.NextDouble();
            xMove = ( float )( Game1.random.NextDouble() * 6 ) - 3;
        }

        public void advanceSnow() {
            xMove += ( float )( Game1.random.NextDouble() * 0.1 - 0.05 );
            if ( xMove < -5 ) { xMove = -5; }
            else if ( xMove > 5 ) { xMove = 5; }
            X += xMove;
            Y += 2;

            bool newFlake = false;
            if ( X < -20 ) { X = 0; newFlake = true; }
            else if ( X >= Game1.SW + 20 ) { X = Game1.SW - 1; newFlake = true; }
            if ( Y > Game1.SH ) {
                X = Game1.random.Next( Game1.SW );
                Y = 0;
                newFlake = true;
            }
            if ( newFlake ) {
                colour = new Color( 255, 255, 255, Game1.random.Next( 256 ) );
                scale = ( float )Game1.random.NextDouble();
                xMove = ( float )( Game1.random.NextDouble() * 6 ) - 3;
            }
        }
    }
}
