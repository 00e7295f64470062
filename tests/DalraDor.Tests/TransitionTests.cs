/*
 * Checks that screen changes, started from a scene file and from a script, keep capture objects
 * while they run and remove them once their frames are done.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	public class TransitionTests
	{
		[Fact]
		public void ScreenChangesCaptureTheScreenRunTheirTimeAndEnd()
		{
			// scene/effects.txt: draw, rdraw, rwipe, rwipe2, rwmos, rfmos, 20 frames each from frame ~113
			string draw = ParticleTests.Effects( 125 );
			Assert.Contains( "CapturePlane", draw );
			Assert.Contains( "RenderCamera", draw );
			// Removing \r lets the \n searches match either line-ending style.
			Assert.DoesNotContain( "\ndraw", draw.Replace( "\r", "" ) );
			string all = ParticleTests.Effects( 240 ).Replace( "\r", "" );
			// Six effects of 20 frames from about frame 113 end near 233, so by 240 all of them
			// have logged, in order.
			Assert.Contains( "\ndraw\nrdraw\nrwipe\nrwipe2\nrwmos\nrfmos\n", all );
			Assert.DoesNotContain( "CapturePlane", all );
			Assert.DoesNotContain( "RenderCamera", all );
		}
	

		[Fact]
		public void FeScriptRdrawAndRwipeObjectsRunTheirTimeAndGo()
		{
			var fes = FeScriptTests.Start( "t_rdraw", "Command_to_number 310 0\nCommand_to_number 311 0\nrdraw 20\nwait\nCommand_to_number 310 1\nrwipe wipe01 20\nwait\nCommand_to_number 311 1\n" );
			Game.Run( 10 );
			Assert.Contains( Engine.Objects, o => o.name == "CapturePlane" );
			Assert.Equal( 0, fes.GetGlobalVariable( 310 ) );
			Game.Run( 15 );
			// By frame 25, rdraw's 20 frames have passed and 310 is set, while rwipe still holds
			// back the write to 311.
			Assert.Equal( (1, 0), (fes.GetGlobalVariable( 310 ), fes.GetGlobalVariable( 311 )) );
			Game.Run( 25 );
			Assert.Equal( 1, fes.GetGlobalVariable( 311 ) );
			Assert.DoesNotContain( Engine.Objects, o => o.name == "CapturePlane" );
			fes.scriptTask.EndTask();
		}
	}
}
