/*
 * Maps each LOCALISE_MESSAGE_TYPE value to an I2 Localization key under the MULTIPLAYER/ prefix
 * and returns the string from ScriptLocalization.Get. An enum value with no case gets the fallback
 * text below, untranslated. A new message type needs both a case here and a matching key in the
 * localisation source to be shown translated.
 */
using UnityEngine;
using I2.Loc;


public class QuestLocaliser
{
    public static string GetLocaliseMessage(LOCALISE_MESSAGE_TYPE type)
    {
        // Returned as is when the switch has no case for type.
        string message = "UNKNOWN LOCALISED MESSAGE";
        switch (type)
        {
            case LOCALISE_MESSAGE_TYPE.UNABLE_TO_JOIN_QUEST:
                // Every key except the WRONG_VERSION one is the enum member's own name after the
                // MULTIPLAYER/ prefix.
                message = ScriptLocalization.Get("MULTIPLAYER/UNABLE_TO_JOIN_QUEST");
                break;
            case LOCALISE_MESSAGE_TYPE.UNABLE_TO_LOGIN:
                message = ScriptLocalization.Get("MULTIPLAYER/UNABLE_TO_LOGIN");
                break;
            case LOCALISE_MESSAGE_TYPE.UNABLE_TO_TAKE_REWARD:
                message = ScriptLocalization.Get("MULTIPLAYER/UNABLE_TO_TAKE_REWARD");
                break;
            case LOCALISE_MESSAGE_TYPE.DISCONNECT:
                message = ScriptLocalization.Get("MULTIPLAYER/DISCONNECT");
                break;
            case LOCALISE_MESSAGE_TYPE.ZOMBIES_KILLED:
                message = ScriptLocalization.Get("MULTIPLAYER/ZOMBIES_KILLED");
                break;
            case LOCALISE_MESSAGE_TYPE.ZOMBIES_KILLED_BIG:
                message = ScriptLocalization.Get("MULTIPLAYER/ZOMBIES_KILLED_BIG");
                break;
            case LOCALISE_MESSAGE_TYPE.OUT_OF_TIME:
                message = ScriptLocalization.Get("MULTIPLAYER/OUT_OF_TIME");
                break;
            case LOCALISE_MESSAGE_TYPE.FEEDBACK_SUBMITTED:
                message = ScriptLocalization.Get("MULTIPLAYER/FEEDBACK_SUBMITTED");
                break;
            case LOCALISE_MESSAGE_TYPE.FINISH:
                message = ScriptLocalization.Get("MULTIPLAYER/FINISH");
                break;
            case LOCALISE_MESSAGE_TYPE.SUCCESS:
                message = ScriptLocalization.Get("MULTIPLAYER/SUCCESS");
                break;
            case LOCALISE_MESSAGE_TYPE.LOSE:
                message = ScriptLocalization.Get("MULTIPLAYER/LOSE");
                break;
            case LOCALISE_MESSAGE_TYPE.REWARD_RANK:
                message = ScriptLocalization.Get("MULTIPLAYER/REWARD_RANK");
                break;
            case LOCALISE_MESSAGE_TYPE.REWARD_KILL:
                message = ScriptLocalization.Get("MULTIPLAYER/REWARD_KILL");
                break;
            case LOCALISE_MESSAGE_TYPE.REWARD_CONTRIBUTES:
                message = ScriptLocalization.Get("MULTIPLAYER/REWARD_CONTRIBUTES");
                break;
            case LOCALISE_MESSAGE_TYPE.REWARD_REWARDS:
                message = ScriptLocalization.Get("MULTIPLAYER/REWARD_REWARDS");
                break;
            case LOCALISE_MESSAGE_TYPE.WRONG_VERSION:
                // The only case whose key differs from its enum name.
                message = ScriptLocalization.Get("MULTIPLAYER/NEED_UPDATE_MESSAGE");
                break;
            default:
                break;
        }
        return message;
    }
}
