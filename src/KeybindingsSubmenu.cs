/*
 * Popup window for one binding. When asked, it picks its leftmost selectable as the initial focus.
 * It shows the bound input's icon sprite, and falls back to a text label when the element map id
 * is -1 or no visual is found. With DelayedInitialization, the icon is set up again after a short
 * pausable wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using Rewired.UI.ControlMapper;

using NaughtyAttributes;

public class KeybindingsSubmenu : MonoBehaviour {
    public Selectable InitialSelection;

    public bool SetSpriteSize = true;
    [ShowIf("SetSpriteSize")]
    public float SizeMult = 1;

    public GameObject ContentText;
    public Image ContentImage;
    public bool DelayedInitialization = false;

    InputFieldInfo _fieldInfo;
    Text _contentText;

    public void FindInitialSelection() {
        Selectable[] options = GetComponentsInChildren<Selectable>();

		// Starts from a large sentinel, so any option left of x 99999 can win. Ties keep the
		// earlier option, and an empty window leaves InitialSelection unchanged.
		float xPos = 99999;
		for (int i = 0; i < options.Length; i++) {
			if (options[i].transform.position.x < xPos) {
				InitialSelection = options[i];
				xPos = options[i].transform.position.x;
			}
		}
	}

	public void DisplayInputIcon(InputFieldInfo fieldInfo) {
		_fieldInfo = fieldInfo;

		initializeInputIcon();

		if (ContentImage.enabled && DelayedInitialization) {
			StartCoroutine(InitializationUpdate());
		}
	}

	private IEnumerator InitializationUpdate() {
		yield return PausableWait.WaitForSecondsPausable(this, 0.01f);

		initializeInputIcon();

		StopAllCoroutines();
	}

	private void initializeInputIcon() {
		if (_fieldInfo.actionElementMapId == -1) {
			setEmpty();
			return;
		}

		InputVisualData victim = InputHelper.GetVisualForElementMapId(_fieldInfo.actionId, _fieldInfo.actionElementMapId, _fieldInfo.controllerType, _fieldInfo.controllerId);

		if (victim != null) {
			setSprite(victim.sprite);

		} else {
			setEmpty();
		}
	}

	private void setEmpty() {
		ContentImage.sprite = null;
		ContentImage.enabled = false;
		Text contentText = getContentText();
		if (contentText != null) {
			contentText.enabled = true;
		}
	}

	private void setSprite(Sprite sprite) {
		Text contentText = getContentText();

		if(contentText != null) {
			contentText.enabled = false;
		}

		ContentImage.enabled = true;
		ContentImage.sprite = sprite;

		if (SetSpriteSize) {
			// The image size follows the sprite's rect scaled by SizeMult; for example, a 32×32
			// sprite with SizeMult 1.5 becomes 48×48.
			ContentImage.rectTransform.sizeDelta = new Vector2(sprite.rect.width * SizeMult, sprite.rect.height * SizeMult);
		}
	}

	private Text getContentText() {
		if (_contentText == null) {
			for (int i = 0; i < ContentText.transform.childCount; i++) {
				// Uses the first child of ContentText whose name contains "content text" in any
				// letter case. A found label is cached, but a failed search is retried on every
				// call.
				if (ContentText.transform.GetChild(i).gameObject.name.ToLowerInvariant().Contains("content text")) {
					_contentText = ContentText.transform.GetChild(i).GetComponent<Text>();
					break;
				}
			}
		}

		return _contentText;
	}
}
