using System;
using UnityEngine;

/// <summary>
/// Loads the scene and runs it on the commands read from standard input, until the input ends or
/// the app quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.frameMilliseconds = (int)(Time.deltaTime * 1000);
        ExampleScene.Build();
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Host.Run(line, Console.Out);
        }
        if (Application.quitRequested)
        {
            Console.WriteLine("quit");
        }
    }
}
