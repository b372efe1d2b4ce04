using System;
using System.Collections.Generic;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The debug console: commands registered by name, each run with the words that follow its
    /// name and answering with the text it prints. The lines typed are run on the frame loop.
    /// </summary>
    public static class Console
    {
        private static readonly Dictionary<string, Func<string[], string>> s_handlers = new Dictionary<string, Func<string[], string>>();
        private static string s_typedLine = string.Empty;

        /// <summary>
        /// Makes the handler run the command of that name, in place of any handler before.
        /// </summary>
        public static void RegisterConsoleCommandHandler(string command, Func<string[], string> handler)
        {
            s_handlers[command] = handler;
        }

        /// <summary>
        /// Runs a typed line: its first word names the command, the other words are its arguments.
        /// Answers what the command printed, or that the command is unknown.
        /// </summary>
        public static string Execute(string commandLine)
        {
            string[] words = commandLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Func<string[], string> handler;
            if (words.Length == 0 || !s_handlers.TryGetValue(words[0], out handler))
            {
                return "Unknown command";
            }
            string[] args = new string[words.Length - 1];
            Array.Copy(words, 1, args, 0, args.Length);
            return handler(args);
        }

        /// <summary>
        /// Called each frame: each line whose typing ends this frame is run, and its answer logged.
        /// </summary>
        public static void Update()
        {
            foreach (char c in Input.inputString)
            {
                if (c != '\n' && c != '\r')
                {
                    s_typedLine += c;
                }
                else if (s_typedLine.Length > 0)
                {
                    Debug.Log(Execute(s_typedLine));
                    s_typedLine = string.Empty;
                }
            }
        }
    }
}
