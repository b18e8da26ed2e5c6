/*
 * String names of input-action categories. Each constant's value equals its own identifier, so
 * "Common" maps to "Common".
 */
namespace InputActions
{
    public static class Category
    {
        public const string Common = "Common";
        public const string Adventure = "Adventure";
        public const string Battle = "Battle";
        public const string Camera = "Camera";
        public const string Gamepad = "Gamepad";
        public const string UI = "UI";
        public const string Trailer = "Trailer";
        public const string MapEditor = "MapEditor";
    }
}
