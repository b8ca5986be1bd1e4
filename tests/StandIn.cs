/*
 * Runs the WallboxStandIn program under mono for one test, passing ip, serial, password and data
 * file as arguments. The constructor blocks until the program's output announces it is listening,
 * and Dispose kills it. Other tests also use RepositoryFolder to find files relative to the
 * repository root.
 */
using System.Diagnostics;
using System.IO;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    /// <summary>
    /// Starts the wallbox stand-in of stubs/ (mono WallboxStandIn.exe ip serial password datafile)
    /// for one test and ends it on Dispose. It serves port 80 of a loopback address, so the tests
    /// run as root, like CI.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private readonly Process _process;

        public string Ip { get; }
        public string Serial { get; }
        public string Password { get; }

        /// <summary>
        /// Walks up from the build folder one directory at a time until a directory contains a
        /// stubs folder; such a folder must exist somewhere above the build output.
        /// </summary>
        public static string RepositoryFolder()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(folder, "stubs")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            return folder;
        }

        public StandIn(string ip, string serial, string password, string dataFile = null)
        {
            Ip = ip;
            Serial = serial;
            Password = password;
            string folder = Path.Combine(RepositoryFolder(), "stubs", "WallboxStandIn", "bin", "Debug", "net48");
            dataFile ??= Path.Combine(folder, "wallbox-data.json");
            // Only the executable path and the data file are quoted, so ip, serial and password
            // must not contain spaces.
            _process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "WallboxStandIn.exe") + "\" " + ip + " " + serial + " " + password + " \"" + dataFile + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            string line;
            // The constructor returns only after the server reports it is listening. A null line
            // means standard output ended first, and then standard error is put into the
            // exception.
            while ((line = _process.StandardOutput.ReadLine()) != null && !line.Contains("listening"))
            {
            }
            if (line == null)
            {
                throw new InvalidOperationException("The stand-in did not start: " + _process.StandardError.ReadToEnd());
            }
            // The rest of standard output is drained in the background, so the redirected pipe
            // never fills and stalls the child.
            _process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        }

        public void Dispose()
        {
            // Waiting after Kill means the process has ended before Dispose returns.
            if (!_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit();
            }
            _process.Dispose();
        }
    }
}
