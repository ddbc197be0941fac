/*
 * A Unity component that manages one PubNub channel subscription and exposes it through a static
 * Instance. Setting Channal unsubscribes from the previous channel and subscribes to the new one.
 * Incoming messages are deserialized and their first element is passed to OnMessage. An error with
 * status code 122 marks the connection lost and raises OnDisconnected. Awake stores the instance
 * and rebuilds the shared PubnubUnity client.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using PubNubMessaging.Core;
using I2.Loc;


public class PubnubManager : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake to the instance that awoke most recently; null before any Awake.
    /// </summary>
    private static PubnubManager instance_ = null;
    public static PubnubManager Instance
    {
        get { return instance_; }
    }

    public delegate void OnMessageHandler(Dictionary<string, object> message);
    public OnMessageHandler OnMessage;

    public delegate void OnDisconnectedHandler();
    public OnDisconnectedHandler OnDisconnected;

    private string channal_ = string.Empty;
    bool isConnected = false;
    bool publishOnce = false;

    public string Channal
    {
        get
        {
            return channal_;
        }
        set
        {
            // Only a non-empty previous channel is unsubscribed; the new value is subscribed even
            // when it equals the old one, and an empty value subscribes to nothing because
            // Subscribe returns early.
            if (channal_ != null && channal_ != string.Empty)
            {
                Unsubscribe();
            }

            channal_ = value;

            Subscribe();
        }
    }

    void OnDestroy()
    {
        Unsubscribe();
        channal_ = string.Empty;
    }

    public void Init()
    {
        PubnubUnity.Instance.Reset();
    }

    void OnPubnubMessage(string e)
    {
        try 
        {
            IJsonPluggableLibrary jsonLibrary = PubnubUnity.Instance.Pubnub.JsonPluggableLibrary;
            // A payload that is not an array throws on the index below and is caught and logged; a
            // first element that is not a dictionary reaches OnMessage as null.
            object[] deserializedMessage = jsonLibrary.DeserializeToObject(e) as object[];

            Dictionary<string, object> msg = deserializedMessage[0] as Dictionary<string, object>;

            if (OnMessage != null)
            {
                OnMessage(msg);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception: Unable to parse pubnub return message. " + ex.Message);
        }
    }

    void DisplayReturnMessage(IDictionary<string, object> result)
    {
        Debug.Log(result);
    }

    void DisplaySubscribeConnectStatusMessage(string result)
    {
        // isConnected becomes true only here and false only on a status-122 error.
        isConnected = true;
        Debug.Log(result);
    }

    void DisplayUnsubscribeDisconnectStatusMessage(string result)
    {
        Debug.Log(result);
    }

    void DisplayErrorMessage(PubnubClientError result)
    {
        // Only status code 122 counts as a disconnect; all other errors are just logged.
        if (result.StatusCode == 122)
        {
            isConnected = false;
            if (OnDisconnected != null)
            {
                OnDisconnected();
            }
        }
        Debug.Log(result.Message);
    }

    public void Publish(IDictionary<string, object> msg)
    {
        // channal_ starts empty and is emptied again in OnDestroy, so publishing before a channel
        // is set sends nothing.
        if (Channal == string.Empty)
        {
            return;
        }

        PubnubUnity.Instance.Pubnub.Publish<IDictionary<string, object>>(Channal, msg, DisplayReturnMessage, DisplayErrorMessage);
    }


    private void Subscribe()
    {
        if (Channal == string.Empty)
        {
            return;
        }

        PubnubUnity.Instance.Pubnub.Subscribe<string>(Channal, OnPubnubMessage, DisplaySubscribeConnectStatusMessage, DisplayErrorMessage);
    }

    private void Unsubscribe()
    {
        if (Channal == string.Empty)
        {
            return;
        }

        PubnubUnity.Instance.Pubnub.Unsubscribe<string>(Channal, OnPubnubMessage, DisplaySubscribeConnectStatusMessage, DisplayUnsubscribeDisconnectStatusMessage, DisplayErrorMessage);
    }

    // Use this for initialization
    void Awake()
    {
        instance_ = this;
        // Init replaces the client held by PubnubUnity, so all later Publish and Subscribe calls
        // use the new client.
        Init();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
