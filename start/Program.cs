// The start's console loop: frames in real time, commands from standard input between frames.
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace GameStart {
    public static class Program {
        public static void Main(string[] args) {
            Host.Boot(args.Length > 0 ? args[0] : "Check");
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            bool ended = false;
            // Standard input is read on a background thread so a blocking ReadLine never stalls
            // frames; IsBackground lets the process exit while that read is still waiting.
            new Thread(() => {
                string line;
                while ((line = System.Console.ReadLine()) != null) lines.Enqueue(line);
                ended = true;
            }) { IsBackground = true }.Start();
            while (!Host.Quit && !EngineHost.QuitRequested) {
                while (!Host.Quit && !EngineHost.QuitRequested && lines.TryDequeue(out string cmd)) Host.Execute(cmd);
                // Once input has closed and every queued command has run, the loop stops instead
                // of stepping frames with nothing left to read.
                if (ended && lines.IsEmpty) break;
                EngineHost.Step();
                Thread.Sleep(16);
            }
        }
    }
}
