/*
 * Holds the eight in-app purchase product identifiers for this game and the two helpers that use
 * them. AddProducts puts every identifier into a Unity Purchasing ConfigurationBuilder, which must
 * happen before that builder initializes purchasing. GetItemIdFromCode converts an
 * IAPManager.ITEM_CODE value to the matching identifier.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace ZombieHell3 {
    public static class IAPSettings {
        /// <summary>
        /// Each value is used both as the product's ID and as its Google Play store ID, so a change
        /// here changes what the store is asked for.
        /// </summary>
        public const string COINS_3000_ID = "com.garrarix.zombiehell3.item01";
        public const string COINS_10000_ID = "com.garrarix.zombiehell3.item02";
        public const string COINS_50000_ID = "com.garrarix.zombiehell3.item03";
        public const string UNLIMITED_BULLETS_ID = "com.garrarix.zombiehell3.item04";
        public const string NO_RELOAD_ID = "com.garrarix.zombiehell3.item05";
        public const string DOUBLE_REWARD_ID = "com.garrarix.zombiehell3.item06";
        public const string UNLOCK_ALL_ID = "com.garrarix.zombiehell3.item07";
        public const string STARTER_PACK_ID = "com.garrarix.zombiehell3.item08";

        /// <summary>
        /// Registers all eight products as Consumable, mapping each one to GooglePlay.Name under
        /// the same string it was added with.
        /// </summary>
        public static void AddProducts (ConfigurationBuilder builder) {
            // The local id is reassigned line by line so the product ID and its store mapping
            // cannot drift apart; new products need both a constant and a line here.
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
        /// Returns the same-named constant for each of the eight handled codes, regardless of the
        /// case order.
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

                // Unhandled codes are logged and return string.Empty without throwing, so a caller
                // that skips the empty check passes an empty ID onward.
                default:
                    Debug.Log("Invalid item code " + code);
                    return string.Empty;
            }
        }
    }
}
