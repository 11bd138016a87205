// Stand-in for Unity's ISerializationCallbackReceiver: the hooks a type implements around (de)serialisation.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
