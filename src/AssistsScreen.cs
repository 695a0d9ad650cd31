/*
 * Lets the player toggle nine assist options, each stored as a boolean flag in
 * SaveData.DeathPersistentKeys, and shows each one as a localized "name: ON/OFF" label. Awake
 * first captures each label's designer-set text as the option name, then draws every label and the
 * used-indicator. Each click handler flips one key through clickAssist and redraws only its own
 * label. Leaving through PopScreen adds a lasting ASSISTS_USED flag if any assist is active, then
 * broadcasts ASSISTS_CHANGED.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;

public class AssistsScreen : AnimatedScreenState
{
    public GameObject AssistsUsedIndicator;

    public TMP_Text AssistAmbientLightText;

    public TMP_Text AssistHpRegenText;

    public TMP_Text AssistSlowMoAimText;

    public TMP_Text AssistDoubleItemsText;

    public TMP_Text AssistDoubleHealsText;

    public TMP_Text AssistBoostLootText;

    public TMP_Text AssistBoostXpText;

    public TMP_Text AssistBoostAtkText;

    public TMP_Text AssistBoostDefText;

    /// <summary>
    /// The _base fields keep each label's original text, which later serves as the localization key
    /// for the option name.
    /// </summary>
    private string _baseAssistAmbientLightText;

    private string _baseAssistHpRegenText;

    private string _baseAssistSlowMoAimText;

    private string _baseAssistDoubleItemsText;

    private string _baseAssistDoubleHealsText;

    private string _baseAssistBoostLootText;

    private string _baseAssistBoostXpText;

    private string _baseAssistBoostAtkText;

    private string _baseAssistBoostDefText;

    /// <summary>
    /// In both format strings, {0} takes the localized option name, and the TextMeshPro color tag
    /// tints the state word red or green. The update methods pass the same literal text to the
    /// localizer as its key before formatting it.
    /// </summary>
    public const string OFF = "{0}:<#C83232> OFF";

    public const string ON = "{0}:<#52F34B> ON";

    protected override void Awake()
    {
        base.Awake();
        // These captures must run before any update call. If the order were reversed, the stored
        // base text would be an already formatted "Name: ON" string, which would then be localized
        // and formatted a second time.
        _baseAssistAmbientLightText = AssistAmbientLightText.text;
        _baseAssistHpRegenText = AssistHpRegenText.text;
        _baseAssistSlowMoAimText = AssistSlowMoAimText.text;
        _baseAssistDoubleItemsText = AssistDoubleItemsText.text;
        _baseAssistDoubleHealsText = AssistDoubleHealsText.text;
        _baseAssistBoostLootText = AssistBoostLootText.text;
        _baseAssistBoostXpText = AssistBoostXpText.text;
        _baseAssistBoostAtkText = AssistBoostAtkText.text;
        _baseAssistBoostDefText = AssistBoostDefText.text;
        // The first draw shows whatever flags the save already holds.
        updateAssistsIndicator();
        updateAssistAmbientLightText();
        updateAssistHpRegenText();
        updateAssistSlowMoAimText();
        updateAssistDoubleItemsText();
        updateAssistDoubleHealsText();
        updateAssistBoostLootText();
        updateAssistBoostXpText();
        updateAssistBoostAtkText();
        updateAssistBoostDefText();
    }

    /// <summary>
    /// Each Click_ handler is a button target: it toggles one assist key and then redraws only that
    /// option's label, since no other flag changed.
    /// </summary>
    public void Click_AssistAmbientLight()
    {
        clickAssist("ASSIST_AMBLIGHT");
        updateAssistAmbientLightText();
    }

    public void Click_AssistHpRegen()
    {
        clickAssist("ASSIST_HPREGEN");
        updateAssistHpRegenText();
    }

    public void Click_AssistSlowMoAim()
    {
        clickAssist("ASSIST_SLOWMOAIM");
        updateAssistSlowMoAimText();
    }

    public void Click_AssistDoubleItems()
    {
        clickAssist("ASSIST_DOUBITEM");
        updateAssistDoubleItemsText();
    }

    public void Click_AssistDoubleHeals()
    {
        clickAssist("ASSIST_DOUBHEAL");
        updateAssistDoubleHealsText();
    }

    public void Click_AssistBoostLoot()
    {
        clickAssist("ASSIST_BOOSTLOOT");
        updateAssistBoostLootText();
    }

    public void Click_AssistBoostXp()
    {
        clickAssist("ASSIST_BOOSTXP");
        updateAssistBoostXpText();
    }

    public void Click_AssistBoostAtk()
    {
        clickAssist("ASSIST_BOOSTATK");
        updateAssistBoostAtkText();
    }

    public void Click_AssistBoostDef()
    {
        clickAssist("ASSIST_BOOSTDEF");
        updateAssistBoostDefText();
    }

    public void Click_Back()
    {
        PopScreen();
    }

    /// <summary>
    /// ASSISTS_USED is only ever added here, never cleared, so once any assist is active on
    /// leaving, the flag stays even if every assist is turned off later. The ContainsKey check
    /// keeps Add from throwing on a duplicate key. The event is sent on every close, whether or not
    /// anything changed.
    /// </summary>
    public override void PopScreen()
    {
        if (!SaveData.DeathPersistentKeys.ContainsKey("ASSISTS_USED") && GlobalStats.AnyAssistsActivated())
        {
            SaveData.DeathPersistentKeys.Add("ASSISTS_USED", true);
        }
        GlobalEvents.SendEvent(new EventNotifier.Event("ASSISTS_CHANGED"));
        MenuAudioSfxHelper.PlaySettingsMenuDismissed();
        base.PopScreen();
    }

    /// <summary>
    /// A missing key counts as off, so the first click adds it as true; an existing key is
    /// inverted. For example, absent becomes true, true becomes false, and false becomes true. The
    /// indicator refresh that follows tracks the new state at once.
    /// </summary>
    private void clickAssist(string assistKey)
    {
        bool value;
        if (SaveData.DeathPersistentKeys.TryGetValue(assistKey, out value))
        {
            SaveData.DeathPersistentKeys[assistKey] = !value;
        }
        else
        {
            SaveData.DeathPersistentKeys.Add(assistKey, value: true);
        }
        updateAssistsIndicator();
    }

    /// <summary>
    /// Shows the indicator while assists were used before (GlobalStats.AssistsUsed) or any assist
    /// is active now. The bool cast is Unity's object check, so a missing or destroyed indicator is
    /// skipped.
    /// </summary>
    private void updateAssistsIndicator()
    {
        if ((bool)AssistsUsedIndicator)
        {
            AssistsUsedIndicator.SetActive(GlobalStats.AssistsUsed() || GlobalStats.AnyAssistsActivated());
        }
    }

    /// <summary>
    /// Chooses the ON or OFF template by GlobalStats.CheckAssist, localizes it, and formats it with
    /// the localized base name. For example, if both lookups return their input, an active option
    /// with base text "Ambient Light" shows "Ambient Light:" followed by a green ON. The other
    /// eight update methods follow the same pattern, each with its own key and label.
    /// </summary>
    private void updateAssistAmbientLightText()
    {
        AssistAmbientLightText.text = string.Format(LocalizationManager.GetLocalizedText(GlobalStats.CheckAssist("ASSIST_AMBLIGHT") ? "{0}:<#52F34B> ON" : "{0}:<#C83232> OFF", getSource()), LocalizationManager.GetLocalizedText(_baseAssistAmbientLightText, getSource()));
    }

    private void updateAssistHpRegenText()
    {
        AssistHpRegenText.text = string.Format(LocalizationManager.GetLocalizedText(GlobalStats.CheckAssist("ASSIST_HPREGEN") ? "{0}:<#52F34B> ON" : "{0}:<#C83232> OFF", getSource()), LocalizationManager.GetLocalizedText(_baseAssistHpRegenText, getSource()));
    }

    private void updateAssistSlowMoAimText()
    {
        AssistSlowMoAimText.text = string.Format(LocalizationManager.GetLocalizedText(GlobalStats.CheckAssist("ASSIST_SLOWMOAIM") ? "{0}:<#52F34B> ON" : "{0}:<#C83232> OFF", getSource()), LocalizationManager.GetLocalizedText(_baseAssistSlowMoAimText, getSource()));
    }

    private void updateAssistDoubleItemsText()
    {
        AssistDoubleItemsText.text = string.Format(LocalizationManager.GetLocalizedText(GlobalStats.CheckAssist("ASSIST_DOUBITEM") ? "{0}:<#52F34B> ON" : "{0}:<#C83232> OFF", getSource()), LocalizationManager.GetLocalizedText(_baseAssistDoubleItemsText, getSource()));
    }

    private void updateAssistDoubleHealsText()
    {
        AssistDoubleHealsText.text = string.Format(LocalizationManager.GetLocalizedText(GlobalStats.CheckAssist("ASSIST_DOUBHEAL") ? "{0}:<#52F34B> ON" : "{0}:<#C83232> OFF", getSource()), LocalizationManager.GetLocalizedText(_baseAssistDoubleHealsText, getSource()));
    }

    private void updateAssistBoostLootText()
    {
        AssistBoostLootText.text = string.Format(LocalizationManager.GetLocalizedText(GlobalStats.CheckAssist("ASSIST_BOOSTLOOT") ? "{0}:<#52F34B> ON" : "{0}:<#C83232> OFF", getSource()), LocalizationManager.GetLocalizedText(_baseAssistBoostLootText, getSource()));
    }

    private void updateAssistBoostXpText()
    {
        AssistBoostXpText.text = string.Format(LocalizationManager.GetLocalizedText(GlobalStats.CheckAssist("ASSIST_BOOSTXP") ? "{0}:<#52F34B> ON" : "{0}:<#C83232> OFF", getSource()), LocalizationManager.GetLocalizedText(_baseAssistBoostXpText, getSource()));
    }

    private void updateAssistBoostAtkText()
    {
        AssistBoostAtkText.text = string.Format(LocalizationManager.GetLocalizedText(GlobalStats.CheckAssist("ASSIST_BOOSTATK") ? "{0}:<#52F34B> ON" : "{0}:<#C83232> OFF", getSource()), LocalizationManager.GetLocalizedText(_baseAssistBoostAtkText, getSource()));
    }

    private void updateAssistBoostDefText()
    {
        AssistBoostDefText.text = string.Format(LocalizationManager.GetLocalizedText(GlobalStats.CheckAssist("ASSIST_BOOSTDEF") ? "{0}:<#52F34B> ON" : "{0}:<#C83232> OFF", getSource()), LocalizationManager.GetLocalizedText(_baseAssistBoostDefText, getSource()));
    }

    /// <summary>
    /// Always returns null, so every localization lookup on this screen passes a null source.
    /// </summary>
    private string getSource()
    {
        return null;
    }
}
