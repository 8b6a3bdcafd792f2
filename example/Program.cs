/*
 * Runs the game from the console: it boots with a save folder, waits until the screen settles,
 * prints it, then runs one typed command per line until "quit" or end of input. Run turns each
 * command into a ConsoleView, input, engine or reachability call, then lets the game run half a
 * second and returns any error line followed by the new screen description. Unknown or short
 * commands print the help text.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Example
{
    /// <summary>
    /// The console host: boots the game, runs the frame loop, shows the screen after each step and
    /// takes typed commands.
    /// </summary>
    public static class Program
    {
        private const string Help =
            "commands: click NAME | type NAME TEXT | toggle NAME | move X Z | drag DX | key NAME | escape | wait SECONDS | offline | online | quit";

        public static void Main(string[] args)
        {
            // With --log, game log messages go to standard error, so standard output keeps only
            // screens.
            if (args.Contains("--log"))
            {
                Debug.Echo = (type, message) => Console.Error.WriteLine($"[{type}] {message}");
            }
            var saves = Path.Combine(Path.GetTempPath(), "SomethingIO", "saves");
            Directory.CreateDirectory(saves);
            var offline = args.Contains("--offline");
            // Starts offline when --offline is given; the offline and online commands change this
            // later.
            Reachability.Offline = offline;

            Console.WriteLine("SomethingIO console host. " + Help);
            Host.Boot(saves);
            // Waits for the first settled screen, giving up after 60.
            Engine.RunUntil(() => ConsoleView.Settled(), 60f);
            Console.WriteLine(ConsoleView.Describe());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // At most three words, so the third keeps its spaces: "type Name hello world"
                // types "hello world".
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                if (words[0] == "quit")
                {
                    break;
                }
                Console.WriteLine(Run(words));
            }
        }

        /// <summary>Carries out one command, lets the game run on, and tells what the screen shows.</summary>
        public static string Run(string[] words)
        {
            var result = "";
            switch (words[0])
            {
                // Each case needs its arguments; a command with too few falls through to the help
                // text.
                case "click" when words.Length > 1:
                    // A failure message ends with a newline so the screen description starts on
                    // its own line.
                    result = ConsoleView.Click(words[1]) ? "" : $"no visible button '{words[1]}'\n";
                    break;
                case "toggle" when words.Length > 1:
                    result = ConsoleView.Toggle(words[1]) ? "" : $"no visible toggle '{words[1]}'\n";
                    break;
                case "type" when words.Length > 2:
                    result = ConsoleView.Type(words[1], words[2]) ? "" : $"no visible input field '{words[1]}'\n";
                    break;
                case "move" when words.Length > 2:
                    result = ConsoleView.Move(float.Parse(words[1]), float.Parse(words[2])) ? "" : "no joystick\n";
                    break;
                case "drag" when words.Length > 1:
                    result = ConsoleView.Drag(float.Parse(words[1])) ? "" : "no drag area\n";
                    break;
                // Key names are matched ignoring case; an unknown name falls through to the help
                // text.
                case "key" when words.Length > 1 && Enum.TryParse(words[1], true, out KeyCode key):
                    Input.PressKey(key);
                    break;
                case "escape":
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "wait" when words.Length > 1:
                    // "wait 2" runs 2 seconds, then the usual half second below follows.
                    Engine.Run(float.Parse(words[1]));
                    break;
                case "offline":
                    Reachability.Offline = true;
                    break;
                case "online":
                    Reachability.Offline = false;
                    break;
                default:
                    // Returns at once, so the help case neither runs the game nor describes the
                    // screen.
                    return Help;
            }
            // Every handled command, failed or not, lets the game run half a second before the
            // screen is read.
            Engine.Run(0.5f);
            return result + ConsoleView.Describe();
        }
    }
}
