using System;
using Parse;
using PubNubMessaging.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh engine, backend and network.</summary>
public abstract class TestBase : IDisposable
{
    protected TestBase()
    {
        Host.Reset();
        ParseStore.Clear();
        PubnubNetwork.Reset();
    }

    public void Dispose() { Host.Reset(); }

    protected static Text[] ChildTexts(Transform parent)
    {
        var texts = new System.Collections.Generic.List<Text>();
        foreach (Transform child in parent) texts.Add(child.GetComponent<Text>());
        return texts.ToArray();
    }

    /// <summary>An inactive object with a component, so its fields are set before Awake.</summary>
    protected static T Make<T>(string name = null, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name ?? typeof(T).Name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
