namespace Puppetmaster {
	/// <summary>
	/// Consumable prize codes of the piñata draw (Loto.bonusPercentAppear): codes of 1 and up;
	/// twiceMoney is the rare one.
	/// </summary>
	public enum LotoRewards { twiceMoney = 2, chiliBomb, fuelFajita, paparazziPepper }
}
