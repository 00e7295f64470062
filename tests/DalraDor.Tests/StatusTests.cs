/*
 * Tests the status layer: a relative status moving a linked plane through frame-stepped motions,
 * Now/Old change tracking in a visual status set, a keyed manager that names and replaces items,
 * and nested save buffers.
 */
using System;
using DalraDor.Controller;
using DalraDor.File;
using DalraDor.Status;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	public class StatusTests
	{
		[Fact]
		public void RelativeStatusMovesWhatIsLinkedToItEachFrame()
		{
			var controller = RelativeStatusController.Instance;
			// The controller addresses the relative status by the same key string that the manager
			// gives for index 0.
			var manager = KeyManager<RelativeStatusManager, RelativeStatus>.Instance;
			string key = manager.GetKeyString( 0 );
			controller.CommandCreate( key );
			var plane = new PlaneVisualStatusSet();
			plane.Now.Position = new Vector3( 10, 0, 0 );
			manager[key].Link( plane );

			// The plane's own (10,0,0) plus the offset (100,50,0) gives the expected (110,50,0).
			controller.InsertDefaultParam( key, new Vector3( 100, 50, 0 ) );
			controller.CommandMotion( key, "mrot 30 0 0 157" );
			Game.Run( 16 );
			Assert.Equal( "(110.0, 50.0, 0.0)", plane.Now.Position.ToString() );
			Assert.False( controller.IsTerminateOneshotMotion() );
			// Terminating the running rotation makes it reach its final value on the next frame,
			// which the z check confirms.
			controller.TerminateOneshotMotion();
			Game.Run( 1 );
			Assert.True( controller.IsTerminateOneshotMotion() );
			Assert.Equal( 1.57f, plane.Now.Rotate.z, 3 );

			// a motion set after the others were cut short still takes its time
			controller.CommandMotion( key, "move 30 200 50" );
			Game.Run( 16 );
			Assert.False( controller.IsTerminateOneshotMotion() );
			// x lies strictly between the start of 110 and the move's end, so the new motion is
			// only part of the way through.
			Assert.InRange( plane.Now.Position.x, 111f, 209f );

			controller.CommandClear( key );
			Game.Run( 1 );
			// With the status cleared, the plane is left at its own position.
			Assert.Equal( "(10.0, 0.0, 0.0)", plane.Now.Position.ToString() );
		}

		[Fact]
		public void StatusSetReportsChangesUntilCommitted()
		{
			var set = new GraphicVisualStatusSet();
			Assert.False( set.GetUpdatePosition( out _ ) );
			set.Now.Position = new Vector3( 1, 2, 3 );
			set.Now.Color.a = 0;
			Assert.True( set.GetUpdatePosition( out var position ) );
			Assert.Equal( new Vector3( 1, 2, 3 ), position );
			Assert.True( set.GetUpdateColor( out _ ) );
			Assert.False( set.GetUpdateScale( out _ ) );
			// GetUpdate compares Now with Old; Commit copies Now into Old, so the same change
			// stops reporting.
			set.Commit();
			Assert.False( set.GetUpdatePosition( out _ ) );
			Assert.Equal( position, set.Old.Position );

			// SetUpdate makes unchanged fields such as scale report too.
			set.Now.SetUpdate();
			Assert.True( set.GetUpdateScale( out _ ) );
			set.Commit();
			// Clear resets Old to defaults but keeps its GraphicVisualStatus type, and display
			// then reports true.
			set.Clear();
			Assert.True( set.GetUpdateDisplay( out var display ) && display );
			Assert.Equal( Vector3.zero, set.Old.Position );
			Assert.IsType<GraphicVisualStatus>( set.Old );
		}

		/// <summary>
		/// The manager writes the key through UpdateKeyName, and Disposed records whether the item
		/// was disposed.
		/// </summary>
		class Named : IKeyName, IDisposable
		{
			public string KeyName { get; private set; }
			public bool Disposed;
			public void UpdateKeyName( string keyName ) { KeyName = keyName; }
			public void Dispose() { Disposed = true; }
		}

		class NamedManager : KeyManager<NamedManager, Named>
		{
		}

		[Fact]
		public void KeyManagerNamesItemsAndDisposesTheOnesItReplaces()
		{
			var manager = NamedManager.Instance;
			var first = new Named();
			manager["a 1"] = first;
			Assert.Equal( "a 1", first.KeyName );
			manager["a 1"] = first;
			// Reassigning the same object leaves it alive; Add with another object disposes the
			// one it replaces.
			Assert.False( first.Disposed );
			var second = new Named();
			manager.Add( "a 1", second );
			Assert.True( first.Disposed );
			Assert.Same( second, manager["a 1"] );
			Assert.Null( manager["a 2"] );
			Assert.True( manager.Remove( second ) );
			Assert.False( manager.ContainsKey( "a 1" ) );
			// Remove takes the item out without disposing it.
			Assert.False( second.Disposed );
		}

		[Fact]
		public void SaveBufferKeepsValuesAndRefusesBrokenData()
		{
			var inner = new SaveBuffer();
			inner.SetFloat( "volume", 0.5f );
			inner.SetString( "file", "bgm01" );
			var outer = new SaveBuffer();
			outer["bgm 0"] = inner.ToByteArray();
			outer.SetInt( "count", 3 );
			byte[] data = outer.ToByteArray();

			// The inner buffer was stored as one key's bytes, so it needs a second FromByteArray
			// to read.
			var read = SaveBuffer.FromByteArray( SaveBuffer.FromByteArray( data )["bgm 0"] );
			Assert.Equal( 0.5f, read.GetFloat( "volume" ) );
			Assert.Equal( "bgm01", read.GetString( "file" ) );
			Assert.Null( read.GetString( "missing" ) );
			Assert.Equal( 0, read.GetInt( "missing" ) );
			// Data one byte short, or too small to parse, gives null.
			Assert.Null( SaveBuffer.FromByteArray( data[..^1] ) );
			Assert.Null( SaveBuffer.FromByteArray( new byte[] { 1, 2 } ) );

			// packing keeps only the keys the object lists
			var camera = new RelativeStatus();
			var save = new SaveBuffer();
			save.SetString( "stray", "x" );
			save.OnSaveDataProcess( camera );
			Assert.Equal( new[] { "motion" }, save.Keys );
			save.SetString( "stray", "x" );
			save.OnSaveDataProcess( camera, false );
			Assert.Contains( "stray", save.Keys );
		}
	}
}
