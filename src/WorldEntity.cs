/*
 * Ties a scene object to an EntityTracker record through EntityKey, so whether it was spawned or
 * consumed persists across loads. On Awake, a spawnable key is registered as spawned. A consumed
 * key makes the object start in its consumed form; any other non-spawnable key destroys it.
 * Consume records the consumption, sets an optional global switch and removes the object unless
 * another behaviour is chosen. With an empty key, nothing is tracked.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Components should attach this onto their root GameObject to identify themselves
/// as things that can be Spawned/Consumed
/// </summary>
public class WorldEntity : MonoBehaviour {
	[System.Serializable]
	public enum ConsumeBehavior {
		Destroy,
		SendMessage,
		SendUnityEvent
	};

	/// <summary>
	/// Destroy removes the object; SendMessage broadcasts OnStartAsConsumed only when starting
	/// already consumed; SendUnityEvent invokes OnConsumeEvent.
	/// </summary>
	public ConsumeBehavior OnConsume = ConsumeBehavior.Destroy;
	[NaughtyAttributes.ShowIf("IsSendUnityEvent")] public UnityEvent OnConsumeEvent;
	public string GlobalSwitchOnConsume = "";

    /// <summary>
	/// Message that will be broadcast when OnConsume is SendMessage
	/// </summary>
	public const string SET_CONSUMED_STATE_METHOD = "OnStartAsConsumed";

	public string EntityKey = "";

	public bool IsSendUnityEvent()
	{
		return (OnConsume == ConsumeBehavior.SendUnityEvent);
	}

    private void Awake() {
		if (!EntityKey.IsEmpty()) {
			if (EntityTracker.CanSpawn(EntityKey)) {
				EntityTracker.Spawn(EntityKey);
			} else {
				var consumeState = EntityTracker.GetState(EntityKey);
				if (consumeState.Consumed) {
					beginConsumed(OnConsume);
				} else {
					beginConsumed(ConsumeBehavior.Destroy);
				}
			}
		}
    }

    public void Unload()
    {
		if (!EntityKey.IsEmpty()) {
			EntityTracker.Unload(EntityKey);
		}
    }
	
	public void Consume()
	{
		if (!EntityKey.IsEmpty()) {
			EntityTracker.Consume(EntityKey);
		}
		
		if (!GlobalSwitchOnConsume.IsEmpty()) {
			GlobalStats.SetSwitchState(GlobalSwitchOnConsume, true, gameObject);
		}

		consume();
	}

    /// <summary>
    /// With SendMessage, nothing is broadcast if the object is inactive in the hierarchy.
    /// </summary>
    private void beginConsumed(ConsumeBehavior behavior)
    {
		switch (behavior) {
			case ConsumeBehavior.Destroy: {
				Destroy(gameObject);
				break;
			}
			case ConsumeBehavior.SendMessage: {
				if (gameObject.activeInHierarchy) {
					BroadcastMessage(SET_CONSUMED_STATE_METHOD, SendMessageOptions.DontRequireReceiver);
				}
				break;
			}
			case ConsumeBehavior.SendUnityEvent: {
				if (OnConsumeEvent != null) {
					OnConsumeEvent.Invoke();
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// For SendMessage and SendUnityEvent, the object stays alive at runtime consumption.
	/// </summary>
	private void consume()
	{
		switch (OnConsume) {
            case ConsumeBehavior.SendMessage:
            case ConsumeBehavior.SendUnityEvent:
				break;
			default:
                Destroy(gameObject);
				break;
		}
	}
}

public static class WorldEntityHelpers 
{
	public static void Unload(this GameObject self)
	{
		// Unload searches children too, while both Consume helpers check only the object itself.
		WorldEntity wentScript = self.GetComponentInChildren<WorldEntity>();
		if (wentScript != null) {
			wentScript.Unload();
		}
	}

	public static void Consume(this MonoBehaviour self)
	{
		WorldEntity wentScript = self.GetComponent<WorldEntity>();
		if (wentScript != null) {
			wentScript.Consume();
		}
	}
	
	public static void Consume(this GameObject self)
	{
		WorldEntity wentScript = self.GetComponent<WorldEntity>();
		if (wentScript != null) {
			wentScript.Consume();
		}
	}
}
