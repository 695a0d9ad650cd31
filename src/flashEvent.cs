/// <summary>
/// Event named FLASH_SCREEN, the same name CameraScript listens for.
/// </summary>
public class flashEvent : EventNotifier.Event {
	public const string NAME = "FLASH_SCREEN";
	public flashEvent() {
		Name = NAME;
	}
}
