/*
 * Drives a Windows10Driver through mount, browse, prepare, deploy and dismount, using the image
 * path and destination folder given as the two arguments, and prints each result. The folder from
 * MountAsync feeds BrowseAsync, and the first listed file feeds both PrepareAsync and DeployAsync.
 * The same model goes to DismountAsync.
 */
using System;
using System.Threading.Tasks;
using WIMCreator.Drivers;
using WIMCreator.Models;

namespace WIMCreator.Example
{
    /// <summary>
    /// Runs the five jobs in order on one disc image: WIMCreator.Example image.iso destination-folder
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var driver = new Windows10Driver();
            var model = new Windows10Model { ImagePath = args[0], DestinationPath = args[1] };

            var mounted = await driver.MountAsync(model);
            Console.WriteLine($"Mounted: {mounted}");
            var files = await driver.BrowseAsync(mounted);
            Console.WriteLine($"Install files: {string.Join(", ", files)}");
            var images = await driver.PrepareAsync(files[0]);
            Console.WriteLine($"Editions: {string.Join(", ", images)}");
            Console.WriteLine($"Deployed: {Describe(await driver.DeployAsync(model, files[0], images))}");
            Console.WriteLine($"Dismounted: {Describe(await driver.DismountAsync(model))}");
        }

        private static string Describe(ValueTask answer)
        {
            // A ValueTask that has not succeeded is shown by the inner exception of its task's
            // AggregateException.
            return answer.IsCompletedSuccessfully ? "done" : answer.AsTask().Exception.InnerException.ToString();
        }
    }
}
