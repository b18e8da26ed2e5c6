/*
 * Overlay filters for the level editor map; None is 0.
 */
namespace SongsOfConquest
{
    public enum LevelEditorMapFilter
    {
        None,
        Height,
        Grid,
        TraversableTerrain,
        OutOfBounds
    }
}
