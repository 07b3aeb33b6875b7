using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host, as the program does, with its own data folder and a captured log.
public sealed class TestGame : IDisposable
{
    public readonly List<string> Log = new List<string>();
    public readonly string DataPath;

    readonly bool m_OwnsData;

    public TestGame() : this(false)
    {
    }

    // keepData: start again on the data folder of the test before, as a restart of the game does; scene: the
    // scene that the game starts on (a level, as the editor plays it directly)
    public TestGame(bool keepData, string scene = SceneTable.FirstScene)
    {
        m_OwnsData = !keepData;
        // Without keepData each game gets a new temp folder named by a GUID and removes it on
        // Dispose; with it, the previous game's folder is reused and kept.
        DataPath = keepData ? Environment.GetEnvironmentVariable("GAME_DATA_PATH") : Path.Combine(Path.GetTempPath(), "gunfinger-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        // The variable carries the folder on to the next game started with keepData.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        // Every engine log line is kept in Log until Dispose puts the console back.
        UnityEngine.Debug.Sink = Log.Add;
        GameHost.Start(scene);
    }

    // boots to the first front-end screen
    public static TestGame AtFrontEnd(bool keepData = false)
    {
        TestGame game = new TestGame(keepData);
        GameHost.Wait(3.0f);
        return game;
    }

    public bool Logged(string text)
    {
        return Log.Exists(line => line.Contains(text));
    }

    public void Dispose()
    {
        UnityEngine.Debug.Sink = Console.WriteLine;
        EngineLoop.Quit();
        EngineLoop.Reset();
        if (m_OwnsData)
        {
            // Deleted recursively, and only when this game created the folder.
            Directory.Delete(DataPath, true);
        }
    }
}

// Runs a test's body as a fresh start of the game would: the game, the stand-ins and the host are loaded
// anew, so no static state of one test reaches the next.
public static class Fresh
{
    sealed class GameContext : AssemblyLoadContext
    {
        /// <summary>
        /// These assemblies are loaded anew in each context, so their statics start fresh; any
        /// other assembly is shared with the default context.
        /// </summary>
        static readonly string[] s_Own = { "Game", "UnityEngine", "Plugins", "Host", "Game.Tests" };

        /// <summary>
        /// A collectible context, so Unload can free it.
        /// </summary>
        public GameContext() : base(true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            // Returning null falls back to the default context.
            return Array.IndexOf(s_Own, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }
    }

    public static void Run(Action body)
    {
        GameContext context = new GameContext();
        try
        {
            // The body is looked up again by type and method name in the fresh tests assembly;
            // invoking the delegate itself would run the shared copy and its statics.
            Assembly tests = context.LoadFromAssemblyPath(body.Method.DeclaringType.Assembly.Location);
            MethodInfo method = tests.GetType(body.Method.DeclaringType.FullName).GetMethod(body.Method.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            method.Invoke(null, null);
        }
        catch (TargetInvocationException e)
        {
            // The inner exception is rethrown with its stack, so xunit reports the assertion
            // rather than the reflection wrapper.
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            // Unload is requested even after a failure; it completes once nothing refers to the
            // context.
            context.Unload();
        }
    }
}
