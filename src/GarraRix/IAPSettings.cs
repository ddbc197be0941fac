/*
 * Holds an Inspector-selectable enum naming a release build for in-app purchase settings.
 */
using UnityEngine;

namespace GarraRix {
    public class IAPSettings : MonoBehaviour {
        public enum RELEASE_BUILD {
            ZOMBIE_HELL_3,
            ZOMBIE_CRUSH_3,
            TEST_IAP,
        }

        public RELEASE_BUILD releaseBuild;
    }
}
