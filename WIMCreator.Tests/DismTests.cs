/*
 * Tests PrepareAsync and DeployAsync of Windows10Driver against real images built with
 * wimlib-imagex. MakeEsd captures one image per edition name into a WIM and exports them to a
 * solid .esd. PrepareAsync must answer that .esd with the edition names in order, and DeployAsync
 * must split it into one .wim per edition. Each test instance gets its own temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using WIMCreator.Drivers;
using WIMCreator.Models;
using Xunit;

namespace WIMCreator.Tests
{
    public class DismTests
    {
        private static readonly List<string> Editions = new List<string> { "Windows 10 Famille", "Windows 10 Pro" };

        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        private string MakeEsd()
        {
            var wim = Path.Combine(_folder, "editions.wim");
            foreach (var edition in Editions)
            {
                var content = Directory.CreateDirectory(Path.Combine(_folder, edition)).FullName;
                File.WriteAllText(Path.Combine(content, "edition.txt"), edition);
                // The first edition creates the WIM with capture and later ones append to it, so
                // image order follows the Editions list.
                Tool.Run("wimlib-imagex", File.Exists(wim) ? "append" : "capture", content, wim, edition);
            }
            var esd = Path.Combine(_folder, "install.esd");
            Tool.Run("wimlib-imagex", "export", wim, "all", esd, "--solid");
            return esd;
        }

        [Fact]
        public async Task PrepareAsync_AnswersTheEditionNamesInOrder()
        {
            Assert.Equal(Editions, await new Windows10Driver().PrepareAsync(MakeEsd()));
        }

        [Fact]
        public async Task DeployAsync_WritesOneWimPerEdition()
        {
            var driver = new Windows10Driver();
            var destination = Directory.CreateDirectory(Path.Combine(_folder, "out")).FullName;

            // The first await gives the ValueTask of the deployment, and the second waits for it
            // and rethrows its failure.
            await await driver.DeployAsync(new Windows10Model { DestinationPath = destination }, MakeEsd(), Editions);

            Assert.Equal(2, Directory.GetFiles(destination).Length);
            foreach (var edition in Editions)
            {
                // Each written file must hold only the one edition it is named after.
                Assert.Equal(new[] { edition }, await driver.PrepareAsync(Path.Combine(destination, edition + ".wim")));
            }
        }

        [Fact]
        public async Task DeployAsync_FailsForAMissingDestinationFolder()
        {
            var model = new Windows10Model { DestinationPath = Path.Combine(_folder, "missing") };

            await Assert.ThrowsAsync<InvalidOperationException>(async () => await await new Windows10Driver().DeployAsync(model, MakeEsd(), Editions));
        }

        [Fact]
        public async Task PrepareAsync_ThrowsForAFileThatIsNoImage()
        {
            var file = Path.Combine(_folder, "install.esd");
            File.WriteAllText(file, "no image");

            // The file carries a real image's name, so only its content keeps it from being read
            // as an image.
            await Assert.ThrowsAsync<InvalidOperationException>(() => new Windows10Driver().PrepareAsync(file));
        }
    }
}
