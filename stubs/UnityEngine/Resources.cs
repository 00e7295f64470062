// Stand-in for the Unity engine: Resources.Load hands back a plain asset of the asked type named by its
// path (materials, shaders, the audio mixer); game data never comes from here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static T Load<T>( string path ) where T : Object
		{
			return Load( path, typeof( T ) ) as T;
		}

		// The untyped form serves what the project keeps under that path: shaders under Materials/Shader, materials under Materials
		public static Object Load( string path )
		{
			if( path.StartsWith( "Materials/Shader/" ) ) return Load( path, typeof( Shader ) );
			if( path.StartsWith( "Materials/" ) ) return Load( path, typeof( Material ) );
			return null;
		}

		public static Object Load( string path, Type type )
		{
			string key = type.FullName + ":" + path;
			if( !loaded.TryGetValue( key, out var asset ) || asset == null )
			{
				asset = (Object)Activator.CreateInstance( type, true );
				asset.name = path.Substring( path.LastIndexOf( '/' ) + 1 );
				loaded[key] = asset;
			}
			return asset;
		}
	}
}
