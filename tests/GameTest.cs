// The tests' base: each test starts from an empty engine, fresh game statics, its own save and string folders,
// and the scene the host builds (World). A game exception logged during the frames fails the test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Rewired;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    protected readonly List<string> log = new List<string>();

    protected GameTest()
    {
        Engine.Reset();
        ReInput.Reset();
        ClearStatics();
        Engine.persistentDataPath = dataPath;
        Engine.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Engine.isDebugBuild = false;
        Engine.log = log.Add;
    }

    // A new start of the game, as after a restart: statics cleared, the save folder kept.
    protected void Restart()
    {
        Engine.Reset();
        ReInput.Reset();
        ClearStatics();
        World.Start();
        Engine.Run(0.1f);
    }

    // The game running in a level of the given scene, its intro done; extras adds objects to the scene as it is built.
    protected void StartLevel(SceneType scene = SceneType.Stage_1_1, Action extras = null)
    {
        World.Start();
        Engine.Run(0.1f);
        if (extras != null)
            Engine.RegisterScene(scene.ToString(), () => { World.BuildLevel(scene, World.NextScene(scene)); extras(); });
        SceneController.me.LoadScene(scene);
        Engine.Run(8f);
    }

    protected static Player input { get { return ReInput.players.GetPlayer(0); } }

    protected void Hold(string action, float seconds, float value = 1f)
    {
        input.SetButton(action, true);
        input.SetAxis(action, value);
        Engine.Run(seconds);
        input.SetAxis(action, 0f);
        input.SetButton(action, false);
        Engine.Frame();
    }

    // Unity resets statics with each start; the game keeps its singletons and events in them.
    static void ClearStatics()
    {
        foreach (Type type in typeof(LevelController).Assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition) continue;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.IsLiteral || field.IsInitOnly) continue;
                Type t = field.FieldType;
                if (typeof(UnityEngine.Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t == typeof(bool))
                    field.SetValue(null, t == typeof(bool) ? (object)false : null);
                else if (field.GetValue(null) is IDictionary dictionary)
                    dictionary.Clear();
            }
        }
    }

    public void Dispose()
    {
        Engine.log = null;
        Engine.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
    }
}
