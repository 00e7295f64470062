// Stand-in for the Unity player: starts the engine on a game folder as the game's scene does (the
// GameObject "DalraDor" with its DalraDorMain component), runs its frames and prints the scene.
//   Player <game folder> [--frames N] [--input FILE] [--save DIR]
// Input file: one event a line, "FRAME key KEYCODE" (down that frame, up the next) or
// "FRAME click X Y" (left button, screen pixels from the top-left). Frames count from 1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace DalraDorPlayer
{
	public static class Program
	{
		public static int Main( string[] args )
		{
			if( args.Length == 0 )
			{
				Console.Error.WriteLine( "usage: Player <game folder> [--frames N] [--input FILE] [--save DIR]" );
				return 2;
			}
			string game = Path.GetFullPath( args[0] );
			int frames = 600;
			string input = null;
			string save = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "DalraDor" );
			for( int i = 1; i + 1 < args.Length; i += 2 )
			{
				switch( args[i] )
				{
				case "--frames": frames = int.Parse( args[i + 1] ); break;
				case "--input": input = args[i + 1]; break;
				case "--save": save = Path.GetFullPath( args[i + 1] ); break;
				default:
					Console.Error.WriteLine( "unknown option " + args[i] );
					return 2;
				}
			}
			if( !Directory.Exists( game ) )
			{
				Console.Error.WriteLine( "no game folder: " + game );
				return 2;
			}
			Run( game, frames, input == null ? new string[0] : System.IO.File.ReadAllLines( input ), save );
			Console.Write( DescribeScene() );
			return 0;
		}

		// Sets the folders, creates the engine and runs the frames with the input events
		public static void Run( string game, int frames, IEnumerable<string> inputLines, string save )
		{
			Application.dataPath = game;
			string streaming = Path.Combine( game, "StreamingAssets" );
			Application.streamingAssetsPath = Directory.Exists( streaming ) ? streaming : game;
			Application.persistentDataPath = save;
			Directory.CreateDirectory( save );

			var events = ParseInput( inputLines );
			new GameObject( "DalraDor" ).AddComponent<DalraDor.DalraDorMain>();
			var release = new List<KeyCode>();
			for( int frame = 1; frame <= frames && !Application.isQuitting; frame++ )
			{
				foreach( var key in release ) Input.SetKey( key, false );
				release.Clear();
				if( events.TryGetValue( frame, out var list ) )
				{
					foreach( var e in list )
					{
						if( e.Key == KeyCode.Mouse0 ) Input.mousePosition = new Vector3( e.X, Screen.height - e.Y, 0 );
						Input.SetKey( e.Key, true );
						release.Add( e.Key );
					}
				}
				Engine.RunFrame();
			}
		}

		struct InputEvent
		{
			public KeyCode Key;
			public float X, Y;
		}

		static Dictionary<int, List<InputEvent>> ParseInput( IEnumerable<string> lines )
		{
			var events = new Dictionary<int, List<InputEvent>>();
			foreach( var raw in lines )
			{
				var parts = raw.Split( new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
				if( parts.Length == 0 || parts[0].StartsWith( "#" ) ) continue;
				int frame = int.Parse( parts[0] );
				var e = new InputEvent();
				if( parts[1] == "key" )
				{
					e.Key = Enum.Parse<KeyCode>( parts[2], true );
				}
				else if( parts[1] == "click" )
				{
					e.Key = KeyCode.Mouse0;
					e.X = float.Parse( parts[2], CultureInfo.InvariantCulture );
					e.Y = float.Parse( parts[3], CultureInfo.InvariantCulture );
				}
				else throw new FormatException( "unknown input event: " + raw );
				if( !events.TryGetValue( frame, out var list ) ) events[frame] = list = new List<InputEvent>();
				list.Add( e );
			}
			return events;
		}

		// Every active GameObject, indented by depth, with its local position and what its components hold
		public static string DescribeScene()
		{
			var sb = new StringBuilder();
			foreach( var go in Engine.Objects )
			{
				if( go.transform.parent == null ) Describe( go, 0, sb );
			}
			return sb.ToString();
		}

		static void Describe( GameObject go, int depth, StringBuilder sb )
		{
			if( !go.activeInHierarchy ) return;
			var p = go.transform.localPosition;
			sb.Append( new string( ' ', depth * 2 ) ).Append( go.name )
				.Append( string.Format( CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z ) );
			foreach( var c in go.GetComponents<Component>() )
			{
				string held = Holds( c );
				if( held != null ) sb.Append( " " ).Append( held );
			}
			sb.Append( '\n' );
			for( int i = 0; i < go.transform.childCount; i++ )
			{
				Describe( go.transform.GetChild( i ).gameObject, depth + 1, sb );
			}
		}

		// The mixer group's volume parameter (of the same name), in decibels
		static string Mixer( UnityEngine.Audio.AudioMixerGroup group )
		{
			if( group == null || !group.audioMixer.GetFloat( group.name, out float db ) ) return "";
			return string.Format( CultureInfo.InvariantCulture, " mixer {0} {1:0.##} dB", group.name, db );
		}

		static string Holds( Component c )
		{
			switch( c )
			{
			case SpriteRenderer sprite when sprite.sprite != null:
				return "[sprite " + sprite.sprite.name + "]";
			case TMPro.TMP_Text text when !string.IsNullOrEmpty( text.text ):
				return "[text \"" + text.text.Replace( "\n", "\\n" ) + "\"]";
			case AudioSource audio when audio.isPlaying && audio.clip != null:
				return string.Format( CultureInfo.InvariantCulture, "[audio {0} volume {1:0.##}{2}]", audio.clip.name, audio.volume, Mixer( audio.outputAudioMixerGroup ) );
			case E7.Introloop.IntroloopPlayer intro when intro.playing != null && intro.playing.audioClip[0] != null:
				return string.Format( CultureInfo.InvariantCulture, "[introloop {0} volume {1:0.##}{2}]", intro.playing.audioClip[0].name, intro.playing.Volume, Mixer( intro.mixerGroup ) );
			case UnityEngine.Video.VideoPlayer video when video.isPlaying:
				return "[video " + video.url + "]";
			default:
				return null;
			}
		}
	}
}
