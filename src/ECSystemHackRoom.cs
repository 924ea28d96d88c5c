/*
 * Serializable wrapper holding a single SecurityRoom reference.
 */
using System;

[Serializable]
public class ECSystemHackRoom
{
    public SecurityRoom hackRoom;
}
