namespace SongsOfConquest.Client.InputManagement
{
    public enum InputPhase
    {
        Unknown,
        Down,  // the first frame an action is down
        Held,  // all frames an action is held after the first
        Up     // the first frame an event goes up
    }
}
