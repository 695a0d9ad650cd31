/// <summary>
/// A visual that marks the current selection while running; Stop restores the normal look.
/// </summary>
public interface SelectionIndicator {
	void Run();

	void Stop();
}
