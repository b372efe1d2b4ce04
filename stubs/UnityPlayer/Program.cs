// Stand-in for the Unity player (the host): loads the game assembly, calls its
// [RuntimeInitializeOnLoadMethod] methods as Unity does after the first scene loads, then runs
// frames until Application.Quit is called, or until the frame limit given as the first argument.
using System;
using System.Reflection;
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

        int frames = 0;
        while (!Application.QuitRequested && frames != frameLimit)
        {
            FrameLoop.RunFrame();
            frames++;
        }

        Console.WriteLine(Application.QuitRequested
            ? "Player: Application.Quit was called after " + frames + " frame(s); the player exits."
            : "Player: frame limit of " + frameLimit + " reached; the player exits.");
        return 0;
    }
}
