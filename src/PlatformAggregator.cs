using UnityEngine;

/// <summary>
/// Holds the platform colliders below it. A ToggleCollisionEvent turns collision between an actor's
/// colliders and every one of these platforms off or back on, so the actor can drop through them.
/// </summary>
public class PlatformAggregator : MonoBehaviour
{
	public class ToggleCollisionEvent : EventNotifier.Event
	{
		public const string NAME = "TOGGLE_PLATFORM_COLLISION";

		public Collider2D PhysicalCollider;
		public Collider2D TriggerCollider;
		public bool EnableCollision;

		public ToggleCollisionEvent(Collider2D physicalCollider, Collider2D triggerCollider, bool enableCollision) : base(NAME)
		{
			PhysicalCollider = physicalCollider;
			TriggerCollider = triggerCollider;
			EnableCollision = enableCollision;
		}
	}

	private Collider2D[] _platforms;

	private void Awake()
	{
		_platforms = GetComponentsInChildren<Collider2D>();
		GlobalEvents.Listen(ToggleCollisionEvent.NAME, this, onToggleCollision);
	}

	private void onToggleCollision(EventNotifier.Event e)
	{
		ToggleCollisionEvent toggle = (ToggleCollisionEvent)e;
		foreach (Collider2D platform in _platforms)
		{
			if (toggle.PhysicalCollider != null)
				Physics2D.IgnoreCollision(toggle.PhysicalCollider, platform, !toggle.EnableCollision);
			if (toggle.TriggerCollider != null)
				Physics2D.IgnoreCollision(toggle.TriggerCollider, platform, !toggle.EnableCollision);
		}
	}
}
