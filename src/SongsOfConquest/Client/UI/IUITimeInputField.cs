/*
 * A time entry field split into minutes and seconds, with a slider set up from an increment and a
 * maximum, both taken in seconds. OnInputFieldChanged passes the field itself.
 */
#region

using System;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUITimeInputField : IUIText, IUISelectableHolder
    {
        int MinutesValue { get; set; }
        int SecondsValue { get; set; }
        void SetSliderValues(int incrementSeconds, int maxSeconds);
        Action<IUITimeInputField> OnInputFieldChanged { get; set; }
        bool Interactable { get; set; }
        
    }
}
