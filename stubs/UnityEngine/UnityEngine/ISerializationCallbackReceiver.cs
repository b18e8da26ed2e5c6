// Stand-in for UnityEngine.ISerializationCallbackReceiver: hooks around JsonUtility's reads and writes.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
