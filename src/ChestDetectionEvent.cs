/*
 * The CHEST_DETECTION event, which Chest sends and ChestDetector listens for.
 */
using UnityEngine;

public class ChestDetectionEvent : EventNotifier.Event
{
	public const string NAME = "CHEST_DETECTION";

	public ChestDetectionEvent() : base()
	{
		Name = NAME;
	}
}
