using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The scene, the frame loop and the game's statics are shared: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: builds the example's scene afresh, with a save folder of its own, and gathers the errors
/// and exceptions the game logs.
/// </summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// One set of local servers serves every test. It is started on first use and kept running.
    /// </summary>
    static LocalGameServers servers;

    protected SplashScene Scene;
    protected readonly List<string> Errors = new List<string>();

    protected SceneTest()
    {
        // Subscribed before any Boot, so errors during boot are gathered too.
        Application.logMessageReceived += OnLog;
        Host.Reset();
        // A fresh folder for each test keeps saves apart. Reboot resets the host but sets no new
        // path.
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "splash-tests", Guid.NewGuid().ToString("N"));
    }

    protected static LocalGameServers Servers
    {
        get
        {
            if (servers == null)
            {
                servers = new LocalGameServers();
                servers.Start();
            }
            return servers;
        }
    }

    /// <summary>Builds the scene and, unless told not to, runs it to the main menu.</summary>
    protected SplashScene Boot(bool toMainMenu = true)
    {
        Scene = SplashScene.Build(Servers);
        if (toMainMenu)
        {
            // On failure, the scene's description is the message.
            Assert.True(Scene.RunUntilMainMenu(), Scene.Describe());
        }
        return Scene;
    }

    /// <summary>A restart: the scene goes and comes back on the same save folder.</summary>
    protected SplashScene Reboot()
    {
        Host.Reset();
        return Boot();
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        // Warnings and plain logs are not gathered.
        if (type == LogType.Exception || type == LogType.Error)
        {
            Errors.Add(type + ": " + condition);
        }
    }

    public void Dispose()
    {
        Host.Reset();
        // Unsubscribed so that this test's list gathers nothing from later tests.
        Application.logMessageReceived -= OnLog;
    }
}
