/*
 * Holds the game class's shared static state and runs the end sequence. updateEndSequence picks
 * the tile set from the character's x position. Once the credits have scrolled past, the music has
 * stopped and the character has reached xSize - 1, it records the high score, returns to the title
 * screen and saves. drawEndSequence scrolls the credit rows using the same animationLoopCounter /
 * 70 arithmetic that updateEndSequence uses to decide the text is finished. drawEndSequenceFading
 * darkens the screen around the x positions where the tile set changes, and drawSand renders the
 * sand grains.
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
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Variables

        #region Generic Game Info
        static int[,] singleCollectionTiles = new int[100,2];
        /// <summary>
        /// Indexed first by tile set, then by tile index. Only indices below semiStaticTileStart
        /// have a texture per tile set.
        /// </summary>
        static Texture2D[,] tiles = new Texture2D[tileSets, semiStaticTileStart];
        /// <summary>
        /// Sized for one texture per tile index from semiStaticTileStart up to tileTypes. It has no
        /// tile-set dimension, so these textures are the same whichever tile set is active.
        /// </summary>
        static Texture2D[] semiStaticTiles = new Texture2D[tileTypes - semiStaticTileStart];
        static Texture2D[] staticTiles = new Texture2D[staticTileTypes];
        /// <summary>
        /// Parallel to staticTiles and staticTileAnimationFrames: entry n of each belongs to static
        /// tile type n.
        /// </summary>
        public static Color[] staticTileColours = new Color[staticTileTypes];
        static byte[] staticTileAnimationFrames = new byte[staticTileTypes];

        /// <summary>
        /// Shared frame counter. In the end sequence every count lifts the credit rows by one
        /// pixel, and every 70 counts moves the visible window on by one row.
        /// </summary>
        public static int animationLoopCounter = -25;
        static int gameState = -1;        

        /// <summary>
        /// Read by drawEndSequence with startLevel as the index, only when startLevel is below 4,
        /// the length of this array.
        /// </summary>
        static string[] levelNames = { "ROUND THE GARDEN", "REDBRICK ROAD", "ARCTIC ROLL", "DESERT DASH" };
        #endregion
        
        #region In-Game Effects
        public static int restartPointCounter = 0;
        public static long restartPointTime = 0;

        static long levelStartTime = 0;
        #endregion

        #region Input Info
        /// <summary>
        /// One entry per controller slot. The previous array holds last frame's state, so comparing
        /// the two tells a new press from a held button.
        /// </summary>
        static GamePadState[] currentGP = new GamePadState[4];
        static GamePadState[] previousGP = new GamePadState[4];

        public static float vibration = 0;
        #endregion

        #region Stuff That Falls And Rises     
        /// <summary>
        /// Fixed pool of 100 slots. Each slot's inUse flag says whether it holds a live item.
        /// </summary>
        static fallingItem[] fallingItems = new fallingItem[100];

        static risingItem[] risingItems = new risingItem[100];

        public static Random random = new Random();
        #endregion

        #region Character and Level Creation Variables
        static short[] characterWidth = new short[95];

        public static enemy[] enemies = new enemy[100];

        public static Color[] characterPrimaryColours = new Color[characterColours]; // character colours

        public static Color[] characterSecondaryColours = new Color[characterColours]; // character colours

        /// <summary>
        /// Indexed by enemy type. fallingItem reads it with tileIndex - 1000, so a falling enemy
        /// uses tile indices from 1000 up.
        /// </summary>
        public static Color[] enemyPrimaryColours = new Color[enemyTypes]; // character colours

        public static Color[] enemySecondaryColours = new Color[enemyTypes]; // character colours
        #endregion

        #region Pause Menu Info
        static byte paused = 0;

        static string[] pauseMenuText = new string[] {"Return to Game",
                                                        "Lose Life",
                                                        "Exit to Title Screen",
                                                        "Exit Altogether"};
        #endregion


        #region Saving Variables


        static int loadStorage = 0;

        /// <summary>
        /// Settings, the high-score table and lifetime statistics, kept in one [Serializable]
        /// struct so they can be serialised as a single value.
        /// </summary>
        [Serializable]
        public struct GameSaveData
        {
            public int characterColourIndex;

            public int musicVolume;
            public int soundEffectsVolume;            

            public int gameProgress;

            /// <summary>
            /// The four hs arrays are parallel: entry i of each describes the same high-score row,
            /// ten rows in all.
            /// </summary>
            public string[] hsNames;
            public int[] hsScores;
            public DateTime[] hsDateTimes;
            public int[] hsColours;

            public int gameRuns;
            public long totalScore;
            public long timeRunning;
            public long timePlayed;
            public long starsCollected;

            /// <summary>
            /// Fills in defaults. The bool argument is never read, so any value gives the same
            /// result. Creating the struct without this constructor leaves all four hs arrays null.
            /// </summary>
            public GameSaveData(bool newInstance)
            {
                characterColourIndex = 0;

                musicVolume = 5;
                soundEffectsVolume = 3;

                gameProgress = 0;

                hsNames = new string[] {"Joey Galnonor",
                                        "Terry Jelly",
                                        "Eddie Smelly",
                                        "Kenny Welly",
                                        "Billy Silly",
                                        "Andy Pudding",
                                        "Willy Thingy",
                                        "Pansy Doily",
                                        "Daisy Doily",
                                        "Boggy"};
                hsScores = new int[10];
                hsDateTimes = new DateTime[10];
                hsColours = new int[10];
                for (int i = 0; i < 10; i++)
                {
                    // Scores fall in steps of 5000, from 50000 at row 0 to 5000 at row 9, so the
                    // default table starts sorted highest first. Every row gets the same DateTime
                    // and colour index 0.
                    hsScores[i] = (10 - i) * 5000;
                    hsDateTimes[i] = new DateTime(2009, 09, 05);
                    hsColours[i] = 0;
                }

                gameRuns = 0;
                totalScore = 0;
                timeRunning = 0;
                timePlayed = 0;
                starsCollected = 0;

                               
            }
        }

        static bool disableSaving = false;
        #endregion

        #region Snow and Sandstorm Variables
 
        /// <summary>
        /// Fixed particle pools: 200 snowflakes and 400 sand grains.
        /// </summary>
        static snow[] snowFlakes = new snow[200];


        static sandstorm[] sandGrains = new sandstorm[400];

        #endregion

        #region Background Music

        static Song[] gameMusic = new Song[5];

        #endregion

        #region End Sequence Text
        /// <summary>
        /// One entry per 70-pixel row of the scrolling credits. An empty string is a blank row, a
        /// leading * marks a heading, and %-tokens are filled in by drawEndSequence when the row is
        /// drawn. updateEndSequence measures the end of the credits against this array's length, so
        /// adding rows lengthens the sequence.
        /// </summary>
        static string[] endSequenceText = { "",       "",       "*CONGRATULATIONS",                                          "", 
                                            "",
                                            "You have completed \"On A Roll\"!",                         "",
                                            "",       "",       "",
                                            "Hope you enjoyed the game and didn't",
                                            "spend too long on the last boss.",                          "",
                                            "",
                                            "Originally it was even faster, but I",
                                            "eventually decided that was just too cruel!",               "",
                                            "",       "",       "",
                                            "And now, because the game has absolutely",
                                            "no story to tie up whatsoever and because",
                                            "I can never think of what to put in these",
                                            "end sequences...",                                          "",
                                            "",       "",       "",
                                            "*Some (possibly) interesting statistics",
                                            "*about your game...",                                       "", "",
                                            "Starting level: %v",                                        "",
                                            "",
                                            "Total points scored: %p",                                   "",
                                            "",
                                            "Total lives remaining: %r",                                 "",
                                            "",
                                            "Total stars collected: %s",                                 "",
                                            "",
                                            "Total enemies killed: %e",                                  "",
                                            "",
                                            "Total hidden extra lives found: %x",
                                            "%mx",    "",
                                            "",
                                            "Total times hit: %h",                                       "",
                                            "",
                                            "Total lives lost: %l",                                      "",
                                            "",
                                            "Total playing time: %t",                                    "",
                                            "(for more information, press and",
                                            "hold \"Y\" on the title screen - ",
                                            "try it and see!)",                                          "",
                                            "",
                                            "",
                                            "",
                                            "*And some rather pointless ones:",                          "",
                                            "(clearly stalling for time here, shouldn't",
                                            "have made this music 3 minutes and 17",
                                            "seconds long)",                                             "",
                                            "",
                                            "Total times jumped: %j",                                    "",    
                                            "",
                                            "Total times paused: %u",                                    "",
                                            "",
                                            "Total springs hit: %i",                                     "",
                                            "",
                                            "",
                                            "",
                                            "*Programming, Graphics and Music",                          "",
                                            "By Tom Archer",                                             "",
                                            "",
                                            "",
                                            "",
                                            "*Game Testers",                                             "",
                                            "Alan Brook",
                                            "Carol Stone",
                                            "Wendy Lake",
                                            "Peter Marsh",
                                            "Ellie Wood",
                                            "Mark Field",
                                            "Owen Field",           
                                            "Neil Field",
                                            "Ruth Archer",
                                            "Paul Archer",                                               "",   
                                            "And the fantastic XNA Community",                           "",
                                            "(thanks everyone!)", "",
                                            "",
                                            "",
                                            "",
                                            "Thanks for playing and supporting",
                                            "XBox 360 Indie Games",                                      "",
                                            "",
                                            "",
                                            "",
                                            "Keep looking out for \"On A Roll 2\"!",                     "",
                                            "(possibly)",                                                "",
                                            "",
                                            "",
                                            "",
                                            "*Presented by",                                             "",
                                            "Lattice Games",                                             "",
                                            "www.latticegames.example",                                  "",
                                            "",
                                            "",
                                            "",
                                            "5th September 2009",                                        "",
                                            "",
                                            "",
                                            "",
                                            "",
                                            "",
                                            "*THE END",  };
        #endregion

        #region Button Colours
        static Color buttonAColour = new Color(128, 255, 64);
        static Color buttonBColour = new Color(255, 64, 64);
        static Color buttonXColour = new Color(64, 128, 255);
        static Color buttonYColour = new Color(255, 255, 64);
        #endregion

        #region Save operation
        static int saveOperation = 0;
        static int checkpointReached = 0;
        static bool restartLevelFlag = false;
        #endregion

        #region Fixes on A Roll When Controller Disconnects
        static int useLiveController = 0;
        #endregion

        #region Clouds

        /// <summary>
        /// The three clouds start about 626 apart horizontally (200, 826, 1453), with tops and
        /// offsets at zero.
        /// </summary>
        static int cloud1Left = 200;
        static int cloud2Left = 826;
        static int cloud3Left = 1453;

        static int cloud1Top = 0;
        static int cloud2Top = 0;
        static int cloud3Top = 0;

        static int cloud1XOffset = 0;
        static int cloud2XOffset = 0;
        static int cloud3XOffset = 0;

        #endregion
        #endregion

        #region Drawing



        #region Draw Sand
        /// <summary>
        /// Draws every grain on each call, on screen or not, with the snow texture tinted by the
        /// grain's own colour and scaled to 0.35 about its top-left corner. Like any
        /// SpriteBatch.Draw, it must run between Begin and End.
        /// </summary>
        void drawSand()
        {
            for (int i = 0; i < sandGrains.Length; i++)
            {
                spriteBatch.Draw(snow, new Vector2(sandGrains[i].X, sandGrains[i].Y), null, sandGrains[i].colour, 0.0f, Vector2.Zero, 0.35f, SpriteEffects.None, 0);
            }
        }
        #endregion

        #region End Sequence Text
        /// <summary>
        /// Row i is drawn at y = SH + frameLevelStart - animationLoopCounter + i * 70. The loop
        /// visits the 13 rows from counter / 70 - 14 to counter / 70 - 2; a counter of 1400, for
        /// example, gives rows 6 to 18.
        /// </summary>
        void drawEndSequence()
        {
            for (int i = (animationLoopCounter / 70) - 14; i < (animationLoopCounter / 70) - 1; i++)
            {

                // Early on the window starts below zero, and near the end it runs past the last
                // row, so out-of-range indices are skipped.
                if (i >= 0 && i < endSequenceText.Length)
                {

                    // Empty rows are spacing only. Skipping them also keeps Substring(0, 1) below
                    // from running on an empty string, which would throw.
                    if (endSequenceText[i] != "")
                    {


                        Color colour;
                       String text;

                        // Headings are drawn in light blue (128, 192, 255) with the marker
                        // removed.
                        if (endSequenceText[i].Substring(0, 1) == "*")
                        {
                            colour = new Color(128, 192, 255);
                            text = endSequenceText[i].Substring(1);
                        }
                        else
                        {
                            colour = Color.White;
                            text = endSequenceText[i];
                        }

                        string levelText;

                        // startLevel 2, for example, gives "3 - ARCTIC ROLL"; 4 or above shows END
                        // SEQUENCE.
                        if (startLevel < 4)
                            levelText = (startLevel + 1) + " - " + levelNames[startLevel];
                        else
                            levelText = "END SEQUENCE";

                        // Every row goes through all the replacements, and rows with no token come
                        // out unchanged. Replacing %x here leaves %mx intact, because in %mx the %
                        // is followed by m.
                        text = text.Replace("%p", score.ToString()).
                                        Replace("%r", lives.ToString()).
                                        Replace("%v", levelText).
                                        Replace("%x", statsHiddenLives.ToString()).
                                        Replace("%s", statsStars.ToString()).
                                        Replace("%l", statsLivesLost.ToString()).
                                        Replace("%e",  statsEnemiesKilled.ToString()).
                                        Replace("%j", statsJumps.ToString()).
                                        Replace("%t", timeString(statsPlayingTime)).
                                        Replace("%h", statsTimesHit.ToString()).
                                        Replace("%u", statsPaused.ToString()).
                                        Replace("%i", statsSprings.ToString());



                        // "%mx" is a separate token from "%x". Its text depends on whether all 12
                        // hidden lives were found.
                        if(statsHiddenLives != 12)
                            text = text.Replace("%mx", "(can you find all 12?)");
                        else
                            text = text.Replace("%mx", "(well done, you found them all!)");

                        drawText(text, 1, -999999, SH + frameLevelStart - animationLoopCounter + (i * 70), colour, Color.Black, 1.0f, 0, false);

                    }
                
                }
            }
        }
        #endregion

        #region End Sequence Fade Effect
        /// <summary>
        /// Covers the screen with black whose alpha follows c.xPos through three windows centred on
        /// 415, 940 and 1380, the points where updateEndSequence switches tile set. In each window
        /// alpha climbs from 0 to 255 over 20 units, holds 255 for 20, then falls over 20, so each
        /// switch happens while the screen is fully black.
        /// </summary>
        void drawEndSequenceFading()
        {
            byte fade = 0;

            // Example: xPos 395 gives (395 - 385) * 12.75 = 127.5, which Convert.ToByte rounds to
            // 128. Outside all three windows fade stays 0.
            if (c.xPos > 385 && c.xPos < 405)
                fade = Convert.ToByte((c.xPos - 385) * (255 / 20.0));
            else if (c.xPos >= 405 && c.xPos <= 425)
                fade = 255;
            else if (c.xPos > 425 && c.xPos < 445)
                fade = Convert.ToByte((445 - c.xPos) * (255 / 20.0));


            if (c.xPos > 910 && c.xPos < 930)
                fade = Convert.ToByte((c.xPos - 910) * (255 / 20.0));
            else if (c.xPos >= 930 && c.xPos <= 950)
                fade = 255;
            else if (c.xPos > 950 && c.xPos < 970)
                fade = Convert.ToByte((970 - c.xPos) * (255 / 20.0));

            if (c.xPos > 1350 && c.xPos < 1370)
                fade = Convert.ToByte((c.xPos - 1350) * (255 / 20.0));
            else if (c.xPos >= 1370 && c.xPos <= 1390)
                fade = 255;
            else if (c.xPos > 1390 && c.xPos < 1410)
                fade = Convert.ToByte((1410 - c.xPos) * (255 / 20.0));

            // At zero alpha no overlay is drawn, so most of the run adds no draw call.
            if (fade != 0)
                spriteBatch.Draw(whiteScreen, new Vector2(0, 0), new Color(0, 0, 0, (int)fade));

        }
        #endregion
        #endregion

        #region Updating
        #region Update End Sequence
        /// <summary>
        /// Thresholds run from highest to lowest, so the first match wins. For example, xPos 1000
        /// passes 940 but not 1380 and gets tile set 2.
        /// </summary>
        void updateEndSequence()
        {
            if(c.xPos >= 1380)
                tileSet = 3;
            else if (c.xPos >= 940)
                tileSet = 2;
            else if (c.xPos >= 415)
                tileSet = 1;
            else
                tileSet = 0;

            // The sequence ends only when all three hold: the window's first row, counter / 70 -
            // 14, is past the array's length so no text remains; the music has stopped; and the
            // character is at xSize - 1. The high score is checked before backToTitleScreen runs,
            // and the save comes last.
            if (((animationLoopCounter / 70) - 14 > endSequenceText.Length) && MediaPlayer.State == MediaState.Stopped && c.xPos >= xSize - 1)
            {
                checkHighScore();

                backToTitleScreen(true);

                performSave(false);

                

            }
        }
        #endregion
        #endregion
    }
}
