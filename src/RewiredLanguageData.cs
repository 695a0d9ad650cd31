/*
 * Subclass of Rewired's LanguageData that passes action, map category, action category and layout
 * names through LocalizationManager.GetLocalizedText. Each of those four name kinds has its own
 * flag; when a flag is false, the base name is returned unchanged. The axis-range overload builds
 * its name from the action's descriptive names and localizes them without checking
 * LocalizeActionNames.
 */
using Rewired;
using Rewired.UI.ControlMapper;

/// <summary>
/// Extension of Rewired's LanguageData, modified to call redirect to our local language with language service.
/// </summary>
[System.Serializable]
public class RewiredLanguageData : LanguageData
{
    public bool LocalizeActionNames = true;
    public bool LocalizeMapCategoryNames = true;
    public bool LocalizeActionCategoryNames = true;
    public bool LocalizeLayoutNames = true;

    public override string GetActionName(int actionId)
    {
        string name = base.GetActionName(actionId);
        if (!LocalizeActionNames) return name;
        return LocalizationManager.GetLocalizedText(name, getSource());
    }

    /// <summary>
    /// Looks the action up in ReInput.mapping and throws ArgumentException for an unknown id
    /// instead of returning a placeholder name.
    /// </summary>
    public override string GetActionName(int actionId, AxisRange axisRange)
    {
        var action = ReInput.mapping.GetAction(actionId);
        if (action == null)
        {
            throw new System.ArgumentException("Invalid action id: " + actionId);
        }
        // Full uses descriptiveName. Positive and Negative use their own descriptive names, or
        // fall back to the localized descriptiveName plus " +" or " -"; e.g. an action named Move
        // with no positive name gives the localized Move followed by " +".
        switch (axisRange)
        {
            case AxisRange.Full:
                return LocalizationManager.GetLocalizedText(action.descriptiveName, getSource());
            case AxisRange.Positive:
                if (string.IsNullOrEmpty(action.positiveDescriptiveName))
                {
                    return LocalizationManager.GetLocalizedText(action.descriptiveName, getSource()) + " +";
                }
                else
                {
                    return LocalizationManager.GetLocalizedText(action.positiveDescriptiveName, getSource());
                }
            case AxisRange.Negative:
                if (string.IsNullOrEmpty(action.negativeDescriptiveName))
                {
                    return LocalizationManager.GetLocalizedText(action.descriptiveName, getSource()) + " -";
                }
                else
                {
                    return LocalizationManager.GetLocalizedText(action.negativeDescriptiveName, getSource());
                }
        }
        // Reached only for an AxisRange value outside the three handled cases.
        throw new System.ArgumentOutOfRangeException("axisRange");
    }

    public override string GetMapCategoryName(int id)
    {
        string name = base.GetMapCategoryName(id);
        if (!LocalizeMapCategoryNames) return name;
        return LocalizationManager.GetLocalizedText(name, getSource());
    }

    public override string GetActionCategoryName(int id)
    {
        string name = base.GetActionCategoryName(id);
        if (!LocalizeActionCategoryNames) return name;
        return LocalizationManager.GetLocalizedText(name, getSource());
    }

    public override string GetLayoutName(ControllerType controllerType, int id)
    {
        string name = base.GetLayoutName(controllerType, id);
        if (!LocalizeLayoutNames) return name;
        return LocalizationManager.GetLocalizedText(name, getSource());
    }

    /// <summary>
    /// Supplies the source argument to every lookup in this class and always returns null.
    /// </summary>
    string getSource()
    {
        return null;
    }
}
