/*
 * Turns saved upgrade levels into gummy launch speeds and cash payouts. Each getter fetches
 * Progress through SaveObject.Get<Progress>() on every access and converts one of its levels to an
 * int to index a table, so each level must stay below that table's length. The cash getters also
 * read GameHelper.instance.riftLevel and add a rift bonus built from 20% of the table value, cut
 * down to a whole number.
 */
using UnityEngine;

public class GummyStats
{
	/// <summary>
	/// The pogo, barrel, flappy, drill and hot pepper speed tables, along with the sticky ball
	/// horizontal table, repeat their first value at indices 0 and 1. Raising those levels from 0
	/// to 1 therefore leaves the speed unchanged.
	/// </summary>
	static float[] _pogoVertical = new float[]{ 16, 16, 17.49f, 18.99f, 20.48f, 21.97f, 23.47f, 24.96f };
	static float[] _pogoHorizontal = new float[]{ 12, 12, 15.167f, 18.33f, 21.5f, 24.667f, 27.83f, 30f };
	static float[] _barrelVertical = new float[]{ 20, 20, 21.87f, 23.73f, 25.6f, 27.47f, 29.33f, 31.2f };
	static float[] _barrelHorizontal = new float[]{ 14, 14, 17f, 20f, 23f, 26f, 29f, 32f };
	static float[] _flappyVertical = new float[]{ 7.5f, 7.5f, 8.34f, 9.18f, 10.02f, 10.86f, 11.7f };
	static float[] _flappyHorizontal = new float[]{ 16, 16, 19.4f, 22.8f, 26.2f, 30.6f, 33f };
	static float[] _flappyChestCash = new float[]{ 1, 1500, 10000, 60000, 270000, 1000000, 3150000 };
	static float[] _drillVertical = new float[]{ 18.5f, 18.5f, 21.09f, 23.68f, 26.27f, 28.86f };
	static float[] _drillHorizontal = new float[]{ 20, 20, 23.75f, 27.5f, 31.25f, 35f };
	static float[] _moleCash = new float[]{ 1, 485, 2725, 12600, 47550, 147000 };
	static float[] _hotPepperVertical = new float[]{ 6, 6, 6.672f, 7.344f, 8.016f, 8.688f, 9.36f };
	static float[] _hotPepperHorizontal = new float[]{ 18, 18, 21.2f, 24.4f, 27.6f, 30.8f, 34f };
	static float[] _stickyBallVertical = new float[]{ 17.5f, 19.95f, 22.4f, 24.85f, 27.3f, 30f };
	static float[] _stickyBallHorizontal = new float[]{ 30f, 30f, 35f, 40f, 45f, 50f };
	static float[] _nyanVertical = new float[]{ 30f };
	static float[] _nyanHorizontal = new float[]{ 40f };
	static float[] _airExplosiveVertical = new float[]{ 7.5f, 8.1f, 8.7f, 9.3f, 9.9f, 10.5f, 11.1f, 11.7f };
	static float[] _explosiveVertical = new float[]{ 12.5f, 13.5f, 14.5f, 15.5f, 16.5f, 17.5f, 18.5f, 19.5f };
	static float[] _explosiveHorizontal = new float[]{ 15f, 16.43f, 17.86f, 19.29f, 20.71f, 22.14f, 23.57f, 25f };
	static float[] _fireworkVertical = new float[]{ 7.5f, 8.1f, 8.7f, 9.3f, 9.9f, 10.5f, 11.1f, 11.7f };
	static float[] _fireworkHorizontal = new float[]{ 5f, 5.71f, 6.43f, 7.14f, 7.86f, 8.57f, 9.29f, 10f };
	static float[] _cashFilled = new float[]{ 50f, 100f, 500f, 3500f, 20000f, 90000f, 340000f, 1000000f };
	static int[] _corruptedCop = new int[]{ 1, 2, 2, 3, 3, 4, 4, 5 };
	static float[] _pricklyPair = new float[]{ 1f, 7000f, 30000f, 150000f, 250000f, 500000f, 1000000f };

	public static float pogoVertical {
		get {
			return _pogoVertical[(int)SaveObject.Get<Progress>().pogo];
		}
	}

	public static float pogoHorizontal {
		get {
			return _pogoHorizontal[(int)SaveObject.Get<Progress>().pogo];
		}
	}

	public static float barrelVertical {
		get {
			return _barrelVertical[(int)SaveObject.Get<Progress>().barrel];
		}
	}

	public static float barrelHorizontal {
		get {
			return _barrelHorizontal[(int)SaveObject.Get<Progress>().barrel];
		}
	}

	public static float flappyVertical {
		get {
			return _flappyVertical[(int)SaveObject.Get<Progress>().flappy];
		}
	}

	public static float flappyHorizontal {
		get {
			return _flappyHorizontal[(int)SaveObject.Get<Progress>().flappy];
		}
	}

	/// <summary>
	/// The rift bonus is the truncated 20% times riftLevel × 1.5, added to the table value. Flappy
	/// level 2 at riftLevel 3 gives 10000 + 2000 × 3 × 1.5 = 19000. At level 0, the table value 1
	/// truncates to a bonus of 0.
	/// </summary>
	public static float flappyChestCash {
		get {
			float cash = _flappyChestCash[(int)SaveObject.Get<Progress>().flappy];
			if(GameHelper.instance.riftLevel == 0) return cash;

			cash += (int)(cash*0.2f)*GameHelper.instance.riftLevel*1.5f;

			return cash;
		}
	}

	public static float drillVertical {
		get {
			return _drillVertical[(int)SaveObject.Get<Progress>().drill];
		}
	}

	public static float drillHorizontal {
		get {
			return _drillHorizontal[(int)SaveObject.Get<Progress>().drill];
		}
	}

	/// <summary>
	/// This uses the drill level and the same rift bonus as flappyChestCash. Drill level 1 at
	/// riftLevel 2 gives 485 + 97 × 2 × 1.5 = 776.
	/// </summary>
	public static float moleCash {
		get {
			float cash = _moleCash[(int)SaveObject.Get<Progress>().drill];
			if(GameHelper.instance.riftLevel == 0) return cash;
			
			cash += (int)(cash*0.2f)*GameHelper.instance.riftLevel*1.5f;
			
			return cash;
		}
	}

	/// <summary>
	/// This is six times the table value, with no rift bonus.
	/// </summary>
	public static float goldenMoleCash {
		get {
			return _moleCash[(int)SaveObject.Get<Progress>().drill]*6;
		}
	}

	public static float hotPepperVertical {
		get {
			return _hotPepperVertical[(int)SaveObject.Get<Progress>().hotPepper];
		}
	}
	
	public static float hotPepperHorizontal {
		get {
			return _hotPepperHorizontal[(int)SaveObject.Get<Progress>().hotPepper];
		}
	}

	public static float stickyBallVertical {
		get {
			return _stickyBallVertical[(int)SaveObject.Get<Progress>().stickyBall];
		}
	}
	
	public static float stickyBallHorizontal {
		get {
			return _stickyBallHorizontal[(int)SaveObject.Get<Progress>().stickyBall];
		}
	}

	public static float nyanVertical {
		get {
			return _nyanVertical[0];
		}
	}
	
	public static float nyanHorizontal {
		get {
			return _nyanHorizontal[0];
		}
	}

	public static float airExplosiveVertical {
		get {
			return _airExplosiveVertical[(int)SaveObject.Get<Progress>().explosives];
		}
	}

	/// <summary>
	/// This reads _explosiveHorizontal, the same table explosiveHorizontal uses, so both return the
	/// same value.
	/// </summary>
	public static float airExplosiveHorizontal {
		get {
			return _explosiveHorizontal[(int)SaveObject.Get<Progress>().explosives];
		}
	}

	public static float explosiveVertical {
		get {
			return _explosiveVertical[(int)SaveObject.Get<Progress>().explosives];
		}
	}
	
	public static float explosiveHorizontal {
		get {
			return _explosiveHorizontal[(int)SaveObject.Get<Progress>().explosives];
		}
	}

	/// <summary>
	/// The firework speeds are indexed by the balloon level.
	/// </summary>
	public static float fireworkVertical {
		get {
			return _fireworkVertical[(int)SaveObject.Get<Progress>().balloon];
		}
	}

	public static float fireworkHorizontal {
		get {
			return _fireworkHorizontal[(int)SaveObject.Get<Progress>().balloon];
		}
	}

	/// <summary>
	/// Here the rift bonus is not multiplied by 1.5, and the result is doubled on both paths.
	/// cashFilled level 3 gives 7000 at riftLevel 0 and (3500 + 700 × 2) × 2 = 9800 at riftLevel 2.
	/// </summary>
	public static float cashGummy {
		get {
			float cash = _cashFilled[(int)SaveObject.Get<Progress>().cashFilled];
			if(GameHelper.instance.riftLevel == 0) return cash*2;

			cash += (int)(cash*0.2f)*GameHelper.instance.riftLevel;
			
			return cash*2;
		}
	}

	/// <summary>
	/// This works like cashGummy but multiplies by an extra 1.5 before doubling, so level 3 at
	/// riftLevel 2 gives 4900 × 1.5 × 2 = 14700.
	/// </summary>
	public static float airCashGummy {
		get {
			float cash = _cashFilled[(int)SaveObject.Get<Progress>().cashFilled];
			if(GameHelper.instance.riftLevel == 0) return cash*1.5f*2;
			
			cash += (int)(cash*0.2f)*GameHelper.instance.riftLevel;
					
			cash *= 1.5f;

			return cash*2;
		}
	}

	public static int corruptedCop {
		get {
			return _corruptedCop[(int)SaveObject.Get<Progress>().corruptedCop];
		}
	}

	/// <summary>
	/// This pays exactly what cashGummy pays, including its rift bonus and doubling.
	/// </summary>
	public static float pricklyCash {
		get {
			return cashGummy;
		}
	}
}
