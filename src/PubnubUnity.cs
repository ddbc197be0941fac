/*
 * A lazily created singleton that holds the PubNub client built from the two key constants. Reset
 * replaces the client with a new one built from the same keys, so a caller still holding the old
 * Pubnub reference keeps the old object.
 */
using UnityEngine;
using PubNubMessaging.Core;

public class PubnubUnity
{
    const string PUBLISH_KEY = "YOUR_PUBNUB_PUBLISH_KEY";
    const string SUBSCRIBE_KEY = "YOUR_PUBNUB_SUBSCRIBE_KEY";

    PubNubMessaging.Core.Pubnub pubnub_;
    public PubNubMessaging.Core.Pubnub Pubnub
    {
        get
        {
            return pubnub_;
        }
    }

    static PubnubUnity instance_ = null;
    public static PubnubUnity Instance
    {
        get
        {
            if(instance_ == null)
            {
                instance_ = new PubnubUnity();
            }
            return instance_;
        }
    }

    private PubnubUnity()
    {
        this.pubnub_ = new PubNubMessaging.Core.Pubnub(PUBLISH_KEY, SUBSCRIBE_KEY);
        // Logging is switched off on every client built, here and in Reset.
        this.pubnub_.PubnubLogLevel = PubNubMessaging.Core.LoggingMethod.Level.Off;

    }

    public void Reset()
    {
        this.pubnub_ = new PubNubMessaging.Core.Pubnub(PUBLISH_KEY, SUBSCRIBE_KEY);
        this.pubnub_.PubnubLogLevel = PubNubMessaging.Core.LoggingMethod.Level.Off;
    }
}
