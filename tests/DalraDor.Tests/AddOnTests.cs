using System;
using System.IO;
using Xunit;

namespace DalraDor.Tests
{
	// The title (sample/fescript/title.fes) starts the scene's add-on "Sample" with string variable 200
	// and ends it when the scene is over
	public class AddOnTests
	{
		[Fact]
		public void TheTitleRunsTheAddOnWithItsStringVariablesAndStopsItAfterTheScene()
		{
			string save = Path.Combine( Game.SaveFolder, Guid.NewGuid().ToString( "N" ) );
			var (_, playing) = Game.Player( Game.Sample, 60, save, "1 click 640 320" );
			Assert.Contains( "AddOn Sample : start start", playing );
			Assert.DoesNotContain( "AddOn Sample : exit", playing );
			var (_, ended) = Game.Player( Game.Sample, 400, save, "1 click 640 320", "50 click 100 600", "100 click 100 600",
				"160 click 100 600", "200 click 400 260", "260 click 100 600" );
			Assert.Contains( "nothing scene: start.right\nAddOn Sample : exit", ended.Replace( "\r", "" ) );
		}
	}
}
