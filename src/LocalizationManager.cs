/*
 * Keeps one process-wide string table for the current language and notifies registered
 * ILocalizable components when it changes. A load reads a JSON text asset into LanguageData, fills
 * the dictionary key by key, then calls Refresh on every listener; GetText serves lookups from
 * that table. The system-language path picks a language name from the Android locale or the saved
 * user setting before loading.
 */
using UnityEngine;

using System.Collections.Generic;

using WyrmTale;

using System;

public class LocalizationManager
{
    private static LocalizationManager m_Instance;

    /// <summary>
    /// Maps keys to localized text for the current language only; emptied at the start of every
    /// load.
    /// </summary>
    Dictionary<string, string> m_LanguagePack;

    /// <summary>
    /// Starts as "None" so the first load of any other name proceeds.
    /// </summary>
    string m_eCurrentLanguage;

    List<ILocalizable> m_pszListeners;

    private LocalizationManager()
    {
        m_LanguagePack = new Dictionary<string, string>();

        m_eCurrentLanguage = "None";

        m_pszListeners = new List<ILocalizable>();
    }

    public static LocalizationManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new LocalizationManager();
            }
            return m_Instance;
        }
    }

    public void LoadLanguage(string newLanguage)
    {
        // Reloading the language already current does nothing, so listeners do not refresh.
        if (m_eCurrentLanguage != newLanguage)
        {
            m_LanguagePack.Clear();

            TextAsset asset = Resources.Load<TextAsset>(GameConstants.LOCALIZATION_REFINED_FILES_PATH + "/" + newLanguage);
			LanguageData data = new LanguageData();

            WyrmTale.JSON localizationData = new WyrmTale.JSON();
            localizationData.serialized = asset.text;
            data = (LanguageData)localizationData;

            for (int iter = 0; iter < data.KeyList.Length; iter++)
            {
                // For duplicate keys the first value wins; ValueList needs at least as many
                // entries as KeyList.
                if (!m_LanguagePack.ContainsKey(data.KeyList[iter]))
                {
                    m_LanguagePack.Add(data.KeyList[iter], data.ValueList[iter]);
                }
            }

            foreach (ILocalizable listener in m_pszListeners)
            {
                listener.Refresh();
            }

            m_eCurrentLanguage = newLanguage;
        }
    }

    /// <summary>
    /// Same as LoadLanguage but parses the given asset instead of loading one from Resources;
    /// newLanguageVal only names it for the same-language check and GetCurrentLanguage.
    /// </summary>
    public void LoadLanguageUsingAsset(TextAsset newLanguageAsset, string newLanguageVal)
    {
        if (m_eCurrentLanguage != newLanguageVal)
        {
            m_LanguagePack.Clear();

				TextAsset asset = newLanguageAsset;

            LanguageData data = new LanguageData();

            WyrmTale.JSON localizationData = new WyrmTale.JSON();
            localizationData.serialized = asset.text;
            data = (LanguageData)localizationData;

            for (int iter = 0; iter < data.KeyList.Length; iter++)
            {
                if (!m_LanguagePack.ContainsKey(data.KeyList[iter]))
                {
                    m_LanguagePack.Add(data.KeyList[iter], data.ValueList[iter]);
                }
            }

            foreach (ILocalizable listener in m_pszListeners)
            {
                listener.Refresh();
            }

            m_eCurrentLanguage = newLanguageVal;
        }
    }

    public static string GetAndroidLanguage()
    {
        string language = string.Empty;
        string country = string.Empty;
        string lan_cont = string.Empty;

        using (var localeClass = new AndroidJavaClass("java.util.Locale"))
        {
            using (var androidLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault"))
            {
                lan_cont = androidLocale.Call<string>("getLanguage").ToString().ToLower();
                country = androidLocale.Call<string>("getCountry").ToString().ToLower();
                // Produces lowercase "language_country", e.g. "es_mx"; any entry of the list below
                // collapses to "es_lam", anything else is returned as built.
                language = lan_cont + "_" + country;
            }
        }
        string[] langList = {"es_sr","es_it","es_ni","es_sv","es_mx","es_pa","es_pe","es_ag","es_ve","es_uy","es_py","es_ar",
            "es_bs","es_bb","es_bz","es_bo","es_ky","es_cl","es_co","es_cr","es_dm","es_do","es_ec","es_gf","es_gd","es_gt","es_gy","es_hn" };
        foreach (string lang in langList)
        {
            if (language.Equals(lang))
            {
                language = "es_lam";
                break;
            }
        }

        return language.ToLower();
    }

    public void LoadUsingSystemLanguage()
    {
        string language = GameConstants.ENGLISH;
        language = LocalizationManager.GetAndroidLanguage();
        // "es_lam" and "es_es" become hyphenated names; every other code keeps its first two
        // characters, e.g. "fr_fr" gives "fr", which needs at least two characters.
        if (language == "es_lam")
        {
            language = "es-lam";
        }
        else if (language == "es_es")
        {
            language = "es-es";
        }
        else
        {
            language = language.Substring(0, 2).ToLower();
        }

        // When LANGUAGE_SWITCH is set, the saved user language replaces the detected one.
        if (GameConstants.LANGUAGE_SWITCH)
        {
            language = UserInfo.LoadFromFile().currentLanguage;
        }
        Debug.Log("<>><><><><><><><><>" + language + "<><><><><>>><><>><><><><>");

        // Both the "en" case and the default load GameConstants.ENGLISH.
        switch (language.ToLower())
        {
            			case "en":
            LoadLanguage (GameConstants.ENGLISH);
            break;

        default:
			LoadLanguage (GameConstants.ENGLISH);
            break;
				
        }
    }

    public string GetText(string key)
    {
        string value;
        // Found values are returned uppercased; a missing key is logged and yields the literal
        // "-Null-", which callers then display or use as a path.
        if (m_LanguagePack.TryGetValue(key, out value))
        {
            return value.ToUpper();
        }

        Debug.Log("*****LOCALIZATION KEY NOT FOUND ******");

        Debug.Log("Key :" + key);

        Debug.Log("*****LOCALIZATION KEY NOT FOUND ******");

        value = "-Null-";
        return value;
    }

    public string GetCurrentLanguage()
    {
        return m_eCurrentLanguage;
    }

    public void Subscribe(ILocalizable listener)
    {
        if (!m_pszListeners.Contains(listener))
            m_pszListeners.Add(listener);
    }

    public void UnSubscribe(ILocalizable listener)
    {
        if (m_pszListeners.Contains(listener))
        {
            // Removes the first reference-equal entry; Subscribe's duplicate check keeps at most
            // one.
            int index = m_pszListeners.FindIndex(pListener => pListener == listener);
            m_pszListeners.RemoveAt(index);
        }
    }
}
