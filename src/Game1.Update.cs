/*
 * Advances the whole game by one frame: it polls input, drives controller vibration, and then runs
 * exactly one branch of a priority chain, so earlier branches block everything after them. The
 * chain runs in this order: inactive window, the storage and trial screens (loadStorage below 6),
 * pending saves (saveOperation), the checkpoint freeze, level restart, and finally the screen
 * selected by gameState (-1 logo, 0 title, 1 play, 2 game over, 3 options). Most timing is counted
 * in frames through animationLoopCounter, which each screen resets and reads in its own way. State
 * is shared through Game1 fields, the character c and gameSaveData.
 */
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
            // Total run time is counted in ticks on every frame, even while the window is inactive
            // or a storage prompt is showing, because it comes before any early return.
            gameSaveData.timeRunning += gameTime.ElapsedGameTime.Ticks;

            // Copying the last frame's keyboard and pad states before polling keeps exactly one
            // frame of history in previousKB and previousGP for all four controllers.
            previousKB = currentKB;
            currentKB = Keyboard.GetState();
            for (int i = 0; i < 4; i++)
            {
                previousGP[i] = currentGP[i];
            }
            currentGP[0] = GamePad.GetState(PlayerIndex.One);
            currentGP[1] = GamePad.GetState(PlayerIndex.Two);
            currentGP[2] = GamePad.GetState(PlayerIndex.Three);
            currentGP[3] = GamePad.GetState(PlayerIndex.Four);
            // Only the controller of the current player vibrates; any value of thisPlayerIndex
            // outside 0 to 3 sets no vibration.
            switch (thisPlayerIndex)
            {
                case 0:
                    GamePad.SetVibration(PlayerIndex.One, vibration, vibration);
                    break;
                case 1:
                    GamePad.SetVibration(PlayerIndex.Two, vibration, vibration);
                    break;
                case 2:
                    GamePad.SetVibration(PlayerIndex.Three, vibration, vibration);
                    break;
                case 3:
                    GamePad.SetVibration(PlayerIndex.Four, vibration, vibration);
                    break;
            }
            // Vibration falls by 0.02 per frame and stops at zero, so a full-strength value of 1.0
            // fades out over 50 frames.
            if (vibration > 0f)
                vibration = Math.Max(vibration - 0.02f, 0f);
            // useLiveController counts down one per frame until it reaches zero; the marketplace
            // branches below set it to 0 or 500.
            if (useLiveController > 0)
                useLiveController--;
            // Auto-pause applies only during live play: in game, not already paused, past the
            // level's start frame, with no level end or life loss in progress, and never on level
            // 17.
            if (gameState == 1 && paused == 0 && animationLoopCounter >= frameLevelStart && c.characterLevelEnd == 0 && c.characterLoseLife == 0 && level != 17)
            {
                if (!IsActive)
                    pauseGame(gameTime);
                // The pad state is polled again here instead of reading currentGP; if the active
                // player's controller has gone, the game pauses with a message and skips the rest
                // of the frame.
                if ((thisPlayerIndex == 0 && !GamePad.GetState(PlayerIndex.One).IsConnected) || (thisPlayerIndex == 1 && !GamePad.GetState(PlayerIndex.Two).IsConnected) || (thisPlayerIndex == 2 && !GamePad.GetState(PlayerIndex.Three).IsConnected) || (thisPlayerIndex == 3 && !GamePad.GetState(PlayerIndex.Four).IsConnected))
                {
                    pauseGame(gameTime);
                    pausedMessage = "CONTROLLER DISCONNECTED!";
                    base.Update(gameTime);
                    return;
                }
            }
            // When the window is inactive no game logic runs at all, but base.Update is still
            // called.
            if (!IsActive)
            {
                base.Update(gameTime);
                return;
            }
            else if (loadStorage == -1)
            {
                // With loadStorage at -1, X on any of the four pads opens the marketplace for that
                // pad, A returns to the title, and B saves and exits. Pads are checked in order 0
                // to 3 and only the first one pressing X is served. If opening the marketplace
                // throws, useLiveController is set to 500 instead of 0.
                if (stateX(true, 0))
                {
                    try
                    {
                        useLiveController = 0;
                        Guide.ShowMarketplace(PlayerIndex.One);
                    }
                    catch (Exception)
                    {
                        useLiveController = 500;
                    }
                }
                else if (stateX(true, 1))
                {
                    try
                    {
                        useLiveController = 0;
                        Guide.ShowMarketplace(PlayerIndex.Two);
                    }
                    catch (Exception)
                    {
                        useLiveController = 500;
                    }
                }
                else if (stateX(true, 2))
                {
                    try
                    {
                        useLiveController = 0;
                        Guide.ShowMarketplace(PlayerIndex.Three);
                    }
                    catch (Exception)
                    {
                        useLiveController = 500;
                    }
                }
                else if (stateX(true, 3))
                {
                    try
                    {
                        useLiveController = 0;
                        Guide.ShowMarketplace(PlayerIndex.Four);
                    }
                    catch (Exception)
                    {
                        useLiveController = 500;
                    }
                }
                else if (stateA(true))
                {
                    loadStorage = 6;
                    backToTitleScreen(true);
                }
                else if (stateB(true))
                {
                    saveGameData();
                    Exit();
                }
                // Once trial mode is no longer reported, this screen is left on the same frame:
                // storage is marked ready (6) and play moves on through nextLevel.
                if (!Guide.IsTrialMode)
                {
                    loadStorage = 6;
                    nextLevel();
                }
                return;
            }
            else if (loadStorage == 0)
            {
                // Step 0 starts from fresh save data, applies its music volume, and opens the
                // storage device selector without blocking; the result is polled at step 1 on
                // later frames.
                gameSaveData = new GameSaveData(true);
                setMediaPlayerVolume();
                loadStorage++;
                storageSelectionResult = Guide.BeginShowStorageDeviceSelector(null, null);
                return;
            }
            else if (loadStorage == 1)
            {
                // The counter is bumped once per step that succeeds, so where it stops records
                // what failed: 2 means no device was chosen, 3 means loading failed, 4 means
                // saving failed. If everything succeeds it reaches 5, and step 5 saves again
                // before play starts. For example, with a device chosen and a good load but a
                // failed save, it goes 1, 2, 3, 4 and stops at 4.
                if (storageSelectionResult.IsCompleted)
                {
                    loadStorage++;
                    storageDevice = Guide.EndShowStorageDeviceSelector(storageSelectionResult);
                    if (storageDevice != null)
                    {
                        loadStorage++;
                        if (loadGameData())
                        {
                            loadStorage++;
                            // The run count is bumped in memory before the first save, so a
                            // successful save records this run.
                            gameSaveData.gameRuns++;
                            if (saveGameData())
                            {
                                loadStorage++;
                            }
                        }
                    }
                }
                return;
            }
            else if (loadStorage == 2)
            {
                // Step 2 (no device chosen): A reopens the selector through step 0, B continues
                // with saving turned off, and X or Back exits.
                if (stateA(true))
                {
                    loadStorage = 0;
                }
                else if (stateB(true))
                {
                    loadStorage = 6;
                    disableSaving = true;
                }
                else if (stateX(true) || stateBack(true))
                {
                    Exit();
                }
                return;
            }
            else if (loadStorage == 3)
            {
                // Step 3 (loading failed): A retries from step 0, B continues with saving turned
                // off, X tries to write the fresh save data through step 5, and Y or Back exits.
                if (stateA(true))
                {
                    loadStorage = 0;
                }
                else if (stateB(true))
                {
                    loadStorage = 6;
                    disableSaving = true;
                }
                else if (stateX(true))
                {
                    loadStorage = 5;
                }
                else if (stateY(true) || stateBack(true))
                {
                    Exit();
                }
                return;
            }
            else if (loadStorage == 4)
            {
                // Step 4 (saving failed): A retries the save through step 5, B continues without
                // saving, and X or Back exits. Failed saves during play also return here.
                if (stateA(true))
                {
                    loadStorage++;
                }
                else if (stateB(true))
                {
                    loadStorage = 6;
                    disableSaving = true;
                }
                else if (stateX(true) || stateBack(true))
                {
                    Exit();
                }
                return;
            }
            else if (loadStorage == 5)
            {
                // Step 5 reaches 6, the playable state, only if the save succeeds; otherwise it
                // falls back to the step 4 prompt.
                if (saveGameData())
                {
                    loadStorage++;
                }
                else
                {
                    loadStorage = 4;
                }
                return;
            }
            else if (saveOperation > 0)
            {
                // saveOperation counts down one per frame, and the real save happens only at the
                // values 21 and 121. Values above 100 end in Exit when the count reaches 100. For
                // example, a count passing 121 saves and exits 21 frames later. If the save fails,
                // the step 4 prompt takes over; a pending exit is clamped to 101 so it still exits
                // once the prompt is left, and a plain save is cancelled to 0.
                if ((saveOperation == 21 || saveOperation == 121) && !saveGameData())
                {
                    loadStorage = 4;
                    if (saveOperation > 101)
                    {
                        saveOperation = 101;
                    }
                    else if (saveOperation > 0)
                    {
                        saveOperation = 0;
                    }
                    return;
                }
                // Nothing else in Update runs while a save operation is counting down.
                saveOperation--;
                if (saveOperation == 100)
                {
                    Exit();
                }
                return;
            }
            else if (checkpointReached > 0)
            {
                // A checkpoint freezes the game for as many frames as the counter holds, and its
                // sound plays only on the frame when the counter is exactly 300.
                if (checkpointReached == 300)
                {
                    restartPointSound.Play(gameSaveData.soundEffectsVolume / 10f, 0f, 0f);
                }
                checkpointReached--;
                return;
            }
            else if (restartLevelFlag)
            {
                // A pending restart takes the whole frame; the level loop does not run until
                // restartLevel has been called.
                restartLevel(true);
                return;
            }
            else if (gameState == -1)
            {
                // The logo screen starts its music once at frame 0, without repeat, and moves to
                // the title at frame 400.
                if (animationLoopCounter == 0)
                {
                    MediaPlayer.IsRepeating = false;
                    MediaPlayer.Play(logoMusic);
                }
                animationLoopCounter++;
                if (animationLoopCounter == 400)
                {
                    backToTitleScreen(true);
                }
            }
            else if (gameState == 0)
            {
                // The title screen counter has two ranges: below 1000000 is the idle title, and
                // above 1000000 is the start sequence after Start was pressed.
                if (animationLoopCounter == 0)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(titleMusic);
                }
                if (animationLoopCounter < 1000000)
                {
                    // Start on any of the four pads picks that pad as the player; if several press
                    // it on the same frame, the highest index wins because the loop continues.
                    for (int i = 0; i < 4; i++)
                    {
                        if (stateStart(true, i))
                        {
                            thisPlayerIndex = i;
                            animationLoopCounter = 1000001;
                        }
                    }
                    if (stateA(true))
                    {
                        showOptionsScreen();
                    }
                    if (stateB(true) || stateBack(true))
                    {
                        performSave(true);
                    }
                    // In trial mode X on the title opens the marketplace for the pad that pressed
                    // it, first pad in order 0 to 3, with the same error handling as the trial
                    // screen above.
                    if (Guide.IsTrialMode)
                    {
                        if (stateX(true, 0))
                        {
                            try
                            {
                                useLiveController = 0;
                                Guide.ShowMarketplace(PlayerIndex.One);
                            }
                            catch (Exception)
                            {
                                useLiveController = 500;
                            }
                        }
                        else if (stateX(true, 1))
                        {
                            try
                            {
                                useLiveController = 0;
                                Guide.ShowMarketplace(PlayerIndex.Two);
                            }
                            catch (Exception)
                            {
                                useLiveController = 500;
                            }
                        }
                        else if (stateX(true, 2))
                        {
                            try
                            {
                                useLiveController = 0;
                                Guide.ShowMarketplace(PlayerIndex.Three);
                            }
                            catch (Exception)
                            {
                                useLiveController = 500;
                            }
                        }
                        else if (stateX(true, 3))
                        {
                            try
                            {
                                useLiveController = 0;
                                Guide.ShowMarketplace(PlayerIndex.Four);
                            }
                            catch (Exception)
                            {
                                useLiveController = 500;
                            }
                        }
                    }
                    // The start level can be chosen only from 0 up to the saved gameProgress.
                    if (movingLeft(true) && startLevel > 0)
                    {
                        startLevel--;
                    }
                    else if (movingRight(true) && startLevel < gameSaveData.gameProgress)
                    {
                        startLevel++;
                    }
                }
                else if (animationLoopCounter == 1000070 && stateStart(true, thisPlayerIndex))
                {
                    // At 1000070 the counter holds until Start is pressed, which moves it on to
                    // finish the count to 1000090. Pressing Start at any other point after 1000000
                    // skips straight to 1000089.
                    animationLoopCounter++;
                }
                else if (animationLoopCounter > 1000000 && stateStart(true, thisPlayerIndex))
                {
                    animationLoopCounter = 1000089;
                }
                // Music fades out over the first 49 frames of the start sequence. For example, at
                // 1000025 with musicVolume 10 the volume is 25 / 50 * 1.0 = 0.5. From 1000050 on
                // it is muted.
                if (animationLoopCounter > 1000000 && animationLoopCounter < 1000050)
                {
                    MediaPlayer.Volume = (1000050f - animationLoopCounter) / 50f * (gameSaveData.musicVolume / 10f);
                }
                else if (animationLoopCounter >= 1000050)
                {
                    MediaPlayer.IsMuted = true;
                }
                // Starting from a level above 0 skips the hold at 1000070 and jumps near the end
                // of the sequence.
                if (startLevel > 0 && animationLoopCounter == 1000050)
                {
                    animationLoopCounter = 1000089;
                }
                // Holding at 1000070 is done by not incrementing, so the frame counter stays put
                // until the Start check above moves it.
                if (animationLoopCounter != 1000070)
                {
                    animationLoopCounter++;
                }
                // The idle title loops frames 100 to 1299, so frames 0 to 99, including the music
                // start at frame 0, play only once per visit.
                if (animationLoopCounter >= 1300 && animationLoopCounter < 1000000)
                {
                    animationLoopCounter = 100;
                }
                else if (animationLoopCounter == 1000090)
                {
                    // Reaching 1000090 begins play: the frame after the jump to 1000089 lands
                    // here.
                    gameState = 1;
                    resetGameVariables();
                    restartLevel(true);
                }
            }
            else if (gameState == 1)
            {
                // The in-level counter stops while paused and a separate pause counter runs
                // instead, so level timing based on animationLoopCounter does not advance during
                // the pause.
                if (paused == 0)
                {
                    animationLoopCounter++;
                }
                else
                {
                    pausedAnimationLoopCounter++;
                }
                if (paused > 0)
                {
                    if (movingUp(true, thisPlayerIndex))
                    {
                        paused -= 1;
                    }
                    else if (movingDown(true, thisPlayerIndex))
                    {
                        paused += 1;
                    }
                    // The pause menu selection wraps both ways within 1 to pauseMenuItems, since 0
                    // means not paused.
                    if (paused == 0)
                    {
                        paused = pauseMenuItems;
                    }
                    else if (paused == pauseMenuItems + 1)
                    {
                        paused = 1;
                    }
                    // Confirming the pause menu: 1 resumes, 2 calls c.characterHit(true) and
                    // resumes, 3 returns to the title and saves without exiting, and 4 starts a
                    // save that ends with Exit.
                    if (stateStart(true, thisPlayerIndex) || stateA(true, thisPlayerIndex))
                    {
                        if (paused == 1)
                        {
                            unpauseGame(gameTime);
                        }
                        else if (paused == 2)
                        {
                            c.characterHit(true);
                            unpauseGame(gameTime);
                        }
                        else if (paused == 3)
                        {
                            backToTitleScreen(true);
                            performSave(false);
                        }
                        else if (paused == 4)
                        {
                            performSave(true);
                        }
                    }
                    // Back or B always resumes, whichever item is selected.
                    if (stateBack(true, thisPlayerIndex) || stateB(true, thisPlayerIndex))
                    {
                        unpauseGame(gameTime);
                    }
                    // On the pause screen, X, Y, Left and Right also drive cheat input.
                    // cheatProgress starts a sequence at 100, 200 or 300 according to the first
                    // button, and each correct press advances it by one. A wrong press sets it to
                    // -1, and the early return on that frame stops any further button checks.
                    if (stateX(true, thisPlayerIndex))
                    {
                        if (cheatProgress == 0)
                        {
                            cheatProgress = 100;
                            return;
                        }
                        // X is the correct press only at these steps; for example, the 100
                        // sequence goes X, Left, Y, X, Right, Left, Y, Y, X, and then Y finishes
                        // it at 108.
                        if (cheatProgress == 102 || cheatProgress == 107 || cheatProgress == 202 || cheatProgress == 204 || cheatProgress == 207 || cheatProgress == 304 || cheatProgress == 305 || cheatProgress == 306)
                        {
                            cheatProgress++;
                            return;
                        }
                        cheatProgress = -1;
                        return;
                    }
                    else
                    {
                        if (stateY(true, thisPlayerIndex))
                        {
                            if (cheatProgress == 0)
                            {
                                cheatProgress = 200;
                                return;
                            }
                            if (cheatProgress == 101 || cheatProgress == 105 || cheatProgress == 106 || cheatProgress == 200 || cheatProgress == 205 || cheatProgress == 302)
                            {
                                cheatProgress++;
                                return;
                            }
                            // Finishing the 100 sequence sets cheatCharacter to 1, and finishing
                            // the 300 sequence sets infiniteLives. Both play the bonus sound, and
                            // cheatProgress becomes -1, which no branch accepts any more.
                            if (cheatProgress == 108)
                            {
                                cheatProgress = -1;
                                cheatCharacter = 1;
                                bonusSound.Play(gameSaveData.soundEffectsVolume / 10f, 0f, 0f);
                                return;
                            }
                            if (cheatProgress == 308)
                            {
                                cheatProgress = -1;
                                infiniteLives = true;
                                bonusSound.Play(gameSaveData.soundEffectsVolume / 10f, 0f, 0f);
                                return;
                            }
                            cheatProgress = -1;
                            return;
                        }
                        else
                        {
                            // Left starts the 300 sequence from 0 and advances the others at the
                            // steps listed.
                            if (movingLeft(true, thisPlayerIndex))
                            {
                                if (cheatProgress == 0)
                                {
                                    cheatProgress = 300;
                                    return;
                                }
                                if (cheatProgress == 100 || cheatProgress == 104 || cheatProgress == 206 || cheatProgress == 300 || cheatProgress == 301 || cheatProgress == 307)
                                {
                                    cheatProgress++;
                                    return;
                                }
                                cheatProgress = -1;
                                return;
                            }
                            else
                            {
                                // Right cannot start a sequence. Finishing the 200 sequence at 208
                                // sets cheatCharacter to 2; any other Right press sets
                                // cheatProgress to -1.
                                if (movingRight(true, thisPlayerIndex))
                                {
                                    if (cheatProgress == 103 || cheatProgress == 201 || cheatProgress == 203 || cheatProgress == 303)
                                    {
                                        cheatProgress++;
                                        return;
                                    }
                                    if (cheatProgress == 208)
                                    {
                                        cheatProgress = -1;
                                        cheatCharacter = 2;
                                        bonusSound.Play(gameSaveData.soundEffectsVolume / 10f, 0f, 0f);
                                        return;
                                    }
                                    cheatProgress = -1;
                                }
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Unpaused play runs world updates first, then input, then the character, so
                    // c.updateCharacter sees this frame's enemy, boss and platform results.
                    updateTileState();
                    updateRestartPointState();
                    if (animationLoopCounter == frameLevelStart)
                    {
                        // On the first playable frame the level clock is set back by the time
                        // already banked at a checkpoint. For example, with restartPointTime of X
                        // ticks, elapsed time continues from X instead of 0.
                        levelStartTime = gameTime.TotalGameTime.Ticks - restartPointTime;
                    }
                    else if (c.characterLevelEnd != 0 && levelEndTime == 0L)
                    {
                        // levelEndTime doubles as a done flag, so level-complete music and bonus
                        // calculation happen only once per level end.
                        MediaPlayer.Play(levelCompleteMusic);
                        MediaPlayer.IsRepeating = false;
                        levelEndTime = gameTime.TotalGameTime.Ticks;
                        calculateBonuses();
                    }
                    // The shown star count steps one at a time toward the real count, faster the
                    // larger the gap: every frame above 50, every 2nd frame above 25, every 4th
                    // above 5, and every 8th above 0. For example, a gap of 30 closes one star on
                    // even frames.
                    if (Math.Abs(stars - displayStars) > 50 || (Math.Abs(stars - displayStars) > 25 && animationLoopCounter % 2 == 0) || (Math.Abs(stars - displayStars) > 5 && animationLoopCounter % 4 == 0) || (Math.Abs(stars - displayStars) > 0 && animationLoopCounter % 8 == 0))
                    {
                        displayStars += Math.Sign(stars - displayStars);
                    }
                    // Only pool entries marked inUse are updated; others are left as they are.
                    for (int i = 0; i < fallingItems.Length; i++)
                    {
                        if (fallingItems[i].inUse)
                        {
                            fallingItems[i].updateLogic();
                        }
                    }
                    for (int i = 0; i < risingItems.Length; i++)
                    {
                        if (risingItems[i].inUse)
                        {
                            risingItems[i].updateLogic();
                        }
                    }
                    // Snow is advanced only for tile set 2, and sand only on level 15.
                    if (tileSet == 2)
                    {
                        for (int i = 0; i < snowFlakes.Length; i++)
                        {
                            snowFlakes[i].advanceSnow();
                        }
                    }
                    if (level == 15)
                    {
                        for (int i = 0; i < sandGrains.Length; i++)
                        {
                            sandGrains[i].advanceSand();
                        }
                    }
                    if (level == 17)
                    {
                        updateEndSequence();
                    }
                    // Each active enemy gets the character's position and offsets, plus whether
                    // c.characterOffGround differs from -1.
                    for (int i = 0; i < enemies.Length; i++)
                    {
                        if (enemies[i].inUse)
                        {
                            enemies[i].updateEnemy(c.xPos, c.yPos, c.xOffset, c.yOffset, c.characterOffGround != -1);
                        }
                    }
                    // The boss runs only on every fourth level and only once the character is in
                    // the boss area. Its result code selects the response: 1 hits the character, 2
                    // bounces it away from the boss, and 3 marks the boss defeated.
                    if (level % 4 == 0 && c.inBossArea)
                    {
                        int bossResult = gameBoss.updateBoss(c.xPos, c.yPos, c.xOffset, c.yOffset, c.characterOffGround != -1, c.getCharacterPosition(), c.characterFlashing == 100 || c.characterLoseLife > 0);
                        if (bossResult != 0)
                        {
                            if (bossResult == 1)
                            {
                                c.characterHit(false);
                            }
                            else if (bossResult == 2)
                            {
                                // On level 12 the bounce also sets the speed to magnitude 20,
                                // keeping its sign.
                                if (level == 12)
                                {
                                    c.characterSpeed = Math.Sign(c.characterSpeed) * 20;
                                }
                                // The bounce direction is the opposite of the way the character
                                // faces.
                                if (c.characterFacingRight)
                                    c.bounceCharacterBack(false, -1, -10f);
                                else
                                    c.bounceCharacterBack(false, 1, -10f);
                            }
                            else if (bossResult == 3)
                            {
                                c.bossDefeated = true;
                            }
                        }
                    }
                    advanceMovingPlatforms();
                    // No movement or jump input is read until the level's start frame has passed.
                    if (animationLoopCounter >= frameLevelStart)
                    {
                        if (level < 17)
                        {
                            if (movingRight(false, thisPlayerIndex))
                            {
                                c.moveCharacter(1);
                            }
                            else if (movingLeft(false, thisPlayerIndex))
                            {
                                c.moveCharacter(-1);
                            }
                            // Any face button counts as a jump press, but the sound and jump stat
                            // count only when c.characterInAir(1) returns true and no level end or
                            // life loss is in progress.
                            if (stateA(true, thisPlayerIndex) || stateB(true, thisPlayerIndex) || stateX(true, thisPlayerIndex) || stateY(true, thisPlayerIndex))
                            {
                                if (c.characterLevelEnd == 0 && c.characterLoseLife == 0 && c.characterInAir(1))
                                {
                                    jumpSound.Play(gameSaveData.soundEffectsVolume / 10f, 0f, 0f);
                                    statsJumps++;
                                }
                            }
                            // Play time is counted only during live play, and Start or Back pauses
                            // only then. Back opens the pause menu with item 3 already selected.
                            if (paused == 0 && c.characterLevelEnd == 0 && c.characterLoseLife == 0)
                            {
                                gameSaveData.timePlayed += gameTime.ElapsedGameTime.Ticks;
                                statsPlayingTime += gameTime.ElapsedGameTime.Ticks;
                                if (stateStart(true, thisPlayerIndex))
                                {
                                    pauseGame(gameTime);
                                }
                                else if (stateBack(true, thisPlayerIndex))
                                {
                                    pauseGame(gameTime);
                                    paused = 3;
                                }
                            }
                        }
                        else
                        {
                            // On level 17 the character walks right by itself whenever
                            // characterOffGround is -1, and Back or B returns to the title; there
                            // is no pause menu here.
                            if (c.characterOffGround == -1)
                            {
                                c.moveCharacter(1);
                            }
                            if (stateBack(true, thisPlayerIndex) || stateB(true, thisPlayerIndex))
                            {
                                backToTitleScreen(true);
                            }
                        }
                    }
                    // Clouds drift one pixel left every fourth frame. At -550 each one respawns at
                    // 1330 with a random top of 0 to 150 and a random offset of -50 to 49.
                    if (animationLoopCounter % 4 == 0)
                    {
                        cloud1Left--;
                        cloud2Left--;
                        cloud3Left--;
                        if (cloud1Left == -550)
                        {
                            cloud1Left = 1330;
                            cloud1Top = random.Next(151);
                            cloud1XOffset = random.Next(100) - 50;
                        }
                        if (cloud2Left == -550)
                        {
                            cloud2Left = 1330;
                            cloud2Top = random.Next(151);
                            cloud2XOffset = random.Next(100) - 50;
                        }
                        if (cloud3Left == -550)
                        {
                            cloud3Left = 1330;
                            cloud3Top = random.Next(151);
                            cloud3XOffset = random.Next(100) - 50;
                        }
                    }
                    // An end-of-level sequence takes priority over a life loss if both flags are
                    // set.
                    if (c.characterLevelEnd > 0)
                    {
                        updateEndOfLevel();
                    }
                    else if (c.characterLoseLife > 0)
                    {
                        updateLoseLife();
                    }
                    // paused is always 0 in this branch, so the character is updated on every
                    // unpaused frame.
                    if (paused == 0)
                    {
                        c.updateCharacter();
                    }
                    // When restartPointCounter is 50 during play, the time since the level clock
                    // started is banked for the next restart.
                    if (restartPointCounter == 50 && animationLoopCounter >= frameLevelStart)
                    {
                        restartPointTime = gameTime.TotalGameTime.Ticks - levelStartTime;
                    }
                    // Smooth scroll offsets from the character are used only while the view is
                    // strictly inside the level bounds; at either edge the offset is 0.
                    if (levelXPos > 0 && levelXPos < xSize - 21)
                    {
                        levelXOffset = (int)c.xOffset;
                    }
                    else
                    {
                        levelXOffset = 0f;
                    }
                    if (levelYPos > 0 && levelYPos < ySize - 11)
                    {
                        levelYOffset = (int)c.yOffset;
                    }
                    else
                    {
                        levelYOffset = 0f;
                    }
                }
            }
            else if (gameState == 2)
            {
                // Game over saves on its first frame and returns at once, starts the music on the
                // next frame, and returns to the title when the counter reaches 800.
                if (animationLoopCounter == 0)
                {
                    animationLoopCounter++;
                    performSave(false);
                    return;
                }
                if (animationLoopCounter == 1)
                {
                    MediaPlayer.IsRepeating = false;
                    MediaPlayer.Play(gameOverMusic);
                }
                animationLoopCounter++;
                if (animationLoopCounter == 800)
                {
                    animationLoopCounter = 0;
                    backToTitleScreen(true);
                }
            }
            else if (gameState == 3)
            {
                // Start, B or Back leaves the options screen, and settings are saved only if
                // something was changed.
                if (stateStart(true) || stateB(true) || stateBack(true))
                {
                    backToTitleScreen(false);
                    if (optionsChanged)
                    {
                        performSave(false);
                    }
                    return;
                }
                else
                {
                    if (movingUp(true))
                    {
                        // Adding 2 modulo totalOptions steps back by one entry when there are
                        // three options, and adding 1 steps forward; both wrap around.
                        optionsScreenMenuSelection = (optionsScreenMenuSelection + 2) % totalOptions;
                    }
                    else if (movingDown(true))
                    {
                        optionsScreenMenuSelection = (optionsScreenMenuSelection + 1) % totalOptions;
                    }
                    if (movingLeft(true))
                    {
                        if (optionsScreenMenuSelection == 0)
                        {
                            // Adding 11 modulo characterColours steps back one colour when there
                            // are twelve colours, with wrap-around.
                            gameSaveData.characterColourIndex = (gameSaveData.characterColourIndex + 11) % characterColours;
                        }
                        else if (optionsScreenMenuSelection == 1)
                        {
                            // Volumes run from 0 to 10 and wrap. Adding 10 modulo 11 steps down,
                            // so 0 goes to 10; adding 1 steps up, so 10 goes to 0. Music volume is
                            // applied at once.
                            gameSaveData.musicVolume = (gameSaveData.musicVolume + 10) % 11;
                            setMediaPlayerVolume();
                        }
                        else if (optionsScreenMenuSelection == 2)
                        {
                            gameSaveData.soundEffectsVolume = (gameSaveData.soundEffectsVolume + 10) % 11;
                        }
                        optionsChanged = true;
                    }
                    else if (movingRight(true))
                    {
                        if (optionsScreenMenuSelection == 0)
                        {
                            gameSaveData.characterColourIndex = (gameSaveData.characterColourIndex + 1) % characterColours;
                        }
                        else if (optionsScreenMenuSelection == 1)
                        {
                            gameSaveData.musicVolume = (gameSaveData.musicVolume + 1) % 11;
                            setMediaPlayerVolume();
                        }
                        else if (optionsScreenMenuSelection == 2)
                        {
                            gameSaveData.soundEffectsVolume = (gameSaveData.soundEffectsVolume + 1) % 11;
                        }
                        optionsChanged = true;
                    }
                    // With the sound row selected, the jump sound plays every 32 frames at the
                    // current level as a preview.
                    if (optionsScreenMenuSelection == 2 && animationLoopCounter == 0)
                    {
                        jumpSound.Play(gameSaveData.soundEffectsVolume / 10f, 0f, 0f);
                    }
                    animationLoopCounter++;
                    if (animationLoopCounter >= 32)
                    {
                        animationLoopCounter = 0;
                    }
                }
            }
            // base.Update is reached only by the branches that do not return early.
            base.Update(gameTime);
        }
    }
}
