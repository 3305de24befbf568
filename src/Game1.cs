/*
 * Sets up an XNA tile-based game: the window size, the pools and lookup tables used during play,
 * and every texture, font, song and sound the game draws or plays. The constructor fixes a
 * 1280x720 back buffer and registers gamer services. The framework then calls Initialize, which
 * fills the object pools for falling and rising items, enemies, snow and sand, and builds the
 * static tile colour and frame tables, random cloud placement and the character and enemy
 * palettes. Its base call in turn triggers LoadContent, which creates the SpriteBatch and loads
 * assets through the content manager. Most state sits in static fields, so the rest of the partial
 * class reads and writes it directly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace OnARoll
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Created in the constructor, because XNA needs the graphics device manager to exist
        /// before Initialize runs.
        /// </summary>
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Built in LoadContent, since it needs the GraphicsDevice, which does not exist yet while
        /// the constructor runs.
        /// </summary>
        SpriteBatch spriteBatch;
        //Game name etc.
        private const string companyName = "Galnonor Software";
        private const string companyWebsite = "www.galnonorsoftware.example";
        private const string releaseDate = "5th September 2009";
        private const string versionNumber = "Version 1.0";
        //Storage
        private const string storageContainerName = "On A Roll";
        /// <summary>
        /// File name used for saved data inside the storage container named above; the loaded or
        /// saved contents live in gameSaveData.
        /// </summary>
        private const string gameSaveDataFilename = "save.dat";
        public static GameSaveData gameSaveData;
        //Tiles
        private const int tilesAcross = 18;
        private const int tilesDown = 13;
        private const int frameLevelStart = 200;
        public static byte[, ,] levelData;
        /// <summary>
        /// Number of tile sets; LoadContent loads textures for sets 0 to 3 into the first index of
        /// the tiles array.
        /// </summary>
        private const byte tileSets = 4;
        /// <summary>
        /// One past the last tile type, so semi-static types run from 198 to 220, which is 23
        /// textures stored at indices 0 to 22.
        /// </summary>
        public const byte tileTypes = 221;
        /// <summary>
        /// Initialize fills the colour and animation-frame tables for static types 0 to 21, and
        /// LoadContent loads textures for types 0 to 6 and 11 to 21.
        /// </summary>
        public const byte staticTileTypes = 22;
        /// <summary>
        /// Splits tile types: types below this value get one texture per tile set, while types from
        /// here up to tileTypes share a single texture across all sets.
        /// </summary>
        public const byte semiStaticTileStart = 198;
        //Fonts
        private static SpriteFont extraLargeFont;
        private static SpriteFont largeFont;
        private static SpriteFont mediumFont;
        public static SpriteFont smallFont;
        //Stars
        private static int pausedAnimationLoopCounter = 0;
        /// <summary>
        /// These counters are public so that code outside this class can change them during play.
        /// </summary>
        public static int stars;
        private static int totalStars;
        public static int displayStars;
        public static int score;
        public static int lives;
        public static bool characterHitOnce;
        private static int cheatCharacter;
        private static bool infiniteLives;
        private static int cheatProgress;
        private static int optionsScreenMenuSelection;
        //Character
        private static character c;
        //Level
        private static int startLevel;
        public static int level;
        public static int levelXPos;
        public static int levelYPos;
        private static float levelXOffset;
        private static float levelYOffset;
        public static int xSize;
        public static int ySize;
        private static int tileSet;
        //Restart Points
        public static int restartPointX;
        public static int restartPointY;
        //End Level Bonuses
        private static long levelEndTime;
        private static long pauseTime;
        private static int timeBonus;
        private static int allStarsBonus;
        private static int allEnemiesBonus;
        private static int characterNotHitBonus;
        /// <summary>
        /// Size of the enemy palettes; Initialize sets six primary colours, indices 0 to 5, and
        /// derives a secondary for each.
        /// </summary>
        private const byte enemyTypes = 6;
        //Misc
        public const int tileSize = 64;
        public const int pointsForEnemyKill = 100;
        public const int maxPointsForEnemyKill = 400;
        public const int pointsForExtraLife = 10000;
        public const int pointsForLevelEndBonuses = 500;
        public const int pauseMenuTop = 300;
        public const int pauseMenuItems = 4;
        private const int totalOptions = 3;
        /// <summary>
        /// Size of the character palettes, filled for indices 0 to 11 in Initialize.
        /// </summary>
        private const int characterColours = 12;
        //Input
        private static int thisPlayerIndex;
        private static KeyboardState currentKB;
        private static KeyboardState previousKB;
        //Images
        private static Texture2D whiteScreen;
        private static Texture2D characterLayer1;
        private static Texture2D characterLayer2;
        private static Texture2D enemyLayer2;
        private static Texture2D characterLayer3;
        private static Texture2D bossLayer1;
        private static Texture2D bossLayer2;
        private static Texture2D characterLayer2Large;
        private static Texture2D bossLayer3;
        private static Texture2D sparkle;
        private static Texture2D enemySpikes;
        private static Texture2D bossSpikes;
        private static Texture2D joey;
        private static Texture2D sauber;
        private static string pausedMessage;
        //Storage
        private static IAsyncResult storageSelectionResult;
        private static StorageDevice storageDevice;
        //Music
        private static Texture2D snow;
        private static Song bossMusic;
        private static Song gameOverMusic;
        private static Song levelCompleteMusic;
        private static Song logoMusic;
        private static Song titleMusic;
        //Sounds
        private static SoundEffect jumpSound;
        private static SoundEffect levelEndBonusSound;
        private static SoundEffect levelEndBonusEndSound;
        public static SoundEffect characterHitSound;
        public static SoundEffect enemyHitSound;
        public static SoundEffect springSound;
        public static SoundEffect starSound;
        public static SoundEffect bonusSound;
        public static SoundEffect restartPointSound;
        //Level Stats
        private static int statsHiddenLives;
        private static int statsStars;
        private static int statsLivesLost;
        public static int statsEnemiesKilled;
        private static int statsJumps;
        private static long statsPlayingTime;
        public static int statsTimesHit;
        private static int statsPaused;
        public static int statsSprings;
        //Screens
        private static Texture2D gameLogo;
        private static Texture2D titleScreen;
        private static Texture2D numbers;
        private static Texture2D optionsArrowLeft;
        private static Texture2D optionsArrowRight;
        private static Texture2D selectBox;
        private static Texture2D soundOn;
        private static Texture2D soundOff;
        //Level Boss
        private static boss gameBoss;
        //Global Screen Variables
        public static int SW;
        public static int SH;
        //Score Screen
        private static int highScoreIndex;
        private static bool optionsChanged;
        private static Texture2D levelIntroOval;
        private static Texture2D companyLogo;
        //Backgrounds
        private static Texture2D fixedBackground1;
        private static Texture2D fixedBackground3;
        private static Texture2D fixedBackground4;
        private static Texture2D background1Left;
        private static Texture2D background1Right;
        private static Texture2D background2;
        private static Texture2D background3;
        private static Texture2D background4Left;
        private static Texture2D background4Right;
        private static Texture2D cloud1;
        private static Texture2D cloud2;
        private static Texture2D cloud3;

        /// <summary>
        /// Runs before Initialize and LoadContent, so it only sets up what must exist before the
        /// graphics device is created.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // Gamer services must be registered as a component for the Guide call at the end of
            // Initialize to work.
            Components.Add(new GamerServicesComponent(this));

            // Set first so that the preferred back buffer size and every later use of SW and SH
            // agree.
            SW = 1280;
            SH = 720;
            graphics.PreferredBackBufferWidth = SW;
            graphics.PreferredBackBufferHeight = SH;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            //Falling Items
            for (int fallingItemCounter = 0; fallingItemCounter < fallingItems.Length; fallingItemCounter++)
                fallingItems[fallingItemCounter] = new fallingItem();

            //Rising Items
            for (int risingItemCounter = 0; risingItemCounter < risingItems.Length; risingItemCounter++)
                risingItems[risingItemCounter] = new risingItem();

            //Characters
            for (int enemyCounter = 0; enemyCounter < enemies.Length; enemyCounter++)
                enemies[enemyCounter] = new enemy();

            //Snow
            for (int snowCounter = 0; snowCounter < snowFlakes.Length; snowCounter++)
            {
                // Staggers flakes evenly down the screen. Multiplying before dividing keeps the
                // integer maths exact enough; with 90 flakes, flake 45 gets 45 * 720 / 90 = 360,
                // whereas dividing first would round SH / length down before scaling.
                snowFlakes[snowCounter] = new snow(snowCounter * SH / snowFlakes.Length);
            }

            //Sandstorm
            for (int sandCounter = 0; sandCounter < sandGrains.Length; sandCounter++) sandGrains[sandCounter] = new sandstorm();

            // Builds two lookup tables for static tile types 0 to 21: a colour and a number of
            // animation frames for each.
            for (byte staticTileCounter = 0; staticTileCounter < staticTileTypes; staticTileCounter++)
            {
                // Types 0 to 6 take the rainbow from violet to red, types 11 to 21 are white, and
                // the default case leaves types 7 to 10 black.
                switch (staticTileCounter)
                {
                    case 0:
                        staticTileColours[staticTileCounter] = Color.Violet;
                        break;
                    case 1:
                        staticTileColours[staticTileCounter] = Color.Indigo;
                        break;
                    case 2:
                        staticTileColours[staticTileCounter] = Color.Blue;
                        break;
                    case 3:
                        staticTileColours[staticTileCounter] = Color.Green;
                        break;
                    case 4:
                        staticTileColours[staticTileCounter] = Color.Yellow;
                        break;
                    case 5:
                        staticTileColours[staticTileCounter] = Color.Orange;
                        break;
                    case 6:
                        staticTileColours[staticTileCounter] = Color.Red;
                        break;
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                        staticTileColours[staticTileCounter] = Color.White;
                        break;
                    default:
                        staticTileColours[staticTileCounter] = Color.Black;
                        break;
                }
                // Types 0 to 6, 11 to 14 and 18 get 16 frames. The else-if catches 7 to 10, which
                // get 0, and the last branch leaves 15, 16, 17, 19, 20 and 21 with 1 frame.
                if (staticTileCounter <= 6 || (staticTileCounter >= 11 && staticTileCounter <= 14) || staticTileCounter == 18)
                    staticTileAnimationFrames[staticTileCounter] = 16;
                else if (staticTileCounter <= 10)
                    staticTileAnimationFrames[staticTileCounter] = 0;
                else
                    staticTileAnimationFrames[staticTileCounter] = 1;
            }

            // Next(151) returns 0 to 150 inclusive, so each cloud's top starts somewhere in the
            // upper 151 pixels.
            cloud1Top = random.Next(151);
            cloud2Top = random.Next(151);
            cloud3Top = random.Next(151);
            // The offset comes out between -50 and 49.
            cloud1XOffset = random.Next(100) - 50;
            cloud2XOffset = random.Next(100) - 50;
            cloud3XOffset = random.Next(100) - 50;

            // Twelve character colours, matching characterColours; each slot must be set before
            // the loop below derives its partner.
            characterPrimaryColours[0] = Color.Crimson;
            characterPrimaryColours[1] = Color.SaddleBrown;
            characterPrimaryColours[2] = Color.Chocolate;
            characterPrimaryColours[3] = Color.Orange;
            characterPrimaryColours[4] = Color.Yellow;
            characterPrimaryColours[5] = Color.LawnGreen;
            characterPrimaryColours[6] = Color.Green;
            characterPrimaryColours[7] = Color.LightSkyBlue;
            characterPrimaryColours[8] = Color.DarkBlue;
            characterPrimaryColours[9] = Color.DarkOrchid;
            characterPrimaryColours[10] = Color.Violet;
            characterPrimaryColours[11] = Color.Gainsboro;

            // Each secondary colour comes from oppositeColour applied to the primary at the same
            // index, so the two palettes stay paired by index.
            for (byte characterColour = 0; characterColour < characterColours; characterColour++)
                characterSecondaryColours[characterColour] = oppositeColour(characterPrimaryColours[characterColour]);

            // Six enemy colours, one per enemy type, matching enemyTypes.
            enemyPrimaryColours[0] = Color.Crimson;
            enemyPrimaryColours[1] = Color.Orange;
            enemyPrimaryColours[2] = Color.Yellow;
            enemyPrimaryColours[3] = Color.LawnGreen;
            enemyPrimaryColours[4] = Color.DarkOrchid;
            enemyPrimaryColours[5] = Color.LightYellow;

            for (byte enemyColour = 0; enemyColour < enemyTypes; enemyColour++)
                enemySecondaryColours[enemyColour] = oppositeColour(enemyPrimaryColours[enemyColour]);

            // Initializes the registered components, including gamer services, and then calls
            // LoadContent, so all assets are loaded once this returns.
            base.Initialize();

            // Placed after base.Initialize, once the gamer services component has been
            // initialized.
            Guide.NotificationPosition = NotificationPosition.CenterRight;
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            //Tiles
            for (byte tileSet = 0; tileSet < tileSets; tileSet++)
            {
                // Tile type 0 never gets a texture here, and types from semiStaticTileStart
                // upwards are handled by the next loop.
                for (byte tileType = 1; tileType < semiStaticTileStart; tileType++)
                {
                    // Type 100 is skipped in every tile set, so no texture is loaded for it.
                    if (tileType == 100)
                        continue;

                    // Each set loads a shared low range and its own high range. For example, set 1
                    // loads types 1 to 107 (except 100) and 148 to 197, leaving 108 to 147 without
                    // a texture, while set 0 loads 1 to 105 and 155 to 197.
                    if ((tileSet == 0 && (tileType <= 105 || tileType >= 155)) ||
                        (tileSet == 1 && (tileType <= 107 || tileType >= 148)) ||
                        (tileSet == 2 && (tileType <= 105 || tileType >= 172)) ||
                        (tileSet == 3 && (tileType <= 105 || tileType >= 181)))
                    {
                        int tileNumber;

                        // Some types reuse another type's image: 94 and 95 load image 2, 96 and 97
                        // load image 1, 92 loads 15 and 93 loads 18. For example, set 2 type 95
                        // loads "tile2-2" but is stored under type 95.
                        if (tileType == 94 || tileType == 95)
                            tileNumber = 2;
                        else if (tileType == 96 || tileType == 97)
                            tileNumber = 1;
                        else if (tileType == 92)
                            tileNumber = 15;
                        else if (tileType == 93)
                            tileNumber = 18;
                        else
                            tileNumber = tileType;
                        // Asset names follow "tile<set>-<number>", so set 3 type 40 loads
                        // images\tiles\tile3-40.
                        tiles[tileSet, tileType] = Content.Load<Texture2D>("images\\tiles\\tile" + tileSet + "-" + tileNumber);
                    }
                }
            }

            //Semi-static Tiles
            for (byte semiStaticCounter = semiStaticTileStart; semiStaticCounter < tileTypes; semiStaticCounter++)
            {
                // Semi-static tiles have one texture each, shared by every tile set.
                int tileNumber;

                // Types 204, 208, 212 and 216 reuse the image two numbers lower, so 204 loads
                // tile202 while still filling its own slot.
                if (semiStaticCounter == 204 || semiStaticCounter == 208 || semiStaticCounter == 212 || semiStaticCounter == 216)
                    tileNumber = semiStaticCounter - 2;
                else 
                    tileNumber = semiStaticCounter;
                // Subtracting semiStaticTileStart makes the array zero-based: type 198 goes to
                // index 0 and type 220 to index 22.
                semiStaticTiles[semiStaticCounter - semiStaticTileStart] = Content.Load<Texture2D>("images\\semiStaticTiles\\tile" + tileNumber);
            }

            //Static tiles
            staticTiles[0] = Content.Load<Texture2D>("images\\staticTiles\\tile255");
            // Static types 1 to 6 share the texture of type 0 and differ only by the colours set
            // in Initialize.
            for (int staticCounter = 1; staticCounter <= 6; staticCounter++)
                staticTiles[staticCounter] = staticTiles[0];

            // Types 11 to 21 load images numbered downwards from 255, so type 11 loads tile244 and
            // type 21 loads tile234. No texture is loaded for types 7 to 10.
            for (int staticCounter = 11; staticCounter <= 21; staticCounter++)
                staticTiles[staticCounter] = Content.Load<Texture2D>("images\\staticTiles\\tile" + (255 - staticCounter));

            //Fonts
            extraLargeFont = Content.Load<SpriteFont>("fonts\\extralarge");
            largeFont = Content.Load<SpriteFont>("fonts\\large");
            mediumFont = Content.Load<SpriteFont>("fonts\\medium");
            smallFont = Content.Load<SpriteFont>("fonts\\small");
            // Caches the large font's pixel width for the 95 printable ASCII characters 32 to 126,
            // indexed from 0. For example, 'A' (65) is stored at index 33. Each width is cast to
            // short, which drops any fraction.
            for (byte characterCounter = 32; characterCounter < 127; characterCounter++) characterWidth[characterCounter - 32] = (short)largeFont.MeasureString(Convert.ToString((char)characterCounter)).X;

            //Characters
            characterLayer1 = Content.Load<Texture2D>("images\\characterLayer1");
            characterLayer2 = Content.Load<Texture2D>("images\\characterLayer2");
            enemyLayer2 = Content.Load<Texture2D>("images\\enemyLayer2");
            characterLayer3 = Content.Load<Texture2D>("images\\characterLayer3");
            bossLayer1 = Content.Load<Texture2D>("images\\bossLayer1");
            bossLayer2 = Content.Load<Texture2D>("images\\bossLayer2");
            characterLayer2Large = Content.Load<Texture2D>("images\\characterLayer2Large");
            bossLayer3 = Content.Load<Texture2D>("images\\bossLayer3");
            sparkle = Content.Load<Texture2D>("images\\sparkle");

            enemySpikes = Content.Load<Texture2D>("images\\enemySpikes");
            bossSpikes = Content.Load<Texture2D>("images\\bossSpikes");

            joey = Content.Load<Texture2D>("images\\joey");
            sauber = Content.Load<Texture2D>("images\\sauber");

            gameLogo = Content.Load<Texture2D>("images\\gamelogo");
            titleScreen = Content.Load<Texture2D>("images\\title");
            numbers = Content.Load<Texture2D>("images\\numbers");

            optionsArrowLeft = Content.Load<Texture2D>("images\\optionsArrowLeft");
            optionsArrowRight = Content.Load<Texture2D>("images\\optionsArrowRight");
            selectBox = Content.Load<Texture2D>("images\\selectbox");
            soundOn = Content.Load<Texture2D>("images\\soundon");
            soundOff = Content.Load<Texture2D>("images\\soundoff");

            snow = Content.Load<Texture2D>("images\\snow");
            whiteScreen = Content.Load<Texture2D>("images\\whitescreen");
            levelIntroOval = Content.Load<Texture2D>("images\\levelintrooval");
            companyLogo = Content.Load<Texture2D>("images\\logo");

            // Level music assets are named 1 to 5 and stored at indices 0 to 4 of gameMusic.
            for (int music = 1; music <= 5; music++) gameMusic[music - 1] = Content.Load<Song>("audio\\" + music);
            bossMusic = Content.Load<Song>("audio\\boss");
            levelCompleteMusic = Content.Load<Song>("audio\\levelcomplete");
            logoMusic = Content.Load<Song>("audio\\logo");
            titleMusic = Content.Load<Song>("audio\\title");
            gameOverMusic = Content.Load<Song>("audio\\gameover");

            // Most of these effects are public static so that other classes can play them
            // directly.
            characterHitSound = Content.Load<SoundEffect>("audio\\characterhit");
            enemyHitSound = Content.Load<SoundEffect>("audio\\enemyhit");
            bonusSound = Content.Load<SoundEffect>("audio\\bonus");
            jumpSound = Content.Load<SoundEffect>("audio\\jump");
            levelEndBonusSound = Content.Load<SoundEffect>("audio\\levelendbonus");
            levelEndBonusEndSound = Content.Load<SoundEffect>("audio\\levelendbonusend");
            springSound = Content.Load<SoundEffect>("audio\\spring");
            starSound = Content.Load<SoundEffect>("audio\\star");
            restartPointSound = Content.Load<SoundEffect>("audio\\restartpoint");

            // Backgrounds 1 and 4 are split into left and right halves, and the three cloud images
            // pair with the random tops and offsets chosen in Initialize.
            fixedBackground1 = Content.Load<Texture2D>("images\\backgrounds\\fixedbackground1");
            fixedBackground3 = Content.Load<Texture2D>("images\\backgrounds\\fixedbackground3");
            fixedBackground4 = Content.Load<Texture2D>("images\\backgrounds\\fixedbackground4");
            background1Left = Content.Load<Texture2D>("images\\backgrounds\\background1l");
            background1Right = Content.Load<Texture2D>("images\\backgrounds\\background1r");
            background2 = Content.Load<Texture2D>("images\\backgrounds\\background2");
            background3 = Content.Load<Texture2D>("images\\backgrounds\\background3");
            background4Left = Content.Load<Texture2D>("images\\backgrounds\\background4l");
            background4Right = Content.Load<Texture2D>("images\\backgrounds\\background4r");
            cloud1 = Content.Load<Texture2D>("images\\backgrounds\\cloud1");
            cloud2 = Content.Load<Texture2D>("images\\backgrounds\\cloud2");
            cloud3 = Content.Load<Texture2D>("images\\backgrounds\\cloud3");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }
    }
}
