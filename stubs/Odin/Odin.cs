// Stand-in for Odin Inspector/Serializer (Sirenix): a plain MonoBehaviour base and the attributes.
// The engine stand-in copies [OdinSerialize] fields and dictionaries when it instantiates.
using System;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : UnityEngine.MonoBehaviour { }
    public class ShowInInspectorAttribute : Attribute { }
}

namespace Sirenix.Serialization
{
    public class OdinSerializeAttribute : Attribute { }
}
