/*
 * Volume categories: master, music and sound effects.
 */
namespace Fennelia.Sound
{
    public enum WWiseSoundCategory
    {
        MasterVolume,
        MusicVolume,
        SFXVolume
    }
}
