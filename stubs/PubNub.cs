// Stand-in for PubNub's service and SDK (PubNubMessaging.Core): an in-process network that every
// Pubnub of the process shares. Subscribers of a channel get each message published there as a
// JSON array whose first element is the message. PubnubNetwork.Cut and Restore play a lost link.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace PubNubMessaging.Core
{
    public static class LoggingMethod
    {
        public enum Level { Off, Error, Info, Verbose }
    }

    public class PubnubClientError
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
    }

    public interface IJsonPluggableLibrary
    {
        object DeserializeToObject(string json);
    }

    class JsonLibrary : IJsonPluggableLibrary
    {
        public object DeserializeToObject(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Array: return e.EnumerateArray().Select(Read).ToArray();
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value));
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }

    public static class PubnubNetwork
    {
        internal sealed class Subscription
        {
            public string Channel;
            public Delegate Message, Disconnect;
            public Action<PubnubClientError> Error;
        }

        internal static readonly List<Subscription> subscriptions = new List<Subscription>();
        internal static bool cut;
        static long timetoken;

        /// <summary>The link is lost: every subscriber gets error 122.</summary>
        public static void Cut()
        {
            Subscription[] all;
            lock (subscriptions) { cut = true; all = subscriptions.ToArray(); }
            foreach (Subscription s in all) s.Error(new PubnubClientError { StatusCode = 122, Message = "Network connection lost." });
        }

        public static void Reset()
        {
            lock (subscriptions) { cut = false; subscriptions.Clear(); }
        }

        internal static string Envelope(object message, string channel)
        {
            return JsonSerializer.Serialize(new object[] { message, (++timetoken).ToString(), channel });
        }
    }

    public class Pubnub
    {
        public LoggingMethod.Level PubnubLogLevel { get; set; }
        public IJsonPluggableLibrary JsonPluggableLibrary { get; private set; }

        public Pubnub(string publishKey, string subscribeKey)
        {
            // Both keys are ignored, so clients with different keys share channels here, while in
            // PubNub channels are kept apart by subscribe key.
            JsonPluggableLibrary = new JsonLibrary();
        }

        static T As<T>(object value) { return (T)value; }

        public void Publish<T>(string channel, object message, Action<T> userCallback, Action<PubnubClientError> errorCallback)
        {
            List<PubnubNetwork.Subscription> receivers;
            lock (PubnubNetwork.subscriptions)
            {
                if (PubnubNetwork.cut)
                {
                    receivers = null;
                }
                else receivers = PubnubNetwork.subscriptions.Where(s => s.Channel == channel).ToList();
            }
            if (receivers == null)
            {
                errorCallback(new PubnubClientError { StatusCode = 122, Message = "Network connection lost." });
                return;
            }
            string json = PubnubNetwork.Envelope(message, channel);
            // Delivery is synchronous on the publisher's thread and finishes before the publish
            // callback, whereas the real SDK calls back from its own threads.
            foreach (PubnubNetwork.Subscription s in receivers) s.Message.DynamicInvoke(json);
            userCallback(As<T>(new Dictionary<string, object> { { "status", "Sent" }, { "channel", channel } }));
        }

        public void Subscribe<T>(string channel, Action<T> userCallback, Action<T> connectCallback, Action<PubnubClientError> errorCallback)
        {
            lock (PubnubNetwork.subscriptions)
            {
                PubnubNetwork.subscriptions.Add(new PubnubNetwork.Subscription { Channel = channel, Message = userCallback, Error = errorCallback });
            }
            connectCallback(As<T>("Connected to " + channel));
        }

        public void Unsubscribe<T>(string channel, Action<T> userCallback, Action<T> connectCallback, Action<T> disconnectCallback, Action<PubnubClientError> errorCallback)
        {
            lock (PubnubNetwork.subscriptions)
            {
                PubnubNetwork.subscriptions.RemoveAll(s => s.Channel == channel && Equals(s.Message, userCallback));
            }
            disconnectCallback(As<T>("Unsubscribed from " + channel));
        }
    }
}
