// The start program: boots the game headless and reads commands from the terminal.
//   click N | N      tap the button or toggle numbered N on the screen
//   type N text      type text into the field numbered N
//   gui LABEL        click the OnGUI button or toggle with this label (listed under "== GUI")
//   page MESSAGE     send this message from the open web view's page (page OnCloseWebView closes it)
//   wait [F]         run F frames (default 60), then settle
//   quit | q         leave
// Options: --speed X (game seconds per real second), --data DIR (player data folder), --verbose.
using System;
using UnityEngine;

namespace Headless
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--speed" && i + 1 < args.Length) FrameLoop.Speed = float.Parse(args[++i]);
                else if (args[i] == "--data" && i + 1 < args.Length) Player.DataPath = args[++i];
                else if (args[i] == "--verbose") Player.Verbose = true;
            }

            Game.Boot();
            while (true)
            {
                Game.Settle();
                Console.WriteLine(Game.Screen());
                if (Player.QuitRequested) return 0;
                Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null) return 0;
                var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                int n;
                switch (parts[0])
                {
                    case "quit": case "q": return 0;
                    case "wait": FrameLoop.Run(parts.Length > 1 && int.TryParse(parts[1], out n) ? n : 60); break;
                    case "type":
                        if (parts.Length < 2 || !int.TryParse(parts[1], out n) || !Game.Type(n, parts.Length > 2 ? parts[2] : ""))
                            Console.WriteLine("no such field");
                        break;
                    case "gui":
                        if (!Game.ClickGui(line.Trim().Substring(3).Trim())) Console.WriteLine("no such GUI control");
                        break;
                    case "page":
                        if (parts.Length < 2 || !Game.FromPage(line.Trim().Substring(4).Trim())) Console.WriteLine("no web view open");
                        break;
                    case "click":
                        if (parts.Length < 2 || !int.TryParse(parts[1], out n) || !Game.Click(n)) Console.WriteLine("no such button");
                        break;
                    default:
                        if (!int.TryParse(parts[0], out n) || !Game.Click(n)) Console.WriteLine("commands: click N | N | type N text | gui LABEL | page MESSAGE | wait [frames] | quit");
                        break;
                }
            }
        }
    }
}
