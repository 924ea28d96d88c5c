/*
 * Serializable group of LadderStop balconies and a flag marking a large ladder.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ECLadderComponent
{
    public List<LadderStop> balconies;

    public bool largeLadder;
}
