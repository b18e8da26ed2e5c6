/*
 * Maps mouse buttons and gamepad control names to sprites configured on a ScriptableObject asset,
 * with one icon table per gamepad family. A gamepad lookup first picks the family table from the
 * GamepadType, then asks that table for the entry whose Name matches the control name. The Xbox
 * and Switch tables can return variant entries for particular pad types before falling back to the
 * shared list. Each table's list is built in its constructor from a fixed set of default control
 * names plus any family-specific extras, with sprites left to be assigned on the asset. Unlisted
 * enum values throw ArgumentOutOfRangeException, while an unmatched control name yields an empty
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SongsOfConquest.Client.InputManagement.Icons
{
    public class InputIconSettings : ScriptableObject, IInputIconSettings
    {
        [SerializeField] private XboxIcons _xboxIcons = new XboxIcons();
        [SerializeField] private PlayStationIcons _playStationIcons = new PlayStationIcons();
        [SerializeField] private SwitchIcons _switchIcons = new SwitchIcons();
        [SerializeField] private SteamDeckIcons _steamDeckIcons = new SteamDeckIcons();
        
        [SerializeField] private Sprite _leftMouseButton;
        [SerializeField] private Sprite _rightMouseButton;
        [SerializeField] private Sprite _middleMouseButton;

        /// <summary>
        /// Throws for any MouseButton other than Left, Right or Middle; a button with no sprite
        /// assigned returns null.
        /// </summary>
        public Sprite GetSprite(MouseButton mouseButton)
        {
            return mouseButton switch
            {
                MouseButton.Left => _leftMouseButton,
                MouseButton.Right => _rightMouseButton,
                MouseButton.Middle => _middleMouseButton,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// An unmatched control name returns the default struct, so the result is a null sprite
        /// rather than an exception.
        /// </summary>
        public Sprite GetSprite(string controlName, GamepadType gamepadType)
        {
            return GetIcon(controlName, gamepadType).Sprite;
        }

        public string GetSpriteName(string controlName, GamepadType gamepadType)
        {
            return GetIcon(controlName, gamepadType).SpriteName;
        }

        public string GetSpriteName(GamepadControl gamepadControl, GamepadType gamepadType)
        {
            // Only LeftStick, RightStick and Dpad have names; any other GamepadControl throws
            // before a table is searched.
            var controlName = GamepadControlToName(gamepadControl);
            return GetIcon(controlName, gamepadType).SpriteName;
        }

        private InputIcon GetIcon(string controlName, GamepadType gamepadType)
        {
            // Xbox360 and XboxOne share one table, as do both Switch types; the pad type is still
            // passed on so the table can choose a variant entry.
            GamepadIcons root = gamepadType switch
            {
                GamepadType.Xbox360 => _xboxIcons,
                GamepadType.XboxOne => _xboxIcons,
                GamepadType.SteamDeck => _steamDeckIcons,
                GamepadType.SwitchProController => _switchIcons,
                GamepadType.SwitchNPad => _switchIcons,
                GamepadType.PlayStation => _playStationIcons,
                _ => throw new ArgumentOutOfRangeException(nameof(gamepadType), gamepadType, null)
            };
            
            return root.GetInputIcon(controlName, gamepadType);
        }
        
        private string GamepadControlToName(GamepadControl gamepadControl)
        {
            return gamepadControl switch
            {
                GamepadControl.LeftStick => "leftStick",
                GamepadControl.RightStick => "rightStick",
                GamepadControl.Dpad => "dpad",

                _ => throw new ArgumentOutOfRangeException(nameof(gamepadControl), gamepadControl, null)
            };
        }

        /// <summary>
        /// Pairs a control name with its sprite; SpriteName reads the sprite's name lazily and
        /// caches it.
        /// </summary>
        [Serializable]
        private struct InputIcon
        {
            public string Name;
            public Sprite Sprite;

            /// <summary>
            /// Marked NonSerialized so the cached name is never written into the asset.
            /// </summary>
            [NonSerialized] private string _spriteName;
            public string SpriteName
            {
                get
                {
                    // The cache fills only once a sprite exists; while Sprite is null the getter
                    // returns null and tries again on the next read. Lookups return the struct by
                    // value, so each returned copy fills its own cache.
                    if (_spriteName == null && Sprite != null)
                    {
                        _spriteName = Sprite.name;
                    }

                    return _spriteName;
                }
            }
        }
        
        /// <summary>
        /// Base table holding the serialized icon list for one gamepad family; its constructor
        /// fixes which control names get a slot.
        /// </summary>
        [Serializable]
        private abstract class GamepadIcons
        {
            [SerializeField] private InputIcon[] _icons;
            public GamepadIcons(IEnumerable<string> extraNames)
            {
                // With null extras the list is just the default names; otherwise extras follow
                // them. For example, SwitchIcons gets the 27 defaults and then leftSL, leftSR,
                // rightSL and rightSR, for 31 entries.
                if (extraNames == null)
                {
                    extraNames = s_defaultControlNames;
                }
                else
                {
                    extraNames = s_defaultControlNames.Concat(extraNames);
                }

                // Each entry starts with only a name and a null sprite; the sprites are assigned
                // on the asset.
                _icons = extraNames.Select(name => new InputIcon { Name = name }).ToArray();
            }

            /// <summary>
            /// Linear search that returns the first entry whose Name equals controlName exactly; no
            /// match returns default, an entry whose Name and Sprite are both null.
            /// </summary>
            public virtual InputIcon GetInputIcon(string controlName, GamepadType gamepadType)
            {
                foreach (var icon in _icons)
                {
                    if (icon.Name == controlName)
                    {
                        return icon;
                    }
                }

                return default;
            }
            
            /// <summary>
            /// Names every family table gets a slot for, in this order, ahead of any extras.
            /// </summary>
            private static readonly string[] s_defaultControlNames =
            {
                "dpad",
                "dpad/left",
                "dpad/right",
                "dpad/up",
                "dpad/down",
                
                "buttonSouth",
                "buttonWest",
                "buttonNorth",
                "buttonEast",
                
                "leftStickPress",
                "rightStickPress",
                
                "leftShoulder",
                "rightShoulder",
                
                "start",
                "select",

                "leftStick",
                "leftStick/left",
                "leftStick/right",
                "leftStick/up",
                "leftStick/down",
                "rightStick",
                "rightStick/left",
                "rightStick/right",
                "rightStick/up",
                "rightStick/down",
                
                "leftTrigger",
                "rightTrigger",
            };
        }
        
        [Serializable]
        private class SwitchIcons : GamepadIcons
        {
            /// <summary>
            /// Separate dpad entries used only for SwitchNPad, so that pad type can show other dpad
            /// sprites while sharing the rest of the Switch table.
            /// </summary>
            public InputIcon NPadDpad = new InputIcon { Name = "dpad" };
            public InputIcon NPadDpadLeft = new InputIcon { Name = "dpad/left" };
            public InputIcon NPadDpadRight = new InputIcon { Name = "dpad/right" };
            public InputIcon NPadDpadUp = new InputIcon { Name = "dpad/up" };
            public InputIcon NPadDpadDown = new InputIcon { Name = "dpad/down" };

            public SwitchIcons() : base(s_extraControlNames)
            {
            }

            public override InputIcon GetInputIcon(string controlName, GamepadType gamepadType)
            {
                // For SwitchNPad, a dpad name such as "dpad/up" returns NPadDpadUp; any other
                // name, or any other pad type, falls through to the shared list.
                if (gamepadType == GamepadType.SwitchNPad)
                {
                    if (controlName == NPadDpad.Name)
                    {
                        return NPadDpad;
                    }
                
                    if (controlName == NPadDpadLeft.Name)
                    {
                        return NPadDpadLeft;
                    }
                
                    if (controlName == NPadDpadRight.Name)
                    {
                        return NPadDpadRight;
                    }
                
                    if (controlName == NPadDpadUp.Name)
                    {
                        return NPadDpadUp;
                    }
                
                    if (controlName == NPadDpadDown.Name)
                    {
                        return NPadDpadDown;
                    }
                }

                return base.GetInputIcon(controlName, gamepadType);
            }
            
            private static readonly string[] s_extraControlNames =
            {
                "leftSL",
                "leftSR",
                "rightSL",
                "rightSR",
            };
        }

        [Serializable]
        private class XboxIcons : GamepadIcons
        {
            /// <summary>
            /// View and Menu entries replace "select" and "start" for XboxOne and SteamDeck pads;
            /// Xbox360 keeps the shared list's entries.
            /// </summary>
            public InputIcon XboxOneView = new InputIcon { Name = "select" };
            public InputIcon XboxOneMenu = new InputIcon { Name = "start" };
            
            public XboxIcons() : base(null)
            {
            }

            public override InputIcon GetInputIcon(string controlName, GamepadType gamepadType)
            {
                if (gamepadType == GamepadType.XboxOne || gamepadType == GamepadType.SteamDeck)
                {
                    if (controlName == XboxOneView.Name)
                    {
                        return XboxOneView;
                    }
                
                    if (controlName == XboxOneMenu.Name)
                    {
                        return XboxOneMenu;
                    }
                }
                
                return base.GetInputIcon(controlName, gamepadType);
            }
        }

        /// <summary>
        /// The PlayStation and Steam Deck tables use only the default names and the base lookup.
        /// </summary>
        [Serializable]
        private class PlayStationIcons : GamepadIcons
        {
            public PlayStationIcons() : base(null)
            {
            }
        }
        
        [Serializable]
        private class SteamDeckIcons : GamepadIcons
        {
            public SteamDeckIcons() : base(null)
            {
            }
        }
    }
}
