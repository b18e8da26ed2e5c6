/*
 * On Awake, assigns the sprite returned by the Random extension on the list, falling back to this
 * object's SpriteRenderer when none is set.
 */
using System.Collections.Generic;
using SongsOfConquest;
using UnityEngine;

public class RandomSpriteSetter : MonoBehaviour
{
    private void Awake()
    {
        if (_sprite == null)
        {
            _sprite = GetComponent<SpriteRenderer>();
        }

        _sprite.sprite = _sprites.Random();
    }

    [SerializeField]
    private List<Sprite> _sprites = new List<Sprite>();
    [SerializeField]
    private SpriteRenderer _sprite; 
}
