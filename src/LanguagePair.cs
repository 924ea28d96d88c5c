/*
 * Serializable holder pairing one key string with one value string.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LanguagePair
{
    public string Key;
    public string Value;
}
