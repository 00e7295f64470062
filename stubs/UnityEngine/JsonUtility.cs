// Stand-in for the Unity engine: JSON of public and [SerializeField] fields through Newtonsoft.Json, with
// Unity's rules: no properties, [NonSerialized] skipped, defaults kept for absent keys, and
// ISerializationCallbackReceiver called.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers( Type objectType )
			{
				var list = new List<MemberInfo>();
				for( var t = objectType; t != null && t != typeof( object ); t = t.BaseType )
				{
					foreach( var f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
					{
						if( f.IsNotSerialized || f.IsInitOnly ) continue;
						if( f.IsPublic || f.GetCustomAttribute<SerializeField>() != null ) list.Insert( 0, f );
					}
				}
				return list;
			}

			protected override JsonProperty CreateProperty( MemberInfo member, MemberSerialization memberSerialization )
			{
				var property = base.CreateProperty( member, memberSerialization );
				property.Readable = true;
				property.Writable = true;
				return property;
			}

			protected override JsonObjectContract CreateObjectContract( Type objectType )
			{
				var contract = base.CreateObjectContract( objectType );
				if( typeof( ISerializationCallbackReceiver ).IsAssignableFrom( objectType ) )
				{
					contract.OnSerializingCallbacks.Add( ( o, c ) => ( (ISerializationCallbackReceiver)o ).OnBeforeSerialize() );
					contract.OnDeserializedCallbacks.Add( ( o, c ) => ( (ISerializationCallbackReceiver)o ).OnAfterDeserialize() );
				}
				return contract;
			}
		}

		/// <summary>
		/// Null fields are left out of the JSON here; Unity writes a null string as "" and a null
		/// serializable object with default values.
		/// </summary>
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			NullValueHandling = NullValueHandling.Ignore,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			MaxDepth = 64,
		};

		public static string ToJson( object obj )
		{
			return ToJson( obj, false );
		}

		public static string ToJson( object obj, bool prettyPrint )
		{
			return JsonConvert.SerializeObject( obj, prettyPrint ? Formatting.Indented : Formatting.None, settings );
		}

		public static T FromJson<T>( string json )
		{
			return (T)FromJson( json, typeof( T ) );
		}

		public static object FromJson( string json, Type type )
		{
			if( string.IsNullOrEmpty( json ) ) throw new ArgumentException( "JSON parse error: the document is empty." );
			// Newtonsoft also writes dictionary fields and reads top-level arrays, which Unity's
			// JsonUtility skips or rejects.
			return JsonConvert.DeserializeObject( json, type, settings );
		}
	}
}
