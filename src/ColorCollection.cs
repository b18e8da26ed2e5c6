using System;
using UnityEngine;

/// <summary>
/// The three colours that Recolor writes into its material.
/// </summary>
[Serializable]
public class ColorCollection
{
    public Color Primary;
    public Color Complementary;
    public Color Dark;
}
