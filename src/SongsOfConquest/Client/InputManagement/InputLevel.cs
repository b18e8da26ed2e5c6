/*
 * Input levels whose declaration order fixes their values, Default 0 through OperatingSystem 14;
 * inserting a member renumbers later ones.
 */
using System;

namespace SongsOfConquest.Client.InputManagement
{
    public enum InputLevel
    {
        Default,
        AdventureMapHUD,
        Chat,
        KingdomHUD,
        Popup,
        PopupUIElement,
        PauseMenu,
        PopupInPopup,
        PopupInPopupUIElement,
        Tutorial,
        GamepadDebug,
        BugReporter,
        BugReporterUIElement,
        Always,
        OperatingSystem
    }
}
