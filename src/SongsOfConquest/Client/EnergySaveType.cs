/*
 * Energy-saving modes; Off is 0 and Low is 4.
 */
namespace SongsOfConquest.Client
{
    public enum EnergySaveType
    {
        Off,
        On,
        Aggressive,
        SaveOnBattle,
        Low
    }
}
