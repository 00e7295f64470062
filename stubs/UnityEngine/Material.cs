// Stand-in for the Unity engine: a material holds its shader, main texture and the colours and floats set
// on it. The tables are replaced on each write, never changed in place, so a copy made by
// Object.Instantiate keeps its own values.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		internal Material()
		{
		}

		public Material( Shader shader )
		{
			this.shader = shader;
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }

		public Color color
		{
			get { return colors.TryGetValue( "_Color", out var value ) ? value : new Color( 0f, 0f, 0f, 0f ); }
			set { SetColor( "_Color", value ); }
		}

		public void SetColor( string name, Color value )
		{
			var copy = new Dictionary<string, Color>( colors );
			copy[name] = value;
			colors = copy;
		}

		public void SetFloat( string name, float value )
		{
			var copy = new Dictionary<string, float>( floats );
			copy[name] = value;
			floats = copy;
		}

		public float GetFloat( string name )
		{
			return floats.TryGetValue( name, out var value ) ? value : 0f;
		}

		public void SetTexture( string name, Texture value )
		{
			var copy = new Dictionary<string, Texture>( textures );
			copy[name] = value;
			textures = copy;
		}
	}
}
