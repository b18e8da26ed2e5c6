/*
 * Exposes the outline thickness to whatever draws outlines.
 */
namespace Fennelia.Selection
{
    public interface IOutlineUpdaterProvider
    {
        float OutlineThickness { get; }
    }
}
