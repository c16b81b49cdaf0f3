// Stand-in for the GPS downloader and the GPS it reads, built to a managed .exe that the
// program fetches from the stand-in server. From the arguments that StartDlTrk passes it waits
// briefly (the transfer), then writes one .igc file into the /igc_log folder, named from the
// date and pilot, with header lines from /pilot and any newstrings argument, and an L line
// naming the port, the /gps code and whether /pwroff was given. It prints what it wrote.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

static class GpsDump
{
    static readonly string[] Switches = { "usb", "com", "gps", "pilot", "pwroff", "sendlog", "igc_log", "notify", "session", "win", "exit" };

    static void Main(string[] args)
    {
        Dictionary<string, string> options = new Dictionary<string, string>();
        foreach (string arg in args)
        {
            string[] pair = arg.TrimStart('/').Split(new char[] { '=' }, 2);
            options[pair[0]] = pair.Length == 2 ? pair[1] : string.Empty;
        }
        Thread.Sleep(1500);

        DateTime now = DateTime.Now;
        string pilot = options["pilot"];
        List<string> lines = new List<string>();
        lines.Add("AXXX GpsDump stand-in");
        lines.Add("HFDTE" + now.ToString("ddMMyy"));
        lines.Add("HFPLTPILOT:" + pilot);
        foreach (KeyValuePair<string, string> option in options)
        {
            if (Array.IndexOf(Switches, option.Key) < 0)
            {
                lines.Add("HF" + option.Key.ToUpper() + ":" + option.Value);
            }
        }
        string port = options.ContainsKey("usb") ? "USB" : "COM" + options["com"];
        lines.Add("LPORT:" + port + " GPS:" + options["gps"] + " PWROFF:" + (options.ContainsKey("pwroff") ? "yes" : "no"));
        lines.Add("B" + now.ToString("HHmmss") + "4500000N00600000EA0100001000");

        string folder = options["igc_log"].Replace('\\', '/');
        string path = Path.Combine(folder, now.ToString("yyyy-MM-dd-HHmmss") + "-" + pilot.Replace(' ', '_') + ".igc");
        File.WriteAllLines(path, lines.ToArray());
        Console.WriteLine(path);
        Console.WriteLine(string.Join(Environment.NewLine, lines.ToArray()));
    }
}
