/*
 * Tests MountAsync and DismountAsync of Windows10Driver on a small ISO image built with xorriso.
 * MakeImage writes a setup.txt and a sources/install.esd into a folder, packs it into disc.iso and
 * returns a model pointing at that image. The tests read the files back through the mounted folder
 * and check that dismounting removes that folder. They also expect an exception for an image that
 * does not exist.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using WIMCreator.Drivers;
using WIMCreator.Models;
using Xunit;

namespace WIMCreator.Tests
{
    public class StorageTests
    {
        private static Windows10Model MakeImage()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var content = Directory.CreateDirectory(Path.Combine(folder, "disc")).FullName;
            Directory.CreateDirectory(Path.Combine(content, "sources"));
            File.WriteAllText(Path.Combine(content, "setup.txt"), "setup");
            File.WriteAllText(Path.Combine(content, "sources", "install.esd"), "install");
            var image = Path.Combine(folder, "disc.iso");
            // "-as mkisofs" makes xorriso take mkisofs-style options, so the folder's contents
            // become the root of the image.
            Tool.Run("xorriso", "-as", "mkisofs", "-o", image, content);
            return new Windows10Model { ImagePath = image, DestinationPath = folder };
        }

        [Fact]
        public async Task MountAsync_AnswersTheFolderHoldingTheImageFiles()
        {
            var driver = new Windows10Driver();
            var model = MakeImage();

            var mounted = await driver.MountAsync(model);
            try
            {
                Assert.Equal("setup", File.ReadAllText(Path.Combine(mounted, "setup.txt")));
                Assert.Equal("install", File.ReadAllText(Path.Combine(mounted, "sources", "install.esd")));
            }
            finally
            {
                // Dismounting in finally runs even when an assertion above fails.
                await await driver.DismountAsync(model);
            }
        }

        [Fact]
        public async Task DismountAsync_RemovesTheMountedFolder()
        {
            var driver = new Windows10Driver();
            var model = MakeImage();
            var mounted = await driver.MountAsync(model);
            Assert.True(Directory.Exists(mounted), mounted);

            await await driver.DismountAsync(model);

            Assert.False(Directory.Exists(mounted));
        }

        [Fact]
        public async Task MountAsync_ThrowsForAMissingImage()
        {
            var model = new Windows10Model { ImagePath = Path.Combine(Path.GetTempPath(), "missing.iso") };

            // ThrowsAnyAsync accepts any type derived from Exception, so the test does not pin
            // down which one is raised.
            await Assert.ThrowsAnyAsync<Exception>(() => new Windows10Driver().MountAsync(model));
        }
    }
}
