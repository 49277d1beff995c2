/*
 * Starts the Node stub once per test class on two free loopback ports and points the game's
 * DynamoDB and leaderboard clients at it through environment variables. Tests share static
 * PlayerPrefs.path, the environment variables and Console.Out, which is why parallel runs are
 * disabled.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Amazon.DynamoDBv2.DataModel;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>stubs/backend.js on free ports of this machine, for one test class.</summary>
public sealed class Backend : IDisposable
{
    readonly Process node;

    public Backend()
    {
        string root = AppContext.BaseDirectory;
        // Climbs one directory per pass from the build output until a folder holding
        // stubs/backend.js is found.
        while (!File.Exists(Path.Combine(root, "stubs", "backend.js")))
            root = Path.GetDirectoryName(root);
        var start = new ProcessStartInfo("node", Path.Combine(root, "stubs", "backend.js")) { RedirectStandardOutput = true };
        start.Environment["DYNAMODB_PORT"] = FreePort();
        start.Environment["LEADERBOARD_PORT"] = FreePort();
        Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_DYNAMODB", "http://127.0.0.1:" + start.Environment["DYNAMODB_PORT"]);
        Environment.SetEnvironmentVariable("LEADERBOARD_URL", $"http://127.0.0.1:{start.Environment["LEADERBOARD_PORT"]}/dev/leaderboard");
        node = Process.Start(start);
        // ReadLine blocks until the stub prints its first line, so no test runs before it reports
        // ready.
        Assert.Contains("ready", node.StandardOutput.ReadLine());
    }

    static string FreePort()
    {
        // Port 0 lets the system pick an unused port, which is released again so the stub can bind
        // it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port.ToString();
    }

    /// <summary>A first start of the game on a device with no stored prefs.</summary>
    public static Scene NewDevice()
    {
        // GetTempFileName creates an empty file, and deleting it leaves a unique path with no
        // stored prefs.
        PlayerPrefs.path = Path.GetTempFileName();
        File.Delete(PlayerPrefs.path);
        return new Scene();
    }

    /// <summary>The item as the game's own DynamoDBContext loads it.</summary>
    public static T Load<T>(Scene scene, string key)
    {
        // Reflection reads the non-public Context property, so items load through the game's own
        // context.
        var context = (DynamoDBContext)typeof(AWSServicesInitializerScript).GetProperty("Context", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene.aws);
        T item = default;
        // item stays default unless this callback has run by the time Settle returns.
        context.LoadAsync<T>(key, result => item = result.Result);
        Engine.Settle();
        return item;
    }

    public void Dispose()
    {
        node.Kill();
    }
}
