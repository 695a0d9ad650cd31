/// <summary>
/// A pause-menu page or panel. Pages open with input disabled; EnableInput is called once the
/// page may react to the player.
/// </summary>
public interface MenuController {
	bool InputEnabled { get; }

	void Show();

	void Hide();

	void EnableInput();

	void DisableInput();
}
