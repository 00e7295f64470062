/*
 * A time paired with a vector, saved either through protobuf-net tags or through SerializeBuffer,
 * alone or as an array preceded by its length.
 */
using System.Linq;
using DalraDor.File;
using ProtoBuf;
using UnityEngine;

namespace DalraDor.Motion
{
    [ProtoContract]
    public struct ParamQuake
    {
        [ProtoMember(1)] public float time;
        [ProtoMember(2)] public Vector3 vec;

        /// <summary>
        /// Writes time, then vec as an array; Deserialize reads them in the same order.
        /// </summary>
        public void Serialize(SerializeBuffer buffer)
        {
            buffer.Write(time);
            buffer.Write(vec.ToArray());
        }

        public void Deserialize(SerializeBuffer buffer)
        {
            time = buffer.Read<float>();
            vec = new Vector3().FromArray(buffer.Read<float[]>());
        }

        public static void SerializeArray(SerializeBuffer buffer, ParamQuake[] array)
        {
            var count = array.Count();
            buffer.Write(count);
            foreach (var p in array)
                p.Serialize(buffer);
        }

        /// <summary>
        /// Reads the count written by SerializeArray. Calling Deserialize on ret[i] fills the array
        /// slot itself, which a copied struct would not do. A count of zero gives an empty array.
        /// </summary>
        public static ParamQuake[] DeserializeArray(SerializeBuffer buffer)
        {
            var count = buffer.Read<int>();
            var ret = new ParamQuake[count];
            for (var i = 0; i < count; i++)
                ret[i].Deserialize(buffer);

            return ret;
        }
    }
}
