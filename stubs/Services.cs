// Stand-ins for the outside services the scripts call, none of them rebuilt:
// - UnityEngine.Purchasing, the billing service: every purchase answers unpaid; only a test's own
//   call (UnityPurchasing.TestPay) makes the store pay.
// - AD, the ad service: shows nothing; a rewarded video reports itself watched.
// - PathologicalGames, the pool manager: Despawn puts an instance back into its pool, inactive.
// - PlayerPrefsX: string arrays kept in PlayerPrefs.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined, ProductUnavailable }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }
    }

    public class Product
    {
        public string id;
        public ProductType type;
    }

    public class ConfigurationBuilder
    {
        public readonly List<Product> products = new List<Product>();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new Product { id = id, type = type });
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public static class UnityPurchasing
    {
        static IStoreListener listener;
        static ConfigurationBuilder builder;
        /// <summary>The product ids asked for, for the host to read.</summary>
        public static readonly List<string> requested = new List<string>();

        class Store : IStoreController
        {
            public void InitiatePurchase(string productId)
            {
                requested.Add(productId);
                Product p = Find(productId);
                listener.OnPurchaseFailed(p, p == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
            }
        }

        static Product Find(string id) { return builder.products.FirstOrDefault(p => p.id == id); }

        public static void Initialize(IStoreListener storeListener, ConfigurationBuilder configuration)
        {
            listener = storeListener;
            builder = configuration;
            requested.Clear();
            listener.OnInitialized(new Store());
        }

        /// <summary>Test only: the store completes a purchase of this product.</summary>
        public static void TestPay(string productId)
        {
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = Find(productId) });
        }
    }
}

public class AD
{
    static AD instance_;
    public static bool rewardedVideoWatched;
    /// <summary>Full-screen ads asked for, for the host to read.</summary>
    public int fullScreenShown;

    public static AD Instance
    {
        get
        {
            if (instance_ == null) instance_ = new AD();
            return instance_;
        }
    }

    public void ShowFullScreenAD() { fullScreenShown++; }
    public void ShowRewardVideo() { rewardedVideoWatched = true; }
}

public static class PlayerPrefsX
{
    public static string[] GetStringArray(string key)
    {
        return PlayerPrefs.HasKey(key) ? JsonSerializer.Deserialize<string[]>(PlayerPrefs.GetString(key)) : new string[0];
    }

    public static void SetStringArray(string key, string[] value)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(value));
    }
}

namespace PathologicalGames
{
    public class SpawnPool
    {
        public readonly List<Transform> despawned = new List<Transform>();

        public void Despawn(Transform instance)
        {
            instance.gameObject.SetActive(false);
            despawned.Add(instance);
        }
    }

    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }
}
