using UnityEngine;

namespace SongsOfConquest.Client.InputManagement.Icons
{
    public interface IInputIconSettings
    {
        /// <summary>
        /// The sprite which represents the given control.
        /// </summary>
        Sprite GetSprite(string controlName, GamepadType gamepadType);
        
        /// <summary>
        /// The name of the sprite which represents the given control.
        /// </summary>
        string GetSpriteName(string controlName, GamepadType gamepadType);

        /// <summary>
        /// The sprite which represents the given mouse button.
        /// </summary>
        Sprite GetSprite(MouseButton mouseButton);

        /// <summary>
        /// The name of the sprite which represents the given gamepad control.
        /// </summary>
        string GetSpriteName(GamepadControl gamepadControl, GamepadType gamepadType);
    }
}
