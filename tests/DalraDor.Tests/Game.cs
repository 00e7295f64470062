using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DalraDorPlayer;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace DalraDor.Tests
{
	// The engine's singletons live for the whole test run: it is started once on sample/, as the
	// Player does, and variants of the game run as separate Player processes.
	public static class Game
	{
		public static readonly string Sample = FindSample();
		public static readonly string SaveFolder = Path.Combine( Path.GetTempPath(), "dalrador-tests-" + Guid.NewGuid().ToString( "N" ) );
		static bool started;

		static string FindSample()
		{
			var dir = AppContext.BaseDirectory;
			while( !Directory.Exists( Path.Combine( dir, "sample" ) ) ) dir = Path.GetDirectoryName( dir );
			return Path.Combine( dir, "sample" );
		}

		// Starts the engine on sample/ (once) and runs the given frames
		public static void Run( int frames, params string[] input )
		{
			if( !started )
			{
				started = true;
				Program.Run( Sample, frames, input, SaveFolder );
			}
			else
			{
				for( int i = 0; i < frames; i++ ) UnityEngine.Engine.RunFrame();
			}
		}

		// Runs the Player in its own process; gives its exit code and output
		public static (int code, string output) Player( string game, int frames, string save, params string[] input )
		{
			string inputFile = Path.GetTempFileName();
			System.IO.File.WriteAllLines( inputFile, input );
			var info = new ProcessStartInfo( "dotnet" )
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			info.ArgumentList.Add( Path.Combine( AppContext.BaseDirectory, "Player.dll" ) );
			foreach( var a in new[] { game, "--frames", frames.ToString(), "--input", inputFile, "--save", save } ) info.ArgumentList.Add( a );
			using var process = Process.Start( info );
			string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
			process.WaitForExit();
			return (process.ExitCode, output);
		}

		// A copy of sample/ in a new temporary folder, less the named files
		public static string CopySample( params string[] without )
		{
			string target = Path.Combine( Path.GetTempPath(), "dalrador-game-" + Guid.NewGuid().ToString( "N" ) );
			foreach( var file in Directory.GetFiles( Sample, "*", SearchOption.AllDirectories ) )
			{
				string relative = Path.GetRelativePath( Sample, file ).Replace( '\\', '/' );
				if( without.Contains( relative ) ) continue;
				string to = Path.Combine( target, relative );
				Directory.CreateDirectory( Path.GetDirectoryName( to ) );
				System.IO.File.Copy( file, to );
			}
			return target;
		}

		// A copy of sample/ whose scene/start.txt is the given script
		public static string CopySampleWithScene( string start )
		{
			string game = CopySample();
			System.IO.File.WriteAllText( Path.Combine( game, "scene", "start.txt" ), start );
			return game;
		}

		// Replaces text in a file of a game copy
		public static void Edit( string game, string file, string from, string to )
		{
			string path = Path.Combine( game, file );
			System.IO.File.WriteAllText( path, System.IO.File.ReadAllText( path ).Replace( from, to ) );
		}
	}
}
