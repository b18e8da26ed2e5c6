namespace Fennelia.Grid
{
    public enum TranslatorType
    {
        Standard
    }

    /// <summary>
    /// Converts between grid coordinates and world positions.
    /// </summary>
    public class Translator
    {
        public TranslatorType type;

        /// <summary>
        /// The world height of one elevation level.
        /// </summary>
        public float elevationStep => 1f;
    }
}
