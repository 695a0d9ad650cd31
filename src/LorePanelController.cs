/*
 * Builds a scrolling list with one row per LoreItem and lets the player step through the
 * encountered rows with menu up/down input. Awake clones a template row for each item, unlocks an
 * achievement if every item has been encountered, and parks the index at -1, which the
 * CurrentMonsterIndex setter wraps to the last row. Each move clears the current row's highlight
 * and searches round the list for the next encountered row. It then moves the selection indicator,
 * shows the item's description and portrait, and scrolls the list with an eased coroutine when the
 * row sits outside the middle band of the screen. ShowAndResetVisuals reopens the panel on the
 * first encountered row.
 */
using System;
using System.Collections;
using Runemark.Unity;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LorePanelController : MonoBehaviour
{
	private void Awake()
	{
		loreItemTexts = new LoreItemText[allLoreItems.Length];
		// flag starts true only when an achievement id is set. After one unencountered item it
		// stays false, and later items are not checked.
		bool flag = !StringExtensions.IsEmpty(AchievementForAllEncountered);
		for (int i = 0; i < allLoreItems.Length; i++)
		{
			LoreItem loreItem = allLoreItems[i];
			LoreItemText component = UnityEngine.Object.Instantiate<GameObject>(TextInstance, MonsterListParent).GetComponent<LoreItemText>();
			// Rows are 20 units apart, starting 10 below the parent's anchor: row 0 sits at -10
			// and row 2 at -50.
			component.rectT.anchoredPosition = new Vector2(0f, -10 - 20 * i);
			component.loreItem = loreItem;
			loreItemTexts[i] = component;
			if (flag)
			{
				flag = loreItem.Encountered();
			}
		}
		if (flag)
		{
			AchievementManager.UnlockAchievement(AchievementForAllEncountered);
		}
		this.RefreshMonsterTexts();
		// The template is hidden after cloning so it does not appear as an extra row.
		this.TextInstance.SetActive(false);
		// -1 wraps to Length - 1, so the first forward search starts at row 0.
		this.CurrentMonsterIndex = -1;
	}

	private void Update()
	{
		if (InputHelper.MenuNavDown)
		{
			MenuAudioSfxHelper.PlaySettingsMenuNav();
			this.GoToNextEncounteredMonster();
			// When both directions are pressed in one frame, only down is handled.
			return;
		}
		if (InputHelper.MenuNavUp)
		{
			MenuAudioSfxHelper.PlaySettingsMenuNav();
			this.GoToPreviousEncounteredMonster();
		}
	}

	private int CurrentMonsterIndex
	{
		get
		{
			return this.currentLoreItemIndex;
		}
		// Wraps a value that has gone one step past either end. With 5 rows, 5 becomes 0 and -1
		// becomes 4.
		set
		{
			this.currentLoreItemIndex = value;
			if (this.currentLoreItemIndex >= this.loreItemTexts.Length)
			{
				this.currentLoreItemIndex = 0;
				return;
			}
			if (this.currentLoreItemIndex < 0)
			{
				this.currentLoreItemIndex = this.loreItemTexts.Length - 1;
			}
		}
	}

	private void ShowSelectedLoreItem(int index)
	{
		LoreItemText loreItemText = this.loreItemTexts[index];
		this.SelectionIndicator.anchoredPosition = new Vector2(this.SelectionIndicator.anchoredPosition.x, loreItemText.rectT.anchoredPosition.y);
		this.ShowSelectedLoreItem(loreItemText.loreItem);
	}

	protected virtual void ShowSelectedLoreItem(LoreItem selectedItem)
	{
		if (selectedItem.Encountered())
		{
			this.descriptionText.SetLocalizedText(selectedItem.description);
			if (selectedItem.displayAnimationController == null)
			{
				this.portraitImageAnimator.runtimeAnimatorController = null;
				this.portraitImage.sprite = selectedItem.fallbackSprite;
			}
			else
			{
				this.portraitImageAnimator.runtimeAnimatorController = selectedItem.displayAnimationController;
			}
			// The size comes from the fallback sprite even when an animator controller drives the
			// portrait. It is shown at twice the sprite's pixel size. With no fallback sprite, the
			// previous size stays.
			if (selectedItem.fallbackSprite != null)
			{
				this.portraitImage.rectTransform.sizeDelta = new Vector2(selectedItem.fallbackSprite.rect.width, selectedItem.fallbackSprite.rect.height) * 2f;
				return;
			}
		}
		else
		{
			this.descriptionText.text = "?????";
			this.portraitImageAnimator.runtimeAnimatorController = null;
			this.portraitImage.sprite = this.unknownSprite;
			// The unknown sprite is drawn at 1.5 times its pixel size, so a 40x40 sprite becomes
			// 60x60.
			this.portraitImage.rectTransform.sizeDelta = new Vector2(this.unknownSprite.rect.width, this.unknownSprite.rect.height) * 1.5f;
		}
	}

	private void GoToNextEncounteredMonster()
	{
		this.loreItemTexts[this.CurrentMonsterIndex].SetSelected(false);
		bool flag = false;
		// Length steps visit every row once, ending on the starting row. If none is encountered,
		// flag stays false, the indicator is hidden and the index is back where it began.
		for (int i = 0; i < this.loreItemTexts.Length; i++)
		{
			this.CurrentMonsterIndex++;
			if (this.loreItemTexts[this.CurrentMonsterIndex].Encountered)
			{
				flag = true;
				break;
			}
		}
		this.SelectionIndicator.gameObject.SetActive(flag);
		if (flag)
		{
			this.loreItemTexts[this.CurrentMonsterIndex].SetSelected(true);
			this.ShowSelectedLoreItem(this.CurrentMonsterIndex);
			this.EnsureSelectedItemIsInView(this.loreItemTexts[this.CurrentMonsterIndex]);
		}
	}

	private void GoToPreviousEncounteredMonster()
	{
		this.loreItemTexts[this.CurrentMonsterIndex].SetSelected(false);
		bool flag = false;
		for (int i = 0; i < this.loreItemTexts.Length; i++)
		{
			this.CurrentMonsterIndex--;
			if (this.loreItemTexts[this.CurrentMonsterIndex].Encountered)
			{
				flag = true;
				break;
			}
		}
		this.SelectionIndicator.gameObject.SetActive(flag);
		if (flag)
		{
			this.loreItemTexts[this.CurrentMonsterIndex].SetSelected(true);
			this.ShowSelectedLoreItem(this.CurrentMonsterIndex);
			this.EnsureSelectedItemIsInView(this.loreItemTexts[this.CurrentMonsterIndex]);
		}
	}

	private void EnsureSelectedItemIsInView(LoreItemText toSelect)
	{
		// The row's height on screen as a fraction of screen height, where 0 is the bottom. The
		// camera is null, as for a screen-space overlay canvas.
		float num = RectTransformUtility.WorldToScreenPoint(null, toSelect.rectT.position).y / Screen.height;
		float height = this.mainCanvasRect.rect.height;
		if (num < 0.22f)
		{
			// A row at 0.10 on a canvas 1000 high gives 120, so the list moves up 120 units and
			// the row lands at 0.22.
			float num2 = (0.22f - num) * height;
			this.MoveMainContainer(this.MonsterListParent.anchoredPosition.y + num2);
			return;
		}
		if (num > 0.78f)
		{
			float num3 = (0.78f - num) * height;
			this.MoveMainContainer(this.MonsterListParent.anchoredPosition.y + num3);
		}
	}

	private void MoveMainContainer(float goalHeight)
	{
		// Stopping the running move first keeps two coroutines from writing the position at once.
		MonoBehaviourExtensions.EnsureCoroutineStopped(this, ref this.moveRoutine);
		this.moveRoutine = base.StartCoroutine(this._MoveMainContainer(goalHeight));
	}

	private IEnumerator _MoveMainContainer(float goalHeight)
	{
		Vector2 anchoredPosition = this.MonsterListParent.anchoredPosition;
		float x = anchoredPosition.x;
		float startHeight = anchoredPosition.y;
		float elapsedTime = 0f;
		float progress = 0f;
		while (progress <= 1f)
		{
			// progress is computed before elapsedTime grows, so the loop runs one frame past 0.25
			// s. Unscaled time ignores Time.timeScale.
			progress = elapsedTime / 0.25f;
			elapsedTime += Time.unscaledDeltaTime;
			float num = Easing.SineEaseInOut(elapsedTime, startHeight, goalHeight - startHeight, 0.25f);
			this.MonsterListParent.anchoredPosition = new Vector2(x, num);
			yield return null;
		}
		// Snaps to the exact goal after the last eased frame.
		this.MonsterListParent.anchoredPosition = new Vector3(x, goalHeight);
		this.moveRoutine = null;
		yield break;
	}

	public void ShowAndResetVisuals()
	{
		base.gameObject.SetActive(true);
		// The old highlight is cleared before the index is reset; otherwise it would stay lit.
		this.loreItemTexts[this.CurrentMonsterIndex].SetSelected(false);
		this.CurrentMonsterIndex = this.loreItemTexts.Length - 1;
		this.GoToNextEncounteredMonster();
		this.RefreshMonsterTexts();
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	private void RefreshMonsterTexts()
	{
		for (int i = 0; i < this.loreItemTexts.Length; i++)
		{
			this.loreItemTexts[i].RefreshVisual();
		}
	}

	public string panelName;
	public RectTransform mainCanvasRect;
	public RectTransform MonsterListParent;
	public RectTransform SelectionIndicator;
	public GameObject TextInstance;
	public TMP_Text descriptionText;
	public Animator portraitImageAnimator;
	public Image portraitImage;
	public Sprite unknownSprite;
	public GameObject StatsPanel;
	public LoreItem[] allLoreItems;
	public string AchievementForAllEncountered;
	/// <summary>
	/// Holds one row per allLoreItems entry in the same order, filled in Awake.
	/// </summary>
	private LoreItemText[] loreItemTexts;
	private int currentLoreItemIndex;
	private const float LOWER_LIMIT = 0.22f;
	private const float UPPER_LIMIT = 0.78f;
	private Coroutine moveRoutine;
	private const float MOVE_TIME = 0.25f;
}
