/*
 * Static price and reward tables plus small formulas for costs and thresholds, with no instance
 * state. Most members are arrays indexed by a level or upgrade step, and each array has its own
 * length, from one to eleven entries, which callers must stay within. nextChest and dustNeeded
 * read the saved Progress through SaveObject.Get on every call, so they follow the current save;
 * the other methods use nothing but their argument.
 */
using System;
using UnityEngine;

public class ShopStats {

    /// <summary>
    /// Nine prices per tier, and at every index each later tier is cheaper than the one before: the
    /// first entry falls 1500, 1350, 1200, 1050, 900 from tier 1 to tier 5.
    /// </summary>
    public static long[] pricesMCTier1 = new long[] {1500L,12750L,95000L,595000L,3250000L,15500000L,82250000L,375500000L,1500000000L};
    public static long[] pricesMCTier2 = new long[] {1350L,11500L,85000L,535000L,2950000L,14000000L,75000000L,340000000L,1350000000L };
    /// <summary>
    /// Each Minus1 array is its tier's table without the first price, so index i here equals index
    /// i+1 of pricesMCTier2, with eight entries instead of nine.
    /// </summary>
    public static long[] pricesMCTier2Minus1 = new long[] { 11500L, 85000L, 535000L, 2950000L, 14000000L, 75000000L, 340000000L, 1350000000L };
    public static long[] pricesMCTier3 = new long[] {1200L,10000L,75000L,475000L,2600000L,12250000L,65500000L,300000000L,1200000000L};
    public static long[] pricesMCTier3Minus1 = new long[] { 10000L, 75000L, 475000L, 2600000L, 12250000L, 65500000L, 300000000L, 1200000000L };
    public static long[] pricesMCTier4 = new long[] {1050L,8750L,65500L,415000L,2250000L,10500000L,57500000L,265500000L,1000000000L};
    public static long[] pricesGummyBoost = new long[] {2000000000L };
    public static long[] pricesMCTier4Minus1 = new long[] { 8750L, 65500L, 415000L, 2250000L, 10500000L, 57500000L, 265500000L, 1000000000L };
    public static long[] pricesMCTier5 = new long[] {900L,7500L,56000L,350000L,1950000L,9250000L,49500000L,225700000L,900000000L};
    public static long[] pricesMCTier5Minus1 = new long[] { 7500L, 56000L, 350000L, 1950000L, 9250000L, 49500000L, 225700000L, 900000000L };

    public static long[] pricesElasticCables = new long[] {400L,6100L,50500L,355000L,2155000L,11150000L,64000000L,300000000L,1200000000L};
    public static long[] pricesRocketSlam = new long[] {200L,7150L,59000L,415000L,2500000L,12750000L,74000000L,340000000L,1350000000L};
    public static long[] pricesSpeedometer = new long[] {2000L,14000L,100000L,635000L,3500000L,17000000L,87250000L,400000000L,1575000000L};
    public static long[] pricesCakeCarver = new long[] {2500L,15500L,110000L,675000L,3750000L,18500000L,92500000L,417750000L,1650000000L};
    /// <summary>
    /// Only five prices, and they start far above the nine-entry tables.
    /// </summary>
    public static long[] pricesAerodynamics = new long[] {4000000L, 20000000L, 100000000L, 450000000L, 1750000000L};
    /// <summary>
    /// Holds the same eight values as pricesMCTier3Minus1 but in a separate array, so editing one
    /// leaves the other unchanged.
    /// </summary>
    public static long[] pricesStompInDoor = new long[]{10000L,75000L,475000L,2600000L,12250000L,65500000L,300000000L,1200000000L};

    /// <summary>
    /// Values rise by exactly 100000 per entry, from 5199999 to 5999999.
    /// </summary>
    public static long[] pantsOnFire = new long[] {5199999L,5299999L,5399999L,5499999L,5599999L,5699999L,5799999L,5899999L,5999999L};
    /// <summary>
    /// Lengths differ: seven entries for punch, barrel, explosives, cops, jetpack and cash, six for
    /// flappy and boot, and five for drill and honey. The int literals widen to long.
    /// </summary>
    public static long[] punch = new long[] {300, 16500, 209000, 2250000, 20250000, 155000000, 1000000000};
    public static long[] barrel = new long[] {5000, 42500, 350000, 2750000, 21000000, 155000000, 1100000000 };
    public static long[] flappy = new long[] { 22500, 270000, 2800000, 25000000, 185250000, 1200000000 };
    public static long[] boot = new long[] { 225000, 1700000, 11150000, 65000000, 310000000, 1300000000 };
    public static long[] drill = new long[] { 1250000, 7500000, 45000000, 250000000, 1400000000 };
    public static long[] honey = new long[] { 4500000, 22500000, 100000000, 415000000, 1500000000 };
    public static long[] explosives = new long[] { 4000, 48000, 485000, 4125000, 29500000, 175000000, 900000000 };
    public static long[] cops = new long[] { 12500, 127500, 1000000, 7500000, 45000000, 210000000, 850000000 };
    public static long[] jetpack = new long[] { 3000, 39000, 415000, 3500000, 27000000, 160000000, 800000000 };
    public static long[] cash = new long[] { 2000, 28000, 320000, 3000000, 23150000, 145500000, 750000000 };

    /// <summary>
    /// Every opponent table ends at 1750000000, and their lengths run 8, 7, 6, 5, 3, 1 from
    /// opponent1 to opponent6.
    /// </summary>
    public static long[] opponent1 = new long[] { 666, 2000, 20000, 200000, 2000000, 35000000, 335000000, 1750000000 };
    public static long[] opponent2 = new long[] { 100, 17500, 175000, 1775000, 38750000, 385000000, 1750000000 };
    public static long[] opponent3 = new long[] { 15000, 150000, 1550000, 42500000, 450000000, 1750000000 };
    public static long[] opponent4 = new long[] { 125000, 1250000, 46250000, 515000000, 1750000000 };
    public static long[] opponent5 = new long[] { 50000000, 600000000, 1750000000 };
    public static long[] opponent6 = new long[] { 1750000000 };

    public static long[] chiliBombUpgrade = new long[] { 600000, 40000000, 2000000000};
    public static long[] chili = new long[] { 500000000 };
    public static long[] fuelFajitaUpgrade = new long[] { 500000, 35000000, 1900000000 };
    public static long[] fuel = new long[] { 375000000 };
    public static long[] paparazziPepperUpgrade = new long[] { 400000, 30000000, 1800000000 };
    public static long[] paparazzi = new long[] { 250000000 };
    public static long[] cashDoubleUpgrade = new long[] { 750000, 47500000, 2100000000 };
    public static long[] doubleMoney = new long[] { 250000000 };


    /// <summary>
    /// The cost grows by a factor of 3.5 per level up to level 5, then linearly in steps of 4000 ×
    /// 3.5^6. For example, level 2 gives 49000 and level 5 gives 2100875.
    /// </summary>
    internal static long PointsNeededTimeAttack(int level) {
	    if (level < 6) {
		    return (long)(4000 * Math.Pow(3.5, level));
	    } else {
		    // Level 6 gives 7353062 (7353062.5 truncated by the cast), which matches the
		    // exponential branch, so the curve has no jump; level 7 gives 14706125.
		    return (long)(4000 * Math.Pow(3.5, 6) * (level - 5));
	    }
    }

    /// <summary>
    /// Eleven entries, one per row of chestCash and chestGraph; the first two are 0.
    /// </summary>
    public static int[] keysForChest = new int[] { 0, 0, 14, 34, 54, 77, 104, 126, 147, 177, 217 };
    /// <summary>
    /// Eleven rows of three amounts each; rows 0 and 1 are identical, and the last row reaches
    /// 1000000000.
    /// </summary>
    public static long[][] chestCash = new long[][]
										{
	    									new long[] { 125, 200, 500 },
	    									new long[] { 125, 200, 500 },
	    									new long[] { 1000, 1500, 3750 },
	    									new long[] { 6000, 10000, 25000 },
	    									new long[] { 35000, 50000, 135000 },
	    									new long[] { 170000, 260000, 670000 },
	    									new long[] { 715000, 1100000, 2850000 },
	    									new long[] { 3400000, 5200000, 13500000 },
	    									new long[] { 14000000, 21500000, 57500000 },
	    									new long[] { 50000000, 75000000, 200000000 },
	    									new long[] { 200000000, 300000000, 1000000000 }
                                        };

	/// <summary>
	/// All eleven rows list the same three icon names, so the row nextChest picks does not change
	/// the name it returns.
	/// </summary>
	public static string[][] chestGraph = new string[][] {
														new string[] {
														"ui_icon_pinata_chest_01",
														"ui_icon_pinata_chest_02",
														"ui_icon_pinata_chest_03",
													},
														new string[] {
														"ui_icon_pinata_chest_01",
														"ui_icon_pinata_chest_02",
														"ui_icon_pinata_chest_03",
													},
													new string[] {
														"ui_icon_pinata_chest_01",
														"ui_icon_pinata_chest_02",
														"ui_icon_pinata_chest_03",
													},
													new string[] {
														"ui_icon_pinata_chest_01",
														"ui_icon_pinata_chest_02",
														"ui_icon_pinata_chest_03",
													},
													new string[] {
														"ui_icon_pinata_chest_01",
														"ui_icon_pinata_chest_02",
														"ui_icon_pinata_chest_03",
													},
													new string[] {
														"ui_icon_pinata_chest_01",
														"ui_icon_pinata_chest_02",
														"ui_icon_pinata_chest_03",
													},
													new string[] {
														"ui_icon_pinata_chest_01",
														"ui_icon_pinata_chest_02",
														"ui_icon_pinata_chest_03",
													},
													new string[] {
														"ui_icon_pinata_chest_01",
														"ui_icon_pinata_chest_02",
														"ui_icon_pinata_chest_03",
													},
													new string[] {
														"ui_icon_pinata_chest_01",
														"ui_icon_pinata_chest_02",
														"ui_icon_pinata_chest_03",
													},
													new string[] {
														"ui_icon_pinata_chest_01",
														"ui_icon_pinata_chest_02",
														"ui_icon_pinata_chest_03",
													},
	                                                new string[] {
														"ui_icon_pinata_chest_01",
														"ui_icon_pinata_chest_02",
														"ui_icon_pinata_chest_03",
													},
	};
								 
	/// <summary>
	/// Returns the last icon of the row after the saved chestLevel; at chest level 10 or above,
	/// the last of the 11 rows is used.
	/// </summary>
	public static string nextChest() {
		// For example, chestLevel 3 selects row 4, and chestLevel 12 gives 13, which is clamped to
		// row 10.
		int level = Math.Min((int) SaveObject.Get<Progress>().chestLevel + 1, chestGraph.Length - 1);
		string[] chest = chestGraph[level];
		// Every row has three names, so this index is always 2.
		int index = chestGraph[level].Length - 1;
		return chest[index];
								}


	/// <summary>
	/// The four new-game helpers ignore level and return 1 (1f for the gold multiplier).
	/// </summary>
	public static int newGameMaxMult(int level) {
		return 1; }
	public static float newGameGoldMult(int level) {
		return 1f; }
	public static int newGameOverclock(int level) {
		return 1; }
	public static long newGameStartGolds(int level) {
		return 1; }

	public static long overclockCosts(int level) {
		// level is promoted to long before the multiply, so the product is long arithmetic; level
		// 0 gives 3000000000 and level 4 gives 5000000000.
		return 3000000000L + level*500000000L; }


/// <summary>
/// Reads candiesTotal from the save on each access and casts it to int before the formula.
/// </summary>
public static long dustNeeded {
		get {
			return DustNeeded((int)SaveObject.Get<Progress>().candiesTotal);
		}
	}
	public static long DustNeeded(int level){		
		// Computes 4·level² + 50·level + 50 in float: level 7 gives 596, which rounds to 600, and
		// level 10 gives 950 unchanged. Above 16777216 a float cannot hold every integer, so very
		// large results are inexact before rounding.
		long num = (long)(4f*Mathf.Pow(level,2) +50*level + 50);	
		return RoundNearestTen(num);
	}
	static long RoundNearestTen(long num) {
												// Rounds half up on the last digit: 594 becomes 590,
												// while 595 and 596 become 600.
												long mod = num%10;
												return mod >= 5 ? num - mod + 10 : num - mod;}
}
