// Stand-in for the Unity player (the host): loads the game assembly, calls its
// [RuntimeInitializeOnLoadMethod] methods as Unity does after the first scene loads, then runs
// frames until Application.Quit is called, or until the frame limit given as the first argument.
// The lines typed on its standard input are handed to the game as text typed at the keyboard.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frameLimit = -1;
        if (args.Length > 0 && !int.TryParse(args[0], out frameLimit))
        {
            frameLimit = -1;
        }

        Assembly game = Assembly.Load("Game");
        foreach (Type type in game.GetTypes())
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                {
                    method.Invoke(null, null);
                }
            }
        }

        ConcurrentQueue<string> typedLines = new ConcurrentQueue<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                typedLines.Enqueue(line);
            }
        });
        reader.IsBackground = true;
        reader.Start();

        int frames = 0;
        while (!Application.QuitRequested && frames != frameLimit)
        {
            string typed;
            while (typedLines.TryDequeue(out typed))
            {
                Input.TypeText(typed + "\n");
            }
            FrameLoop.RunFrame();
            frames++;
        }

        Console.WriteLine(Application.QuitRequested
            ? "Player: Application.Quit was called after " + frames + " frame(s); the player exits."
            : "Player: frame limit of " + frameLimit + " reached; the player exits.");
        return 0;
    }
}
