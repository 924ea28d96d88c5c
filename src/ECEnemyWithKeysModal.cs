/*
 * Serializable pairing of a TwoPanelDoor with a key count that defaults to one.
 */
using System;

[Serializable]
public class ECEnemyWithKeysModal
{
    public TwoPanelDoor doorObject;

    public int keyCount = 1;
}
