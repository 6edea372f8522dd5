using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

// The game keeps static state, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game started as the example starts it, for one test: a new PlayerPrefs file, English, the consent
/// service out of reach (a closed loopback port) unless the test starts one, and what the game prints kept.
/// </summary>
public sealed class Game : IDisposable
{
    // Drags that solve the first two Animals levels, word by word; the hidden rows' tiles fall into the square.
    public static readonly string[] Animals1 = { "drag 0,2 1,2 1,1", "drag 2,0 2,1 2,2", "drag 1,0 0,0 0,1", "drag 0,0 1,0 2,0" };
    public static readonly string[] Animals2 = { "drag 1,2 0,2 0,1", "drag 0,1 0,0 1,0 2,0", "drag 1,1 1,0 2,0 2,1 2,2" };

    public readonly Player Player = new Player();
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public Game(string language = "en_US.UTF-8")
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt"));
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        Environment.SetEnvironmentVariable("LANG", language);
        Console.SetOut(output);
        // A new player: the store and the games service hold nothing of an earlier test, the viewer watches.
        Clear(typeof(UnityPurchasing), "receipts");
        Clear(typeof(Social), "boards");
        Clear(typeof(Social), "achievements");
        Advertisement.videoReady = true;
        Advertisement.viewerResult = ShowResult.Finished;
        Scenes.Register();
        Start();
    }

    /// <summary>A new start of the app with the same PlayerPrefs file; the store stays as it was.</summary>
    public void Restart()
    {
        Engine.Shutdown();
        Start();
    }

    void Start()
    {
        foreach (var field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            typeof(PurchaseManager).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Clear(typeof(AudioAssistant), "mixBuffer");
        Engine.Boot();
    }

    /// <summary>Runs the commands and gives back what the game printed since the last call; an error the game
    /// printed, such as a script's exception, fails the test.</summary>
    public string Do(params string[] commands)
    {
        string printed = DoExpectingError(commands);
        Assert.DoesNotMatch("(?m)^error:", printed);
        return printed;
    }

    /// <summary>Runs the commands and gives back what the game printed since the last call, errors included.</summary>
    public string DoExpectingError(params string[] commands)
    {
        foreach (var command in commands) Player.Run(command);
        string printed = output.ToString();
        output.GetStringBuilder().Clear();
        return printed;
    }

    public string Show()
    {
        return Player.Show();
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    static void Clear(Type type, string field)
    {
        var value = type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        value.GetType().GetMethod("Clear").Invoke(value, null);
    }

    public void Dispose()
    {
        Engine.Shutdown();
        Console.SetOut(console);
    }
}
