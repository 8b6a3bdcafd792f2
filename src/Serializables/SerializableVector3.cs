using System;
using UnityEngine;

namespace SyvaNix.SomethingIO.Serializables
{
    /// <summary>
    /// A vector kept as three plain fields, so it serializes anywhere.
    /// </summary>
    [Serializable]
    public struct SerializableVector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }
    }
}
