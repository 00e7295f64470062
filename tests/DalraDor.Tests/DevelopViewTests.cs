/*
 * Checks the develop view opened by F12 in two ways. The first test plays the sample game through
 * Game.Player with timed clicks and F12 presses and reads the printed output: while the view is
 * open the scene holds at its first line, and after a second F12 it goes on and the panel is gone.
 * The second test works inside the running game: F12 toggles the panel and the added module, a
 * target button picks a status, and the input fields show and change the position and scale of cam
 * 0.
 */
using DalraDor.Controller;
using DalraDor.Module;
using DalraDor.UnityUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DalraDor.Tests
{
	public class DevelopViewTests
	{
		class ViewModule : ModuleBase
		{
			/// <summary>
			/// Set by the view's toggle, so the test can see that F12 reached the added module.
			/// </summary>
			public bool Shown;
			public override void OnToggleDevelopView( bool isActive ) { Shown = isActive; }
		}

		/// <summary>
		/// The key is down for one frame and up for the next, so each call is one whole press; a
		/// second call closes the view again.
		/// </summary>
		static void Press( KeyCode key )
		{
			Input.SetKey( key, true );
			Game.Run( 1 );
			Input.SetKey( key, false );
			Game.Run( 1 );
		}

		[Fact]
		public void TheViewPausesTheSceneFromTheStartAndShowsBackground0()
		{
			string Save() => System.IO.Path.Combine( Game.SaveFolder, System.Guid.NewGuid().ToString( "N" ) );
			var (_, paused) = Game.Player( Game.Sample, 90, Save(), "1 click 640 320", "40 key F12", "50 click 100 600" );
			Assert.Contains( "Good morning.", paused );
			Assert.DoesNotContain( "Hello, Alice.", paused );
			Assert.Contains( "Position (0, 0, 0)\n      x (0, 0, 0) [input 640]", paused.Replace( "\r", "" ) );
			var (_, resumed) = Game.Player( Game.Sample, 150, Save(), "1 click 640 320", "40 key F12", "50 click 100 600", "60 key F12", "70 click 100 600" );
			Assert.Contains( "Hello, Alice.", resumed );
			Assert.DoesNotContain( "Panel", resumed );
		}

		[Fact]
		public void F12ShowsTheViewWhoseFieldsShowAndChangeTheChosenStatus()
		{
			Game.Run( 1 );
			var module = new ViewModule();
			ModuleManager.Instance.Add( module );
			var cameras = KeyManager<RelativeStatusManager, RelativeStatus>.Instance;
			// The status manager is a shared instance, so cam 0 is made only when no earlier run
			// has made it.
			if( cameras["cam 0"] == null ) RelativeStatusController.Instance.CommandCreate( "cam 0" );
			var camera = cameras["cam 0"].VisualStatusSet.Now;
			camera.Position = new Vector3( 12, 34, 0 );
			var view = GameObject.Find( "DevelopView" ).GetComponent<VisualStatusView>();

			Press( KeyCode.F12 );
			Assert.True( module.Shown && view.Panel.activeSelf );
			var target = view.Panel.transform.Find( "Target" ).GetComponent<SelectTargetStatus>();
			var bank = view.Panel.transform.Find( "Bank" ).GetComponent<SelectBank>();
			Assert.True( bank.Buttons[5].gameObject.activeSelf && !bank.Buttons[6].gameObject.activeSelf );
			target.Buttons[5].OnButtonDown();
			Game.Run( 1 );
			// Picking target 5 changes the bank's buttons: a frame later, button 1 is hidden.
			Assert.False( bank.Buttons[1].gameObject.activeSelf );
			var x = view.Vectors[0].children[0];
			var field = x.GetComponent<InputField>();
			Assert.Equal( "12", field.text );
			field.text = "50";
			x.OnEndEdit( field.text );
			Assert.Equal( new Vector3( 50, 34, 0 ), camera.Position );
			// Text that is not a number leaves the value alone, so x stays 50.
			field.text = "fifty";
			x.OnEndEdit( field.text );
			Assert.Equal( 50, camera.Position.x );
			var scaleY = view.Vectors[1].children[1];
			scaleY.GetComponent<InputField>().text = "250";
			// The argument is empty, yet scale y becomes 2.5 from the field's 250: the value comes
			// from the field, and scale is shown in hundredths.
			scaleY.OnEndEdit( "" );
			Assert.Equal( 2.5f, camera.Scale.y, 3 );

			Press( KeyCode.F12 );
			Assert.False( module.Shown || view.Panel.activeSelf );
		}
	}
}
