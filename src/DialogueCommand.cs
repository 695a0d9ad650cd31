/// <summary>
/// A command found in dialogue text by DialogueVertexAnimator.ProcessInputString. Position is the
/// index in the cleaned text of the character before which the command applies.
/// </summary>
public class DialogueCommand {
	public enum CommandType {
		/// <summary>
		/// &lt;pause=seconds&gt;: waits before revealing the next character.
		/// </summary>
		Pause,
		/// <summary>
		/// &lt;speed=multiplier&gt;: multiplies the base reveal speed from here on; 1 is normal.
		/// </summary>
		Speed,
		/// <summary>
		/// &lt;icon=ActionName&gt;: an input icon, shown as a TMP sprite in the cleaned text.
		/// </summary>
		Icon
	}

	public CommandType Type;
	public int Position;
	public float FloatValue;
	public string StringValue;
}
