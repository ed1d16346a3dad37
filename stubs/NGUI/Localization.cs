// Stand-in for NGUI's Localization: a key table read from a CSV text asset (first line "KEY,<language
// names>", then one key per line), by default Resources/Localization.txt through Resources.Load.
// Get answers the text of the chosen language, or the key itself when the key is unknown; as NGUI does
// in the editor, an unknown key is logged as a warning (once a key).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    private static Dictionary<string, string[]> mDictionary;
    private static string[] mLanguages = new string[0];
    private static string mLanguage;
    private static int mIndex;
    private static HashSet<string> mMissing = new HashSet<string>();

    public static string language
    {
        get
        {
            Load();
            return mLanguage;
        }
        set
        {
            // Setting a language keeps it only in memory and sends no notice. NGUI saves it in
            // PlayerPrefs under "Language" and broadcasts OnLocalize so labels refresh; here a
            // UILocalize label keeps the text it took at Start.
            mLanguage = value;
            SelectLanguage();
        }
    }

    public static bool LoadCSV(TextAsset asset)
    {
        return asset != null && LoadCSV(asset.text);
    }

    public static bool LoadCSV(string text)
    {
        if (text == null)
        {
            return false;
        }
        List<List<string>> rows = ParseCsv(text);
        if (rows.Count == 0 || rows[0].Count < 2)
        {
            return false;
        }
        mLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
        mDictionary = new Dictionary<string, string[]>();
        for (int i = 1; i < rows.Count; i++)
        {
            List<string> row = rows[i];
            if (row.Count == 0 || string.IsNullOrEmpty(row[0]))
            {
                continue;
            }
            string[] values = new string[mLanguages.Length];
            for (int j = 0; j < values.Length; j++)
            {
                values[j] = j + 1 < row.Count ? row[j + 1].Replace("\\n", "\n") : "";
            }
            mDictionary[row[0]] = values;
        }
        SelectLanguage();
        return true;
    }

    public static string Get(string key)
    {
        Load();
        string[] values;
        if (key != null && mDictionary.TryGetValue(key, out values) && mIndex < values.Length)
        {
            return values[mIndex];
        }
        if (!string.IsNullOrEmpty(key) && mMissing.Add(key))
        {
            Debug.LogWarning("Localization key not found: '" + key + "' for language " + mLanguage);
        }
        return key;
    }

    private static void Load()
    {
        if (mDictionary == null)
        {
            mDictionary = new Dictionary<string, string[]>();
            LoadCSV(Resources.Load("Localization") as TextAsset);
        }
    }

    // The chosen language's column, or the first one when the table has no such language.
    private static void SelectLanguage()
    {
        mIndex = 0;
        for (int i = 0; i < mLanguages.Length; i++)
        {
            if (string.Equals(mLanguages[i], mLanguage, StringComparison.OrdinalIgnoreCase))
            {
                mIndex = i;
                return;
            }
        }
        if (mLanguages.Length > 0 && string.IsNullOrEmpty(mLanguage))
        {
            mLanguage = mLanguages[0];
        }
    }

    private static List<List<string>> ParseCsv(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = false;
                }
                else
                {
                    field.Append(c);
                }
            }
            else if (c == '"' && field.Length == 0)
            {
                quoted = true;
            }
            else if (c == ',')
            {
                row.Add(field.ToString());
                field.Length = 0;
            }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                {
                    i++;
                }
                row.Add(field.ToString());
                field.Length = 0;
                rows.Add(row);
                row = new List<string>();
            }
            else
            {
                field.Append(c);
            }
        }
        if (field.Length > 0 || row.Count > 0)
        {
            row.Add(field.ToString());
            rows.Add(row);
        }
        return rows;
    }
}
