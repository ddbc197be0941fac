/*
 * Shows or hides a "new unlock" icon depending on whether a PlayerPrefs key exists for the chosen
 * category, and deletes that key to clear the notice. Each IconType maps to one key, and the
 * mapping is repeated in both switches, so a new type or a renamed key must be changed in both
 * places. Only the key's presence matters, not its stored value.
 */
using UnityEngine;

public class EnableDisableNewUnlockIcon : MonoBehaviour
{
    public enum IconType
    {
        WEAPONS,
        GRENADE,
        SHIELD
    }

    public IconType iconType;
    public Transform icon;

    /// <summary>
    /// Reads PlayerPrefs only when called and does not refresh on its own, so call it again after a
    /// key is set or cleared.
    /// </summary>
    public void EnableOrDisableIconAccordingly()
    {
        switch(iconType)
        {
            case IconType.WEAPONS:
            {
                // HasKey means a key stored with any value, even 0, still shows the icon.
                if(PlayerPrefs.HasKey("new_weapon_unlock_notification"))
                {
                    icon.gameObject.SetActive(true);
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }
            }
            break;
            case IconType.GRENADE:
            {
                if (PlayerPrefs.HasKey("new_grenade_unlock_notification"))
                {
                    icon.gameObject.SetActive(true);
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }
            }
            break;
            case IconType.SHIELD:
            {
                if (PlayerPrefs.HasKey("new_shield_unlock_notification"))
                {
                    icon.gameObject.SetActive(true);
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }
            }
            break;
        }
    }

    /// <summary>
    /// This deletes the key only. The icon stays visible until EnableOrDisableIconAccordingly runs
    /// again.
    /// </summary>
    public void ClearUnlockStatus()
    {
        switch (iconType)
        {
            case IconType.WEAPONS:
                {
                    PlayerPrefs.DeleteKey("new_weapon_unlock_notification");
                }
                break;
            case IconType.GRENADE:
                {
                    PlayerPrefs.DeleteKey("new_grenade_unlock_notification");
                }
                break;
            case IconType.SHIELD:
                {
                    PlayerPrefs.DeleteKey("new_shield_unlock_notification");
                }
                break;
        }
    }
}
