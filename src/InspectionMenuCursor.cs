/*
 * Moves a cursor onto a highlighted element's world position, then replays its optional animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class InspectionMenuCursor : MonoBehaviour {
	public UISimpleAnim Anim;

	public virtual void Highlight(InspectionMenuElement element) {
		transform.position = element.transform.position;

		if (Anim != null) {
			Anim.RunAnim();
		}
	}
}
