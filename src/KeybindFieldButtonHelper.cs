/*
 * Shows the icon of the input bound to one control-mapper field, falling back to the text label
 * when there is no binding or no icon. The visual is resolved at start, optionally after a short
 * pausable delay, and again on every KeybindFieldUpdateEvent.
 */
using System.Collections;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

public class KeybindFieldButtonHelper : MonoBehaviour
{
	public bool SetSpriteSize = true;
	[ShowIf("SetSpriteSize")]
	public float SizeMult = 1;

	public Rewired.UI.ControlMapper.InputFieldInfo FieldInfo;
	public Image UIImage;
	public Text BackupText;
	public bool DelayedInitialization;

	void Start()
	{
		if (DelayedInitialization)
		{
			StartCoroutine(InitializationUpdate());
		}
		else
		{
			initialize();
		}

		// The listener is registered after the first setup, so later binding changes re-resolve
		// the icon.
		GlobalEvents.Listen(KeybindFieldUpdateEvent.NAME, this, onKeybindFieldUpdate);
	}

	private IEnumerator InitializationUpdate()
	{
		yield return PausableWait.WaitForSecondsPausable(this, 0.01f, true);
		initialize();
		StopAllCoroutines();
	}

	void onKeybindFieldUpdate(EventNotifier.Event e)
	{
		initialize();
	}

	void initialize()
	{
		// An element map id of -1 is handled as no binding and shows the text.
		if (FieldInfo.actionElementMapId == -1)
		{
			setEmpty();
		}
		else
		{
			var visual = InputHelper.GetVisualForElementMapId(FieldInfo.actionId, FieldInfo.actionElementMapId, FieldInfo.controllerType, FieldInfo.controllerId);

			if (visual != null)
			{
				setSprite(visual.sprite);
			}
			else
			{
				setEmpty();
			}
		}
	}

	private void setEmpty()
	{
		UIImage.sprite = null;
		UIImage.enabled = false;
		BackupText.enabled = true;
	}

	private void setSprite(Sprite sprite)
	{
		BackupText.enabled = false;
		UIImage.enabled = true;
		UIImage.sprite = sprite;
		if (SetSpriteSize)
		{
			// Sizes the image to the sprite's pixel rect times SizeMult.
			UIImage.rectTransform.sizeDelta = new Vector2(sprite.rect.width * SizeMult, sprite.rect.height * SizeMult);
		}
	}
}
