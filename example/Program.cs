// The start of the program: the host loads the menu scene and runs the commands typed on standard input,
// one a line. At the end of input the program quits as Application.Quit does.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Game.Start();
        Console.WriteLine("Solvira VR: scene 0 (menu). Commands: " + Game.Commands);
        string line;
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            string output = Game.Run(line);
            if (output != "") Console.WriteLine(output);
        }
        if (!Engine.HasQuit)
        {
            Application.Quit();
            Engine.Frame();
        }
        Console.WriteLine("quit: " + Game.Status());
    }
}
