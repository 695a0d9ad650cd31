/*
 * Shows on-screen banners when a zone is entered and when a lore entry unlocks. Awake subscribes
 * to two global events by name, and each handler fills its text and re-activates its banner
 * object. The nested event classes carry that name and the string to display.
 */
using UnityEngine.UI;
using TinyJSON;
using UnityEngine;
using TMPro;

public class ScrollTitle : MonoBehaviour
{
    public const string LORE_SOURCE = null;

    public GameObject ZoneTitleObject;
    public TMP_Text ZoneText;

    public GameObject LoreTitleObject;
    public TMP_Text LoreText;

    void Awake()
    {
        GlobalEvents.Listen(ShowZoneTitleEvent.NAME, this, onShowZoneTitle);
        GlobalEvents.Listen(ShowLoreUnlockEvent.NAME, this, onShowLoreUnlock);
    }

    void onShowZoneTitle(EventNotifier.Event e)
    {
        var args = e as ShowZoneTitleEvent;

        ZoneText.SetLocalizedText(args.ZoneName);

        // Turning an already visible banner off before turning it on makes its components receive
        // OnEnable again, so the banner restarts.
        if(ZoneTitleObject.activeSelf)
        {
            ZoneTitleObject.SetActive(false);
        }

        ZoneTitleObject.SetActive(true);
    }

    void onShowLoreUnlock(EventNotifier.Event e)
    {
        var args = e as ShowLoreUnlockEvent;

        // The localized format string receives the separately localized lore name as {0}.
        string localisedNewEntry = LocalizationManager.GetLocalizedText("New Entry: {0}", null);

        LoreText.text = string.Format(localisedNewEntry, LocalizationManager.GetLocalizedText(args.loreName, null));

        if (LoreTitleObject.activeSelf)
        {
            LoreTitleObject.SetActive(false);
        }

        LoreTitleObject.SetActive(true);
    }

    public class ShowZoneTitleEvent : EventNotifier.Event {
        public const string NAME = "zone_show";

        public string ZoneName;
        public ShowZoneTitleEvent(string zoneName)
        {
            // Setting Name to NAME lets the Awake listener match this event and cast it back.
            Name = NAME;
            ZoneName = zoneName;
        }
    }

    public class ShowLoreUnlockEvent : EventNotifier.Event
    {
        public const string NAME = "lore_show";

        public string loreName;

        public ShowLoreUnlockEvent(string loreName) {
            Name = NAME;
            this.loreName = loreName;
        }
    }
}
