/*
 * Sets a text label to Prefix followed by the application version at start.
 */
using TMPro;
using UnityEngine;

public class VersionText : MonoBehaviour
{
	private void Start()
	{
		Text.text = ( Prefix + Application.version );
	}

	public TMP_Text Text;
	public string Prefix = "";
}
