// The host's part: does what the player would. Starts "Main Camera" with a Camera and Starter, runs
// frames and reads commands, one per line, from standard input:
// frames N | click X Y | drag X1 Y1 X2 Y2 | key NAME | type TEXT | say TEXT | pause | resume | wait | screen
// The end of input quits the player.
using System;
using UnityEngine;

/// <summary>The example host.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Output += Console.WriteLine;
        Host.SetScreen(args.Length >= 2 ? int.Parse(args[0]) : 2048, args.Length >= 2 ? int.Parse(args[1]) : 1536);
        new GameObject("Main Camera", typeof(Camera), typeof(Starter));
        Host.Frame();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string[] a = line.Trim().Split(' ');
            string rest = line.Trim().Substring(a[0].Length).Trim();
            try
            {
                switch (a[0])
                {
                    case "frames":
                        // While a web request is pending, frames pass at the player's pace, so replies arrive.
                        for (int n = int.Parse(a[1]); n > 0; n--)
                        {
                            Host.Frame();
                            if (Host.PendingRequests > 0) System.Threading.Thread.Sleep(33);
                        }
                        break;
                    case "click": Host.Click(float.Parse(a[1]), float.Parse(a[2])); break;
                    case "drag": Host.Drag(float.Parse(a[1]), float.Parse(a[2]), float.Parse(a[3]), float.Parse(a[4])); break;
                    case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); break;
                    case "type": Host.Type(rest); break;
                    case "say": SpeechRecognizerPlugin.Hear(rest); Host.Frame(); break;
                    case "pause": Host.Pause(true); break;
                    case "resume": Host.Pause(false); break;
                    case "wait": Host.Wait(); break;
                    case "screen": Console.WriteLine(Host.Dump()); break;
                    case "": break;
                    default: Console.WriteLine("commands: frames N, click X Y, drag X1 Y1 X2 Y2, key NAME, type TEXT, say TEXT, pause, resume, wait, screen"); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("bad command: " + line);
            }
        }
        Host.Quit();
    }
}
