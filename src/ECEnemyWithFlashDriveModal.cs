/*
 * Serializable pairing of a SecurityRoom with a key count that defaults to one.
 */
using System;

[Serializable]
public class ECEnemyWithFlashDriveModal
{
    public SecurityRoom roomObject;

    public int keyCount = 1;
}
