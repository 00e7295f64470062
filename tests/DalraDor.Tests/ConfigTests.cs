using System.IO;
using DalraDor.Config;
using Xunit;

namespace DalraDor.Tests
{
	public class ConfigTests
	{
		[Fact]
		public void UserSettingsAreSavedAndReadBackAtTheNextStart()
		{
			Game.Run( 1 );
			var config = ConfigData.Instance;
			config.Text.AutoModeSpeed = 7;
			config.Effect.SkipScreenEffect = true;
			config.Graphic.WindowWidth = 960;
			config.Graphic.WindowHeight = 540;
			config.Save();
			Assert.True( System.IO.File.Exists( Path.Combine( config.SaveFolder, "TextConfig.json" ) ) );

			var next = new ConfigData();
			next.Initialize();
			Assert.Equal( 7, next.Text.AutoModeSpeed );
			Assert.True( next.Effect.SkipScreenEffect );
			Assert.Equal( 3, next.DefaultText.AutoModeSpeed );
		}
	}
}
