/*
 * Holds localization entries by key and converts them into a Google Sheets value range. Each entry
 * becomes one row holding its key, source, order, speaker and description, followed by one column
 * per locale.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LocalizationData
{
    public Dictionary<string, LocalizationEntry> Entries;

    public GoogleSheetsToUnity.ValueRange ConvertToGSTUValueRange(int minEntries)
    {
        // Locale columns come from the entry stored under the literal key "key", which throws
        // KeyNotFoundException if absent; locales that appear only in other entries get no column.
        LocalizationEntry firstEntry = Entries["key"];

        List<string> localeHeaders = new List<string>(firstEntry.Translations.Count);
        foreach(var localeKey in firstEntry.Translations.Keys)
        {
            localeHeaders.Add(localeKey);
        }

        List<List<string>> RowData = new List<List<string>>();

        int currentEntryCount = 0;
        foreach (var entryKey in Entries.Keys)
        {
            ++currentEntryCount;
            LocalizationEntry keyEntry = Entries[entryKey];

            List<string> currRow = new List<string>();
            currRow.Add(keyEntry.Key);
            currRow.Add(keyEntry.Source);
            currRow.Add(keyEntry.Order);
            currRow.Add(keyEntry.Speaker);
            currRow.Add(keyEntry.Description);

            foreach (string localeHeader in localeHeaders)
            {
                // A missing translation becomes an empty cell, so every row keeps the same locale
                // column positions.
                if (keyEntry.Translations.ContainsKey(localeHeader))
                {
                    currRow.Add(keyEntry.Translations[localeHeader]);
                }
                else
                {
                    currRow.Add("");
                }
            }

            RowData.Add(currRow);
        }

        // Pads with blank rows up to minEntries; e.g. 3 entries with minEntries 5 adds 2 rows, and
        // nothing is added when there are already enough.
        if(currentEntryCount < minEntries)
        {
            // The filler holds localeHeaders.Count + 2 empty cells, and the same list instance is
            // added for every padding row, so changing one changes all of them.
            List<string> entryFiller = new List<string>();
            for (int i = 0; i < localeHeaders.Count + 2; ++i)
            {
                entryFiller.Add("");
            }

            for(; currentEntryCount < minEntries; ++currentEntryCount)
            {
                RowData.Add(entryFiller);
            }
        }

        GoogleSheetsToUnity.ValueRange rows = new GoogleSheetsToUnity.ValueRange(RowData);
        return rows;
    }
}
