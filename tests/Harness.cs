using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace SmartPay.Tests
{
    /// <summary>
    /// What the tests share: the payment stand-ins (one approving, one declining), the settings
    /// in the test registry (MONO_REGISTRY_PATH), the program's folder, and xdotool clicks.
    /// </summary>
    static class Harness
    {
        /// <summary>
        /// Other members build paths by appending a file name to App, so they rely on BaseDirectory
        /// ending in a separator.
        /// </summary>
        public static readonly string App = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Two folders above App, e.g. /work/bin/Debug/ gives /work.
        /// </summary>
        public static readonly string RunFolder = Path.GetFullPath(Path.Combine(App, "..", ".."));
        /// <summary>
        /// Tests search this for the request the program sent. Appends are locked because output
        /// events arrive on other threads.
        /// </summary>
        public static readonly StringBuilder StandInLog = new StringBuilder();
        public static readonly string Approving = StartStandIn(8791, "");
        public static readonly string Declining = StartStandIn(8792, "--decline");

        static Harness()
        {
            // DeviceClass writes under C:\SmartPay App\ relative to the run folder, as the program runs.
            Environment.CurrentDirectory = RunFolder;
        }

        static string StartStandIn(int port, string options)
        {
            var info = new ProcessStartInfo("python3", $"payment_standin.py --port {port} {options}")
            {
                UseShellExecute = false, RedirectStandardError = true, WorkingDirectory = App
            };
            var standIn = Process.Start(info);
            standIn.ErrorDataReceived += (s, e) => { lock (StandInLog) StandInLog.AppendLine(e.Data); };
            standIn.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => standIn.Kill();
            Thread.Sleep(1000);
            return $"http://127.0.0.1:{port}/";
        }

        /// <summary>
        /// Every test starts from these fixed values. With timeout null, Transaction Timeout is
        /// removed, without error when already absent, so the program uses its default. Registry
        /// Name and Pairing Code are never set here and keep whatever was last saved.
        /// </summary>
        public static void Configure(string url, string timeout = null)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\SmartPay App\Configuration"))
            {
                key.SetValue("Registry ID", "POS-09");
                key.SetValue("Business Name", "Test Cafe");
                key.SetValue("Vendor Name", "Test Vendor");
                key.SetValue("Live Mode", "false");
                key.SetValue("SmartPay URL", url);
                if (timeout == null) key.DeleteValue("Transaction Timeout", false);
                else key.SetValue("Transaction Timeout", timeout);
            }
        }

        /// <summary>Starts the built program as the till does, with the result files cleared.</summary>
        public static Process StartProgram(string argument)
        {
            // Every JSON file in App is deleted, purchase-started.json and recorded-fees.json
            // included, so Read sees only this run's output and index 0 is this run's entry.
            foreach (var file in Directory.GetFiles(App, "*.json"))
                File.Delete(file);
            // The argument is passed unquoted, so it must not contain spaces.
            var info = new ProcessStartInfo("mono", $"\"{App}SmartPay.exe\" {argument}")
            {
                UseShellExecute = false, WorkingDirectory = RunFolder
            };
            return Process.Start(info);
        }

        public static JToken Read(string file)
        {
            return JToken.Parse(File.ReadAllText(App + file));
        }

        /// <summary>Waits for the X window that Mono names after a control's text.</summary>
        public static string Window(string name)
        {
            // timeout kills the --sync search after 20 seconds and Run then throws on the exit
            // code. The name is an anchored pattern, and only the first id is kept when several
            // windows share it.
            return Run("timeout", $"20 xdotool search --sync --name \"^{name}$\"").Split('\n')[0];
        }

        public static void Click(string name)
        {
            // Clicks 10 pixels in from the window's top-left corner.
            Run("xdotool", $"mousemove --window {Window(name)} 10 10 click 1");
        }

        public static string Run(string file, string arguments, bool check = true)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                // Reading all output before WaitForExit keeps a full pipe from stalling the child.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // With check false, a failing command returns its trimmed output instead of
                // throwing; NoArgument uses this for a search that finds nothing.
                if (check && process.ExitCode != 0) throw new Exception($"{file} {arguments} exited {process.ExitCode}");
                return output.Trim();
            }
        }
    }
}
