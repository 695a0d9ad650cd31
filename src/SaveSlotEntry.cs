/*
 * Fills one row of the save-slot menu from a slot summary. An empty name marks the slot as
 * corrupt; otherwise the level, play time, hearts, assist marker, outline colour and hero portrait
 * are filled in. Configure and ConfigureForEmpty both set the slot type and hand it to config,
 * which decides which texts, buttons and hearts are visible. Focus events switch the portrait and
 * hearts between colour and grayscale and start or freeze the portrait animation.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SaveSlotEntry : MonoBehaviour
{
    [SerializeField]
    private Button eraseButton;

    public Button CopyButton;

    public TMP_Text SlotNameText;

    public TMP_Text LevelText;

    public TMP_Text TimeText;

    public Image[] Hearts;

    public GameObject AssistsUsedIndicator;

    public Material DefaultMat;

    public Material GrayscaleMat;

    public GameObject Highlight;

    public SaveSlotEntry.DataType SaveType;

    public Color[] SlotIndexColors;

    public Image OutlineImage;

    public Animator PortraitAnimator;

    public Color DefaultOutlineColor = Color.white;

    public HeroSkinCollection Skins;

    public SaveSlotData.SlotSummary slotData;

    private const string LEVEL_PREFIX = "Lv.";

    private Image _portraitRenderer;

    private const string TIME_STRING_HOURS_MILLI = "{0}h {1}m {2}.{3}s";

    private const string TIME_STRING_HOURS_NOMILLI = "{0}h {1}m {2}s";

    private const string TIME_STRING_NOHOURS_MILLI = "{0}m {1}.{2}s";

    private const string TIME_STRING_NOHOURS_NOMILLI = "{0}m {1}s";

    private const string SOURCE = "Save slot menu";

    public SaveSlotEntry.SlotType Type { get; private set; }

    public void Configure(SaveSlotData.SlotSummary slotSummary, bool canCopy)
    {
        // Caches the portrait Image that HighlightEntry uses, so one of the two configure methods
        // must run before focus changes.
        this._portraitRenderer = this.PortraitAnimator.GetComponent<Image>();
        if (slotSummary.Name.IsEmpty())
        {
            this.Type = SaveSlotEntry.SlotType.Corrupt;
            this.config(this.Type, this.SaveType == SaveSlotEntry.DataType.Autosave, 0, canCopy);
            this.SlotNameText.text = "SAVE FORMAT MISMATCH";
            this.OutlineImage.color = this.DefaultOutlineColor;
            this.PortraitAnimator.gameObject.SetActive(false);
            if (this.AssistsUsedIndicator != null)
            {
                this.AssistsUsedIndicator.SetActive(false);
            }
        }
        else
        {
            this.Type = SaveSlotEntry.SlotType.Valid;
            this.slotData = slotSummary;
            this.config(this.Type, this.SaveType == SaveSlotEntry.DataType.Autosave, this.slotData.NumHearts, canCopy);
            this.LevelText.text = LocalizationManager.GetLocalizedText("Lv.", this.getSource()) + " " + this.slotData.Level;
            this.TimeText.text = SaveSlotEntry.FormatGameplayTime(TimeSpan.FromTicks(this.slotData.GameplayTicks), false);
            if (this.AssistsUsedIndicator != null)
            {
                this.AssistsUsedIndicator.SetActive(this.slotData.UsesAssists);
            }
            Color outlineColor = this.DefaultOutlineColor;
            // SlotID indexes SlotIndexColors. An id outside the array, such as -1, or 4 with four
            // colours, falls back to DefaultOutlineColor.
            if (this.slotData.SlotID >= 0 && this.slotData.SlotID < this.SlotIndexColors.Length)
            {
                outlineColor = this.SlotIndexColors[this.slotData.SlotID];
            }
            this.OutlineImage.color = outlineColor;
            this.PortraitAnimator.gameObject.SetActive(true);
            // The first skin whose Name matches is used; with no match, the animator keeps its
            // previous controller.
            for (int i = 0; i < this.Skins.AllSkins.Length; i++)
            {
                if (this.Skins.AllSkins[i].Name == this.slotData.HeroSkin)
                {
                    this.PortraitAnimator.runtimeAnimatorController = this.Skins.AllSkins[i].MenuIdleController;
                    break;
                }
            }
            // The portrait stays frozen until HighlightEntry turns it on.
            this.PortraitAnimator.speed = 0f;
        }
    }

    public static string FormatGameplayTime(TimeSpan span, bool milliseconds)
    {
        // Days are folded into hours so long play times do not wrap. For example, 1 day 2 h 5 m
        // 7.042 s gives 26 hours, "26h 5m 7s" in the unlocalised pattern, or "26h 5m 7.042s" with
        // milliseconds.
        int num = 24 * span.Days + span.Hours;
        int minutes = span.Minutes;
        int seconds = span.Seconds;
        // Under one hour the hour field is dropped, giving for example "5m 7s".
        if (num > 0)
        {
            if (milliseconds)
            {
                // D3 pads milliseconds to three digits, so 42 ms prints as .042 rather than .42.
                return string.Format(LocalizationManager.GetLocalizedText("{0}h {1}m {2}.{3}s", "Save slot menu"), new object[]
                {
                    num,
                    minutes,
                    seconds,
                    span.Milliseconds.ToString("D3")
                });
            }
            return string.Format(LocalizationManager.GetLocalizedText("{0}h {1}m {2}s", "Save slot menu"), num, minutes, seconds);
        }
        else
        {
            if (milliseconds)
            {
                return string.Format(LocalizationManager.GetLocalizedText("{0}m {1}.{2}s", "Save slot menu"), minutes, seconds, span.Milliseconds.ToString("D3"));
            }
            return string.Format(LocalizationManager.GetLocalizedText("{0}m {1}s", "Save slot menu"), minutes, seconds);
        }
    }

    public void ConfigureForEmpty()
    {
        this.Type = SaveSlotEntry.SlotType.Empty;
        this._portraitRenderer = this.PortraitAnimator.GetComponent<Image>();
        this.PortraitAnimator.gameObject.SetActive(false);
        this.OutlineImage.color = this.DefaultOutlineColor;
        // An empty slot passes zero hearts and no copy option, so every heart and the copy button
        // are hidden.
        this.config(this.Type, this.SaveType == SaveSlotEntry.DataType.Autosave, 0, false);
        if (this.AssistsUsedIndicator != null)
        {
            this.AssistsUsedIndicator.SetActive(false);
        }
        DataType saveType = this.SaveType;
        // For an autosave row, config already hides the name text, so the new-game label is set
        // only for regular slots.
        if (saveType != SaveSlotEntry.DataType.Autosave)
        {
            this.SlotNameText.SetLocalizedText("Start New Game");
        }
    }

    private void OnFocused()
    {
        this.HighlightEntry(true);
    }

    private void OnUnfocused()
    {
        this.HighlightEntry(false);
    }

    public void HighlightEntry(bool on)
    {
        // Focused rows use DefaultMat and an animating portrait at speed 1. Unfocused rows use
        // GrayscaleMat and speed 0, and the hearts take the same material.
        Material material = (!on) ? this.GrayscaleMat : this.DefaultMat;
        this._portraitRenderer.material = material;
        this.PortraitAnimator.Reset();
        this.PortraitAnimator.speed = ((!on) ? 0f : 1f);
        for (int i = 0; i < this.Hearts.Length; i++)
        {
            this.Hearts[i].material = material;
        }
    }

    private void config(SaveSlotEntry.SlotType slotType, bool autosave, int numHearts, bool canCopy)
    {
        // The name text shows only for empty or corrupt regular slots, and level and time show
        // only for valid slots. The erase button shows for any filled regular slot, including a
        // corrupt one.
        this.SlotNameText.gameObject.SetActive(slotType != SaveSlotEntry.SlotType.Valid && !autosave);
        this.LevelText.gameObject.SetActive(slotType == SaveSlotEntry.SlotType.Valid);
        this.TimeText.gameObject.SetActive(slotType == SaveSlotEntry.SlotType.Valid);
        if (this.eraseButton != null)
        {
            this.eraseButton.gameObject.SetActive(slotType != SaveSlotEntry.SlotType.Empty && !autosave);
        }
        if (this.CopyButton != null)
        {
            this.CopyButton.gameObject.SetActive(canCopy);
        }
        // Hearts are switched on in order: with numHearts 3 and five images, the first three are
        // enabled and the last two disabled.
        for (int i = 0; i < this.Hearts.Length; i++)
        {
            this.Hearts[i].enabled = (i < numHearts);
        }
    }

    private string getSource()
    {
        return null;
    }

    public enum DataType
    {
        SaveSlot,
        Autosave
    }

    public enum SlotType
    {
        Empty,
        Valid,
        Corrupt
    }
}
