using System;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace OnARoll
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
	{
		// Load a level from a supplied string
		static private Vector2 loadLevel(string levelDataString)
		{
			// Split the string into bytes
			string[] array = levelDataString.Split(' ');
			
			// First two 16-bit ints are width and height
			xSize = Convert.ToInt16(array[0], 16);
			ySize = Convert.ToInt16(array[1], 16);
			
			// Set the tile data array to the correct size
			levelData = new byte[xSize, ySize, 3];
			
			// Set up an array marking which tiles have been used for single collection tiles already
			bool[,] usedSingleCollectionTiles = new bool[xSize, ySize];
			
			// Clear the used tiles array
			for (int i = 0; i < xSize; i++)
			{
				for (int j = 0; j < ySize; j++)
				{
					 usedSingleCollectionTiles[i, j] = false;
				}
			}
			
			// Mark all single collection tiles as used initially
			for (int i = 0; i < 100; i++)
			{
				// A first column of -1 marks an empty slot; any other value is used as tile
				// coordinates, so it must lie inside the new xSize by ySize grid.
				if (singleCollectionTiles[i, 0] > -1)
				{
					usedSingleCollectionTiles[singleCollectionTiles[i, 0], singleCollectionTiles[i, 1]] = true;
				}
			}
			
			// 3rd and 4th are character start x and y
			Vector2 returnVector;
			// When restartPointX is -1 there is no checkpoint, so the start position comes from
			// the level string; otherwise the header start fields are read past but ignored.
			if (restartPointX != -1)
			{
				// Restart point from checkpoint
				returnVector = new Vector2(restartPointX, restartPointY);
			}
			else
			{
				// Normal start point from level data
				returnVector = new Vector2(Convert.ToInt16(array[2], 16), Convert.ToInt16(array[3], 16));
			}
			
			// Process the rest as pairs of tile indexes - 2 bytes per tile
			int n = 4;
			// Tiles are stored column by column, so the data must list every cell of column 0 top
			// to bottom before column 1.
			for (int i = 0; i < xSize; i++)
			{
				for (int j = 0; j < ySize; j++)
				{
					// Tiles flagged here get tile index 0, but their hex token is still consumed
					// so that n stays aligned with the rest of the data.
					if (usedSingleCollectionTiles[i, j])
					{
						// Tile has already been used
						levelData[i, j, 0] = 0;
					}
					else
					{
						// Read tile from data
						levelData[i, j, 0] = Convert.ToByte(array[n], 16);
					}
				
					// Decoration layer
					n++;
					// A token starting with "-" is an optional decoration index for the tile just
					// read, for example "-65" sets layer 1 to 0x65 = 101. It only advances n when
					// present, so tiles without decoration take one token and decorated tiles take
					// two.
					if (n < array.Length && array[n].Substring(0, 1) == "-")
					{
						// Decoration tile index passed
						levelData[i, j, 1] = Convert.ToByte(array[n++].Substring(1), 16);
					}
					
					// If tile is far down path, add to background layer
					if (levelData[i, j, 0] >= 94 && levelData[i, j, 0] <= 97)
					{
						// Path tiles 94 to 97 are copied into layer 2 as well, so layer 0 and
						// layer 2 hold the same index for these cells.
						levelData[i, j, 2] = levelData[i, j, 0];
					}

				}
			}
			
			// Reset all enemies
			for (int i = 0; i < enemies.Length; i++)
			{
				// All slots are cleared first so that enemies left over from a previous level are
				// not drawn or updated.
				enemies[i].inUse = false;
			}
			
			// Enemies
			int m = 0;
			// Every token after the tile grid is enemy data, five hex values per enemy. A trailing
			// group of fewer than five tokens or more enemies than slots throws an exception here.
			while (n < array.Length)
			{
				// Set to next spare enemy slot
				enemies[m++].generateNew(Convert.ToInt32(array[n++], 16), Convert.ToInt32(array[n++], 16), Convert.ToByte(array[n++], 16), Convert.ToByte(array[n++], 16), Convert.ToByte(array[n++], 16));
			}

			// Return start position for character
			return returnVector;
		}

		// Function for drawing the level data
		private void drawLevel(sbyte zIndex)
		{
			// Background
			if (zIndex == 1)
			{
				// Fixed Backgrounds
				switch (tileSet)
				{
					case 0: case 1: spriteBatch.Draw(fixedBackground1, Vector2.Zero, Color.White); break;
					case 2: spriteBatch.Draw(fixedBackground3, Vector2.Zero, Color.White); break;
					default: spriteBatch.Draw(fixedBackground4, Vector2.Zero, Color.White); break;
				}
				
				// Scaled Background
				float scrollMapping = (Math.Max(levelXPos - 1, 0) + levelXOffset / tileSize) * SW / (xSize - tilesAcross);

				if (tileSet == 0)
				{
					// Draw parallax panels for tileset 1 - first background layer at scale 1
					spriteBatch.Draw(background1Left, new Rectangle((int)-scrollMapping, 100, SW, SH), new Rectangle(0, 0, SW, SH), Color.White);
					spriteBatch.Draw(background1Right, new Rectangle((int)-scrollMapping + SW, 100, SW, SH), new Rectangle(0, 0, SW, SH), Color.White);

					// Second layer at a scale of 2
					spriteBatch.Draw(background1Right, new Rectangle((int)(-scrollMapping * 2), 350, SW, SH), new Rectangle(0, 0, SW, SH), Color.White, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);
					spriteBatch.Draw(background1Left, new Rectangle((int)(-scrollMapping * 2) + SW, 350, SW, SH), new Rectangle(0, 0, SW, SH), Color.White, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);
					spriteBatch.Draw(background1Right, new Rectangle((int)(-scrollMapping * 2) + SW * 2, 350, SW, SH), new Rectangle(0, 0, SW, SH), Color.White, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);

					// Floating clouds
					spriteBatch.Draw(cloud1, new Vector2(cloud1Left + cloud1XOffset, cloud1Top), Color.White);
					spriteBatch.Draw(cloud2, new Vector2(cloud2Left + cloud2XOffset, cloud2Top), Color.White);
					spriteBatch.Draw(cloud3, new Vector2(cloud3Left + cloud3XOffset, cloud3Top), Color.White);
				}
				else if (tileSet == 1)
				{
					// Draw parallax panels for tileset 2
					spriteBatch.Draw(background2, new Rectangle((int)-scrollMapping, 0, SW, SH), new Rectangle(0, 0, SW, SH), Color.White);
					spriteBatch.Draw(background2, new Rectangle((int)-scrollMapping + SW, 0, SW, SH), new Rectangle(0, 0, SW, SH), Color.White);
				}
				else if (tileSet == 2)
				{
					// Draw parallax panels for tileset 3
					spriteBatch.Draw(background3, new Rectangle((int)-scrollMapping, 0, SW, SH), new Rectangle(0, 0, SW, SH), Color.White);
					spriteBatch.Draw(background3, new Rectangle((int)-scrollMapping + SW, 0, SW, SH), new Rectangle(0, 0, SW, SH), Color.White);
				}
				else if (tileSet == 3)
				{
					// Draw parallax panels for tileset 4 - first background layer at scale 1
					spriteBatch.Draw(background4Left, new Rectangle((int)-scrollMapping, 100, SW, SH), new Rectangle(0, 0, SW, SH), Color.White);
					spriteBatch.Draw(background4Right, new Rectangle((int)-scrollMapping + SW, 100, SW, SH), new Rectangle(0, 0, SW, SH), Color.White);
				}
			}
			
			// Draw visible tiles
			for (int i = Math.Max(levelXPos - 4, 0); i <= Math.Min(levelXPos + tilesAcross + 1, xSize - 1); i++)
			{
				for (int j = Math.Max(levelYPos - 4, 0); j <= Math.Min(levelYPos + tilesDown + 1, ySize - 1); j++)
				{
					// Passes -1 and 1 draw only the decoration layer, split by index: 101 to 107
					// in pass -1 and every other non-zero index in pass 1. Any other zIndex draws
					// the main tile layer.
					if (zIndex == -1 || zIndex == 1)
					{
						// Decoration layer
						if (levelData[i, j, 1] > 0 && ((zIndex == -1 && levelData[i, j, 1] >= 101 && levelData[i, j, 1] <= 107) || (zIndex == 1 && (levelData[i, j, 1] < 101 || levelData[i, j, 1] > 107))))
						{
							spriteBatch.Draw(getTile(i, j, 1), new Vector2((i - Math.Max(levelXPos - 1, 0)) * tileSize - levelXOffset, (j - Math.Max(levelYPos - 1, 0)) * tileSize - levelYOffset), Color.White);
						}
					}
					else if (levelData[i, j, 0] > 233)
					{
						// Static colour-varying tile
						if (staticTileAnimationFrames[255 - levelData[i, j, 0]] > 0)
						{
							// Animated tile - draw from current frame timer
							spriteBatch.Draw(staticTiles[255 - levelData[i, j, 0]], new Vector2((i - Math.Max(levelXPos - 1, 0)) * tileSize - levelXOffset, (j - Math.Max(levelYPos - 1, 0)) * tileSize - levelYOffset), new Rectangle(animationLoopCounter % (staticTileAnimationFrames[255 - levelData[i, j, 0]] * 2) / 2 * tileSize, 0, tileSize, staticTiles[255 - levelData[i, j, 0]].Height), getStaticTileColour(levelData[i, j, 0]));
						}
					}
					else if (levelData[i, j, 0] >= 198)
					{
						// Semi-static tile - e.g. sea waves
						spriteBatch.Draw(semiStaticTiles[levelData[i, j, 0] - 198], new Vector2((i - Math.Max(levelXPos - 1, 0)) * tileSize - levelXOffset, (j - Math.Max(levelYPos - 1, 0)) * tileSize - levelYOffset), Color.White);
					}
					else if (levelData[i, j, 0] > 0 && levelData[i, j, 0] != 100 && (levelData[i, j, 1] != 101))
					{
						// Normal tile
						int yAdjust = 0;
						int xAdjust = 0;
						if (levelData[i, j, 0] == 94 || levelData[i, j, 0] == 95)
						{
							// Downward path
							yAdjust = character.fallThrough[levelData[i, j, 0], 0] - 32;
						}
						else if (levelData[i, j, 0] == 96 || levelData[i, j, 0] == 97)
						{
							// Upward path
							yAdjust = character.fallThrough[levelData[i, j, 0] - 2, 0] - 32;
						}
						
						spriteBatch.Draw(getTile(i, j, 0), new Vector2((i - Math.Max(levelXPos - 1, 0)) * tileSize - levelXOffset + xAdjust, (j - Math.Max(levelYPos - 1, 0)) * tileSize - levelYOffset + yAdjust), Color.White);
					}
				}
			}
		}

		// Function for drawing userinterface text
		private void drawText(string text, byte size, int X, int Y, Color colour, Color shadowColour, float scale, float rotation, bool centreText)
		{
			SpriteFont currentFont;

			switch (size)
			{
				case 0: currentFont = smallFont; break;
				case 1: currentFont = mediumFont; break;
				case 2: currentFont = largeFont; break;
				default: currentFont = extraLargeFont; break;
			}
			
			// A coordinate of -899999 or below is a marker meaning "relative to the screen
			// centre". The amount past -999999 is added as an offset, so -999999 centres exactly
			// and -999989 sits 10 pixels right of centre.
			if (X <= -899999)
			{
				if (centreText)
				{
					X = SW / 2 + X + 999999;
				}
				else
				{
					// Without centreText the string's top-left is placed so that the measured,
					// scaled text is centred. With centreText the origin offset below already
					// centres it on the point.
					X = (int)((SW - currentFont.MeasureString(text).X * scale) / 2) + X + 999999;
				}
			}
			
			if (Y <= -899999)
			{
				if (centreText)
				{
					Y = SH / 2 + Y + 999999;
				}
				else
				{
					Y = (int)((SH - currentFont.MeasureString(text).Y * scale) / 2) + Y + 999999;
				}
			}
			
			Vector2 textOffset;
			if (centreText)
			{
				textOffset = currentFont.MeasureString(text);
				textOffset = new Vector2(textOffset.X / 2, textOffset.Y / 2);
			}
			else
			{
				textOffset = Vector2.Zero;
			}
			
			// The shadow is drawn first, 2 pixels down and right, so the main text is drawn over
			// it.
			spriteBatch.DrawString(currentFont, text, new Vector2(X + 2, Y + 2), shadowColour, rotation, textOffset, scale, SpriteEffects.None, 0);
			spriteBatch.DrawString(currentFont, text, new Vector2(X, Y), colour, rotation, textOffset, scale, SpriteEffects.None, 0);
		}

		// Add a falling item function
		static public void newFallingItem(int tileNumber, int xPos, int yPos)
		{
			newFallingItem(tileNumber, xPos, yPos, 0, 0);
		}
		
		static public void newFallingItem(int tileNumber, int xPos, int yPos, float xOffset, float yOffset)
		{
			newFallingItem(tileNumber, xPos, yPos, xOffset, yOffset, c.characterSpeed);
		}
		
		static public void newFallingItem(int tileNumber, int xPos, int yPos, float xOffset, float yOffset, float xMove)
		{
			newFallingItem(tileNumber, xPos, yPos, xOffset, yOffset, xMove, 0);
		}
		
		static public void newFallingItem(int tileNumber, int xPos, int yPos, float xOffset, float yOffset, float xMove, float rotation)
		{
			// Only the first 100 slots are searched. If none is free the new item is silently
			// dropped.
			for (int i = 0; i < 100; i++)
			{
				if (!fallingItems[i].inUse)
				{
					fallingItems[i].generateNew(tileNumber, xPos, yPos, xMove, xOffset, yOffset, rotation);
					break;
				}
			}
		}

		// Draw falling items
		private void drawFallingItems()
		{

			for (int i = 0; i < fallingItems.Length; i++)
			{
				if (fallingItems[i].inUse)
				{
					Vector2 screenPosition = new Vector2((fallingItems[i].xPos - levelXPos + Math.Sign(levelXPos)) * tileSize - levelXOffset + fallingItems[i].xOffset + 32, (fallingItems[i].yPos - levelYPos + Math.Sign(levelYPos)) * tileSize - levelYOffset + fallingItems[i].yOffset + 32);
					// tileIndex ranges select the item kind: below 1000 is a static tile (same 255
					// - index mapping as the level), 1000 to 1999 is an enemy, and 2000 to 2999 is
					// a sparkle. Anything 3000 or above is never drawn.
					if (fallingItems[i].tileIndex < 1000)
					{
						// Drawing a tile
						spriteBatch.Draw(staticTiles[255 - fallingItems[i].tileIndex], screenPosition, new Rectangle(animationLoopCounter % (staticTileAnimationFrames[255 - fallingItems[i].tileIndex] * 2) / 2 * tileSize, 0, tileSize, tileSize), fallingItems[i].colour, 0, character.characterCentre, fallingItems[i].sizeAndAlpha, SpriteEffects.None, 0);
					}
					else if (fallingItems[i].tileIndex < 2000)
					{
						// Drawing an enemy
						spriteBatch.Draw(characterLayer1, screenPosition, null, fallingItems[i].colour, 0, new Vector2(32, 32), fallingItems[i].sizeAndAlpha, SpriteEffects.None, 0);
						spriteBatch.Draw(enemyLayer2, screenPosition, null, fallingItems[i].colour2, fallingItems[i].rotation, new Vector2(32, 32), fallingItems[i].sizeAndAlpha, SpriteEffects.None, 0);
						spriteBatch.Draw(characterLayer3, screenPosition, null, fallingItems[i].colour3, fallingItems[i].rotation, new Vector2(32, 32), fallingItems[i].sizeAndAlpha, SpriteEffects.None, 0);
					}
					else if (fallingItems[i].tileIndex < 3000)
					{
						// Drawing a sparkle
						spriteBatch.Draw(sparkle, screenPosition, null, fallingItems[i].colour, fallingItems[i].rotation, new Vector2(32, 32), fallingItems[i].sizeAndAlpha, SpriteEffects.None, 0);
					}
				}
			}
		}

		// Main character
		private void drawCharacter()
		{
			// Skip if level end
			if (c.characterLevelEnd <= 0 && c.characterLoseLife <= 0)
			{
				// Skip rendering every 5 animation frames to indicate invincibility
				if (c.characterFlashing % 10 <= 5)
				{
					Vector2 screenPosition = c.getCharacterPosition();

					// Draw character depending on cheat
					if (cheatCharacter == 0)
					{
						// Default, unlockable colours
						spriteBatch.Draw(characterLayer1, screenPosition, null, characterPrimaryColours[gameSaveData.characterColourIndex], 0, character.characterCentre, 1, SpriteEffects.None, 0);
						spriteBatch.Draw(characterLayer2, screenPosition, null, characterSecondaryColours[gameSaveData.characterColourIndex], c.characterRotation, character.characterCentre, 1, SpriteEffects.None, 0);
						spriteBatch.Draw(characterLayer3, screenPosition, null, Color.White, c.characterRotation, character.characterCentre, 1, SpriteEffects.None, 0);
					}
					else if (cheatCharacter == 1)
					{
						spriteBatch.Draw(joey, screenPosition, null, Color.White, c.characterRotation, new Vector2(32, 43), 1, SpriteEffects.None, 0);
					}
					else if (cheatCharacter == 2)
					{
						spriteBatch.Draw(sauber, screenPosition, null, Color.White, c.characterRotation, new Vector2(32, 39), 1, SpriteEffects.None, 0);
					}
				}
			}
		}

		// Level intro
		private void levelIntro()
		{
			// Fade from black at start of level unless loading from checkpoint
			spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color(0, 0, 0, (int)Math.Max(0, Math.Min(950 - animationLoopCounter * 4, 255))));

			// Sort out level intro text
			if (level <= 16)
			{
				// Levels come in groups of four per name, so levels 1 to 4 use levelNames[0] and
				// level 16 uses levelNames[3].
				String intro = levelNames[(level - 1) / 4];
				byte introAlpha = Convert.ToByte(Math.Max(0, Math.Min(1150 - animationLoopCounter * 4, 255)));
				byte introAlphaShadow = introAlpha;

				// No shadow for first time loads
				if (animationLoopCounter < 100)
				{
					introAlphaShadow = Convert.ToByte(Math.Max(0, animationLoopCounter * 4 - 145));
				}

				// Work out total intro width
				Int16 startIntroWidth = 0, i;
				for (i = 0; i < intro.Length; i++)
				{
					// characterWidth is indexed from the space character (code 32), so intro text
					// must only contain printable ASCII of code 32 or above.
					startIntroWidth += characterWidth[(byte)intro[i] - 32];
				}
				// This converts the summed width into the left x that centres the title.
				startIntroWidth = Convert.ToInt16(SW / 2 - startIntroWidth / 2);

				// Blue oval drawn this way so it stays in position after letters appear
				spriteBatch.Draw(levelIntroOval, new Vector2(SW - startIntroWidth - 380, 60), new Color(0, 91, 183, (int)introAlphaShadow));

				// Print characters one by one
				Int16 charOffset = startIntroWidth;
				Int16 charTop;
				for (i = 0; i < intro.Length; i++)
				{
					// Size of font (scale) and angle of rotation
					// N.B. Text angle (rotation) goes from 0 (upright position) to other angles,
					// length of line remains the same, so there is no need to use MeasureString
					// to determine string length before rotation.
					float charScale = 1;
					float charRotation = 0;

					// Initial pause before intro
					if (animationLoopCounter - i * 5 >= 50)
					{
						charTop = 129;
					}
					else if (animationLoopCounter - i * 5 > 0)
					{
						charTop = Convert.ToInt16(-Math.Sin((float)((animationLoopCounter - i * 5f) / 25f)) * 650 + SH);

						// Chosen for final size
						charScale = 5 - ((animationLoopCounter - i * 5f) / 12.5f);

						// Spin anticlockwise until 0, text is readable by 0
						charRotation = (float)(50f - (animationLoopCounter - i * 5)) / 10f;
					}
					else
					{
						// -1 marks a letter whose turn has not come yet, so it is skipped but its
						// width still advances charOffset.
						charTop = -1;
					}

					if (charTop != -1)
					{
						// Draw character
						drawText(intro.Substring(i, 1), 2, charOffset, charTop, new Color(128, 192, 255, (int)introAlpha), new Color(0, 0, 64, (int)introAlpha), charScale, charRotation, false);
					}

					charOffset += characterWidth[(byte)intro[i] - 32];
				}

				// Area X sign text
				if (animationLoopCounter < 95)
				{
					// At tick 95 the sine gives about -615, the value held after that, so the sign
					// does not jump when the animation stops.
					charTop = Convert.ToInt16(-Math.Sin((float)(animationLoopCounter / 50f)) * 650);
				}
				else
				{
					charTop = -615;
				}
				drawText("AREA", 1, SW - startIntroWidth - 350, charTop + 910, new Color(195, 225, 255, (int)introAlpha), new Color(0, 0, 64, (int)introAlpha), 1, 0, false);
				// The area number is the level's position within its group of four, 1 to 4.
				drawText(((level - 1) % 4 + 1).ToString(), 3, SW - startIntroWidth - 195, charTop + 820, new Color(195, 225, 255, (int)introAlpha), new Color(0, 0, 64, (int)introAlpha), 1, 0, false);
			}
		}

		// Draw enemies
		private void drawEnemies()
		{
			for (int i = 0; i < enemies.Length; i++)
			{
				// Enemies are culled to the visible tile window, a narrower margin than the tile
				// loop uses.
				if (enemies[i].inUse && enemies[i].xPos >= Math.Max(levelXPos - 1, 0) && enemies[i].xPos <= Math.Min(levelXPos + tilesAcross + 1, xSize - 1) && enemies[i].yPos >= Math.Max(levelYPos - 1, 0) && enemies[i].yPos <= Math.Min(levelYPos + tilesDown + 1, ySize - 1))
				{
					enemies[i].screenPosition = new Vector2((enemies[i].xPos - Math.Max(levelXPos - 1, 0)) * tileSize - levelXOffset + (int)enemies[i].xOffset, (enemies[i].yPos - Math.Max(levelYPos - 1, 0)) * tileSize - levelYOffset + (int)enemies[i].yOffset);
					spriteBatch.Draw(characterLayer1, enemies[i].screenPosition, null, enemyPrimaryColours[(int)enemies[i].enemyType], enemies[i].rotation, character.characterCentre, 1, SpriteEffects.None, 0);
					spriteBatch.Draw(enemyLayer2, enemies[i].screenPosition, null, enemySecondaryColours[(int)enemies[i].enemyType], enemies[i].rotation, character.characterCentre, 1, SpriteEffects.None, 0);
					spriteBatch.Draw(characterLayer3, enemies[i].screenPosition, null, Color.White, enemies[i].rotation, character.characterCentre, 1, SpriteEffects.None, 0);

					// Spikes
					if (enemies[i].enemyInvincible)
					{
						spriteBatch.Draw(enemySpikes, enemies[i].screenPosition, null, Color.White, enemies[i].rotation, new Vector2(48, 48), 1, SpriteEffects.None, 0);
					}
				}
			}
		}

		// Show Paused Screen
		private void showPausedScreen()
		{
			// Darken rest of screen
			spriteBatch.Draw(whiteScreen, Vector2.Zero, new Color(0, 0, 0, 192));

			// Pause message
			if (pausedMessage != "")
			{
				drawText(pausedMessage, 1, -999999, 72, Color.White, Color.Black, 1, 0, false);
			}
			
			// Paused logo
			drawText("PAUSED", 2, -999999, 150, Color.White, Color.Black, 1, 0, false);

			// Pause menu text
			for (int i = 0; i < pauseMenuText.Length; i++)
			{
				// paused is 1-based, so item i is highlighted when paused equals i + 1.
				if (i + 1 == paused)
				{
					drawText(pauseMenuText[i], 1, -999999, pauseMenuTop + i * 50, Color.White, Color.Black, 1, 0, false);
				}
				else
				{
					drawText(pauseMenuText[i], 1, -999999, pauseMenuTop + i * 50, Color.Gray, Color.Black, 1, 0, false);
				}
			}
			
			// Animated characters
			Vector2 centre =  new Vector2(32, 32);
			float rotate = pausedAnimationLoopCounter / 25.0f;
			if (cheatCharacter == 0)
			{
				// Default colours
				spriteBatch.Draw(characterLayer1, new Vector2(350, pauseMenuTop + paused * 50 - 14), null, characterPrimaryColours[gameSaveData.characterColourIndex], 0, centre, 1, SpriteEffects.None, 0);
				spriteBatch.Draw(characterLayer2, new Vector2(350, pauseMenuTop + paused * 50 - 14), null, characterSecondaryColours[gameSaveData.characterColourIndex], rotate, centre, 1, SpriteEffects.None, 0);
				spriteBatch.Draw(characterLayer3, new Vector2(350, pauseMenuTop + paused * 50 - 14), null, Color.White, rotate, centre, 1, SpriteEffects.None, 0);
				spriteBatch.Draw(characterLayer1, new Vector2(SW - 350, pauseMenuTop + paused * 50 - 14), null, characterPrimaryColours[gameSaveData.characterColourIndex], 0, centre, 1, SpriteEffects.FlipHorizontally, 0);
				spriteBatch.Draw(characterLayer2, new Vector2(SW - 350, pauseMenuTop + paused * 50 - 14), null, characterSecondaryColours[gameSaveData.characterColourIndex], -rotate, centre, 1, SpriteEffects.FlipHorizontally, 0);
				spriteBatch.Draw(characterLayer3, new Vector2(SW - 350, pauseMenuTop + paused * 50 - 14), null, Color.White, -rotate, centre, 1, SpriteEffects.FlipHorizontally, 0);
			}
			else if (cheatCharacter == 1)
			{
				spriteBatch.Draw(joey, new Vector2(350, pauseMenuTop + paused * 50 - 14), null, Color.White, rotate, new Vector2(32, 43), 1, SpriteEffects.None, 0);
				spriteBatch.Draw(joey, new Vector2(SW - 350, pauseMenuTop + paused * 50 - 14), null, Color.White, -rotate, new Vector2(32, 43), 1, SpriteEffects.FlipHorizontally, 0);
			}
			else if (cheatCharacter == 2)
			{
				spriteBatch.Draw(sauber, new Vector2(350, pauseMenuTop + paused * 50 - 14), null, Color.White, rotate, new Vector2(32, 39), 1, SpriteEffects.None, 0);
				spriteBatch.Draw(sauber, new Vector2(SW - 350, pauseMenuTop + paused * 50 - 14), null, Color.White, -rotate, new Vector2(32, 39), 1, SpriteEffects.FlipHorizontally, 0);
			}
		}
		
		// I/O functions using input checking - accepts either controller
		static private bool stateA(bool singlePress)
		{
			// A press on any of the four gamepads counts. The keyboard is checked in each call, so
			// it also counts.
			return stateA(singlePress, 0) || stateA(singlePress, 1) || stateA(singlePress, 2) || stateA(singlePress, 3);
		}
		
		// A/X (up/fast) and B/Y (down/slow), for this controller, or using keyboard
		static private bool stateA(bool singlePress, int playerIndex)
		{
			// With singlePress set, only the tick when the button goes from up to down counts, so
			// holding it fires once.
			return (currentGP[playerIndex].IsButtonDown(Buttons.A) && (!singlePress || !previousGP[playerIndex].IsButtonDown(Buttons.A))) || keyA(singlePress);
		}
		
		static private bool keyA(bool singlePress)
		{
			return (currentKB.IsKeyDown(Keys.A) && (!singlePress || !previousKB.IsKeyDown(Keys.A)));
		}
		
		static private bool stateB(bool singlePress)
		{
			return stateB(singlePress, 0) || stateB(singlePress, 1) || stateB(singlePress, 2) || stateB(singlePress, 3);
		}
		
		static private bool stateB(bool singlePress, int playerIndex)
		{
			return (currentGP[playerIndex].IsButtonDown(Buttons.B) && (!singlePress || !previousGP[playerIndex].IsButtonDown(Buttons.B))) || keyB(singlePress);
		}
		
		static private bool keyB(bool singlePress)
		{
			return (currentKB.IsKeyDown(Keys.B) && (!singlePress || !previousKB.IsKeyDown(Keys.B)));
		}
		
		static private bool stateX(bool singlePress)
		{
			return stateX(singlePress, 0) || stateX(singlePress, 1) || stateX(singlePress, 2) || stateX(singlePress, 3);
		}
	}
}
