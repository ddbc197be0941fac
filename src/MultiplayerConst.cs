/*
 * Holds shared server names and settings as inspector-editable fields and exposes the enabled
 * instance through a static accessor. Get logs an error and returns null until an enabled
 * instance's Awake has run, so callers in other Awake methods depend on script order.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MultiplayerConst : MonoBehaviour
{
    private static MultiplayerConst instance_ = null;
    public static MultiplayerConst Get
    {
        get
        {
            if (instance_ == null)
            {
                Debug.LogError("MultiplayerConst.cs script execution order must be set higher!");
                return null;
            }
            return instance_;
        }
    }

    public bool DEV_USE_NEW_ID_EACH_TIME;
    public bool DEV_NICKNAME_IS_USERNAME;

    public string EXPECTED_SERVER_VERSION = "rev.0";

    public string SERVER_VER_COL_NAME = "version";
    public string SERVER_SETTING_ID = "4sbwuJAu8B";
    public string SERVER_SETTING_TABLE = "ServerSettings";
    public string SERVER_OPEN_PLAYER_PERCENTAGE_COL_NAME = "openPlayerPercentage";

    public string FEEDBACK_TABLE = "Feedback";

    public string QUEST_1_USER_TABLE = "Quest1Instance";
    public string QUEST_1_CURRENT_ACTIVE_INSTANCE = "scenario1CurrentActiveInstance";

    public string ROOM_PLAYER_LAST_SEEN_TABLE = "RoomPlayerLastSeen";
    public string ROOM_MESSAGE_TABLE = "RoomMessage";

    private void Awake()
    {
        // A component that is disabled at Awake never registers. With several enabled instances,
        // the last one to wake wins.
        if (enabled == false)
            return;

        instance_ = this;
    }

    private void Start()
    {

    }
}
