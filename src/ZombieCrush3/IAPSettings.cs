/*
 * Holds the eight product identifiers for in-app purchases and the two ways the game uses them.
 * AddProducts registers every identifier with a Unity Purchasing ConfigurationBuilder, so it must
 * run before that builder is used to initialize purchasing. GetItemIdFromCode turns an
 * IAPManager.ITEM_CODE value into one of the same identifiers.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace ZombieCrush3 {
    public static class IAPSettings {
        /// <summary>
        /// Each constant serves as the product's own ID and, through AddProducts, as its Google
        /// Play ID, so editing a value here changes what is requested from the store.
        /// </summary>
        public const string COINS_3000_ID = "com.obberen.zombiecrush3hd01.item01";
        public const string COINS_10000_ID = "com.obberen.zombiecrush3hd01.item02";
        public const string COINS_50000_ID = "com.obberen.zombiecrush3hd01.item03";
        public const string UNLIMITED_BULLETS_ID = "com.obberen.zombiecrush3hd01.item04";
        public const string NO_RELOAD_ID = "com.obberen.zombiecrush3hd01.item05";
        public const string DOUBLE_REWARD_ID = "com.obberen.zombiecrush3hd01.item06";
        public const string UNLOCK_ALL_ID = "com.obberen.zombiecrush3hd01.item07";
        public const string STARTER_PACK_ID = "com.obberen.zombiecrush3hd01.item08";

        /// <summary>
        /// All eight products are registered as ProductType.Consumable. Each IDs map pairs the same
        /// string with GooglePlay.Name, so the general ID and the Google Play ID stay identical.
        /// </summary>
        public static void AddProducts (ConfigurationBuilder builder) {
            // One local id is reassigned before each call so the same string feeds both arguments;
            // a new product needs a constant and a matching line here.
            string id = COINS_3000_ID; builder.AddProduct(id, ProductType.Consumable, new IDs { { id, GooglePlay.Name } });
            id = COINS_10000_ID; builder.AddProduct(id, ProductType.Consumable, new IDs { { id, GooglePlay.Name } });
            id = COINS_50000_ID; builder.AddProduct(id, ProductType.Consumable, new IDs { { id, GooglePlay.Name } });
            id = UNLIMITED_BULLETS_ID; builder.AddProduct(id, ProductType.Consumable, new IDs { { id, GooglePlay.Name } });
            id = NO_RELOAD_ID; builder.AddProduct(id, ProductType.Consumable, new IDs { { id, GooglePlay.Name } });
            id = DOUBLE_REWARD_ID; builder.AddProduct(id, ProductType.Consumable, new IDs { { id, GooglePlay.Name } });
            id = UNLOCK_ALL_ID; builder.AddProduct(id, ProductType.Consumable, new IDs { { id, GooglePlay.Name } });
            id = STARTER_PACK_ID; builder.AddProduct(id, ProductType.Consumable, new IDs { { id, GooglePlay.Name } });
        }

        /// <summary>
        /// The case order differs from the constant order, but each enum value returns the constant
        /// with the matching name, covering eight codes.
        /// </summary>
        public static string GetItemIdFromCode (IAPManager.ITEM_CODE code) {
            switch (code) {
                case IAPManager.ITEM_CODE.COINS_3000_CODE:
                    return COINS_3000_ID;

                case IAPManager.ITEM_CODE.COINS_10000_CODE:
                    return COINS_10000_ID;

                case IAPManager.ITEM_CODE.COINS_50000_CODE:
                    return COINS_50000_ID;

                case IAPManager.ITEM_CODE.DOUBLE_REWARD:
                    return DOUBLE_REWARD_ID;

                case IAPManager.ITEM_CODE.NO_RELOAD:
                    return NO_RELOAD_ID;

                case IAPManager.ITEM_CODE.STARTER_PACK:
                    return STARTER_PACK_ID;

                case IAPManager.ITEM_CODE.UNLIMITED_BULLETS:
                    return UNLIMITED_BULLETS_ID;

                case IAPManager.ITEM_CODE.UNLOCK_ALL:
                    return UNLOCK_ALL_ID;

                // A code with no case here, such as a newly added enum value, is only logged and
                // yields string.Empty instead of throwing, so callers should check for an empty
                // result before using it as a product ID.
                default:
                    Debug.Log("Invalid item code " + code);
                    return string.Empty;
            }
        }
    }
}
