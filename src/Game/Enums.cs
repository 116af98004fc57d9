/*
 * Enumerations shared by the game; the eLevel_Type names match the NormalLevel and BossLevel
 * classes.
 */
namespace Game
{
    public enum eBlock_Type
    {
        Block, Cherry
    }

    public enum eLevel_Type
    {
        NormalLevel, BossLevel
    }

    public enum eLevelStatus
    {
        none, win, lose, levelLock
    }

    public enum eLayer
    {
        /// <summary>
        /// Unity layer 8; Ex.toBit turns it into the mask 256.
        /// </summary>
        cake = 8
    }

    public enum eCamFxType
    {
        mist, cakeSmall_explode, cake_explode, spd_line, spd_line_fail, randAward, award_explode
    }
}
