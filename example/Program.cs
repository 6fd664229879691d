// The start: registers the scenes, starts the leaderboard service stand-in, loads scene 0 and plays
// an input script, from the file named or typed on standard input. The screen goes to standard
// output, the player log (Debug.Log) to standard error.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// The leaderboard service lives until Main returns, because the using disposes it then. Scene
    /// 0 is built before the first script line is read, and the exit code is always 0.
    /// </summary>
    public static int Main(string[] args)
    {
        using LeaderboardService service = new LeaderboardService();
        Scenes.Start(service.Url);
        using TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        Play(input, Console.Out);
        return 0;
    }

    /// <summary>
    /// Each line splits into a command word and the rest as one argument: "mouse 10 20" gives
    /// "mouse" and "10 20". A bad key name, a bad number or a missing argument prints "bad
    /// command", and the script goes on with the next line.
    /// </summary>
    public static void Play(TextReader input, TextWriter screen)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2);
            try { Do(words[0], words.ElementAtOrDefault(1) ?? "", screen); }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                screen.WriteLine("bad command: " + line);
            }
        }
    }

    static void Do(string command, string arg, TextWriter screen)
    {
        switch (command)
        {
            case "": case "#": break;
            // Key names match regardless of case. Nothing acts until "frames" runs. Hold keeps a
            // key down until release, while press holds it for a single frame.
            case "hold": Host.Hold(Enum.Parse<KeyCode>(arg, true)); break;
            case "release": Host.Release(Enum.Parse<KeyCode>(arg, true)); break;
            case "press": Host.Press(Enum.Parse<KeyCode>(arg, true)); break;
            case "mouse":
                float[] xy = arg.Split(' ').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                Host.MoveMouse(xy[0], xy[1]);
                break;
            case "click": Host.Click(arg == "left"); break;
            case "type": Host.Type(arg); break;
            case "button": if (!Host.PressButton(arg)) screen.WriteLine("no active button " + arg); break;
            case "frames": for (int i = int.Parse(arg); i > 0; i--) Host.Frame(); break;
            case "show": screen.WriteLine(Host.Show()); break;
            default: screen.WriteLine("unknown command: " + command); break;
        }
    }
}
