/*
 * Implemented by the owner that an InputVector reports each entered vector to.
 */
using UnityEngine;

namespace DalraDor.UnityUI
{
    /// <summary>
    /// InputVectorの親 (入力されたベクトルを受け取る)
    /// </summary>
    public interface IParentInputVector
    {
        void OnValueChanged(InputVector obj, Vector3 value);
    }
}
