using UnityEngine;
using Xunit;

// M1: StartApp writes the first-run defaults on the first launch only, the per-launch keys every
// launch, then MainMenu loads.
public class StartTests
{
	[Fact]
	public void FirstRunDefaultsAreWrittenOnceThenMainMenuLoads()
	{
		App app = new App();
		app.Run("frames 10");
		Assert.Equal(1, PlayerPrefs.GetInt("FirstTimeUsingApp"));
		Assert.Equal(0, PlayerPrefs.GetInt("PackSpace"));
		Assert.Equal("MainMenu", Application.loadedLevelName);

		PlayerPrefs.SetInt("PackSpace", 1);
		PlayerPrefs.SetInt("ProfileLoginOK", 1);
		app.Run("frames 10");
		Assert.Equal(1, PlayerPrefs.GetInt("PackSpace"));
		Assert.Equal(0, PlayerPrefs.GetInt("ProfileLoginOK"));
	}
}
