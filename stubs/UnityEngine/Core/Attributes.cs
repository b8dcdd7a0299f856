// Stand-in for Unity's script attributes: UnityEngine.RPC, SerializeField.
using System;

namespace UnityEngine
{
    // Unity 4's network RPC marker (PUN finds the methods by it).
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class RPC : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class SerializeField : Attribute
    {
    }
}
