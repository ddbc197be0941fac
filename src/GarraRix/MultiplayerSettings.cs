/*
 * Exposes one Inspector-set integer named as a multiplayer kill-reward multiplier.
 */
using UnityEngine;

namespace GarraRix {
    public class MultiplayerSettings : MonoBehaviour {

        public int KILL_REWARD_MULTIPLIER;
    }
}
