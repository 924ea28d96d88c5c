/*
 * Holds the loaded level type; setting LevelType stores the value and then passes it to
 * SetLevelType, whose four listed cases each break without further action.
 */
using UnityEngine;

public class LevelStates
{

    LOADED_LEVEL_TYPE type;

    public LOADED_LEVEL_TYPE LevelType
    {
        set
        {
            type = value;
            SetLevelType(type);
        }
        get
        {
            return type;
        }
    }

    void SetLevelType(LOADED_LEVEL_TYPE type)
    {
        // Other enum values simply skip the switch.
        switch (type)
        {

            case LOADED_LEVEL_TYPE.PVP:
                break;
            case LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST:
                break;
            case LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL:
                break;
            case LOADED_LEVEL_TYPE.CAMPAIGN_BASEBUILDER_LEVEL:
                break;
        }
    }
}
