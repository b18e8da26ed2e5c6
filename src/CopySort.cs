/*
 * On Start, sets this object's sprite sorting order to another renderer's order plus a fixed
 * offset.
 */
using UnityEngine;

public class CopySort : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _toCopyFrom;

    [SerializeField]
    private int _offset;

    private void Start()
    {
        GetComponent<SpriteRenderer>().sortingOrder = _toCopyFrom.sortingOrder + _offset;
    }
}
