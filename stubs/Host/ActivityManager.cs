// Stand-in for the phone (the device), part of the test host: Android's activity manager (`am`), which the app
// runs to be started again (App.RestartApp: `am start -n <package>`, then it exits).
using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace RenriRen.Host;

/// <summary>
/// The host's outer process: it writes an `am` stand-in into the data folder, puts it first on PATH, and runs the
/// app (this program again, with the same arguments and the same standard input). When the app exits after it
/// ran `am start`, the app is started again, and it reads on where the former one stopped.
/// </summary>
public static class ActivityManager
{
    /// <summary>Set for the app's process, so that it runs the app instead of starting it.</summary>
    public const string AppVariable = "RENRIREN_HOST_APP";

    public static bool IsApp => Environment.GetEnvironmentVariable(AppVariable) == "1";

    public static int Run(string[] args, string dataDir)
    {
        var bin = Directory.CreateDirectory(Path.Combine(dataDir, "bin")).FullName;
        var am = Path.Combine(bin, "am");
        var started = Path.Combine(bin, "am-start");
        File.WriteAllText(am, """
            #!/bin/sh
            # Stand-in for Android's activity manager (am), written by the RenriRen host (stubs/Host) at its start.
            # `am start -n <package>` asks for the app to be started again: the host starts it anew once it has exited.
            if [ "$1" = start ]; then echo "$*" > "$(dirname "$0")/am-start"; exit 0; fi
            echo "am (stand-in): only 'am start -n <package>' is known" >&2; exit 1
            """.Replace("\r", "") + "\n");
        File.SetUnixFileMode(am, File.GetUnixFileMode(am) | UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute);

        var exe = Environment.ProcessPath!;
        var self = Path.GetFileNameWithoutExtension(exe) == "dotnet" ? new[] { Assembly.GetEntryAssembly()!.Location } : [];
        while (true)
        {
            File.Delete(started);
            var start = new ProcessStartInfo(exe, self.Concat(args)) { UseShellExecute = false };
            start.Environment[AppVariable] = "1";
            start.Environment["PATH"] = bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            using var app = Process.Start(start)!;
            app.WaitForExit();
            if (!File.Exists(started)) return app.ExitCode;
            Screen.Print($"[host] the app ran \"am {File.ReadAllText(started).Trim()}\" and exited: starting it again");
        }
    }

    /// <summary>
    /// Standard input read a byte at a time, so that nothing past the line the app asked for is taken from it, and
    /// the app started after it reads on from there. (A terminal gives whole lines anyway.)
    /// </summary>
    public sealed class LineReader(Stream input) : TextReader
    {
        public override string ReadLine()
        {
            var line = new List<byte>();
            int b;
            while ((b = input.ReadByte()) >= 0 && b != '\n') line.Add((byte)b);
            return b < 0 && line.Count == 0 ? null : Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
        }
    }
}
