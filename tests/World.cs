/*
 * Puts the game back into a known state before each test: every settable static field of the game
 * assembly is recorded when World is initialised, and copies are written back in Start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scenes in a fresh world: the game's static state back to its first values, frames not paced.</summary>
public static class World
{
    /// <summary>
    /// Constants, readonly fields and fields of open generic types are skipped, as reflection
    /// cannot set or read them this way.
    /// </summary>
    static readonly List<(FieldInfo field, object value)> firstValues = typeof(Variables).Assembly.GetTypes()
        .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(field => !field.IsLiteral && !field.IsInitOnly && !field.DeclaringType.ContainsGenericParameters)
        .Select(field => (field, Copy(field.GetValue(null)))).ToList();

    /// <summary>
    /// Collections are rebuilt through a constructor taking the collection, so changes made by
    /// tests never reach the recorded values.
    /// </summary>
    static object Copy(object value) => value is ICollection ? System.Activator.CreateInstance(value.GetType(), value) : value;

    public static void Start(int scene = 0, bool realTime = false)
    {
        foreach (var (field, value) in firstValues) field.SetValue(null, Copy(value));
        Engine.RealTime = realTime;
        Game.Start(scene);
    }

    /// <summary>Runs the commands and returns the last one's output.</summary>
    public static string Run(params string[] commands)
    {
        string output = "";
        foreach (string command in commands) output = Game.Run(command);
        return output;
    }

    public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{actual} is not {expected}");
}
