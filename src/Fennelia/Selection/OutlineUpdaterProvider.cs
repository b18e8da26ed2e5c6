namespace Fennelia.Selection
{
    /// <summary>
    /// Holds the selection outline thickness that OutlineUpdater hands to the shaders.
    /// </summary>
    public class OutlineUpdaterProvider : IOutlineUpdaterProvider
    {
        public float OutlineThickness { get; set; } = 1f;
    }
}
