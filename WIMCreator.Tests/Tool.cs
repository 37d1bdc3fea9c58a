using System.Diagnostics;
using Xunit;

namespace WIMCreator.Tests
{
    /// <summary>
    /// Runs the command-line tools that make the tests' disc images and install files.
    /// </summary>
    internal static class Tool
    {
        public static void Run(string fileName, params string[] arguments)
        {
            var start = new ProcessStartInfo(fileName, arguments) { RedirectStandardOutput = true, RedirectStandardError = true };
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, error.Result);
        }
    }
}
