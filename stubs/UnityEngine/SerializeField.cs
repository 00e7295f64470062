// Stand-in for the Unity engine: serialization attributes and callbacks that JsonUtility honours.
using System;

namespace UnityEngine
{
	[AttributeUsage( AttributeTargets.Field )]
	public sealed class SerializeField : Attribute
	{
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}
