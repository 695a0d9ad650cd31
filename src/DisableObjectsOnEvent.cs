/*
 * Deactivates every object in one list when the disable event fires and activates every object in
 * the other list when the enable event fires. An empty event name skips that subscription.
 */
using UnityEngine;

public class DisableObjectsOnEvent : MonoBehaviour
{
    public string DisableEventName = "DisableHud";
    public string EnableEventName = "EnableHud";

    /// <summary>
    /// The two lists are independent, so an object must appear in both to be hidden and shown
    /// again.
    /// </summary>
    public GameObject[] ObjectsToDisable;
    public GameObject[] ObjectsToEnable;
    
    private void Awake()
    {
        if (!DisableEventName.IsEmpty())
        {
            GlobalEvents.Listen(DisableEventName, this, onDisable);
        }

        if (!EnableEventName.IsEmpty())
        {
            GlobalEvents.Listen(EnableEventName, this, onEnable);
        }
    }

    private void onDisable(EventNotifier.Event e)
    {
        for (int i = 0; i < ObjectsToDisable.Length; i++)
        {
            ObjectsToDisable[i].SetActive(false);
        }
    }

    private void onEnable(EventNotifier.Event e)
    {
        for (int i = 0; i < ObjectsToEnable.Length; i++)
        {
            ObjectsToEnable[i].SetActive(true);
        }
    }
}
