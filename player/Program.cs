// The start: does the host's part of the engine — starts the stand-in server when no proxy is set, builds the first scene
// from the scene table, runs the player loop and feeds the input script (a file named on the command line, or stdin), line
// by line as it runs, so that a line may answer what an earlier one printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        static readonly string[] ValueOptions = { "--scene", "--edition" };

        public static int Main(string[] args)
        {
            string Option(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            string scriptPath = args.Where((a, i) => !a.StartsWith("--") && (i == 0 || !ValueOptions.Contains(args[i - 1]))).FirstOrDefault();
            var lines = scriptPath != null ? File.ReadLines(scriptPath) : ReadStdin();
            if (scriptPath != null) InputScript.BaseFolder = Path.GetDirectoryName(Path.GetFullPath(scriptPath));
            bool ownServer = Host.StartServerIfNeeded();
            try
            {
                Host.Boot(Option("--scene"), Option("--edition"));
                InputScript.Run(lines);
                Engine.RunFrames(2);
            }
            finally { if (ownServer) Host.StopServer(); }
            return 0;
        }

        static IEnumerable<string> ReadStdin()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) yield return line;
        }
    }
}
