/*
 * Serializable pairing of a TwoPanelDoor with a key count that defaults to one.
 */
using System;

[Serializable]
public class ECEnemyWithDocsModal
{
    public TwoPanelDoor doorObject;

    public int keyCount = 1;
}
