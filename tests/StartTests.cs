using UnityEngine;
using Xunit;

// J01: the start, as the engine runs it from the first scene.
public class StartTests
{
	[Fact]
	public void SplashThenSaveThenTitleScreen() => Fresh.Run(() =>
	{
		Program.Main(new[] { "8" });
		Assert.Null(GameObject.Find("Stub"));
		Assert.True(SaveObject.initialized);
		Assert.NotNull(KongregateGameObject.instance);
		Assert.Same(FPI.inst, UI.FPI);
		Assert.True(UI.GetPage("sc_titleScreen").isShown);
	});
}
