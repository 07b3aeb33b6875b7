using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host, as the program does, with its own data folder and a captured log.
public sealed class TestGame : IDisposable
{
    public readonly List<string> Log = new List<string>();
    public readonly string DataPath;

    public TestGame()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "gunfinger-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        UnityEngine.Debug.Sink = Log.Add;
        ResetStatics(typeof(PTOBBManager).Assembly);
        ResetStatics(typeof(UIWidget).Assembly);
        GameHost.Start();
    }

    // a fresh process: the game's static state back to its first values
    static void ResetStatics(Assembly assembly)
    {
        foreach (Type type in assembly.GetTypes())
        {
            if (type.ContainsGenericParameters)
            {
                continue;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
            if (type.TypeInitializer != null)
            {
                type.TypeInitializer.Invoke(null, null);
            }
        }
    }

    public bool Logged(string text)
    {
        return Log.Exists(line => line.Contains(text));
    }

    public void Dispose()
    {
        UnityEngine.Debug.Sink = Console.WriteLine;
        EngineLoop.Reset();
        Directory.Delete(DataPath, true);
    }
}
