/*
 * Drives a PowerShell-based workflow over disk images. It mounts an image file and reports its
 * drive letter, finds .esd files under a folder, and lists the image names in one with Dism. It
 * then exports each image to its own compressed .wim, and it can dismount the image. Every public
 * method first takes the same one-slot semaphore, so calls on one instance run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using WIMCreator.Abstractions;
using WIMCreator.Models;

namespace WIMCreator.Drivers
{
    public class Windows10Driver : BaseDriver, IMountable<Windows10Model>, IBrowsable, IDeployable<Windows10Model>
    {
        #region Private Fields

        /// <summary>
        /// Has a count of one, so it serializes every operation on this instance; each method
        /// releases it in its finally block.
        /// </summary>
        private readonly SemaphoreSlim _semaphore;

        #endregion

        #region Public Constructors

        public Windows10Driver()
        {
            _semaphore = new SemaphoreSlim(1);
        }

        #endregion

        #region Public Methods

        public async Task<string> MountAsync(Windows10Model model, CancellationToken cancellationToken = default)
        {
            // Cancellation applies only to this wait; if the wait throws, the try is never
            // entered, so nothing is released that was not taken.
            await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                using var powerShell = PowerShell.Create();
                // The policy is scoped to this PowerShell process only, and AddStatement keeps its
                // output out of the mount pipeline.
                powerShell.AddCommand("Set-ExecutionPolicy").AddParameter("ExecutionPolicy", "Unrestricted").AddParameter("Scope", "Process");
                powerShell.AddStatement();
                powerShell.AddCommand("Mount-DiskImage").AddParameter("ImagePath", model.ImagePath);
                // Chained after Mount-DiskImage in the same pipeline, so the mount's output is
                // passed into Get-Volume.
                powerShell.AddCommand("Get-Volume");
                var result = await powerShell.InvokeAsync().ConfigureAwait(false);
                string driveLetter = "";
                // Keeps the last volume with a non-null DriveLetter; if none has one, the empty
                // string is returned.
                foreach (var item in result)
                {
                    if (item != null && item.Members != null && item.Members["DriveLetter"] != null && item.Members["DriveLetter"].Value != null)
                    {
                        driveLetter = item.Members["DriveLetter"].Value.ToString();
                    }
                }
                return driveLetter;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Dismount failures are not thrown but placed in the returned ValueTask, so callers must
        /// also await that inner value to see them; a cancelled wait still throws directly.
        /// </summary>
        public async Task<ValueTask> DismountAsync(Windows10Model model, CancellationToken cancellationToken = default)
        {
            await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                using var powerShell = PowerShell.Create().AddCommand("Dismount-DiskImage").AddParameter("ImagePath", model.ImagePath);
                await powerShell.InvokeAsync().ConfigureAwait(false);
                return ValueTask.CompletedTask;
            }
            catch (Exception ex)
            {
                return ValueTask.FromException(ex);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<string[]> BrowseAsync(string path, CancellationToken cancellationToken = default)
        {
            await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                // Searches every subfolder and returns full paths; the semaphore is held for the
                // whole synchronous scan.
                return System.IO.Directory.GetFiles(path, "*.esd", System.IO.SearchOption.AllDirectories);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<List<string>> PrepareAsync(string path, CancellationToken cancellationToken = default)
        {
            await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                List<string> images = new List<string>();
                using var powerShell = PowerShell.Create().AddCommand("Dism").AddParameter("-Get-WimInfo", "").AddParameter("-WimFile:", $"\"{path}\"");
                var result = await powerShell.InvokeAsync().ConfigureAwait(false);
                // Any PowerShell error from Dism aborts here, and this exception propagates to the
                // caller instead of being wrapped.
                if (powerShell.HadErrors) throw new InvalidOperationException($"Dism cannot read {path}");
                foreach (var item in result)
                {
                    // Output is split into lines, and lines containing "Nom" keep everything after
                    // their first six characters, e.g. "Nom : Pro" yields "Pro".
                    foreach (string line in item.BaseObject.ToString().Split("\n"))
                    {
                        if (line.Contains("Nom"))
                        {
                            images.Add(line.Substring(6, line.Length - 6));
                        }
                    }
                }
                return images;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Position i in images is exported from source index i + 1, e.g. images[0] comes from
        /// index 1, so the list must follow Dism's order, as PrepareAsync's result does.
        /// </summary>
        public async Task<ValueTask> DeployAsync(Windows10Model model, string path, List<string> images, CancellationToken cancellationToken = default)
        {
            await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                for (int i = 0; i < images.Count; i++)
                {
                    using var powerShell = PowerShell.Create();
                    powerShell.AddCommand("Dism").AddParameter("-Export-Image", "").AddParameter("-SourceImageFile:", $"\"{path}\"");
                    powerShell.AddParameter("-SourceIndex:", i + 1);
                    powerShell.AddParameter("-DestinationImageFile:", $"\"{model.DestinationPath + "\\" + images[i] + ".wim"}\"");
                    powerShell.AddParameter("-Compress:", "max").AddParameter("-CheckIntegrity", "");
                    await powerShell.InvokeAsync().ConfigureAwait(false);
                    // The first failing export stops the loop; earlier exports stay on disk, and
                    // the exception is returned inside the ValueTask.
                    if (powerShell.HadErrors) throw new InvalidOperationException($"Dism cannot export {images[i]}");
                }
                return ValueTask.CompletedTask;
            }
            catch (Exception ex)
            {
                return ValueTask.FromException(ex);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        #endregion
    }
}
