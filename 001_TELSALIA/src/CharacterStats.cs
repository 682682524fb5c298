/*
 * Turns the saved upgrade and opponent levels from SaveObject.Get<Progress>() into gameplay
 * numbers. Most getters read the level afresh on each access and use it as an index into a private
 * table. Where the level runs past the end of the table, they carry on with a formula that starts
 * from or near the table's last entry, so stats keep growing. The three speed getters and
 * cakecarver blend several upgrade levels with fixed weights, each weight scaled by 9 divided by a
 * public ...Length field. Opponent getters pick a table by curOpponent and index it with that
 * opponent's own saved level.
 */
using UnityEngine;

public class CharacterStats {
	/// <summary>
	/// Each ...Length value is used as a divisor in the factor 9/length that scales a weight in the
	/// blended getters. A length of 9 leaves the weight unchanged, 8 multiplies it by 1.125 and 5
	/// by 1.8. These fields are public and mutable, so changing one at runtime rescales those
	/// blends.
	/// </summary>
	public static float bouncinessLength = 9f;
	public static float maxStompLength = 9f;
	public static float oilLength = 9f;
	public static float extractorLength = 9f;
	public static float pickpocketLength = 9f;
	public static float speedometerLength = 9f;
	public static float launchPowerLength = 9f;
	public static float bodybuildingLength = 9f;
	public static float cakecarverLength = 9f;
	public static float luckLength = 8f;
	public static float strengthLength = 8f;
	public static float copControlLength = 8f;
	public static float aerodynamicsLength = 5f;
	public static float pantsonfireLength = 3f;
	public static float stompInDoorLength = 8f;
	
	/// <summary>
	/// Per-stat lookup tables indexed by the saved upgrade level; a level equal to or above a
	/// table's Length takes the formula branch of the matching getter instead. Levels are expected
	/// to be non-negative, since a negative index would throw.
	/// </summary>
	private static float[] _aerodynamics = new float[6] {0.9975f, 0.998325f, 0.99887776f, 0.9992481f, 0.9994962f, 0.99966246f};
	private static float[] _gummyBoost = new float[2] {0.955f, 0.96f};
	private static int[] _maxStomp = new int[10] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10};
	private static float[] _bounciness = new float[10] {0.0f, 0.0111f, 0.0222f, 0.0333f, 0.0444f, 0.0555f, 0.0666f, 0.0777f, 0.0888f, 0.0999f};
	private static float[] _speedAddGround = new float[10] {0f, 3.0f, 6f, 9f, 12f, 15f, 18f, 21f, 24f, 27f};
	private static float[] _speedAdd = new float[10] {0f, 1.75f, 3.5f, 5.25f, 7f, 8.75f, 10.5f, 12.25f, 14f, 15.75f};
	private static float[] _speedAddCop = new float[10] {0f, 5f, 10f, 15f, 20f, 25f, 30f, 35f, 40f, 45f};
	private static float[] _copControlSpawnRate = new float[9] {1f, 0.9975f, 0.9950f, 0.9925f, 0.9900f, 0.9875f, 0.9850f, 0.9825f, 0.9800f };
	private static float[] _stompInDoor = new float[9] {0f, 45f, 50f, 55f, 60f, 65f, 70f, 75f, 80};
	
	private static float[] _launchPower = new float[10] {30f, 40f, 50f, 60f, 70f, 80f, 90f, 100f, 110f, 120f};
	private static float[] _speedometer = new float[10] {65f, 100f, 135f, 170f, 205f, 240f, 275f, 310f, 345f, 380f};
	
	private static float[] _pickpocket = new float[10] {1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 2.0f};
	private static float[] _strength = new float[9] {0f, 25f, 50f, 75f, 100f, 125f, 150f, 175f, 200f};
	
	private static float[] _bodybuilding = new float[10] {1f, 2f, 3.5f, 5.5f, 8f, 11f, 14.5f, 18.2f, 23f, 28f};	
	private static float[] _cakecarver = new float[10] {0f, 1f, 2f, 3f, 4f, 5f, 6f, 7f, 8f, 9f};
	private static int[] _luck = new int[9] {0, 1, 2, 3, 4, 5, 6, 7, 8};
	
	/// <summary>
	/// Six names, the same count as the six opponent health and money tables below.
	/// </summary>
	public static string[] opponents = new string[6] {"AnnouncerGummy", "Bernerds", "ChocolateBunny", "IceCreamWizard", "MechaAnnouncerGummy", "Fly"};
	
	/// <summary>
	/// Each table is indexed by that opponent's saved level. The first five start with a 666 entry
	/// at level 0, and each table's length bounds the levels its getter can serve.
	/// </summary>
	private static float[] _opponent1Health = new float[9] {666f, 10f, 19f, 30f, 43f, 57f, 71f, 83f, 93f};
	private static float[] _opponent2Health = new float[8] {666f, 30f, 50f, 73f, 100f, 128f, 157f, 185f};
	private static float[] _opponent3Health = new float[7] {666f, 61f, 91f, 124f, 160f, 196f, 231f};
	private static float[] _opponent4Health = new float[6] {666f, 110f, 152f, 198f, 247f, 278f};
	private static float[] _opponent5Health = new float[4] {666f, 275f, 326f, 370f};
	private static float[] _opponent6Health = new float[4] {150f, 150f, 150f, 150f};
	
	/// <summary>
	/// Reward tables, indexed the same way as the health tables above and selected by curOpponent
	/// in opponentMoney.
	/// </summary>
	private static float[] _opponent1Money = new float[9] {1f, 150f, 400f, 2750f, 28000f, 240000f, 1620000f, 9275000f, 60000000f};
	private static float[] _opponent2Money = new float[8] {2f, 700f, 4500f, 45000f, 400000f, 2800000f, 16500000f, 100000000f};
	private static float[] _opponent3Money = new float[7] {3f, 5650f, 55000f, 500000f, 3400000f, 20200000f, 125000000f};
	private static float[] _opponent4Money = new float[6] {4f, 65000f, 600000f, 4000000f, 24000000f, 150000000f};
	private static float[] _opponent5Money = new float[4] {5f, 5300000f, 31500000f, 200000000f};
	private static float[] _opponent6Money = new float[9] {200000000f, 200000000f, 200000000f, 200000000f, 200000000f, 200000000f, 200000000f, 200000000f, 200000000f};
	
	/// <summary>
	/// Launch tables shared by all opponents; the getters add a per-opponent offset to the level,
	/// so later opponents start further along the same curve.
	/// </summary>
	private static float[] _opponentDefendLaunch = new float[9] {0.80f, 0.80f, 0.90f, 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f};
	private static float[] _opponentNormalLaunch = new float[12] {1.00f, 1.25f, 1.33f, 1.42f, 1.5f, 1.58f, 1.67f, 1.75f, 1.833f, 1.9f, 2.0f, 2.1f};
	private static float[] _opponentPerfectLaunch = new float[12] {1f, 1.5f, 1.67f, 1.83f, 2f, 2.17f, 2.33f, 2.5f, 2.67f, 2.88f, 3f, 3.1f};
	
	private static float[] _fuelRegen = new float[4] {0.006f, 0.007f, 0.008f, 0.009f};
	private static float[] _fuelAdd = new float[4] {3f, 4f, 5f, 6f};
	private static float[] _chiliBoomHorizontal = new float[4] {100, 150, 200, 250};
	private static float[] _chiliBoomExplosRadius = new float[4] {375f, 425f, 475f, 575f};
	private static float[] _chiliBoomVertical = new float[4] {50f, 55f, 60f, 65f};
	private static float[] _pepperSpeedMult = new float[4] {1.3f, 1.45f, 1.6f, 1.75f};
	private static float[] _pepperHurtMult = new float[4] {1.25f, 1.5f, 1.75f, 2.0f};
	
	private static float[] _cashDoublerTime = new float[4] {2f, 2.75f, 3.5f, 4.25f};
	
	public static float aerodynamics { get {
		// A negative num means the level is inside the table. Otherwise num + 1 counts the levels
		// past the table's last entry, and each one moves b 18% of the remaining way toward 1. For
		// example, level 6 takes one step: 0.99966246 + 0.00033754 * 0.18 ≈ 0.9997232.
		int num = (int)SaveObject.Get<Progress>().aerodynamics - _aerodynamics.Length;
		if (num < 0) {
			return _aerodynamics[(int)SaveObject.Get<Progress>().aerodynamics];
		}
		else {
			num += 1;
			float b = _aerodynamics[_aerodynamics.Length-1];
			for (int n = 0; n < num; n++) {
				b = (1 - b) * 0.18f + b;
			}
			return b;
		}
	}}
	public static float gummyBoost { get {
		// Levels 0 and 1 come from the table. From level 2 on, the result lerps from 1 toward 0.96
		// by 0.66^n, where n = level - 1. Level 2 gives 1 - 0.04 * 0.66 = 0.9736, and level 3
		// gives 1 - 0.04 * 0.4356 ≈ 0.98258, so the result rises toward 1 as n grows.
		int num = (int)SaveObject.Get<Progress>().gummyBoost - _gummyBoost.Length;
		if (num < 0) {
			return _gummyBoost[(int)SaveObject.Get<Progress>().gummyBoost];
		}
		else {
			num += 1;
			return Mathf.Lerp(1f, 0.96f, Mathf.Pow(0.66f, (float)num));
		}
	}}
	
	public static int maxStomp { get {
		// The stomp count is the saved level plus one, so level 0 allows 1 and level 4 allows 5.
		int num = (int)SaveObject.Get<Progress>().maxStomp + 1;
		return num;
	}}
	
	public static float bounciness { get {
		// Past the ten-entry table the value grows linearly by 0.005 per level from 0.1. Level 10
		// gives 0.105 and level 12 gives 0.115.
		int num = (int)SaveObject.Get<Progress>().bounciness - _bounciness.Length;
		if (num < 0) {
			return _bounciness[(int)SaveObject.Get<Progress>().bounciness];
		}
		else {
			num += 1;
			return 0.1f + (0.005f * num);
		}
	}}
	
	public static float bouncinessNorm { get {
		// Inside the table the level is divided by 9f, so level 9 maps to exactly 1. Past it, each
		// further level adds 0.066, so level 10 gives 1.066.
		int num = (int)SaveObject.Get<Progress>().bounciness - _bounciness.Length;
		if (num < 0)
		{
			return (int)SaveObject.Get<Progress>().bounciness / 9f;
		}
		else
		{
			num += 1;
			return 1f + (0.066f * num);
		}
	}}
	
	/// <summary>
	/// Blends seven upgrade levels into one ground-speed bonus. Each level maps through
	/// _speedAddGround while inside the table, or past it through 27 plus a per-upgrade step. The
	/// weights 0.3, 0.2, 0.2, 0.1, 0.05, 0.05 and 0.1 sum to 1. With every level at 0 the result is
	/// 0.
	/// </summary>
	public static float speedAddGround { get { 
			float value;
			int num = (int)SaveObject.Get<Progress>().oil;
			num -= _speedAddGround.Length;
			if(num >= 0) {
				num++;
				// Oil past the table steps 50 per extra level, so oil level 10 gives 27 + 5 * 10 =
				// 77. This formula is independent of the other upgrades below, which use their own
				// step sizes.
				value = 27f+5f*(num*10);
			}
			else {
				value = _speedAddGround[(int)SaveObject.Get<Progress>().oil];
			}
			
			float value2;
			int num2 = (int)SaveObject.Get<Progress>().bounciness;
			num2 -= _speedAddGround.Length;
			if(num2 >= 0) {
				num2++;
				// Bounciness, extractor, bodybuilding and copControl step 25 per extra level, so
				// level 10 gives 52.
				value2 = 27f+5f*(num2*5);
			}
			else {
				value2 = _speedAddGround[(int)SaveObject.Get<Progress>().bounciness];
			}
			
			float value3;
			int num3 = (int)SaveObject.Get<Progress>().extractor;
			num3 -= _speedAddGround.Length;
			if(num3 >= 0) {
				num3++;
				value3 = 27f+5f*(num3*5);
			}
			else {
				value3 = _speedAddGround[(int)SaveObject.Get<Progress>().extractor];
			}
			
			float value4;
			int num4 = (int)SaveObject.Get<Progress>().bodybuilding;
			num4 -= _speedAddGround.Length;
			if(num4 >= 0) {
				num4++;
				value4 = 27f+5f*(num4*5);
			}
			else {
				value4 = _speedAddGround[(int)SaveObject.Get<Progress>().bodybuilding];
			}
			
			float value5;
			int num5 = (int)SaveObject.Get<Progress>().copControl;
			num5 -= _speedAddGround.Length;
			if(num5 >= 0) {
				num5++;
				value5 = 27f+5f*(num5*5);
			}
			else {
				value5 = _speedAddGround[(int)SaveObject.Get<Progress>().copControl];
			}
			
			float value6;
			int num6 = (int)SaveObject.Get<Progress>().launchPower;
			num6 -= _speedAddGround.Length;
			if(num6 >= 0) {
				num6++;
				// Launch power and max stomp step only 5 per extra level, so level 10 gives 32.
				value6 = 27f+5f*num6;
			}
			else {
				value6 = _speedAddGround[(int)SaveObject.Get<Progress>().launchPower];
			}
			
			float value7;
			int num7 = (int)SaveObject.Get<Progress>().maxStomp;
			num7 -= _speedAddGround.Length;
			if(num7 >= 0) {
				num7++;
				value7 = 27f+5f*num7;
			}
			else {
				value7 = _speedAddGround[(int)SaveObject.Get<Progress>().maxStomp];
			}
			
			// copControlLength is 8, so the copControl term's weight becomes 0.05 * 9/8 = 0.05625;
			// the other terms here keep their listed weights while their lengths stay at 9.
			return value * ( (9f/CharacterStats.oilLength)*0.3f ) +
					value2 * ( (9f/CharacterStats.bouncinessLength)*0.2f ) +
					value3 * ( (9f/CharacterStats.extractorLength)*0.2f ) +
					value4 * ( (9f/CharacterStats.bodybuildingLength)*0.1f ) +
					value5 * ( (9f/CharacterStats.copControlLength)*0.05f ) +
					value6 * ( (9f/CharacterStats.launchPowerLength)*0.05f ) +
					value7 * ( (9f/CharacterStats.maxStompLength)*0.1f );
	}}
	
	/// <summary>
	/// Same seven-upgrade blend as speedAddGround, but through _speedAdd, with extractor weighted
	/// most heavily at 0.44. The weights again sum to 1.
	/// </summary>
	public static float speedAdd { get { 
			float value;
			int num = (int)SaveObject.Get<Progress>().oil;
			num -= _speedAdd.Length;
			if(num >= 0) {
				num++;
				// Past the table, oil, bounciness, bodybuilding and copControl add 4.5 per extra
				// level, so level 10 gives 15.75 + 4.5 = 20.25. Extractor adds 9 per level, and
				// launchPower and maxStomp add 2.25.
				value = 15.75f+2.25f*num*2;
			}
			else {
				value = _speedAdd[(int)SaveObject.Get<Progress>().oil];
			}
			
			float value2;
			int num2 = (int)SaveObject.Get<Progress>().bounciness;
			num2 -= _speedAdd.Length;
			if(num2 >= 0) {
				num2++;
				value2 = 15.75f+2.25f*num2*2;
			}
			else {
				value2 = _speedAdd[(int)SaveObject.Get<Progress>().bounciness];
			}
			
			float value3;
			int num3 = (int)SaveObject.Get<Progress>().extractor;
			num3 -= _speedAdd.Length;
			if(num3 >= 0) {
				num3++;
				value3 = 15.75f+2.25f*num3*4;
			}
			else {
				value3 = _speedAdd[(int)SaveObject.Get<Progress>().extractor];
			}
			
			float value4;
			int num4 = (int)SaveObject.Get<Progress>().bodybuilding;
			num4 -= _speedAdd.Length;
			if(num4 >= 0) {
				num4++;
				value4 = 15.75f+2.25f*num4*2;
			}
			else {
				value4 = _speedAdd[(int)SaveObject.Get<Progress>().bodybuilding];
			}
			
			float value5;
			int num5 = (int)SaveObject.Get<Progress>().copControl;
			num5 -= _speedAdd.Length;
			if(num5 >= 0) {
				num5++;
				value5 = 15.75f+2.25f*num5*2;
			}
			else {
				value5 = _speedAdd[(int)SaveObject.Get<Progress>().copControl];
			}
			
			float value6;
			int num6 = (int)SaveObject.Get<Progress>().launchPower;
			num6 -= _speedAdd.Length;
			if(num6 >= 0) {
				num6++;
				value6 = 15.75f+2.25f*num6;
			}
			else {
				value6 = _speedAdd[(int)SaveObject.Get<Progress>().launchPower];
			}
			
			float value7;
			int num7 = (int)SaveObject.Get<Progress>().maxStomp;
			num7 -= _speedAdd.Length;
			if(num7 >= 0) {
				num7++;
				value7 = 15.75f+2.25f*num7;
			}
			else {
				value7 = _speedAdd[(int)SaveObject.Get<Progress>().maxStomp];
			}
			
			return value * ( (9f/CharacterStats.oilLength)*0.13f ) +
					value2 * ( (9f/CharacterStats.bouncinessLength)*0.13f ) +
					value3 * ( (9f/CharacterStats.extractorLength)*0.44f ) +
					value4 * ( (9f/CharacterStats.bodybuildingLength)*0.1f ) +
					value5 * ( (9f/CharacterStats.copControlLength)*0.05f ) +
					value6 * ( (9f/CharacterStats.launchPowerLength)*0.05f ) +
					value7 * ( (9f/CharacterStats.maxStompLength)*0.1f );
	}}
	
	/// <summary>
	/// Same seven-upgrade blend through _speedAddCop, with copControl weighted 0.45. Past the
	/// table, most upgrades add 12 per extra level from 45. For example, oil level 10 gives 45 + 12
	/// = 57.
	/// </summary>
	public static float speedAddCop { get { 
			float value;
			int num = (int)SaveObject.Get<Progress>().oil;
			num -= _speedAddCop.Length;
			if(num >= 0) {
				num++;
				value = 45+12*num;
			}
			else {
				value = _speedAddCop[(int)SaveObject.Get<Progress>().oil];
			}
			
			float value2;
			int num2 = (int)SaveObject.Get<Progress>().bounciness;
			num2 -= _speedAddCop.Length;
			if(num2 >= 0) {
				num2++;
				value2 = 45+12*num2;
			}
			else {
				value2 = _speedAddCop[(int)SaveObject.Get<Progress>().bounciness];
			}
			
			float value3;
			int num3 = (int)SaveObject.Get<Progress>().extractor;
			num3 -= _speedAddCop.Length;
			if(num3 >= 0) {
				num3++;
				value3 = 45+12*num3;
			}
			else {
				value3 = _speedAddCop[(int)SaveObject.Get<Progress>().extractor];
			}
			
			float value4;
			int num4 = (int)SaveObject.Get<Progress>().bodybuilding;
			num4 -= _speedAddCop.Length;
			if(num4 >= 0) {
				num4++;
				value4 = 45+12*num4;
			}
			else {
				value4 = _speedAddCop[(int)SaveObject.Get<Progress>().bodybuilding];
			}
			
			float value5;
			int num5 = (int)SaveObject.Get<Progress>().copControl;
			num5 -= _speedAddCop.Length;
			if(num5 >= 0) {
				num5++;
				// copControl steps six times as fast as the others, so copControl level 10 gives
				// 45 + 72 = 117. The int result converts to float on assignment.
				value5 = 45+12*num5*6;
			}
			else {
				value5 = _speedAddCop[(int)SaveObject.Get<Progress>().copControl];
			}
			
			float value6;
			int num6 = (int)SaveObject.Get<Progress>().launchPower;
			num6 -= _speedAddCop.Length;
			if(num6 >= 0) {
				num6++;
				value6 = 45+12*num6;
			}
			else {
				value6 = _speedAddCop[(int)SaveObject.Get<Progress>().launchPower];
			}
			
			float value7;
			int num7 = (int)SaveObject.Get<Progress>().maxStomp;
			num7 -= _speedAddCop.Length;
			if(num7 >= 0) {
				num7++;
				value7 = 45+12*num7;
			}
			else {
				value7 = _speedAddCop[(int)SaveObject.Get<Progress>().maxStomp];
			}
			
			return value * ( (9f/CharacterStats.oilLength)*0.08f ) +
					value2 * ( (9f/CharacterStats.bouncinessLength)*0.08f ) +
					value3 * ( (9f/CharacterStats.extractorLength)*0.08f ) +
					value4 * ( (9f/CharacterStats.bodybuildingLength)*0.16f ) +
					value5 * ( (9f/CharacterStats.copControlLength)*0.45f ) +
					value6 * ( (9f/CharacterStats.launchPowerLength)*0.05f ) +
					value7 * ( (9f/CharacterStats.maxStompLength)*0.1f );
	}}
	
	public static float copControlSpawnRate { get {
		// Levels 0–8 come from the nine-entry table. Each level beyond multiplies the last entry,
		// 0.98, by 0.86 once more: level 9 gives 0.8428 and level 10 gives about 0.7248.
		int num = (int)SaveObject.Get<Progress>().copControl - _copControlSpawnRate.Length;
		if (num < 0) {
			return _copControlSpawnRate[(int)SaveObject.Get<Progress>().copControl];
		}
		else {
			num += 1;
			float b = _copControlSpawnRate[_copControlSpawnRate.Length-1];
			for (int n = 0; n<num; n++) {
				b = b*0.86f;
			}
			return b;
		}
	}}
	
	public static float stompInDoor { get {
		// Levels 0–8 come from the table. From level 9 the value rises 8.85 per level from 80, so
		// level 9 gives 88.85.
		int num = (int)SaveObject.Get<Progress>().stompInDoor - _stompInDoor.Length;
		if (num < 0) {
			return _stompInDoor[(int)SaveObject.Get<Progress>().stompInDoor];
		}
		else {
			num += 1;
			return 80 + (8.85f * num);
		}
	}}
	
	public static float launchPower { get {
		// Past the ten-entry table each level adds 20 to 120, so level 10 gives 140.
		int num = (int)SaveObject.Get<Progress>().launchPower - _launchPower.Length;
		if (num < 0) {
			return _launchPower[(int)SaveObject.Get<Progress>().launchPower];
		}
		else {
			num += 1;
			return 120 + (20 * num);
		}
	}}
	
	public static float speedometer { get {
		// Past the table each level adds 25 to 380, so level 10 gives 405.
		int num = (int)SaveObject.Get<Progress>().speedometer - _speedometer.Length;
		if (num < 0) {
			return _speedometer[(int)SaveObject.Get<Progress>().speedometer];
		}
		else {
			num += 1;
			return 380 + (25 * num);
		}
	}}
	
	/// <summary>
	/// Reads the table directly with no formula branch, so level must be within 0–9; any other
	/// value throws IndexOutOfRangeException.
	/// </summary>
	public static float speedometerForShake(int level) {
		return _speedometer[level];
	}
	
	public static float pickpocket { get {
		// Past the table each level adds 0.3 to 2, so level 10 gives 2.3.
		int num = (int)SaveObject.Get<Progress>().pickpocket - _pickpocket.Length;
		if (num < 0) {
			return _pickpocket[(int)SaveObject.Get<Progress>().pickpocket];
		}
		else {
			num += 1;
			return 2 + (0.3f * num);
		}
	}}
	
	/// <summary>
	/// The table holds nine entries, levels 0–8. From level 9 each level adds 25 to 200, so level 9
	/// gives 225.
	/// </summary>
	public static float strength { get {int num = (int)SaveObject.Get<Progress>().strength - _strength.Length;
		if (num < 0) {
			return _strength[(int)SaveObject.Get<Progress>().strength];
		}
		else {
			num += 1;
			return 200 + (25 * num);
		}
	}}
	
	public static float bodybuilding { get { 
		// Past the table each level adds 5 to 28, so level 10 gives 33.
		int num = (int)SaveObject.Get<Progress>().bodybuilding - _bodybuilding.Length;
		if (num < 0) {
			return _bodybuilding[(int)SaveObject.Get<Progress>().bodybuilding];
		}
		else {
			num += 1;
			return 28 + (5 * num);
		}
	}}
	
	/// <summary>
	/// Blends several upgrade levels through _cakecarver, where level n inside the table maps to n
	/// and each level past it adds 1 to 9. The cakecarver level dominates with weight 0.6, and a
	/// constant 1.55 is added. With every level at 0 the result is 1.55, and cakecarver level 9
	/// alone gives 1.55 + 9 * 0.6 = 6.95.
	/// </summary>
	public static float cakecarver { get {
			float value;
			int num = (int)SaveObject.Get<Progress>().oil;
			num -= _cakecarver.Length;
			if(num >= 0) {
				num++;
				value = 9f+1f*num;
			}
			else {
				value = _cakecarver[(int)SaveObject.Get<Progress>().oil];
			}
			
			float value2;
			int num2 = (int)SaveObject.Get<Progress>().cakecarver;
			num2 -= _cakecarver.Length;
			if(num2 >= 0) {
				num2++;
				value2 = 9f+1f*num2;
			}
			else {
				value2 = _cakecarver[(int)SaveObject.Get<Progress>().cakecarver];
			}
			
			float value3;
			int num3 = (int)SaveObject.Get<Progress>().extractor;
			num3 -= _cakecarver.Length;
			if(num3 >= 0) {
				num3++;
				value3 = 9f+1f*num3;
			}
			else {
				value3 = _cakecarver[(int)SaveObject.Get<Progress>().extractor];
			}
			
			float value4;
			int num4 = (int)SaveObject.Get<Progress>().bodybuilding;
			num4 -= _cakecarver.Length;
			if(num4 >= 0) {
				num4++;
				value4 = 9f+1f*num4;
			}
			else {
				value4 = _cakecarver[(int)SaveObject.Get<Progress>().bodybuilding];
			}
			
			float value5;
			int num5 = (int)SaveObject.Get<Progress>().copControl;
			num5 -= _cakecarver.Length;
			if(num5 >= 0) {
				num5++;
				value5 = 9f+1f*num5;
			}
			else {
				value5 = _cakecarver[(int)SaveObject.Get<Progress>().copControl];
			}
			
			float value6;
			int num6 = (int)SaveObject.Get<Progress>().bounciness;
			num6 -= _cakecarver.Length;
			if(num6 >= 0) {
				num6++;
				// Bounciness past the table rises only 0.5 per extra level, so level 10 gives 9.5.
				value6 = 9f+1f*num6*0.5f;
			}
			else {
				value6 = _cakecarver[(int)SaveObject.Get<Progress>().bounciness];
			}
			
			float value7;
			int num7 = (int)SaveObject.Get<Progress>().strength;
			num7 -= _cakecarver.Length;
			if(num7 >= 0) {
				num7++;
				value7 = 9f+1f*num7;
			}
			else {
				value7 = _cakecarver[(int)SaveObject.Get<Progress>().strength];
			}
			
			float value8;
			int num8 = (int)SaveObject.Get<Progress>().launchPower;
			num8 -= _cakecarver.Length;
			if(num8 >= 0) {
				num8++;
				value8 = 9f+1f*num8;
			}
			else {
				value8 = _cakecarver[(int)SaveObject.Get<Progress>().launchPower];
			}
			
			float value9;
			int num9 = (int)SaveObject.Get<Progress>().speedometer;
			num9 -= _cakecarver.Length;
			if(num9 >= 0) {
				num9++;
				value9 = 9f+1f*num9;
			}
			else {
				value9 = _cakecarver[(int)SaveObject.Get<Progress>().speedometer];
			}
			
			float value10;
			int num10 = (int)SaveObject.Get<Progress>().maxStomp;
			num10 -= _cakecarver.Length;
			if(num10 >= 0) {
				num10++;
				value10 = 9f+1f*num10;
			}
			else {
				value10 = _cakecarver[(int)SaveObject.Get<Progress>().maxStomp];
			}
			
			float value12;
			int num12 = (int)SaveObject.Get<Progress>().stompInDoor;
			num12 -= _stompInDoor.Length;
			if(num12 >= 0) {
				num12++;
				value12 = 1f*num12;
			}
			else {
				value12 = 0;
			}
			
			float value13;
			int num13 = (int)SaveObject.Get<Progress>().aerodynamics;
			// Aerodynamics contributes nothing while inside its six-entry table, then counts the
			// levels past it: level 6 gives 1 and level 7 gives 2. Its weight is 0.1 * 9/5 = 0.18
			// because aerodynamicsLength is 5.
			num13 -= _aerodynamics.Length;
			if(num13 >= 0) {
				num13++;
				value13 = 1f*num13;
			}
			else {
				value13 = 0;
			}
			
			return value * ( (9f/CharacterStats.oilLength)*0.05f ) +
					value2 * ( (9f/CharacterStats.cakecarverLength)*0.6f ) +
					value3 * ( (9f/CharacterStats.extractorLength)*0.05f ) +
					value4 * ( (9f/CharacterStats.bodybuildingLength)*0.05f ) +
					value5 * ( (9f/CharacterStats.copControlLength)*0.05f ) +
					value6 * ( (9f/CharacterStats.bouncinessLength)*0.05f ) +
					value8 * ( (9f/CharacterStats.launchPowerLength)*0.05f ) +
					value9 * ( (9f/CharacterStats.speedometerLength)*0.1f ) +
					value13 * ( (9f/CharacterStats.aerodynamicsLength)*0.1f ) + 
					1.55f;
	}}
	
	public static float cakeCarveRadius { get {
			return 80f;
	}}
	
	public static int luck { get { return (int)SaveObject.Get<Progress>().luck; } }
	
	public static float opponentMoney { get {
		// curOpponent 0–5 picks the reward table, which is then indexed by that opponent's saved
		// level. Any other curOpponent returns 0.
		int opponent = SaveObject.Get<Progress>().curOpponent;
		switch (opponent) {
		case 0:
			return _opponent1Money[(int)SaveObject.Get<Progress>().opponent1];
		case 1:
			return _opponent2Money[(int)SaveObject.Get<Progress>().opponent2];
		case 2:
			return _opponent3Money[(int)SaveObject.Get<Progress>().opponent3];
		case 3:
			return _opponent4Money[(int)SaveObject.Get<Progress>().opponent4];
		case 4:
			return _opponent5Money[(int)SaveObject.Get<Progress>().opponent5];
		case 5:
			return _opponent6Money[(int)SaveObject.Get<Progress>().opponent6];
		}
		return 0f;
	}}
	
	public static float opponentHealth { get {
		// Selection works as in opponentMoney. For example, curOpponent 1 at opponent2 level 2
		// gives 50.
		int opponent = SaveObject.Get<Progress>().curOpponent;
		switch (opponent) {
		case 0:
			return _opponent1Health[(int)SaveObject.Get<Progress>().opponent1];
		case 1:
			return _opponent2Health[(int)SaveObject.Get<Progress>().opponent2];
		case 2:
			return _opponent3Health[(int)SaveObject.Get<Progress>().opponent3];
		case 3:
			return _opponent4Health[(int)SaveObject.Get<Progress>().opponent4];
		case 4:
			return _opponent5Health[(int)SaveObject.Get<Progress>().opponent5];
		case 5:
			return _opponent6Health[(int)SaveObject.Get<Progress>().opponent6];
		}
		return 0f;
	}}
	
	public static float opponentDefendLaunch { get {
		// The offsets 0, 1, 2, 3 and 5 shift each opponent's level into the shared table. For
		// example, opponent2 at level 1 reads index 2, which is 0.90. curOpponent 5 has no case
		// here, so it returns 0.
		int opponent = SaveObject.Get<Progress>().curOpponent;
		switch (opponent) {
		case 0:
			return _opponentDefendLaunch[(int)SaveObject.Get<Progress>().opponent1];
		case 1:
			return _opponentDefendLaunch[(int)SaveObject.Get<Progress>().opponent2 + 1];
		case 2:
			return _opponentDefendLaunch[(int)SaveObject.Get<Progress>().opponent3 + 2];
		case 3:
			return _opponentDefendLaunch[(int)SaveObject.Get<Progress>().opponent4 + 3];
		case 4:
			return _opponentDefendLaunch[(int)SaveObject.Get<Progress>().opponent5 + 5];
		}
		return 0f;
	}}	
	
	public static float opponentNormalLaunch { get {
		// The offsets match opponentDefendLaunch, and opponent 6 adds 10. For example, opponent6
		// at level 0 reads index 10, which is 2.0.
		int opponent = SaveObject.Get<Progress>().curOpponent;
		switch (opponent) {
		case 0:
			return _opponentNormalLaunch[(int)SaveObject.Get<Progress>().opponent1];
		case 1:
			return _opponentNormalLaunch[(int)SaveObject.Get<Progress>().opponent2 + 1];
		case 2:
			return _opponentNormalLaunch[(int)SaveObject.Get<Progress>().opponent3 + 2];
		case 3:
			return _opponentNormalLaunch[(int)SaveObject.Get<Progress>().opponent4 + 3];
		case 4:
			return _opponentNormalLaunch[(int)SaveObject.Get<Progress>().opponent5 + 5];
		case 5:
			return _opponentNormalLaunch[(int)SaveObject.Get<Progress>().opponent6 + 10];
		}
		return 0f;
	}}
	public static float opponentPerfectLaunch { get {
		// Indexed exactly like opponentNormalLaunch. Opponent6 at level 0 reads index 10, which is
		// 3.0.
		int opponent = SaveObject.Get<Progress>().curOpponent;
		switch (opponent) {
		case 0:
			return _opponentPerfectLaunch[(int)SaveObject.Get<Progress>().opponent1];
		case 1:
			return _opponentPerfectLaunch[(int)SaveObject.Get<Progress>().opponent2 + 1];
		case 2:
			return _opponentPerfectLaunch[(int)SaveObject.Get<Progress>().opponent3 + 2];
		case 3:
			return _opponentPerfectLaunch[(int)SaveObject.Get<Progress>().opponent4 + 3];
		case 4:
			return _opponentPerfectLaunch[(int)SaveObject.Get<Progress>().opponent5 + 5];
		case 5:
			return _opponentPerfectLaunch[(int)SaveObject.Get<Progress>().opponent6 + 10];
		}
		return 0f;
	}}
	
	/// <summary>
	/// The four-entry consumable tables below are indexed directly by their upgrade level, so valid
	/// levels are 0–3.
	/// </summary>
	public static float fuelRegen { get { return _fuelRegen[(int)SaveObject.Get<Progress>().fuelFajitaUpgrade]; } }
	public static float fuelAdd { get { return _fuelAdd[(int)SaveObject.Get<Progress>().fuelFajitaUpgrade]; } }
	public static float chiliBoomHorizontal { get { return _chiliBoomHorizontal[(int)SaveObject.Get<Progress>().chiliBombUpgrade]; } }
	public static float chiliBoomExplosRadius { get { return _chiliBoomExplosRadius[(int)SaveObject.Get<Progress>().chiliBombUpgrade]; } }
	public static float chiliBoomVertical { get { return _chiliBoomVertical[(int)SaveObject.Get<Progress>().chiliBombUpgrade]; } }
	
	public static float pepperSpeedMult { get { return _pepperSpeedMult[(int)SaveObject.Get<Progress>().paparazziPepperUpgrade]; } }
	public static float pepperHurtMult { get { return _pepperHurtMult[(int)SaveObject.Get<Progress>().paparazziPepperUpgrade]; } }
	
	public static float cashDoublerTime { get { return _cashDoublerTime[(int)SaveObject.Get<Progress>().cashDoubleUpgrade]; } }
	
	/// <summary>
	/// Negative levels give 1. Otherwise the multiplier starts at 1.5 and adds 0.5 per level, so
	/// level 2 gives 2.5.
	/// </summary>
	public static float cashMultiplier(int level) {
		if (level < 0) { return 1f; }
		return 1.5f+0.5f*(float)level;
	}
	
	/// <summary>
	/// Negative levels give 1. Otherwise the result is level + 1 as a float, so level 0 gives 1 and
	/// level 3 gives 4.
	/// </summary>
	public static float maxOverclock(int level) {
		if (level < 0) { return 1f; }
		return level+1;
	}
	
	public static long startingMoney(int level) {
		if (level < 0) { return 0L; }
		// Levels 0–7 go through the switch, each step multiplying by ten from 100, so level 3
		// gives 100000.
		if (level < 8) {
			switch (level) {
			case 0: return 100L;
			case 1: return 1000L;
			case 2: return 10000L;
			case 3: return 100000L;
			case 4: return 1000000L;
			case 5: return 10000000L;
			case 6: return 100000000L;
			case 7: return 1000000000L;
			case 8: return 10000000000L;
			}
		} else {
			// From level 8 the amount grows by 2,000,000,000 per level from 4,000,000,000, so
			// level 9 gives 6,000,000,000. Min keeps it at or below 5,000,000,000,000,000.
			return (long)System.Math.Min((4000000000L + 2000000000L*(level-8L)), 5000000000000000L);
		}
		
		return 0L;
	}
	/// <summary>
	/// Negative levels clamp to 0, giving 8. Each level then adds 2, so level 3 gives 14.
	/// </summary>
	public static float maxTokenMult(int level) { return (Mathf.Max(0, level))*2 + 8; }

	/// <summary>
	/// The saved rift value is capped by maxTokenMult of the saved level, then raised to at least
	/// 1. For example, level 0 with rift 20 gives 8, and rift 0 gives 1.
	/// </summary>
	public static float currentTokenMultiplier { get { return Mathf.Max(Mathf.Min(CharacterStats.maxTokenMult((int)SaveObject.Get<Progress>().tokenMultiplierLevel), (float)(int)SaveObject.Get<Progress>().rift), 1); } }
}
