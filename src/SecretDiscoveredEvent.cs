/*
 * Event named secret_found that records whether the discovered area counts as a secret.
 */
using UnityEngine;

public class SecretDiscoveredEvent : EventNotifier.Event{
    public const string NAME = "secret_found";

    public bool Secret;

    public SecretDiscoveredEvent(bool secret)
    {
        Name = NAME;
        Secret = secret;
    }
}
