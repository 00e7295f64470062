// Stand-in for the Unity engine: a shader is only a name; Find hands back one shader per name.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		internal Shader()
		{
		}

		public static Shader Find( string name )
		{
			if( name == null ) return null;
			if( !found.TryGetValue( name, out var shader ) || shader == null )
			{
				shader = new Shader();
				shader.name = name;
				found[name] = shader;
			}
			return shader;
		}
	}
}
