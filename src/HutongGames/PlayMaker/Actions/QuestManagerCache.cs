/*
 * Holds the single QuestManager that every other action fetches through GetMain. This action must
 * run first, or GetMain returns null.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class QuestManagerCache : FsmStateAction
    {
        static QuestManager main;
        public FsmOwnerDefault gameObject;
        public FsmObject mainObject;

        public static QuestManager GetMain()
        {
            return main;
        }

        public override void OnEnter()
        {
            // A value that is not a QuestManager leaves the cache null.
            main = mainObject.Value as QuestManager;
            Finish();
        }
    }
}
