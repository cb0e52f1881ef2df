using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene from cleared (or given) prefs and drives it with typed commands.</summary>
public static class Game
{
    public static Host Start(params (string key, object value)[] prefs)
    {
        PlayerPrefs.DeleteAll();
        foreach (var (key, value) in prefs)
        {
            if (value is int number)
            {
                PlayerPrefs.SetInt(key, number);
            }
            else
            {
                PlayerPrefs.SetString(key, (string)value);
            }
        }
        return Restart();
    }

    /// <summary>Starts again on the prefs as they are, as a new launch does.</summary>
    public static Host Restart(string identifier = Scene.PackageId)
    {
        var host = new Host(Scene.Build(identifier));
        host.Frames(60);
        return host;
    }

    /// <summary>A saved game past the tutorial with these "id_onRoad" entries in slots 0, 1, ...</summary>
    public static Host Saved(string[] cars, params (string, object)[] prefs)
    {
        var slots = new List<string>(cars);
        while (slots.Count < 20)
        {
            slots.Add("0_0");
        }
        string list = string.Join("#", slots);
        var all = new (string, object)[prefs.Length + 2];
        prefs.CopyTo(all, 0);
        all[prefs.Length] = ("isTutorialCompleted", 1);
        all[prefs.Length + 1] = ("MyCarListString", list);
        return Start(all);
    }

    public static void Run(this Host host, params string[] commands)
    {
        foreach (string command in commands)
        {
            host.Run(command);
        }
    }

    public static int Car(this Host host, int slot) => host.scene.slots[slot].carInfo.id;

    public static double Money => GameManager.instance.getMoney();

    /// <summary>What the commands print (analytics, ads, logs).</summary>
    public static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }
}
