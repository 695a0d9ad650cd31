/*
 * Asset that maps fixed voice-name strings to the NPCVoiceType references assigned in the
 * inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NPCVoiceCollection", menuName = "NPCVoiceCollection", order = 50)]
public class NPCVoiceCollection : ScriptableObject
{
	public NPCVoiceType pipVoice;
	public NPCVoiceType heroVoice;
	public NPCVoiceType commentaryVoice;
	public NPCVoiceType readVoice;
	public NPCVoiceType avatarVoice;
	public NPCVoiceType draiVoice;
	public NPCVoiceType strumVoice;
	public NPCVoiceType friffleVoice;
	public NPCVoiceType bapVoice;
	public NPCVoiceType bipVoice;
	public NPCVoiceType bopVoice;


	public NPCVoiceType GetVoiceForName(string voiceName)
	{
		// Matching is exact and case-sensitive; a null name falls through to default.
		switch(voiceName)
		{
			case "Pip_voice":
				return pipVoice;

			case "Barbar_voice":
				// The name "Barbar_voice" maps to heroVoice, not to a field of the same name.
				return heroVoice;

			case "commentary_voice":
				return commentaryVoice;

			case "read_voice":
				return readVoice;

			case "Avatar_voice":
				return avatarVoice;

			case "Drai_voice":
				return draiVoice;

			case "Strum_voice":
				return strumVoice;

			case "friffle_voice":
				return friffleVoice;

			case "bap_voice":
				return bapVoice;

			case "bip_voice":
				return bipVoice;

			case "bop_voice":
				return bopVoice;

			default:
				// Unknown names log an error and return null, so callers must handle null.
				Debug.LogError("Missing voice type: " + voiceName);
				break;
		}

		return null;
	}
}
