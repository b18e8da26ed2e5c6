// Stand-in for UnityEngine.TouchScreenKeyboard: no on-screen keyboard on this platform.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public enum Status
        {
            Visible,
            Done,
            Canceled,
            LostFocus
        }

        public static bool isSupported => false;
    }
}
