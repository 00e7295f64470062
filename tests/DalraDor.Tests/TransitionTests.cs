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
			Assert.DoesNotContain( "\ndraw", draw.Replace( "\r", "" ) );
			string all = ParticleTests.Effects( 240 ).Replace( "\r", "" );
			Assert.Contains( "\ndraw\nrdraw\nrwipe\nrwipe2\nrwmos\nrfmos\n", all );
			Assert.DoesNotContain( "CapturePlane", all );
			Assert.DoesNotContain( "RenderCamera", all );
		}
	}
}
