// Landix's start: builds the scene, runs frames in real time and executes the device commands read from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // The code's fixed server addresses go to the stand-in server on this machine unless LANDIX_HOSTS says otherwise.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LANDIX_HOSTS")))
            Environment.SetEnvironmentVariable("LANDIX_HOSTS", "203.0.113.10:9000=127.0.0.1:9000,203.0.113.10:80=127.0.0.1:9080");
        // A landscape phone, as the game's canvas (1920x1080 reference) is laid out for.
        Device.SetScreen(1920, 1080, 420);
        Engine.RealTime = true;
        LandixScene.Build();
        Engine.Run(1.5f);

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        bool ended = false;
        Thread reader = new Thread(() =>
        {
            string l;
            while ((l = Console.In.ReadLine()) != null) lines.Enqueue(l);
            ended = true;
        });
        reader.IsBackground = true;
        reader.Start();

        while (!DeviceCommands.Quitted)
        {
            string line;
            if (lines.TryDequeue(out line)) Console.Write(DeviceCommands.Execute(line));
            else if (ended && lines.IsEmpty) break;
            else Engine.Frame();
        }
        if (!DeviceCommands.Quitted) Device.Quit();
    }
}
