// Stand-in for UnityEngine.InputSystem.LowLevel.InputEventPtr: which device an input event came from, and when.
namespace UnityEngine.InputSystem.LowLevel
{
    public readonly struct InputEventPtr
    {
        internal InputEventPtr(int deviceId, double time)
        {
            this.deviceId = deviceId;
            this.time = time;
        }

        public bool valid => deviceId != 0;
        public int deviceId { get; }
        public double time { get; }

        public override string ToString() => valid ? $"event from device {deviceId} at {time}" : "null";
    }
}
