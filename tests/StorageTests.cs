/*
 * Puts storage into three faulty states and checks the choices on each error screen. The faults
 * are a file where the storage folder goes, a save file that cannot be read, and a folder where
 * the save file is written. LoadStorage shows the screen reached: 2 for selecting storage, 3 for
 * loading, 4 for saving and 6 once loaded. Each test removes the fault to show that retrying
 * works. It then takes the play-without-saving and exit choices in fresh games on the same root.
 */
using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static OnARoll.Tests.GameDriver;

namespace OnARoll.Tests
{
    public class StorageTests
    {
        /// <summary>A new game on the storage reaches the error screen, where the key exits.</summary>
        private static void AssertExitsOn(string root, int errorScreen, Keys exit, string what)
        {
            using (var game = new GameDriver(root))
            {
                game.RunUntil(() => LoadStorage == errorScreen, 10, what);
                game.Press(exit);
                Assert.True(game.Exited);
            }
        }

        [Fact]
        public void AStorageRootThatCannotBeAFolderOffersRetryPlayWithoutSavingAndExit()
        {
            // The path inside a new root is made into a file, so no folder can be created there.
            string notAFolder = Path.Combine(NewStorageRoot(), "storage");
            File.WriteAllText(notAFolder, "a file where the storage folder should be");
            using (var game = new GameDriver(notAFolder))
            {
                game.RunUntil(() => LoadStorage == 2, 10, "FAILED TO SELECT A STORAGE DEVICE");
                game.Press(Keys.A);
                // Retrying while the file is still there fails again. Once it is deleted, the
                // retry makes the storage and the first save, with gameRuns at 1.
                game.RunUntil(() => LoadStorage == 2, 10, "the failure again");
                File.Delete(notAFolder);
                game.Press(Keys.A);
                game.RunUntil(() => LoadStorage == 6, 10, "the storage after the retry");
                Assert.Equal(1, game.Save().gameRuns);
            }
            // The successful retry left a folder at the path, so it is replaced by a file to bring
            // the fault back for the next run.
            Directory.Delete(notAFolder, true);
            File.WriteAllText(notAFolder, "");
            using (var game = new GameDriver(notAFolder))
            {
                game.RunUntil(() => LoadStorage == 2, 10, "FAILED TO SELECT A STORAGE DEVICE");
                game.Press(Keys.B);
                // B plays without saving: disableSaving is set, and an option change at the title
                // starts no save, so saveOperation stays 0.
                Assert.True(Get<bool>("disableSaving"));
                game.RunUntil(() => GameState == 0, 500, "the title without saving");
                game.Press(Keys.A, Keys.Right, Keys.S);
                Assert.Equal(0, Get<int>("saveOperation"));
            }
            AssertExitsOn(notAFolder, 2, Keys.X, "FAILED TO SELECT A STORAGE DEVICE");
        }

        [Fact]
        public void ASaveThatIsNotASaveOffersReselectPlayWithoutSavingResetAndExit()
        {
            string root = NewStorageRoot();
            string savePath = SavePath(root);
            Directory.CreateDirectory(Path.GetDirectoryName(savePath));
            File.WriteAllText(savePath, "not a save");
            using (var game = new GameDriver(root))
            {
                game.RunUntil(() => LoadStorage == 3, 10, "FAILED TO LOAD GAME DATA");
                game.Press(Keys.A);
                // A reselects the storage and meets the same unreadable file.
                game.RunUntil(() => LoadStorage == 3, 10, "the failure after reselecting");
                game.Press(Keys.B);
                Assert.True(Get<bool>("disableSaving"));
                game.RunUntil(() => GameState == 0, 500, "the title without saving");
            }
            // Playing without saving left the bad file untouched.
            Assert.Equal("not a save", File.ReadAllText(savePath));
            using (var game = new GameDriver(root))
            {
                game.RunUntil(() => LoadStorage == 3, 10, "FAILED TO LOAD GAME DATA");
                // X resets the save to defaults and writes it, so hsNames then match a new
                // GameSaveData(true).
                game.Press(Keys.X);
                game.RunUntil(() => LoadStorage == 6, 10, "the reset save");
                Assert.Equal(new Game1.GameSaveData(true).hsNames, game.Save().hsNames);
            }
            // The reset overwrote the file, so the bad text is written back for the exit check,
            // where Y is the exit key.
            File.WriteAllText(savePath, "not a save");
            AssertExitsOn(root, 3, Keys.Y, "FAILED TO LOAD GAME DATA");
        }

        [Fact]
        public void ASaveThatCannotBeWrittenOffersRetrySavingOffAndExit()
        {
            string root = NewStorageRoot();
            string savePath = SavePath(root);
            // A folder at the save's path makes writing the save fail.
            Directory.CreateDirectory(savePath);
            using (var game = new GameDriver(root))
            {
                game.RunUntil(() => LoadStorage == 4, 10, "FAILED TO SAVE GAME DATA");
                game.Press(Keys.A);
                game.RunUntil(() => LoadStorage == 4, 10, "the failure after retrying");
                Directory.Delete(savePath);
                game.Press(Keys.A);
                game.RunUntil(() => LoadStorage == 6, 10, "the saved game");
                Assert.Equal(1, game.Save().gameRuns);

                // A save that fails later, here of a changed option, offers the same choices.
                game.RunUntil(() => GameState == 0, 500, "the title screen");
                // After the successful save, the written file is swapped for a folder again before
                // the option change is saved.
                File.Delete(savePath);
                Directory.CreateDirectory(savePath);
                game.Press(Keys.A, Keys.Right, Keys.S);
                game.RunUntil(() => LoadStorage == 4, 30, "FAILED TO SAVE GAME DATA");
                game.Press(Keys.B);
                Assert.True(Get<bool>("disableSaving"));
                // With saving turned off, the failed save is dropped (saveOperation 0) and the
                // game stays on the title.
                Assert.Equal(0, Get<int>("saveOperation"));
                Assert.Equal(0, GameState);
            }
            AssertExitsOn(root, 4, Keys.X, "FAILED TO SAVE GAME DATA");
        }
    }
}
