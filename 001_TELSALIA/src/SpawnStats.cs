/*
 * Spawn settings looked up by progress. Each property reads a level from the saved Progress, from
 * GameHelper.genieHave or from the holiday flag, and uses it as an index into a fixed table of SO
 * objects. All entries in one table share a min/max pair and differ only in percentSpawn. The
 * properties return the shared table element itself, so changing its fields affects every later
 * caller.
 */
using UnityEngine;

public class SpawnStats : MonoBehaviour {
	
	private static int miniGameMin = 8000;
	private static int miniGameMax = 47000;

	private static int soRareMin = 40000;
	private static int soRareMax = 135000;
	
	private static int spdBoostMin = 6000;
	private static int spdBoostMax = 31000;

	private static int bonusMin = 4500;
	private static int bonusMax = 26000;
	
	private static int nyanMin = 22000;
	private static int nyanMax = 85000;
	
	/// <summary>
	/// Valid indexes are 0 to 7; index 0 has percent 0, then 0.6 rising by 0.01 up to 0.66 at index
	/// 7.
	/// </summary>
	static SO[] _gummyMiniGameSpawns = new SO[] { new SO(miniGameMin, miniGameMax, 0.0f), new SO(miniGameMin, miniGameMax, 0.6f),  
		new SO(miniGameMin, miniGameMax, 0.61f), new SO(miniGameMin, miniGameMax, 0.62f),  
		new SO(miniGameMin, miniGameMax, 0.63f), new SO(miniGameMin, miniGameMax, 0.64f),  
		new SO(miniGameMin, miniGameMax, 0.65f), new SO(miniGameMin, miniGameMax, 0.66f)};
	
	/// <summary>
	/// Same shape, but percent steps by 0.0125, from 0.6 at index 1 to 0.675 at index 7.
	/// </summary>
	static SO[] _gummySoRareSpawns = new SO[] { new SO(soRareMin, soRareMax, 0.0f), new SO(soRareMin, soRareMax, 0.60f),  
		new SO(soRareMin, soRareMax, 0.6125f), new SO(soRareMin, soRareMax, 0.625f),  
		new SO(soRareMin, soRareMax, 0.6375f), new SO(soRareMin, soRareMax, 0.650f),  
		new SO(soRareMin, soRareMax, 0.6625f), new SO(soRareMin, soRareMax, 0.675f)};
	
	static SO[] _gummyNyanSpawns = new SO[] { new SO(nyanMin, nyanMax, 0.0f), new SO(nyanMin, nyanMax, 0.60f)};
	
	/// <summary>
	/// Unlike the tables above, index 0 here already has a nonzero percent of 0.45, rising by 0.01
	/// to 0.52.
	/// </summary>
	static SO[] _gummySpdBoostSpawn = new SO[] { new SO(spdBoostMin, spdBoostMax, 0.45f), new SO(spdBoostMin, spdBoostMax, 0.46f),  
		new SO(spdBoostMin, spdBoostMax, 0.47f), new SO(spdBoostMin, spdBoostMax, 0.48f),  
		new SO(spdBoostMin, spdBoostMax, 0.49f), new SO(spdBoostMin, spdBoostMax, 0.50f),  
		new SO(spdBoostMin, spdBoostMax, 0.51f), new SO(spdBoostMin, spdBoostMax, 0.52f) };
	
	/// <summary>
	/// Starts at 0.33 at index 0 and rises by 0.01 to 0.40 at index 7.
	/// </summary>
	static SO[] _gummyBonusSpawns = new SO[] { new SO(bonusMin, bonusMax, 0.33f), new SO(bonusMin, bonusMax, 0.34f),  
		new SO(bonusMin, bonusMax, 0.35f), new SO(bonusMin, bonusMax, 0.36f),  
		new SO(bonusMin, bonusMax, 0.37f), new SO(bonusMin, bonusMax, 0.38f),  
		new SO(bonusMin, bonusMax, 0.39f), new SO(bonusMin, bonusMax, 0.40f)};
	
	/// <summary>
	/// A saved level outside 0 to 7 throws IndexOutOfRangeException here, and likewise in the
	/// properties below.
	/// </summary>
	public static SO pogoSpawn { get { return _gummyMiniGameSpawns[(int) SaveObject.Get<Progress>().pogo]; } }
	public static SO barrelSpawn { get { return _gummyMiniGameSpawns[(int) SaveObject.Get<Progress>().barrel]; } }
	public static SO flappySpawn { get { return _gummyMiniGameSpawns[(int) SaveObject.Get<Progress>().flappy]; } }
	public static SO drillSpawn { get { return _gummyMiniGameSpawns[(int) SaveObject.Get<Progress>().drill]; } }
	public static SO hotPepperSpawn { get { return _gummyMiniGameSpawns[(int) SaveObject.Get<Progress>().hotPepper]; } }
	public static SO policeGoodSpawn { get { return _gummyMiniGameSpawns[(int) SaveObject.Get<Progress>().corruptedCop]; } }
	
	public static SO honeyPotSpawn { get { return _gummySoRareSpawns[(int) SaveObject.Get<Progress>().stickyBall]; } }
	public static SO genieSpawn { get { return _gummySoRareSpawns[(int) GameHelper.genieHave]; } }
	
	public static SO nyanSpawn { get { return _gummyNyanSpawns[ Master.isHolidayEvent ? 1 : 0  ]; } }
	
	/// <summary>
	/// Walker and flyer read the same element, so they return the same object.
	/// </summary>
	public static SO explosiveWalker { get { return _gummySpdBoostSpawn[(int) SaveObject.Get<Progress>().explosives]; } }
	public static SO explosiveFlyer { get { return _gummySpdBoostSpawn[(int) SaveObject.Get<Progress>().explosives]; } }
	
	public static SO cashWalker { get { return _gummyBonusSpawns[(int) SaveObject.Get<Progress>().cashFilled]; } }
	public static SO cashFlyer { get { return _gummyBonusSpawns[(int) SaveObject.Get<Progress>().cashFilled]; } }
	public static SO balloonSpawn { get { return _gummyBonusSpawns[(int) SaveObject.Get<Progress>().balloon]; } }


}

/// <summary>
/// Holds a min/max spawn pair and percentSpawn; the int bounds above become floats through the
/// constructor's parameters.
/// </summary>
public class SO {
	public float minSpawn;
	public float maxSpawn;
	public float percentSpawn;
	
	public SO(float minSpawn, float maxSpawn, float percentSpawn) {
		this.minSpawn = minSpawn;
		this.maxSpawn = maxSpawn;
		this.percentSpawn = percentSpawn;
	}
}
