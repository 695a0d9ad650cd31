/*
 * Collects strings that still need localization. AddUnique scans the list and appends an entry
 * only when no stored entry has the same Key; Strings must be non-null before it is called.
 */
using System.Collections.Generic;

[System.Serializable]
public class UnlocalizedStrings
{
    public List<UnlocalizedStringEntry> Strings;

    public void AddUnique(UnlocalizedStringEntry entry)
    {
        for(int i = 0; i < Strings.Count; ++i)
        {
            // Matching is on Key alone, so an entry whose Source, Order or Speaker differ from the
            // stored one is dropped.
            if(Strings[i].Key == entry.Key)
            {
                return;
            }
        }

        Strings.Add(entry);
    }
}

[System.Serializable]
public class UnlocalizedStringEntry
{
    public string Key;
    public string Source;
    public string Order;
    public string Speaker;
}
