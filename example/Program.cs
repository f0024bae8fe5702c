using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host example: starts the stand-in servers, builds the scene and runs the frame loop.
/// No argument: runs until stopped (Ctrl+C), frames paced to real time. A number: runs that many seconds of
/// game time, prints what is on screen and exits.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        using (LocalGameServers servers = new LocalGameServers())
        {
            servers.Start();
            SplashScene scene = SplashScene.Build(servers);
            if (args.Length > 0)
            {
                Host.Run(float.Parse(args[0], CultureInfo.InvariantCulture));
                Console.WriteLine(scene.Describe());
                return 0;
            }

            bool stopped = false;
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped = true; };
            Stopwatch clock = Stopwatch.StartNew();
            double gameTime = 0;
            while (!stopped)
            {
                Host.Step();
                gameTime += Time.fixedDeltaTime;
                int ahead = (int)((gameTime - clock.Elapsed.TotalSeconds) * 1000);
                if (ahead > 0)
                {
                    Thread.Sleep(ahead);
                }
            }
            Console.WriteLine(scene.Describe());
            return 0;
        }
    }
}
