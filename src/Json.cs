/*
 * Deserializes JSON with Newtonsoft.Json so that types implementing Unity's
 * ISerializationCallbackReceiver get OnAfterDeserialize once their fields are filled, as with
 * JsonUtility.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace DalraDor
{
	//	Unity 以外での JSON 読み込み（JsonUtility と同じく読み込み後に OnAfterDeserialize を呼ぶ）
	public static class Json
	{
		class CallbackResolver : DefaultContractResolver
		{
			protected override JsonObjectContract CreateObjectContract( Type objectType )
			{
				var contract = base.CreateObjectContract( objectType );
				if( typeof( ISerializationCallbackReceiver ).IsAssignableFrom( objectType ) )
				{
					// The hook is added to the contract of each such type and runs after the
					// object has been populated.
					contract.OnDeserializedCallbacks.Add( ( o, c ) => ( (ISerializationCallbackReceiver)o ).OnAfterDeserialize() );
				}
				return contract;
			}
		}

		/// <summary>
		/// Replace makes the reader build new lists and objects rather than add to those set by
		/// field initialisers, so default entries are not kept alongside the read ones.
		/// </summary>
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new CallbackResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		//	失敗時は default
		public static T Deserialize<T>( string text )
		{
			try
			{
				return JsonConvert.DeserializeObject<T>( text, settings );
			}
			catch( JsonException )
			{
				// Only JsonException is caught here, and it gives default, which is null for a
				// class.
				return default;
			}
		}
	}
}
