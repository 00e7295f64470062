/*
 * Feeds key, mouse and wheel state through UnityEngine.Input and runs one engine frame per step,
 * checking what Cs2InputManager's scene layer and the added LayerInput layers see. Frame holds
 * keys for its one frame only, so the next frame reads them as released. Layers claim keys and
 * clicks inside their rectangle according to their priority and active state, and a drag stays
 * with the layer where it started. The checks that add layers dispose of them and put the mouse
 * back at the origin so later checks start from the same state.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	public class InputTests
	{
		static Cs2InputManager Scene => Cs2InputManager.Instance;

		// One frame with these keys held, as the Player gives the events of its input list
		static void Frame( params KeyCode[] held )
		{
			foreach( var key in held ) Input.SetKey( key, true );
			Game.Run( 1 );
			foreach( var key in held ) Input.SetKey( key, false );
		}

		static void Click( float x, float y )
		{
			Input.mousePosition = new Vector3( x, y, 0 );
			Frame( KeyCode.Mouse0 );
		}

		[Fact]
		public void KeysClicksAndTheWheelReachTheSceneAsItsActions()
		{
			Game.Run( 1 );
			Frame( KeyCode.Return );
			Assert.True( Scene.IsAction( Cs2InputManager.KEY.DECIDE ) );
			Frame();
			Assert.False( Scene.IsAction( Cs2InputManager.KEY.DECIDE ) );
			// The frame after the release reports Up for the key.
			Assert.Equal( InputState.Up, Scene.LayerInput[KeyCode.Return] );
			Frame( KeyCode.Escape );
			Assert.True( Scene.IsAction( Cs2InputManager.KEY.CANCEL ) );
			Frame( KeyCode.PageDown );
			Assert.True( Scene.IsAction( Cs2InputManager.KEY.SCROLLDOWN ) );
			// The wheel delta is set directly and is read as scroll up on the next frame.
			Input.mouseScrollDelta = new Vector2( 0, 1 );
			Frame();
			Assert.True( Scene.IsAction( Cs2InputManager.KEY.SCROLLUP ) );
			Click( 640, 360 );
			Assert.True( Scene.IsAction( Cs2InputManager.KEY.DECIDE ) );
			Frame( KeyCode.LeftControl );
			// No frame runs between the release and the second press, so Ctrl is seen as held over
			// two frames and turns to Press, which counts as skip.
			Frame( KeyCode.LeftControl );
			Assert.True( Scene.IsSkip() );
			Assert.Equal( InputState.Press, Scene.LayerInput[KeyCode.LeftControl] );
			// Off while a menu takes the input
			Scene.EnableSceneButton( false );
			Frame( KeyCode.Return );
			Assert.False( Scene.IsAction( Cs2InputManager.KEY.DECIDE ) );
			Scene.EnableSceneButton( true );
			// An empty frame lets the re-enabled scene start from released keys.
			Frame();
		}

		[Fact]
		public void InputGoesToTheActiveLayerOfHighestPriorityUnderTheMouse()
		{
			Game.Run( 1 );
			var select = new LayerInput( InputLayerType.UI, 20, new Rect( 0, 0, 100, 100 ) );
			// The layer claims Return, so the scene stops getting it while the layer is active.
			select.AddKey( KeyCode.Return );
			Frame( KeyCode.Return );
			Assert.Equal( InputState.Down, select[KeyCode.Return] );
			Assert.False( Scene.IsAction( Cs2InputManager.KEY.DECIDE ) );
			// The point (50, 50) lies inside the layer's 100x100 rectangle.
			Click( 50, 50 );
			Assert.Equal( InputState.Down, select.MouseLeft );
			Assert.Equal( InputState.Down, select.Touch );
			Assert.Equal( InputState.None, Scene.LayerInput.MouseLeft );
			Frame();
			// Outside the rectangle the click goes to the scene as DECIDE.
			Click( 500, 500 );
			Assert.Equal( InputState.None, select.MouseLeft );
			Assert.True( Scene.IsAction( Cs2InputManager.KEY.DECIDE ) );
			select.SetActive( false );
			Frame( KeyCode.Return );
			Assert.True( Scene.IsAction( Cs2InputManager.KEY.DECIDE ) );
			select.Dispose();
			Input.mousePosition = Vector3.zero;
			Frame();
		}

		[Fact]
		public void ADragStaysWithItsLayerFromPressToRelease()
		{
			Game.Run( 1 );
			var layer = new LayerInput( InputLayerType.UI, 11, new Rect( 0, 0, 100, 100 ) );
			var events = new List<(DragEventArgs.EventType, Vector2, int)>();
			layer.AddDragEvent( DragButtonID.Left, ( sender, e ) => events.Add( (e.Type, e.DeltaPosition, e.DragFrameCount) ) );
			Input.mousePosition = new Vector3( 10, 10, 0 );
			Input.SetKey( KeyCode.Mouse0, true );
			Game.Run( 1 );
			// The drag starts where the button went down.
			Assert.Equal( new Vector2( 10, 10 ), layer.TouchMove.StartPosition );
			// Out of the layer's rectangle, the held button stays with it
			Input.mousePosition = new Vector3( 150, 40, 0 );
			Game.Run( 1 );
			Assert.Equal( InputState.Press, layer.MouseLeft );
			// The delta is measured from the start: 150 - 10 = 140 and 40 - 10 = 30.
			Assert.Equal( new Vector2( 140, 30 ), layer.TouchMove.DeltaPosition );
			Assert.Equal( InputState.None, Scene.LayerInput.MouseLeft );
			Input.SetKey( KeyCode.Mouse0, false );
			Game.Run( 1 );
			Assert.Equal( InputState.Up, layer.MouseLeft );
			Assert.Null( layer.TouchMove );
			// Start carries no delta, Move carries the full delta, and End repeats the last delta
			// with a frame count of 1.
			Assert.Equal( new[] {
				(DragEventArgs.EventType.Start, Vector2.zero, 0),
				(DragEventArgs.EventType.Move, new Vector2( 140, 30 ), 0),
				(DragEventArgs.EventType.End, new Vector2( 140, 30 ), 1) }, events );
			layer.Dispose();
			Input.mousePosition = Vector3.zero;
			Frame();
		}
	}
}
