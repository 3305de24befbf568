using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace OnARoll
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        protected override void Update(GameTime gameTime)
        {
            // This is added before the inactive check, so it keeps counting while the game is in
            // the background or the Guide is open.
            Game1.gameSaveData.timeRunning += gameTime.ElapsedGameTime.Ticks;

            // The previous states are copied before the new ones are read. The edge-detecting
            // calls (the "true" argument) compare the two, so reversing this order would make a
            // single press register on every frame or on none.
            Game1.previousKB = Game1.currentKB;
            Game1.currentKB = Keyboard.GetState();
            for (int i = 0; i < 4; i++)
            {
                Game1.previousGP[i] = Game1.currentGP[i];
            }
            Game1.currentGP[0] = GamePad.GetState(PlayerIndex.One);
            Game1.currentGP[1] = GamePad.GetState(PlayerIndex.Two);
            Game1.currentGP[2] = GamePad.GetState(PlayerIndex.Three);
            Game1.currentGP[3] = GamePad.GetState(PlayerIndex.Four);
            // Rumble is sent only to the pad that pressed Start on the title screen. Values
            // outside 0–3 send nothing.
            switch (Game1.thisPlayerIndex)
            {
                case 0:
                    GamePad.SetVibration(PlayerIndex.One, Game1.vibration, Game1.vibration);
                    break;
                case 1:
                    GamePad.SetVibration(PlayerIndex.Two, Game1.vibration, Game1.vibration);
                    break;
                case 2:
                    GamePad.SetVibration(PlayerIndex.Three, Game1.vibration, Game1.vibration);
                    break;
                case 3:
                    GamePad.SetVibration(PlayerIndex.Four, Game1.vibration, Game1.vibration);
                    break;
            }
            // Rumble fades by 0.02 per frame, so a full 1.0 kick dies out after 50 frames.
            if (Game1.vibration > 0f)
                Game1.vibration = Math.Max(Game1.vibration - 0.02f, 0f);
            // After a failed marketplace call this counts down from 500 to 0, one step per frame.
            if (Game1.useLiveController > 0)
                Game1.useLiveController--;
            // Auto-pause only applies during live control. It does not apply before the intro
            // frames end, during the level-end or life-lost sequences, or on level 17.
            if (Game1.gameState == 1 && Game1.paused == 0 && Game1.animationLoopCounter >= frameLevelStart && Game1.c.characterLevelEnd == 0 && Game1.c.characterLoseLife == 0 && Game1.level != 17)
            {
                if (!base.IsActive)
                    Game1.pauseGame(gameTime);
                // If the active player's pad is unplugged, the game pauses with a message. It
                // still calls base.Update before returning so the framework keeps running.
                if ((Game1.thisPlayerIndex == 0 && !GamePad.GetState(PlayerIndex.One).IsConnected) || (Game1.thisPlayerIndex == 1 && !GamePad.GetState(PlayerIndex.Two).IsConnected) || (Game1.thisPlayerIndex == 2 && !GamePad.GetState(PlayerIndex.Three).IsConnected) || (Game1.thisPlayerIndex == 3 && !GamePad.GetState(PlayerIndex.Four).IsConnected))
                {
                    Game1.pauseGame(gameTime);
                    Game1.pausedMessage = "CONTROLLER DISCONNECTED!";
                    base.Update(gameTime);
                    return;
                }
            }
            // While the window is inactive, everything below is frozen. Only input polling, rumble
            // and the pause above run.
            if (!base.IsActive)
            {
                base.Update(gameTime);
                return;
            }
            else if (Game1.loadStorage == -1)
            {
                // The first pad to press X opens the marketplace for that player. If the call
                // throws, the 500-frame countdown is set.
                if (Game1.stateX(true, 0))
                {
                    try
                    {
                        Game1.useLiveController = 0;
                        Guide.ShowMarketplace(PlayerIndex.One);
                    }
                    catch (Exception)
                    {
                        Game1.useLiveController = 500;
                    }
                }
                else if (Game1.stateX(true, 1))
                {
                    try
                    {
                        Game1.useLiveController = 0;
                        Guide.ShowMarketplace(PlayerIndex.Two);
                    }
                    catch (Exception)
                    {
                        Game1.useLiveController = 500;
                    }
                }
                else if (Game1.stateX(true, 2))
                {
                    try
                    {
                        Game1.useLiveController = 0;
                        Guide.ShowMarketplace(PlayerIndex.Three);
                    }
                    catch (Exception)
                    {
                        Game1.useLiveController = 500;
                    }
                }
                else if (Game1.stateX(true, 3))
                {
                    try
                    {
                        Game1.useLiveController = 0;
                        Guide.ShowMarketplace(PlayerIndex.Four);
                    }
                    catch (Exception)
                    {
                        Game1.useLiveController = 500;
                    }
                }
                else if (Game1.stateA(true))
                {
                    Game1.loadStorage = 6;
                    Game1.backToTitleScreen(true);
                }
                else if (Game1.stateB(true))
                {
                    Game1.saveGameData();
                    base.Exit();
                }
                // This runs every frame whatever was pressed above. Once the game is no longer in
                // trial mode, it leaves this screen and goes to the next level.
                if (!Guide.IsTrialMode)
                {
                    Game1.loadStorage = 6;
                    nextLevel();
                }
                return;
            }
            else if (Game1.loadStorage == 0)
            {
                // Defaults are built before the device is chosen, so if loading fails or saving is
                // turned off, play uses fresh data.
                Game1.gameSaveData = new GameSaveData(true);
                Game1.setMediaPlayerVolume();
                Game1.loadStorage++;
                // The selector is asynchronous. State 1 polls the result each frame until it
                // completes.
                Game1.storageSelectionResult = Guide.BeginShowStorageDeviceSelector(null, null);
                return;
            }
            else if (Game1.loadStorage == 1)
            {
                if (Game1.storageSelectionResult.IsCompleted)
                {
                    // Each successful step adds one, so the state where this stops records how far
                    // it got: 2 means no device, 3 means the load failed, 4 means the save failed,
                    // and 5 means all steps passed and one more save is done next frame.
                    Game1.loadStorage++;
                    Game1.storageDevice = Guide.EndShowStorageDeviceSelector(Game1.storageSelectionResult);
                    if (Game1.storageDevice != null)
                    {
                        Game1.loadStorage++;
                        if (Game1.loadGameData())
                        {
                            Game1.loadStorage++;
                            // The run counter is increased only after a good load, so a failed or
                            // cancelled selection does not count as a run.
                            Game1.gameSaveData.gameRuns++;
                            if (Game1.saveGameData())
                            {
                                Game1.loadStorage++;
                            }
                        }
                    }
                }
                return;
            }
            else if (Game1.loadStorage == 2)
            {
                // On the no-device prompt, A chooses again, B plays with saving off, and X or Back
                // quits.
                if (Game1.stateA(true))
                {
                    Game1.loadStorage = 0;
                }
                else if (Game1.stateB(true))
                {
                    Game1.loadStorage = 6;
                    Game1.disableSaving = true;
                }
                else if (Game1.stateX(true) || Game1.stateBack(true))
                {
                    base.Exit();
                }
                return;
            }
            else if (Game1.loadStorage == 3)
            {
                if (Game1.stateA(true))
                {
                    Game1.loadStorage = 0;
                }
                else if (Game1.stateB(true))
                {
                    Game1.loadStorage = 6;
                    Game1.disableSaving = true;
                }
                else if (Game1.stateX(true))
                {
                    // On the load-failed prompt, X writes the current data to the device through
                    // state 5 instead of quitting.
                    Game1.loadStorage = 5;
                }
                else if (Game1.stateY(true) || Game1.stateBack(true))
                {
                    base.Exit();
                }
                return;
            }
            else if (Game1.loadStorage == 4)
            {
                if (Game1.stateA(true))
                {
                    Game1.loadStorage++;
                }
                else if (Game1.stateB(true))
                {
                    Game1.loadStorage = 6;
                    Game1.disableSaving = true;
                }
                else if (Game1.stateX(true) || Game1.stateBack(true))
                {
                    base.Exit();
                }
                return;
            }
            else if (Game1.loadStorage == 5)
            {
                // If this save fails, control drops back to the save-failed prompt, where A
                // retries.
                if (Game1.saveGameData())
                {
                    Game1.loadStorage++;
                }
                else
                {
                    Game1.loadStorage = 4;
                }
                return;
            }
            else if (Game1.saveOperation > 0)
            {
                // Saving only happens when the counter passes 21 or 121. Values above 100 mean
                // "exit after saving": 121 counts down and the game exits at 100, while 21 counts
                // down to 0 and play resumes. All other updates are held while the count runs.
                if ((Game1.saveOperation == 21 || Game1.saveOperation == 121) && !Game1.saveGameData())
                {
                    Game1.loadStorage = 4;
                    // If the save fails, the value 101 keeps the pending exit. After the prompt
                    // leads to a good save in state 5, the next decrement reaches 100 and exits.
                    // Without a pending exit, the value goes to 0.
                    if (Game1.saveOperation > 101)
                    {
                        Game1.saveOperation = 101;
                    }
                    else if (Game1.saveOperation > 0)
                    {
                        Game1.saveOperation = 0;
                    }
                    return;
                }
                Game1.saveOperation--;
                if (Game1.saveOperation == 100)
                {
                    base.Exit();
                }
                return;
            }
            else if (Game1.checkpointReached > 0)
            {
                // The sound plays on the first of the 300 countdown frames. Gameplay is frozen
                // until the count reaches zero.
                if (Game1.checkpointReached == 300)
                {
                    Game1.restartPointSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0f, 0f);
                }
                Game1.checkpointReached--;
                return;
            }
            else if (Game1.restartLevelFlag)
            {
                restartLevel(true);
                return;
            }
            else if (Game1.gameState == -1)
            {
                if (Game1.animationLoopCounter == 0)
                {
                    MediaPlayer.IsRepeating = false;
                    MediaPlayer.Play(Game1.logoMusic);
                }
                Game1.animationLoopCounter++;
                // The logo screen lasts 400 frames, then moves to the title.
                if (Game1.animationLoopCounter == 400)
                {
                    Game1.backToTitleScreen(true);
                }
            }
            else if (Game1.gameState == 0)
            {
                if (Game1.animationLoopCounter == 0)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(Game1.titleMusic);
                }
                // Values below 1000000 are the title loop. Values above 1000000 are the fade-out
                // after Start, and while it runs, the menu input here is ignored.
                if (Game1.animationLoopCounter < 1000000)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (Game1.stateStart(true, i))
                        {
                            // The pad that presses Start becomes the only controller used in play.
                            Game1.thisPlayerIndex = i;
                            Game1.animationLoopCounter = 1000001;
                        }
                    }
                    if (Game1.stateA(true))
                    {
                        Game1.showOptionsScreen();
                    }
                    if (Game1.stateB(true) || Game1.stateBack(true))
                    {
                        performSave(true);
                    }
                    if (Guide.IsTrialMode)
                    {
                        if (Game1.stateX(true, 0))
                        {
                            try
                            {
                                Game1.useLiveController = 0;
                                Guide.ShowMarketplace(PlayerIndex.One);
                            }
                            catch (Exception)
                            {
                                Game1.useLiveController = 500;
                            }
                        }
                        else if (Game1.stateX(true, 1))
                        {
                            try
                            {
                                Game1.useLiveController = 0;
                                Guide.ShowMarketplace(PlayerIndex.Two);
                            }
                            catch (Exception)
                            {
                                Game1.useLiveController = 500;
                            }
                        }
                        else if (Game1.stateX(true, 2))
                        {
                            try
                            {
                                Game1.useLiveController = 0;
                                Guide.ShowMarketplace(PlayerIndex.Three);
                            }
                            catch (Exception)
                            {
                                Game1.useLiveController = 500;
                            }
                        }
                        else if (Game1.stateX(true, 3))
                        {
                            try
                            {
                                Game1.useLiveController = 0;
                                Guide.ShowMarketplace(PlayerIndex.Four);
                            }
                            catch (Exception)
                            {
                                Game1.useLiveController = 500;
                            }
                        }
                    }
                    // The starting level can be chosen from 0 up to the saved progress.
                    if (Game1.movingLeft(true) && Game1.startLevel > 0)
                    {
                        Game1.startLevel--;
                    }
                    else if (Game1.movingRight(true) && Game1.startLevel < Game1.gameSaveData.gameProgress)
                    {
                        Game1.startLevel++;
                    }
                }
                else if (Game1.animationLoopCounter == 1000070 && Game1.stateStart(true, Game1.thisPlayerIndex))
                {
                    Game1.animationLoopCounter++;
                }
                else if (Game1.animationLoopCounter > 1000000 && Game1.stateStart(true, Game1.thisPlayerIndex))
                {
                    Game1.animationLoopCounter = 1000089;
                }
                if (Game1.animationLoopCounter > 1000000 && Game1.animationLoopCounter < 1000050)
                {
                    // Music fades linearly over 49 frames. For example, at counter 1000001 with
                    // music volume 10, the volume is 49/50 × 1.0 = 0.98. At 1000050 the music is
                    // muted.
                    MediaPlayer.Volume = (1000050f - (float)Game1.animationLoopCounter) / 50f * (Game1.gameSaveData.musicVolume / 10f);
                }
                else if (Game1.animationLoopCounter >= 1000050)
                {
                    MediaPlayer.IsMuted = true;
                }
                // When starting past level 0, the sequence skips from frame 1000050 straight to
                // play and bypasses the hold at 1000070.
                if (Game1.startLevel > 0 && Game1.animationLoopCounter == 1000050)
                {
                    Game1.animationLoopCounter = 1000089;
                }
                // This is the hold that keeps the counter at 1000070.
                if (Game1.animationLoopCounter != 1000070)
                {
                    Game1.animationLoopCounter++;
                }
                // The title loop runs from 1300 back to 100, so frames 0–99 play only once.
                if (Game1.animationLoopCounter >= 1300 && Game1.animationLoopCounter < 1000000)
                {
                    Game1.animationLoopCounter = 100;
                }
                else if (Game1.animationLoopCounter == 1000090)
                {
                    Game1.gameState = 1;
                    Game1.resetGameVariables();
                    restartLevel(true);
                }
            }
            else if (Game1.gameState == 1)
            {
                // The play counter stops while paused, so timed events keyed to it do not advance.
                // The pause menu animates with its own counter.
                if (Game1.paused == 0)
                {
                    Game1.animationLoopCounter++;
                }
                else
                {
                    Game1.pausedAnimationLoopCounter++;
                }
                if (Game1.paused > 0)
                {
                    if (Game1.movingUp(true, Game1.thisPlayerIndex))
                    {
                        Game1.paused -= 1;
                    }
                    else if (Game1.movingDown(true, Game1.thisPlayerIndex))
                    {
                        Game1.paused += 1;
                    }
                    // The pause selection wraps between 1 and 4. Moving up from 1 gives 4, and
                    // moving down from 4 gives 1.
                    if (Game1.paused == 0)
                    {
                        Game1.paused = 4;
                    }
                    else if (Game1.paused == 5)
                    {
                        Game1.paused = 1;
                    }
                    if (Game1.stateStart(true, Game1.thisPlayerIndex) || Game1.stateA(true, Game1.thisPlayerIndex))
                    {
                        if (Game1.paused == 1)
                        {
                            Game1.unpauseGame(gameTime);
                        }
                        else if (Game1.paused == 2)
                        {
                            // Option 2 costs a life through a forced hit, then resumes play.
                            Game1.c.characterHit(true);
                            Game1.unpauseGame(gameTime);
                        }
                        else if (Game1.paused == 3)
                        {
                            Game1.backToTitleScreen(true);
                            performSave(false);
                        }
                        else if (Game1.paused == 4)
                        {
                            performSave(true);
                        }
                    }
                    if (Game1.stateBack(true, Game1.thisPlayerIndex) || Game1.stateB(true, Game1.thisPlayerIndex))
                    {
                        Game1.unpauseGame(gameTime);
                    }
                    // This is the hidden-code tracker. Each code starts from 0 with its own first
                    // button (X gives 100, Y gives 200, left gives 300), and every correct next
                    // press adds one. A wrong press sets -1, and nothing here resets -1, so entry
                    // ends until it is reset elsewhere. The final press of a complete code unlocks
                    // its effect and plays the bonus sound.
                    if (Game1.stateX(true, Game1.thisPlayerIndex))
                    {
                        if (Game1.cheatProgress == 0)
                        {
                            Game1.cheatProgress = 100;
                            return;
                        }
                        if (Game1.cheatProgress == 102 || Game1.cheatProgress == 107 || Game1.cheatProgress == 202 || Game1.cheatProgress == 204 || Game1.cheatProgress == 207 || Game1.cheatProgress == 304 || Game1.cheatProgress == 305 || Game1.cheatProgress == 306)
                        {
                            Game1.cheatProgress++;
                            return;
                        }
                        Game1.cheatProgress = -1;
                        return;
                    }
                    else
                    {
                        if (Game1.stateY(true, Game1.thisPlayerIndex))
                        {
                            if (Game1.cheatProgress == 0)
                            {
                                Game1.cheatProgress = 200;
                                return;
                            }
                            if (Game1.cheatProgress == 101 || Game1.cheatProgress == 105 || Game1.cheatProgress == 106 || Game1.cheatProgress == 200 || Game1.cheatProgress == 205 || Game1.cheatProgress == 302)
                            {
                                Game1.cheatProgress++;
                                return;
                            }
                            if (Game1.cheatProgress == 108)
                            {
                                Game1.cheatProgress = -1;
                                Game1.cheatCharacter = 1;
                                Game1.bonusSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0f, 0f);
                                return;
                            }
                            if (Game1.cheatProgress == 308)
                            {
                                Game1.cheatProgress = -1;
                                Game1.infiniteLives = true;
                                Game1.bonusSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0f, 0f);
                                return;
                            }
                            Game1.cheatProgress = -1;
                            return;
                        }
                        else
                        {
                            if (Game1.movingLeft(true, Game1.thisPlayerIndex))
                            {
                                if (Game1.cheatProgress == 0)
                                {
                                    Game1.cheatProgress = 300;
                                    return;
                                }
                                if (Game1.cheatProgress == 100 || Game1.cheatProgress == 104 || Game1.cheatProgress == 206 || Game1.cheatProgress == 300 || Game1.cheatProgress == 301 || Game1.cheatProgress == 307)
                                {
                                    Game1.cheatProgress++;
                                    return;
                                }
                                Game1.cheatProgress = -1;
                                return;
                            }
                            else
                            {
                                if (Game1.movingRight(true, Game1.thisPlayerIndex))
                                {
                                    // Right never starts a code, so a right press at 0 sets -1.
                                    if (Game1.cheatProgress == 103 || Game1.cheatProgress == 201 || Game1.cheatProgress == 203 || Game1.cheatProgress == 303)
                                    {
                                        Game1.cheatProgress++;
                                        return;
                                    }
                                    if (Game1.cheatProgress == 208)
                                    {
                                        Game1.cheatProgress = -1;
                                        Game1.cheatCharacter = 2;
                                        Game1.bonusSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0f, 0f);
                                        return;
                                    }
                                    Game1.cheatProgress = -1;
                                }
                                return;
                            }
                        }
                    }
                }
                else
                {
                    Game1.updateTileState();
                    Game1.updateRestartPointState();
                    if (Game1.animationLoopCounter == 200)
                    {
                        // On frame 200 the level clock starts. Subtracting the time saved at the
                        // restart point makes a restart resume the timer instead of zeroing it.
                        Game1.levelStartTime = gameTime.TotalGameTime.Ticks - Game1.restartPointTime;
                    }
                    else if (Game1.c.characterLevelEnd != 0 && Game1.levelEndTime == 0L)
                    {
                        MediaPlayer.Play(Game1.levelCompleteMusic);
                        MediaPlayer.IsRepeating = false;
                        Game1.levelEndTime = gameTime.TotalGameTime.Ticks;
                        Game1.calculateBonuses();
                    }
                    // The displayed star count moves one step toward the real count. It updates
                    // every frame when the gap is over 50, every 2nd frame over 25, every 4th over
                    // 5, and otherwise every 8th, so large gains catch up quickly.
                    if (Math.Abs(Game1.stars - Game1.displayStars) > 50 || (Math.Abs(Game1.stars - Game1.displayStars) > 25 && Game1.animationLoopCounter % 2 == 0) || (Math.Abs(Game1.stars - Game1.displayStars) > 5 && Game1.animationLoopCounter % 4 == 0) || (Math.Abs(Game1.stars - Game1.displayStars) > 0 && Game1.animationLoopCounter % 8 == 0))
                    {
                        Game1.displayStars += Math.Sign(Game1.stars - Game1.displayStars);
                    }
                    for (int i = 0; i < Game1.fallingItems.Length; i++)
                    {
                        if (Game1.fallingItems[i].inUse)
                        {
                            Game1.fallingItems[i].updateLogic();
                        }
                    }
                    for (int i = 0; i < Game1.risingItems.Length; i++)
                    {
                        if (Game1.risingItems[i].inUse)
                        {
                            Game1.risingItems[i].updateLogic();
                        }
                    }
                    if (Game1.tileSet == 2)
                    {
                        for (int i = 0; i < Game1.snowFlakes.Length; i++)
                        {
                            Game1.snowFlakes[i].advanceSnow();
                        }
                    }
                    if (Game1.level == 15)
                    {
                        for (int i = 0; i < Game1.sandGrains.Length; i++)
                        {
                            Game1.sandGrains[i].advanceSand();
                        }
                    }
                    if (Game1.level == 17)
                    {
                        updateEndSequence();
                    }
                    for (int i = 0; i < Game1.enemies.Length; i++)
                    {
                        if (Game1.enemies[i].inUse)
                        {
                            Game1.enemies[i].updateEnemy(Game1.c.xPos, Game1.c.yPos, Game1.c.xOffset, Game1.c.yOffset, Game1.c.characterOffGround != -1);
                        }
                    }
                    // Boss fights happen only on levels that are multiples of 4, and only once the
                    // character is in the boss area. The result code means: 1 the character was
                    // hit, 2 bounce back, 3 boss defeated.
                    if (Game1.level % 4 == 0 && Game1.c.inBossArea)
                    {
                        int num = Game1.gameBoss.updateBoss(Game1.c.xPos, Game1.c.yPos, Game1.c.xOffset, Game1.c.yOffset, Game1.c.characterOffGround != -1, Game1.c.getCharacterPosition(), Game1.c.characterFlashing == 100 || Game1.c.characterLoseLife > 0);
                        if (num != 0)
                        {
                            if (num == 1)
                            {
                                Game1.c.characterHit(false);
                            }
                            else if (num == 2)
                            {
                                if (Game1.level == 12)
                                {
                                    // On level 12 the bounce also sets the speed to 20 in the
                                    // current direction. A speed of 0 stays 0 because its sign is
                                    // 0.
                                    Game1.c.characterSpeed = Math.Sign(Game1.c.characterSpeed) * 20;
                                }
                                if (Game1.c.characterFacingRight)
                                    Game1.c.bounceCharacterBack(false, -1, -10f);
                                else
                                    Game1.c.bounceCharacterBack(false, 1, -10f);
                            }
                            else if (num == 3)
                            {
                                Game1.c.bossDefeated = true;
                            }
                        }
                    }
                    Game1.advanceMovingPlatforms();
                    if (Game1.animationLoopCounter >= frameLevelStart)
                    {
                        if (Game1.level < 17)
                        {
                            if (Game1.movingRight(false, Game1.thisPlayerIndex))
                            {
                                Game1.c.moveCharacter(1);
                            }
                            else if (Game1.movingLeft(false, Game1.thisPlayerIndex))
                            {
                                Game1.c.moveCharacter(-1);
                            }
                            if (Game1.stateA(true, Game1.thisPlayerIndex) || Game1.stateB(true, Game1.thisPlayerIndex) || Game1.stateX(true, Game1.thisPlayerIndex) || Game1.stateY(true, Game1.thisPlayerIndex))
                            {
                                // The jump sound and counter apply only when characterInAir(1)
                                // returns true, and only while the character can be controlled.
                                if (Game1.c.characterLevelEnd == 0 && Game1.c.characterLoseLife == 0 && Game1.c.characterInAir(1))
                                {
                                    Game1.jumpSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0f, 0f);
                                    Game1.statsJumps++;
                                }
                            }
                            // Play time counts only while the character is controllable.
                            if (Game1.paused == 0 && Game1.c.characterLevelEnd == 0 && Game1.c.characterLoseLife == 0)
                            {
                                Game1.gameSaveData.timePlayed += gameTime.ElapsedGameTime.Ticks;
                                Game1.statsPlayingTime += gameTime.ElapsedGameTime.Ticks;
                                if (Game1.stateStart(true, Game1.thisPlayerIndex))
                                {
                                    Game1.pauseGame(gameTime);
                                }
                                else if (Game1.stateBack(true, Game1.thisPlayerIndex))
                                {
                                    // Back opens the pause menu with option 3 already selected.
                                    Game1.pauseGame(gameTime);
                                    Game1.paused = 3;
                                }
                            }
                        }
                        else
                        {
                            // On level 17 the character runs right on its own whenever it is on
                            // the ground. Back or B leaves to the title.
                            if (Game1.c.characterOffGround == -1)
                            {
                                Game1.c.moveCharacter(1);
                            }
                            if (Game1.stateBack(true, Game1.thisPlayerIndex) || Game1.stateB(true, Game1.thisPlayerIndex))
                            {
                                Game1.backToTitleScreen(true);
                            }
                        }
                    }
                    // Clouds move one pixel every 4 frames. They wrap from exactly -550 back to
                    // 1330, with a new height from 0–150 and an offset from -50 to 49. The
                    // equality test works only because each step is exactly 1.
                    if (Game1.animationLoopCounter % 4 == 0)
                    {
                        Game1.cloud1Left--;
                        Game1.cloud2Left--;
                        Game1.cloud3Left--;
                        if (Game1.cloud1Left == -550)
                        {
                            Game1.cloud1Left = 1330;
                            Game1.cloud1Top = Game1.random.Next(151);
                            Game1.cloud1XOffset = Game1.random.Next(100) - 50;
                        }
                        if (Game1.cloud2Left == -550)
                        {
                            Game1.cloud2Left = 1330;
                            Game1.cloud2Top = Game1.random.Next(151);
                            Game1.cloud2XOffset = Game1.random.Next(100) - 50;
                        }
                        if (Game1.cloud3Left == -550)
                        {
                            Game1.cloud3Left = 1330;
                            Game1.cloud3Top = Game1.random.Next(151);
                            Game1.cloud3XOffset = Game1.random.Next(100) - 50;
                        }
                    }
                    if (Game1.c.characterLevelEnd > 0)
                    {
                        updateEndOfLevel();
                    }
                    else if (Game1.c.characterLoseLife > 0)
                    {
                        updateLoseLife();
                    }
                    // Nothing here moves the character during the pause; it is updated only in
                    // live play.
                    if (Game1.paused == 0)
                    {
                        Game1.c.updateCharacter();
                    }
                    // The level time is recorded when the restart-point counter is at 50, once the
                    // level clock has started (frame 200 or later).
                    if (Game1.restartPointCounter == 50 && Game1.animationLoopCounter >= 200)
                    {
                        Game1.restartPointTime = gameTime.TotalGameTime.Ticks - Game1.levelStartTime;
                    }
                    // The sub-tile scroll offset is used only while the view is away from both
                    // edges. At the edges it is zero so the view stays aligned.
                    if (Game1.levelXPos > 0 && Game1.levelXPos < Game1.xSize - 21)
                    {
                        Game1.levelXOffset = (int)Game1.c.xOffset;
                    }
                    else
                    {
                        Game1.levelXOffset = 0f;
                    }
                    if (Game1.levelYPos > 0 && Game1.levelYPos < Game1.ySize - 11)
                    {
                        Game1.levelYOffset = (int)Game1.c.yOffset;
                    }
                    else
                    {
                        Game1.levelYOffset = 0f;
                    }
                }
            }
            else if (Game1.gameState == 2)
            {
                // The first game-over frame only saves. The music starts on the next frame, and
                // after 800 frames the game returns to the title.
                if (Game1.animationLoopCounter == 0)
                {
                    Game1.animationLoopCounter++;
                    performSave(false);
                    return;
                }
                if (Game1.animationLoopCounter == 1)
                {
                    MediaPlayer.IsRepeating = false;
                    MediaPlayer.Play(Game1.gameOverMusic);
                }
                Game1.animationLoopCounter++;
                if (Game1.animationLoopCounter == 800)
                {
                    Game1.animationLoopCounter = 0;
                    Game1.backToTitleScreen(true);
                }
            }
            else if (Game1.gameState == 3)
            {
                if (Game1.stateStart(true) || Game1.stateB(true) || Game1.stateBack(true))
                {
                    Game1.backToTitleScreen(false);
                    // The save happens only if an option was changed.
                    if (Game1.optionsChanged)
                    {
                        performSave(false);
                    }
                    return;
                }
                else
                {
                    if (Game1.movingUp(true))
                    {
                        // Adding 2 mod 3 steps back one with wrap-around, so moving up from 0
                        // gives 2.
                        Game1.optionsScreenMenuSelection = (Game1.optionsScreenMenuSelection + 2) % 3;
                    }
                    else if (Game1.movingDown(true))
                    {
                        Game1.optionsScreenMenuSelection = (Game1.optionsScreenMenuSelection + 1) % 3;
                    }
                    if (Game1.movingLeft(true))
                    {
                        if (Game1.optionsScreenMenuSelection == 0)
                        {
                            // Adding 11 mod 12 steps back through the 12 colours with wrap-around.
                            // For example, 0 becomes 11.
                            Game1.gameSaveData.characterColourIndex = (Game1.gameSaveData.characterColourIndex + 11) % 12;
                        }
                        else if (Game1.optionsScreenMenuSelection == 1)
                        {
                            // Volume runs from 0 to 10 and wraps at both ends. Stepping down from
                            // 0 gives 10.
                            Game1.gameSaveData.musicVolume = (Game1.gameSaveData.musicVolume + 10) % 11;
                            Game1.setMediaPlayerVolume();
                        }
                        else if (Game1.optionsScreenMenuSelection == 2)
                        {
                            Game1.gameSaveData.soundEffectsVolume = (Game1.gameSaveData.soundEffectsVolume + 10) % 11;
                        }
                        Game1.optionsChanged = true;
                    }
                    else if (Game1.movingRight(true))
                    {
                        if (Game1.optionsScreenMenuSelection == 0)
                        {
                            Game1.gameSaveData.characterColourIndex = (Game1.gameSaveData.characterColourIndex + 1) % 12;
                        }
                        else if (Game1.optionsScreenMenuSelection == 1)
                        {
                            Game1.gameSaveData.musicVolume = (Game1.gameSaveData.musicVolume + 1) % 11;
                            Game1.setMediaPlayerVolume();
                        }
                        else if (Game1.optionsScreenMenuSelection == 2)
                        {
                            Game1.gameSaveData.soundEffectsVolume = (Game1.gameSaveData.soundEffectsVolume + 1) % 11;
                        }
                        Game1.optionsChanged = true;
                    }
                    // While the sound-volume row is selected, a sample plays every 32 frames at
                    // the current level.
                    if (Game1.optionsScreenMenuSelection == 2 && Game1.animationLoopCounter == 0)
                    {
                        Game1.jumpSound.Play(Game1.gameSaveData.soundEffectsVolume / 10f, 0f, 0f);
                    }
                    Game1.animationLoopCounter++;
                    if (Game1.animationLoopCounter >= 32)
                    {
                        Game1.animationLoopCounter = 0;
                    }
                }
            }
            base.Update(gameTime);
        }
    }
}
