/*
 * One localizable string: its key, source text, order, speaker, description and translations by
 * locale.
 */
using System.Collections.Generic;

[System.Serializable]
public class LocalizationEntry
{
    public string Key;
    public string Source;
    public string Order;
    public string Speaker;
    public string Description;
    public Dictionary<string, string> Translations;
}
