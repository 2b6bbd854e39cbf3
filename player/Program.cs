// The start: does the host's part of the engine — starts the stand-in server when no proxy is set, builds the first scene
// from the scene table, runs the player loop and feeds the input script (a file named on the command line, or stdin).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scriptPath = args.Where((a, i) => !a.StartsWith("--") && (i == 0 || args[i - 1] != "--scene")).FirstOrDefault();
            string scene = args.SkipWhile(a => a != "--scene").Skip(1).FirstOrDefault();
            var lines = scriptPath != null ? File.ReadAllLines(scriptPath).ToList() : ReadStdin();
            if (scriptPath != null) InputScript.BaseFolder = Path.GetDirectoryName(Path.GetFullPath(scriptPath));
            Host.StartServerIfNeeded();
            try
            {
                Host.Boot(scene);
                InputScript.Run(lines);
                Engine.RunFrames(2);
            }
            finally { Host.StopServer(); }
            return 0;
        }

        static List<string> ReadStdin()
        {
            var list = new List<string>();
            string line;
            while ((line = Console.In.ReadLine()) != null) list.Add(line);
            return list;
        }
    }
}
