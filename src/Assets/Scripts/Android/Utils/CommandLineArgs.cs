using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public static class CommandLineArgs
{
    private static List<string> _additionnalArgs = new List<string>();  // Arguments not given by the player when starting Game.exe

    /// <summary>
    /// List of all arguments reveived by the game from the cmd.exe that started it.
    /// </summary>
    public static List<string> Args
    {
        get
        {
            // Union removes duplicates, so an added argument already on the command line appears
            // once, after the real ones.
            return Environment.GetCommandLineArgs().ToList().Union(_additionnalArgs).ToList();
        }
        set
        { }
    }

    public static bool Contains(string arg)
    {
        // Dashes are stripped from each argument but not from arg, so pass the bare name:
        // "autostart" matches "--autostart".
        return Args.Any(x => x.ToLower().Replace("-", "") == arg.ToLower());
    }

    public static void Add(string arg)
    {
        _additionnalArgs.Add(arg);
    }

    
}
