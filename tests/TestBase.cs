/*
 * Gives each xUnit test a fresh start by resetting the simulated host, clearing the Parse store
 * and resetting the PubNub network in the constructor, and Dispose resets the host again. Parallel
 * runs are turned off for the whole assembly because these are static, shared states. The helpers
 * build inactive components, read private fields by reflection and capture console output. They
 * also drive the host frame by frame until a condition holds. StartLobby must run before Settle or
 * InRoom, which both read main.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Parse;
using PubNubMessaging.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh engine, backend and network.</summary>
public abstract class TestBase : IDisposable
{
    protected Lobby lobby;
    protected QuestManager main;

    protected TestBase()
    {
        Host.Reset();
        ParseStore.Clear();
        PubnubNetwork.Reset();
    }

    public void Dispose() { Host.Reset(); }

    /// <summary>An inactive object with a component, so its fields are set before Awake.</summary>
    protected static T Make<T>(string name = null, Transform parent = null) where T : Component
    {
        // A null name falls back to the component's type name, such as "PanelPopup".
        GameObject go = new GameObject(name ?? typeof(T).Name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    protected static Text[] ChildTexts(Transform parent)
    {
        var texts = new List<Text>();
        // Each direct child adds one entry, in child order; a child without a Text adds null, so
        // indices still line up with the children.
        foreach (Transform child in parent) texts.Add(child.GetComponent<Text>());
        return texts.ToArray();
    }

    protected static T Field<T>(object o, string name)
    {
        // Finds public or non-public instance fields by exact name, so tests can check private
        // flags such as needRefreshRoom.
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    }

    protected static string Captured(Action action)
    {
        var writer = new System.IO.StringWriter();
        var old = Console.Out;
        Console.SetOut(writer);
        // Console.Out is restored in finally, so a throwing action does not leave later output
        // redirected; the exception still reaches the test.
        try { action(); } finally { Console.SetOut(old); }
        return writer.ToString();
    }

    /// <summary>The lobby scene, started for one frame.</summary>
    protected QuestManager StartLobby(string version = "rev.0")
    {
        lobby = Lobby.Build(Lobby.SaveServerSettings(version, 50));
        main = lobby.main;
        // One frame runs the scene's first update before the test inspects main.
        Host.Frame();
        return main;
    }

    protected void Await(Func<bool> condition)
    {
        // Fails with "timed out" when RunUntil gives up before the condition turns true.
        Assert.True(Host.RunUntil(condition), "timed out");
    }

    /// <summary>Until no refresh is pending or in flight.</summary>
    protected void Settle()
    {
        // Both refresh machines must be IDLE, both pending-refresh flags clear and the room panel
        // showing, or a refresh could still change what the test reads.
        Await(() => main.refreshFSM.ActiveStateName == "IDLE" && main.refreshRoomUserFSM.ActiveStateName == "IDLE"
            && !Field<bool>(main, "needRefreshRoom") && !Field<bool>(main, "needRefreshRoomUser") && InRoom());
    }

    protected bool InRoom()
    {
        return main.pnlRoom.gameObject.activeSelf && main.coreFSM.ActiveStateName == "IDLE";
    }

    protected static ParseObject Stored(string className, string id)
    {
        // Blocks on Result, so the test reads the stored object synchronously.
        return ParseObject.GetQuery(className).GetAsync(id).Result;
    }

    protected static void Publish(string channel, string message)
    {
        // Sends a one-key dictionary under "message"; both callbacks ignore the outcome.
        new Pubnub("pub", "sub").Publish<IDictionary<string, object>>(channel,
            new Dictionary<string, object> { { "message", message } }, r => { }, e => { });
    }
}
