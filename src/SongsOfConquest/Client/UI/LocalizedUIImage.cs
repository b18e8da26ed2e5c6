/*
 * Swaps the image's sprite to match the current language. On enable it subscribes to the
 * localization handler's language-change event and applies the sprite at once, and on disable it
 * unsubscribes. A language with no mapping gets the default sprite.
 */
using System.Collections.Generic;
using System.Linq;
using SongsOfConquest.Common.Localization;
using UnityEngine;

namespace SongsOfConquest.Client.UI
{
    public class LocalizedUIImage : UIImage
    {
        [System.Serializable]
        public class SpriteMapping
        {
            public Sprite LocalizedSprite;
            public LanguageId Language = LanguageId.English;
        }
        
        [SerializeField]
        private List<SpriteMapping> _mappings = new List<SpriteMapping>();

        [SerializeField]
        private Sprite _defaultSprite;
        
        void OnEnable()
        {
            if (GlobalLocalizationVariables.LocalizationHandler != null)
                GlobalLocalizationVariables.LocalizationHandler.OnLanguageChanged += HandleLanguageChanged;

            HandleLanguageChanged();
        }
        
        void OnDisable()
        {
            if (GlobalLocalizationVariables.LocalizationHandler != null)
                GlobalLocalizationVariables.LocalizationHandler.OnLanguageChanged -= HandleLanguageChanged;
        }
        
        private void HandleLanguageChanged()
        {
            if (GlobalLocalizationVariables.LocalizationHandler == null) return;
            
            // Each mapping's LanguageId is cast to int and compared with the current language's
            // Id. With duplicate entries for one language the first in the list wins, and when the
            // handler is absent the sprite is left as it was.
            var map = _mappings.FirstOrDefault(x => 
                (int) x.Language == GlobalLocalizationVariables.LocalizationHandler.CurrentLanguage.Id);
            
            Sprite = map != null ? map.LocalizedSprite : _defaultSprite;
        }
    }
}
