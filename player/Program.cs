// The start: loads build scene 0 and runs the player loop, reading typed commands on standard input in place of
// the touch screen and the display (see README.md).
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        // Boot loads build scene 0, and one frame is run before any command is read.
        EngineLoop.Boot(0);
        EngineLoop.RunFrames(1);
        string line;
        // The loop ends when the engine reports a quit request or when standard input ends
        // (ReadLine returns null). Both cases, like the "quit" command, return exit code 0.
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // The line is split into at most two parts, so a tap path that contains spaces stays
            // whole in arg. A blank line yields an empty first word, which the empty case ignores.
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "":
                    break;
                case "tap":
                    string error = HostInput.Tap(arg);
                    if (error != null) Console.WriteLine("tap: " + error);
                    break;
                case "key":
                    // Only escape is accepted. After the key is pressed, one frame runs so the
                    // press is processed.
                    if (arg != "escape") { Console.WriteLine("key: only escape"); break; }
                    Input.PressKey(KeyCode.Escape);
                    EngineLoop.Frame();
                    break;
                case "wait":
                    // The invariant culture means "0.5" parses the same in every locale. A
                    // malformed number throws, which is not caught here and ends Main.
                    EngineLoop.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "show":
                    Console.Write(HostInput.Show(arg));
                    break;
                case "quit":
                    return 0;
                default:
                    Console.WriteLine("commands: tap PATH | key escape | wait SECONDS | show [PATH] | quit");
                    break;
            }
        }
        return 0;
    }
}
