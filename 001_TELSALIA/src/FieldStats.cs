/*
 * Provides field tuning values as static getters that read GameHelper.instance on every access.
 * When riftLevel is 0, a getter uses currentStep as an index into its table, so currentStep must
 * be a valid index there (0 to 4 for the five-entry tables). For any other riftLevel, the getter
 * ignores the tables and computes the value from riftLevel. Most gummy and police getters return a
 * fixed value first when currentStep is negative. The air and police money getters are built on
 * the ground gummy money, so changing that table or formula changes all three.
 */
using UnityEngine;

public class FieldStats
{
	static float[] _doorStrength = new float[]{ 45, 85, 125, 170, 210 };
	static float[] _doorMoney = new float[]{ 150, 1100, 7000, 39500, 195000 };

	static float[] _speedRemovedPerBlock = new float[]{ 0.6f, 1f, 1.2f, 1.35f, 1.43f };
	/// <summary>
	/// This field is public and static, so any code can change it for every caller.
	/// </summary>
	public static float speedNeededToGothroughLastDoor = 120f;
		
	/// <summary>
	/// Rifts 1 to 9 add 20 per level to 210, so riftLevel 4 gives 270. Higher levels use 400 +
	/// (riftLevel − 12) × 16, so riftLevel 15 gives 448.
	/// </summary>
	public static float doorStrength {
		get {
			if (GameHelper.instance.riftLevel == 0) {
				return _doorStrength[GameHelper.instance.currentStep];
			}
			else if (GameHelper.instance.riftLevel <= 9) {
				return 210 + (GameHelper.instance.riftLevel - 1) * 20;
			}
			else {
				return 400 + (GameHelper.instance.riftLevel - 12) * 16;
			}
		}
	}

	static float[] _chanceOfBlockGettingDestroyed = new float[]{ 0, -13f, -23f, -33f, -43f, -43f };

	/// <summary>
	/// These values are negative. Rifts up to 12 subtract 1.667 per level from −43, so riftLevel 6
	/// gives about −53.0. Later rifts start at −66 and subtract 2 for each level past 12, so
	/// riftLevel 14 gives −70.
	/// </summary>
	public static float chanceOfBlockGettingDestroyed {
		get {
			if (GameHelper.instance.riftLevel == 0) {
				return _chanceOfBlockGettingDestroyed[GameHelper.instance.currentStep];
			}
			else if (GameHelper.instance.riftLevel <= 12) {
				return -43f - GameHelper.instance.riftLevel * 1.667f;
			}
			else {
				return -66f - (GameHelper.instance.riftLevel - 12) * 2f;
			}
		}
	}

	/// <summary>
	/// Doors pay only when riftLevel is 0; every riftLevel above 0 returns 0.
	/// </summary>
	public static float doorMoney {
		get {
			if (GameHelper.instance.riftLevel == 0) {
				return _doorMoney[GameHelper.instance.currentStep];
			}
			else {
				return 0;
			}
		}
	}

	/// <summary>
	/// This rift formula switches after level 8, not after level 9 as doorStrength does. riftLevel
	/// 5 gives 0.6 + 4 × 0.0925 = 0.97, riftLevel 9 gives 1.34 and riftLevel 11 gives 1.384.
	/// </summary>
	public static float speedRemovedPerBlock {
		get {
			if (GameHelper.instance.riftLevel == 0) {
				return _speedRemovedPerBlock[GameHelper.instance.currentStep];
			}
			else if (GameHelper.instance.riftLevel < 9) {
				return 0.6f + (GameHelper.instance.riftLevel - 1) * 0.0925f;
			}
			else {
				return 1.34f + (GameHelper.instance.riftLevel - 9) * 0.022f;
			}
		}
	}

	static float[] _groundGummyBoost = new float[]{ -1.85f, -3.95f, -5.9f, -8.05f, -10.5f };
	static float[] _groundGummyBounce = new float[]{ 2, 2, 2, 2, 2 };
	static float[] _groundGummyStomp = new float[]{ 0.1f, 0.095f, 0.09f, 0.085f, 0.08f };
	/// <summary>
	/// This table is public and has nine entries, not five, because the rift branches of
	/// groundGummyMoney read indices 5 to 8 directly.
	/// </summary>
	public static float[] _groundGummyMoney = new float[]{ 9, 45, 202, 708, 1415, 4253, 12120, 33580, 75000 };

	/// <summary>
	/// Rifts lower the boost by 1.2 per level from −10.5, which is the last table entry, so
	/// riftLevel 5 gives −16.5.
	/// </summary>
	public static float groundGummyBoost {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return -20;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _groundGummyBoost[GameHelper.instance.currentStep];
			}
			else {
				return -10.5f - GameHelper.instance.riftLevel * 1.2f;
			}
		}
	}

	public static float groundGummyBounce {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return 2;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _groundGummyBounce[GameHelper.instance.currentStep];
			}
			else {
				return 2;
			}
		}
	}

	public static float groundGummyStomp {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return 0.05f;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _groundGummyStomp[GameHelper.instance.currentStep];
			}
			else {
				return 0.06f;
			}
		}
	}

	/// <summary>
	/// Rifts 1 to 8 step through table entries 5 to 8, using each entry once as is and then × 1.5;
	/// for example, riftLevel 4 gives 12120 × 1.5 = 18180. Above level 8 it adds 2000 per level to
	/// 112500, so riftLevel 10 gives 116500.
	/// </summary>
	public static float groundGummyMoney {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return 0;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _groundGummyMoney[GameHelper.instance.currentStep];
			}
			else if (GameHelper.instance.riftLevel == 1) {
				return _groundGummyMoney[5];
			}
			else if (GameHelper.instance.riftLevel == 2) {
				return _groundGummyMoney[5] * 1.5f;
			}
			else if (GameHelper.instance.riftLevel == 3) {
				return _groundGummyMoney[6];
			}
			else if (GameHelper.instance.riftLevel == 4) {
				return _groundGummyMoney[6] * 1.5f;
			}
			else if (GameHelper.instance.riftLevel == 5) {
				return _groundGummyMoney[7];
			}
			else if (GameHelper.instance.riftLevel == 6) {
				return _groundGummyMoney[7] * 1.5f;
			}
			else if (GameHelper.instance.riftLevel == 7) {
				return _groundGummyMoney[8];
			}
			else if (GameHelper.instance.riftLevel == 8) {
				return _groundGummyMoney[8] * 1.5f;
			}
			else {
				return _groundGummyMoney[8] * 1.5f + (GameHelper.instance.riftLevel - 8) * 2000;
			}
		}
	}

	static float[] _airGummyBoost = new float[]{ 0, 0, 0, 0, 0 };
	static float[] _airGummyBounce = new float[]{ 3, 3, 3, 3, 3 };
	static float[] _airGummyStomp = new float[]{ 0.2f, 0.18f, 0.16f, 0.14f, 0.12f };
	
	public static float airGummyBoost {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return 0;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _airGummyBoost[GameHelper.instance.currentStep];
			}
			else {
				return 0;
			}
		}
	}
	
	/// <summary>
	/// When riftLevel is 0 it adds 0.25 to a table of 3s, which gives 3.25 at every step; rifts
	/// return 3.
	/// </summary>
	public static float airGummyBounce {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return 3;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _airGummyBounce[GameHelper.instance.currentStep] + 0.25f;
			}
			else {
				return 3;
			}
		}
	}
	
	public static float airGummyStomp {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return 0.1f;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _airGummyStomp[GameHelper.instance.currentStep];
			}
			else {
				return 0.1f;
			}
		}
	}
	
	/// <summary>
	/// This is 1.5 times the ground gummy money: at riftLevel 0 and step 2 that is 202 × 1.5 = 303.
	/// In rifts it calls groundGummyMoney, which checks currentStep and riftLevel again.
	/// </summary>
	public static float airGummyMoney {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return 0;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _groundGummyMoney[GameHelper.instance.currentStep] * 1.5f;
			}
			else {
				return groundGummyMoney * 1.5f;
			}
		}
	}
	
	static float[] _groundSlowing = new float[]{ -4, -8, -12, -16, -20, 0 };
	static float[] _policeSlowing = new float[]{ -14, -21, -29, -38, -48 };
	static float[] _policeBounce = new float[]{ 1, 1, 1, 1, 1 };
	static float[] _policeStomp = new float[]{ 0.05f, 0.045f, 0.04f, 0.035f, 0.03f };

	public static float groundSlowing {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return -100;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _groundSlowing[GameHelper.instance.currentStep];
			}
			else {
				return -21 - GameHelper.instance.riftLevel * 2;
			}
		}
	}

	/// <summary>
	/// Rift slowing is −48 minus 3 per level, so riftLevel 4 gives −60. A negative currentStep
	/// gives −200, twice the groundSlowing fallback.
	/// </summary>
	public static float policeSlowing {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return -200;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _policeSlowing[GameHelper.instance.currentStep];
			}
			else {
				return -48 - GameHelper.instance.riftLevel * 3;
			}
		}
	}

	public static float policeBounceBoost {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return 0;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _policeBounce[GameHelper.instance.currentStep];
			}
			else {
				return 1;
			}
		}
	}

	public static float policeStomp {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return 0;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _policeStomp[GameHelper.instance.currentStep];
			}
			else {
				return 0;
			}
		}
	}

	/// <summary>
	/// This is one fifth of the ground gummy money, so at riftLevel 0 and step 2 it gives 202 × 0.2
	/// = 40.4.
	/// </summary>
	public static float policeMoney {
		get {
			if (GameHelper.instance.currentStep < 0) {
				return 0;
			}

			if (GameHelper.instance.riftLevel == 0) {
				return _groundGummyMoney[GameHelper.instance.currentStep] * 0.2f;
			}
			else {
				return groundGummyMoney * 0.2f;
			}
		}
	}
}
