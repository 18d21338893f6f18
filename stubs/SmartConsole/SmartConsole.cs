// Stand-in for the SmartConsole in-game console plug-in (Garravel.Console): commands registered by name (the
// usage example and help text are taken and not shown); a typed command line runs the command named by its first
// word, which receives the whole line. Showing and hiding switch the console's game object on and off.
using System.Collections.Generic;
using UnityEngine;

namespace Garravel.Console
{
    public class SmartConsole : MonoBehaviour
    {
        public delegate void ConsoleCommandFunction(string parameters);

        readonly Dictionary<string, ConsoleCommandFunction> commands = new Dictionary<string, ConsoleCommandFunction>();

        public void RegisterCommand(string name, string exampleUsage, string helpText, ConsoleCommandFunction callback)
        {
            commands[name] = callback;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>Runs the command named by the line's first word with the whole line; false if none has that name.</summary>
        public bool ExecuteLine(string line)
        {
            line = (line ?? string.Empty).Trim();
            int space = line.IndexOf(' ');
            string name = space < 0 ? line : line.Substring(0, space);
            ConsoleCommandFunction command;
            if (!commands.TryGetValue(name, out command))
            {
                Debug.Log("Unrecognised command: " + name);
                return false;
            }
            Debug.Log("> " + line);
            command(line);
            return true;
        }
    }
}
