/*
 * Checks that BrowseAsync on Windows10Driver lists .esd files in nested folders. It also checks
 * that a folder that does not exist raises DirectoryNotFoundException.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WIMCreator.Drivers;
using Xunit;

namespace WIMCreator.Tests
{
    public class BrowseTests
    {
        [Fact]
        public async Task BrowseAsync_ListsEsdFilesAtEveryDepth()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(folder, "sources"));
            var top = Path.Combine(folder, "boot.esd");
            var deep = Path.Combine(folder, "sources", "install.esd");
            File.WriteAllText(top, "");
            File.WriteAllText(deep, "");
            // setup.exe is not an .esd file, so it must be left out of the answer.
            File.WriteAllText(Path.Combine(folder, "sources", "setup.exe"), "");

            var files = await new Windows10Driver().BrowseAsync(folder);

            // Both lists are sorted before they are compared, so the order of the answer is not
            // checked.
            Assert.Equal(new[] { top, deep }.Order(), files.Order());
        }

        [Fact]
        public async Task BrowseAsync_ThrowsForAMissingFolder()
        {
            await Assert.ThrowsAsync<DirectoryNotFoundException>(() => new Windows10Driver().BrowseAsync(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
        }
    }
}
