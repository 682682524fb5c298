using Xunit;

// J29: the stats the run reads from the saved upgrade levels: a level inside a table reads it, a
// level past it follows the growth formula; each gummy reads its own table.
public class StatsTests
{
	[Fact]
	public void StatsFollowUpgradeLevels() => Fresh.Run(() =>
	{
		Progress p = SaveObject.Get<Progress>();
		p.launchPower = 3;
		p.speedometer = 12;
		p.barrel = 2;
		p.flappy = 2;
		Assert.Equal(60f, CharacterStats.launchPower);
		Assert.Equal(455f, CharacterStats.speedometer);
		Assert.Equal(21.87f, GummyStats.barrelVertical);
		Assert.Equal(0.61f, SpawnStats.flappySpawn.percentSpawn);
		Assert.Equal(8.34f, GummyStats.flappyVertical);
		Assert.Equal(19.4f, GummyStats.flappyHorizontal);
	});
}
