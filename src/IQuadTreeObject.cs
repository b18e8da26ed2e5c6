/*
 * Anything storable in a quad tree by its 2D position.
 */
using UnityEngine;

public interface IQuadTreeObject
{
    Vector2 GetPosition();
}
