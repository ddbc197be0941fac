/*
 * Picks one of two product tables by the release build set in iapSettings, both when registering
 * products in Start and when turning item codes into store ids. Purchases are possible only after
 * the store calls OnInitialized with a controller. ProcessPurchase matches the bought id against
 * the coin and double-reward codes and credits PlayingDataManager. It completes every purchase,
 * including ids it does not match.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Registers the products of the chosen edition with the store and buys them by item code.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    public enum ITEM_CODE
    {
        COINS_3000_CODE,
        COINS_10000_CODE,
        COINS_50000_CODE,
        UNLIMITED_BULLETS,
        NO_RELOAD,
        DOUBLE_REWARD,
        UNLOCK_ALL,
        STARTER_PACK
    }

    private static IAPManager instance_;
    public static IAPManager Instance
    {
        get { return instance_; }
    }

    public GarraRix.IAPSettings iapSettings;

    private IStoreController controller;

    /// <summary>
    /// True only for ZOMBIE_CRUSH_3; every other release build uses the ZombieHell3 table.
    /// </summary>
    private bool IsCrush
    {
        get { return iapSettings.releaseBuild == GarraRix.IAPSettings.RELEASE_BUILD.ZOMBIE_CRUSH_3; }
    }

    void Awake()
    {
        instance_ = this;
    }

    void Start()
    {
        ConfigurationBuilder builder = new ConfigurationBuilder();
        if (IsCrush)
        {
            ZombieCrush3.IAPSettings.AddProducts(builder);
        }
        else
        {
            ZombieHell3.IAPSettings.AddProducts(builder);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    private string GetItemIdFromCode(ITEM_CODE code)
    {
        return IsCrush ? ZombieCrush3.IAPSettings.GetItemIdFromCode(code) : ZombieHell3.IAPSettings.GetItemIdFromCode(code);
    }

    public void DoBuy(ITEM_CODE code)
    {
        string id = GetItemIdFromCode(code);
        // Returns without buying when the id lookup gives an empty string or no store controller
        // has arrived yet.
        if (id == string.Empty || controller == null)
        {
            return;
        }
        controller.InitiatePurchase(id);
    }

    public void OnInitialized(IStoreController controller)
    {
        this.controller = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Each check looks the id up again in the current table; an id matching none of the four
        // codes is logged and completed with nothing credited.
        string id = e.purchasedProduct.id;
        if (id == GetItemIdFromCode(ITEM_CODE.COINS_3000_CODE))
        {
            PlayingDataManager.Instance.AddCoin(3000);
        }
        else if (id == GetItemIdFromCode(ITEM_CODE.COINS_10000_CODE))
        {
            PlayingDataManager.Instance.AddCoin(10000);
        }
        else if (id == GetItemIdFromCode(ITEM_CODE.COINS_50000_CODE))
        {
            PlayingDataManager.Instance.AddCoin(50000);
        }
        else if (id == GetItemIdFromCode(ITEM_CODE.DOUBLE_REWARD))
        {
            // The double reward is stored through PlayingDataManager's PlayerPrefs-backed
            // property, so it persists rather than lasting one game.
            PlayingDataManager.Instance.isPermaDoubleReward = 1;
        }
        Debug.Log("Purchase complete: " + id);
        // Complete tells Unity IAP the purchase is fully handled, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failed: " + (product == null ? "unknown product" : product.id) + " " + reason);
    }
}
