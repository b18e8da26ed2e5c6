using UnityEngine;

/// <summary>
/// A colour collection kept as an asset, so that several Recolor components can share it.
/// </summary>
[CreateAssetMenu(fileName = "ColorCollection", menuName = "Commanders/Color Collection")]
public class ColorCollectionDefinition : ScriptableObject
{
    public ColorCollection Collection = new ColorCollection();
}
