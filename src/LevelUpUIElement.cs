using UnityEngine;
using UnityEngine.UI;

using TMPro;

//animated element of the level up UI
public class LevelUpUIElement : MonoBehaviour {
	public Animator Animator;
	
	//notified when the disappear animation completes
	public LevelUpPanel.UICallback OnDisappearCompleteCallback;


//event

	public void OnDisappearComplete() {
		// The callback may be unset, so it is checked before calling.
		if(OnDisappearCompleteCallback != null) {
			OnDisappearCompleteCallback();
		}
	}
}
