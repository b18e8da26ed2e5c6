using System;

namespace Fennelia.Utilities
{
    /// <summary>
    /// A range such as a damage span, shown as "min-max".
    /// </summary>
    [Serializable]
    public struct MinMax
    {
        public float min;
        public float max;

        public MinMax(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public override string ToString()
        {
            return $"{min}-{max}";
        }
    }
}
