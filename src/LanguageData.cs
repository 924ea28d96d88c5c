/*
 * Converts language data to and from WyrmTale JSON objects: the implicit operator writes Language,
 * Keys and Values fields, the explicit cast reads them back, and Array casts a batch in input
 * order.
 */
using UnityEngine;
using System.Collections.Generic;
using WyrmTale;
using System;

/// <summary>
/// The data for the language saved to JSON
/// </summary>
public class LanguageData
{
    public string Language;
    public string[] KeyList;
    public string[] ValueList;

    public static implicit operator JSON(LanguageData Rhs)
    {
        JSON retVal = new JSON();

        retVal["Language"] = Rhs.Language;
        retVal["Keys"] = Rhs.KeyList;
        retVal["Values"] = Rhs.ValueList;
        return retVal;
    }

    public static explicit operator LanguageData(JSON Rhs)
    {
        LanguageData retVal = new LanguageData();

        // KeyList and ValueList are read independently; LocalizationManager pairs them by index,
        // so both arrays must line up.
        retVal.KeyList = Rhs.ToArray<string>("Keys");
        retVal.ValueList = Rhs.ToArray<string>("Values");
        retVal.Language = Rhs.ToString("Language");

        return retVal;
    }

    public static LanguageData[] Array(JSON[] Rhs)
    {
        List<LanguageData> retVal = new List<LanguageData>();
        for (int iter = 0; iter < Rhs.Length; iter++)
        {
            retVal.Add((LanguageData)Rhs[iter]);
        }

        return retVal.ToArray();
    }
}
