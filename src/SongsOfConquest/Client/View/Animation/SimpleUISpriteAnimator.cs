/*
 * Loops a UI Image through _sprites at _framerate frames per second using InvokeRepeating, started
 * in Awake. _frame starts at -1, so the first call shows sprite 0. At 30, a frame shows every 1/30
 * second.
 */
using SongsOfConquest.Client.View.Sprites;
using UnityEngine;
using UnityEngine.UI;

namespace SongsOfConquest.Client.View.Animation
{
    public class SimpleUISpriteAnimator : MonoBehaviour
    {
        [SerializeField] private Sprite[] _sprites;
        [SerializeField] private float _framerate = 30f;
        
        private int _frame = -1; 
        
        private Image _image;
        private void Awake()
        {
            _image = GetComponent<Image>();
            InvokeRepeating(nameof(NextFrame), 0f, 1f / _framerate);
        }
        
        
        private void NextFrame()
        {
            _frame++;
            if (_frame >= _sprites.Length)
            {
                _frame = 0;
            }
            
            _image.sprite = _sprites[_frame];
        }
    }
}
