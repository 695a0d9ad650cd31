/// <summary>
/// Sends a single global event on Start.
/// </summary>
public class SendEventOnStart : UnityEngine.MonoBehaviour
{
    public string EventToSend = "FADE_SCREEN_IN";

    void Start()
    {
        GlobalEvents.SendEvent(new EventNotifier.Event { Name = EventToSend }, false);
    }
}
