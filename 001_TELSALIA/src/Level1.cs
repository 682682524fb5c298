/*
 * Lays out the first level along a distance axis: five door distances, a fixed set of special
 * unlock events placed between them, and the door events, spawn settings, special spawners and
 * door rectangles that setTimeline writes into fields inherited from BasicLevel. The
 * specialLevelEvents property sorts the special events and reads the player's Progress save
 * object. It hands back at most one event, the earliest one not yet caught, and drops caught ids
 * whose matching Progress flag is off so they can be offered again. Every distance here is built
 * from dLvl1 to dLvl5. allSpecialEvents takes its times once, when the class is initialised, while
 * setTimeline reads the thresholds each time it runs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds only static tables and one override; the timeline it describes lives in BasicLevel fields,
/// so each setTimeline call replaces whatever those fields held before.
/// </summary>
public class Level1 : BasicLevel
{
	
	/// <summary>
	/// Door distances, each the point where one stage ends and the next begins. Static field
	/// initialisers run in textual order, so these must stay above allSpecialEvents, which reads
	/// them and would otherwise see zero.
	/// </summary>
	public static int dLvl1 = 75000;
	/// <summary>
	/// Gap from the first door is 112500, which the unlock events for ids 3, 4 and 5 split at 30,
	/// 60 and 90 percent.
	/// </summary>
	public static int dLvl2 = 187500;
	/// <summary>
	/// Gap from the second door is 197500; the id 77 event sits halfway, at 286250.
	/// </summary>
	public static int dLvl3 = 385000;
	/// <summary>
	/// Gap from the third door is 360000; the id 9 event sits halfway, at 565000.
	/// </summary>
	public static int dLvl4 = 745000;
	/// <summary>
	/// Gap from the fourth door is 530000; the id 7 event sits at 66 percent of it, at 1094800.
	/// This value is also the end bound of most special spawner entries.
	/// </summary>
	public static int dLvl5 = 1275000;

    public static int dLvlInf = 999999999;

	/// <summary>
	/// Returns a list holding either the one next special event the player should meet or nothing.
	/// It may edit the player's caught list as a side effect, so two reads in a row can give
	/// different results.
	/// </summary>
	public static List<LevelEvent> specialLevelEvents
	{
		get
		{
			// Sorts the shared static array in place into descending time order with compare; the
			// loop below walks it backwards, so events are visited from the smallest time to the
			// largest. The declared order is already ascending, so the first call reverses it and
			// later calls keep that order, since the ten times are all distinct.
			System.Array.Sort(allSpecialEvents, compare);
			// playerspecific
			Progress lProgress = SaveObject.Get<Progress>();
			// Never holds more than one event: the first uncaught one ends the loop at once.
			List<LevelEvent> evtLList = new List<LevelEvent>();
			// Pre-decrement in the condition starts i at Length - 1 and stops after index 0; with
			// ten events it visits indices 9 down to 0.
			for(int i = allSpecialEvents.Length; --i > -1; )
			{
				LevelEvent evt = allSpecialEvents[i];
				// An uncaught id is returned straight away, so events with larger times wait until
				// this one is caught. Example with ids 1 and 2 caught and their flags on: index 9
				// is id 1 at 49500, index 8 is id 2 at 79300, and index 7, id 3 at 108750, is
				// returned.
				if(!lProgress.listOfCaughtSpecials.Contains(evt.id))
				{
					evtLList.Add(evt);
					return evtLList;
				}
				else
				{
					// A caught id whose matching Progress flag or character is missing is removed
					// from the caught list, so a later read offers it again. The loop then goes on
					// without adding it, so this same read can still return a later uncaught
					// event. If id 3 is caught but isLuckUnlocked is false, id 3 is removed and an
					// uncaught id 4 is returned now, with id 3 coming back on the next read. Each
					// of the ten ids in allSpecialEvents has one branch here.
					if(!lProgress.isLuckyGummyUnlocked && evt.id == 7)
						lProgress.listOfCaughtSpecials.Remove(evt.id);
					else if(!lProgress.consumablesAvailable && evt.id == 9)
						lProgress.listOfCaughtSpecials.Remove(evt.id);
					else if(!lProgress.characters.Contains("pollo") && evt.id == 6)
						lProgress.listOfCaughtSpecials.Remove(evt.id);
					else if(!lProgress.isRatingFlowUnlocked && evt.id == 66)
						lProgress.listOfCaughtSpecials.Remove(evt.id);
					else if(!lProgress.isStrengthUnlocked && evt.id == 5)
						lProgress.listOfCaughtSpecials.Remove(evt.id);
					else if(!lProgress.isCopControlUnlocked && evt.id == 4)
						lProgress.listOfCaughtSpecials.Remove(evt.id);
					else if(!lProgress.isLuckUnlocked && evt.id == 3)
						lProgress.listOfCaughtSpecials.Remove(evt.id);
					else if(!lProgress.characters.Contains("pineapple") && evt.id == 2)
						lProgress.listOfCaughtSpecials.Remove(evt.id);
					else if(!lProgress.adGummy && evt.id == 1)
						lProgress.listOfCaughtSpecials.Remove(evt.id);
                    else if(!lProgress.reachedTimeAttack && evt.id == 77)
                        lProgress.listOfCaughtSpecials.Remove(evt.id);
				}
			}
			// Reached when no event was uncaught at the moment it was visited, giving an empty
			// list; any ids removed along the way are offered on the next read.
			return evtLList;
		}
	}
	/// <summary>
	/// Comparison for Array.Sort that orders by time, largest first. The subtraction cannot
	/// overflow here because every event time is below 1.1 million.
	/// </summary>
	private static int compare(LevelEvent x, LevelEvent y)
	{
		return y.time - x.time;
	}
	/// <summary>
	/// Special unlock events as (time, name, id), each placed relative to the door distances, with
	/// float products cut down by the int casts. Worked times: id 1 at 49500 (66 percent of 75000),
	/// id 2 at 79300, id 3 at 108750, id 4 at 142500, id 5 at about 176250, id 66 at 192800, id 77
	/// at 286250, id 6 at 391300, id 9 at 565000 and id 7 at 1094800.
	/// </summary>
	private static LevelEvent[] allSpecialEvents = new LevelEvent[]
	{
		new LevelEvent((int)(dLvl1 * 0.66f), "UnlockPinata", 1),
		new LevelEvent(dLvl1 + 4300, "NewCharPineapple", 2),
		new LevelEvent((int)((dLvl2 - dLvl1) * 0.3f + dLvl1), "UnlockLuck", 3),
		new LevelEvent((int)((dLvl2 - dLvl1) * 0.6f + dLvl1), "UnlockCopControl", 4),
		new LevelEvent((int)((dLvl2 - dLvl1) * 0.9f + dLvl1), "UnlockStrength", 5),
		new LevelEvent(dLvl2 + 5300, "RatingFlowBeginning", 66),
        new LevelEvent((int)((dLvl3 - dLvl2) * 0.5f + dLvl2), "UnlockTimeAttack", 77),
		new LevelEvent(dLvl3 + 6300, "NewCharPollo", 6),
		new LevelEvent((int)((dLvl4 - dLvl3) * 0.5f + dLvl3), "ThirdDoorPassed", 9),
		new LevelEvent((int)((dLvl5 - dLvl4) * 0.66f + dLvl4), "UnlockLuckyGummy", 7)
	};

	/// <summary>
	/// Rebuilds the door events, per-stage spawn settings, special spawners and door rectangles on
	/// each call. Because it reads CharacterStats and SpawnStats at call time, changes to those
	/// values only reach this level when setTimeline runs again.
	/// </summary>
	protected override void setTimeline()
	{
		// One door event at each threshold, all with id -1, a value that none of the special event
		// ids uses.
		events = new List<LevelEvent>()
		{
			new LevelEvent(dLvl1, "door", -1),
			new LevelEvent(dLvl2, "door", -1),
			new LevelEvent(dLvl3, "door", -1),
			new LevelEvent(dLvl4, "door", -1),
			new LevelEvent(dLvl5, "door", -1)
		};
		// Five stage rows numbered 1 to 5, with the first two numbers growing from 240 and 480 up
		// to 380 and 720. The last two rates scale with CharacterStats.copControlSpawnRate, except
		// the first row's first rate, which stays 0. Each three-value array sums to 100 (62+32+6
		// up to 42+40+18): per stage the first value falls by 5, the second rises by 2 and the
		// third by 3.
		SpawnInfos = new SpawnInfoVO[]
		{
			new SpawnInfoVO(1, 240, 480, 0.15f, 0, 0.0125f * CharacterStats.copControlSpawnRate, new float[] {62, 32, 6}),
			new SpawnInfoVO(2, 260, 510, 0.15f, 0.01f * CharacterStats.copControlSpawnRate, 0.0275f * CharacterStats.copControlSpawnRate, new float[] {57, 34, 9}),
			new SpawnInfoVO(3, 290, 560, 0.15f, 0.0225f * CharacterStats.copControlSpawnRate, 0.045f * CharacterStats.copControlSpawnRate, new float[] {52, 36, 12}),
			new SpawnInfoVO(4, 330, 630, 0.15f, 0.0375f * CharacterStats.copControlSpawnRate, 0.065f * CharacterStats.copControlSpawnRate, new float[] {47, 38, 15}),
			new SpawnInfoVO(5, 380, 720, 0.15f, 0.055f * CharacterStats.copControlSpawnRate, 0.09f * CharacterStats.copControlSpawnRate, new float[] {42, 40, 18})
		};
		
		// Each entry gives a prefab path, two Vector2 values, a spawn percentage, two bounds and a
		// tag. Most families come in five entries whose bounds run door to door, with the second
		// Vector2 stepping evenly: cash flyers from 550 by 475 to 2450, explosive flyers from 375
		// by 381.25 to 1900, barrels by 278.75, flappies by 291.75, drills by 300, and honey pots
		// by 15 in x and 418.75 in y. The opening walker entries stop at 11250 and 18750 (the cash
		// one uses half the usual min and max), and the full walker and jetpacker entries start at
		// 26250.
		specialSpawns = new SpecialSpawner[]
		{
			new SpecialSpawner("enemies/01_base/explosiveWalker", new Vector2(250, 20000), 
					   							Vector2.zero, SpawnStats.explosiveWalker.percentSpawn, 0, dLvl1 * 0.15f, "spdBoost"),
			new SpecialSpawner("enemies/01_base/cashWalker", new Vector2(SpawnStats.cashWalker.minSpawn * 0.5f, SpawnStats.cashWalker.maxSpawn * 0.5f), 
					   							Vector2.zero, SpawnStats.cashWalker.percentSpawn, 0, dLvl1 * 0.25f, "bonus"),
			/*CASHFLYING*/
			new SpecialSpawner("enemies/01_base/cashFlying", new Vector2(SpawnStats.cashFlyer.minSpawn, SpawnStats.cashFlyer.maxSpawn), 
					   							new Vector2(225, 550), SpawnStats.cashFlyer.percentSpawn * 1.25f, 0f, dLvl1, "bonus"),
			new SpecialSpawner("enemies/01_base/cashFlying", new Vector2(SpawnStats.cashFlyer.minSpawn, SpawnStats.cashFlyer.maxSpawn), 
					   							new Vector2(250, 1025), SpawnStats.cashFlyer.percentSpawn * 1.25f, dLvl1, dLvl2, "bonus"),
			new SpecialSpawner("enemies/01_base/cashFlying", new Vector2(SpawnStats.cashFlyer.minSpawn, SpawnStats.cashFlyer.maxSpawn), 
					   							new Vector2(275, 1500), SpawnStats.cashFlyer.percentSpawn * 1.25f, dLvl2, dLvl3, "bonus"),
			new SpecialSpawner("enemies/01_base/cashFlying", new Vector2(SpawnStats.cashFlyer.minSpawn, SpawnStats.cashFlyer.maxSpawn), 
					   							new Vector2(300, 1975), SpawnStats.cashFlyer.percentSpawn * 1.25f, dLvl3, dLvl4, "bonus"),
			new SpecialSpawner("enemies/01_base/cashFlying", new Vector2(SpawnStats.cashFlyer.minSpawn, SpawnStats.cashFlyer.maxSpawn), 
					   							new Vector2(325, 2450), SpawnStats.cashFlyer.percentSpawn * 1.25f, dLvl4, dLvl5, "bonus"),
			
			/*EXPFLYING*/
			new SpecialSpawner("enemies/01_base/explosiveFlying", new Vector2(SpawnStats.explosiveFlyer.minSpawn, SpawnStats.explosiveFlyer.maxSpawn), 
					   							new Vector2(-225, 375), SpawnStats.explosiveFlyer.percentSpawn * 1.15f, 0, dLvl1, "spdBoost"),
			new SpecialSpawner("enemies/01_base/explosiveFlying", new Vector2(SpawnStats.explosiveFlyer.minSpawn, SpawnStats.explosiveFlyer.maxSpawn), 
					   							new Vector2(-225, 756.25f), SpawnStats.explosiveFlyer.percentSpawn * 1.15f, dLvl1, dLvl2, "spdBoost"),
			new SpecialSpawner("enemies/01_base/explosiveFlying", new Vector2(SpawnStats.explosiveFlyer.minSpawn, SpawnStats.explosiveFlyer.maxSpawn), 
					   							new Vector2(-225, 1137.5f), SpawnStats.explosiveFlyer.percentSpawn * 1.15f, dLvl2, dLvl3, "spdBoost"),
			new SpecialSpawner("enemies/01_base/explosiveFlying", new Vector2(SpawnStats.explosiveFlyer.minSpawn, SpawnStats.explosiveFlyer.maxSpawn), 
					   							new Vector2(-225, 1518.75f), SpawnStats.explosiveFlyer.percentSpawn * 1.15f, dLvl3, dLvl4, "spdBoost"),
			new SpecialSpawner("enemies/01_base/explosiveFlying", new Vector2(SpawnStats.explosiveFlyer.minSpawn, SpawnStats.explosiveFlyer.maxSpawn), 
					   							new Vector2(-225, 1900), SpawnStats.explosiveFlyer.percentSpawn * 1.15f, dLvl4, dLvl5, "spdBoost"),
			new SpecialSpawner("enemies/01_base/cashWalker", new Vector2(SpawnStats.cashWalker.minSpawn, SpawnStats.cashWalker.maxSpawn), 
					   							Vector2.zero, SpawnStats.cashWalker.percentSpawn, dLvl1 * 0.35f, dLvl5, "bonus"),
			new SpecialSpawner("enemies/01_base/explosiveWalker", new Vector2(SpawnStats.explosiveWalker.minSpawn, SpawnStats.explosiveWalker.maxSpawn), 
					   							Vector2.zero, SpawnStats.explosiveWalker.percentSpawn, dLvl1 * 0.35f, dLvl5, "spdBoost"),
			
			new SpecialSpawner("enemies/01_base/jetpacker", new Vector2(SpawnStats.balloonSpawn.minSpawn, SpawnStats.balloonSpawn.maxSpawn), 
					   							new Vector2(-375, -275), SpawnStats.balloonSpawn.percentSpawn, dLvl1 * 0.35f, dLvl5, "spdBoost"),
			
			/*INTERACTIVES*/
			new SpecialSpawner("enemies/Escalator", new Vector2(SpawnStats.policeGoodSpawn.minSpawn, SpawnStats.policeGoodSpawn.maxSpawn), 
					   							new Vector2(-250, 0), SpawnStats.policeGoodSpawn.percentSpawn, 0, dLvl1, "miniGame2"), 
			new SpecialSpawner("enemies/Escalator", new Vector2(SpawnStats.policeGoodSpawn.minSpawn, SpawnStats.policeGoodSpawn.maxSpawn), 
					   							new Vector2(-250, 187.5f), SpawnStats.policeGoodSpawn.percentSpawn, dLvl1, dLvl2, "miniGame2"), 
			new SpecialSpawner("enemies/Escalator", new Vector2(SpawnStats.policeGoodSpawn.minSpawn, SpawnStats.policeGoodSpawn.maxSpawn), 
					   							new Vector2(-250, 375), SpawnStats.policeGoodSpawn.percentSpawn, dLvl2, dLvl3, "miniGame2"), 
			new SpecialSpawner("enemies/Escalator", new Vector2(SpawnStats.policeGoodSpawn.minSpawn, SpawnStats.policeGoodSpawn.maxSpawn), 
					   							new Vector2(-250, 565.5f), SpawnStats.policeGoodSpawn.percentSpawn, dLvl3, dLvl4, "miniGame2"), 
			new SpecialSpawner("enemies/Escalator", new Vector2(SpawnStats.policeGoodSpawn.minSpawn, SpawnStats.policeGoodSpawn.maxSpawn), 
					   							new Vector2(-250, 750), SpawnStats.policeGoodSpawn.percentSpawn, dLvl4, dLvl5, "miniGame2"), 
			
			
			new SpecialSpawner("enemies/Pogo", new Vector2(SpawnStats.pogoSpawn.minSpawn, SpawnStats.pogoSpawn.maxSpawn), 
					   							Vector2.zero, SpawnStats.pogoSpawn.percentSpawn, 0, dLvl5, "miniGame1"), 
			
			new SpecialSpawner("enemies/Barrel", new Vector2(SpawnStats.barrelSpawn.minSpawn, SpawnStats.barrelSpawn.maxSpawn), 
					   							new Vector2(-200, 200), SpawnStats.barrelSpawn.percentSpawn, 0, dLvl1, "miniGame2"), 
			new SpecialSpawner("enemies/Barrel", new Vector2(SpawnStats.barrelSpawn.minSpawn, SpawnStats.barrelSpawn.maxSpawn), 
					   							new Vector2(-200, 478.75f), SpawnStats.barrelSpawn.percentSpawn, dLvl1, dLvl2, "miniGame2"), 
			new SpecialSpawner("enemies/Barrel", new Vector2(SpawnStats.barrelSpawn.minSpawn, SpawnStats.barrelSpawn.maxSpawn), 
					   							new Vector2(-200, 757.5f), SpawnStats.barrelSpawn.percentSpawn, dLvl2, dLvl3, "miniGame2"), 
			new SpecialSpawner("enemies/Barrel", new Vector2(SpawnStats.barrelSpawn.minSpawn, SpawnStats.barrelSpawn.maxSpawn), 
					   							new Vector2(-200, 1036.25f), SpawnStats.barrelSpawn.percentSpawn, dLvl3, dLvl4, "miniGame2"), 
			new SpecialSpawner("enemies/Barrel", new Vector2(SpawnStats.barrelSpawn.minSpawn, SpawnStats.barrelSpawn.maxSpawn), 
					   							new Vector2(-200, 1315), SpawnStats.barrelSpawn.percentSpawn, dLvl4, dLvl5, "miniGame2"), 
			
			new SpecialSpawner("enemies/Flappy", new Vector2(SpawnStats.flappySpawn.minSpawn, SpawnStats.flappySpawn.maxSpawn), 
					   							new Vector2(-175, 350), SpawnStats.flappySpawn.percentSpawn, 0, dLvl1, "miniGame1"), 
			new SpecialSpawner("enemies/Flappy", new Vector2(SpawnStats.flappySpawn.minSpawn, SpawnStats.flappySpawn.maxSpawn), 
					   							new Vector2(-175, 641.75f), SpawnStats.flappySpawn.percentSpawn, dLvl1, dLvl2, "miniGame1"), 
			new SpecialSpawner("enemies/Flappy", new Vector2(SpawnStats.flappySpawn.minSpawn, SpawnStats.flappySpawn.maxSpawn), 
					   							new Vector2(-175, 932.5f), SpawnStats.flappySpawn.percentSpawn, dLvl2, dLvl3, "miniGame1"), 
			new SpecialSpawner("enemies/Flappy", new Vector2(SpawnStats.flappySpawn.minSpawn, SpawnStats.flappySpawn.maxSpawn), 
					   							new Vector2(-175, 1223.75f), SpawnStats.flappySpawn.percentSpawn, dLvl3, dLvl4, "miniGame1"), 
			new SpecialSpawner("enemies/Flappy", new Vector2(SpawnStats.flappySpawn.minSpawn, SpawnStats.flappySpawn.maxSpawn), 
					   							new Vector2(-175, 1515), SpawnStats.flappySpawn.percentSpawn, dLvl4, dLvl5, "miniGame1"), 
			
			new SpecialSpawner("enemies/Drill", new Vector2(SpawnStats.drillSpawn.minSpawn, SpawnStats.drillSpawn.maxSpawn), 
					   							new Vector2(-150, 500), SpawnStats.drillSpawn.percentSpawn, 0, dLvl1, "miniGame2"), 
			new SpecialSpawner("enemies/Drill", new Vector2(SpawnStats.drillSpawn.minSpawn, SpawnStats.drillSpawn.maxSpawn), 
					   							new Vector2(-150, 800), SpawnStats.drillSpawn.percentSpawn, dLvl1, dLvl2, "miniGame2"), 
			new SpecialSpawner("enemies/Drill", new Vector2(SpawnStats.drillSpawn.minSpawn, SpawnStats.drillSpawn.maxSpawn), 
					   							new Vector2(-150, 1100), SpawnStats.drillSpawn.percentSpawn, dLvl2, dLvl3, "miniGame2"), 
			new SpecialSpawner("enemies/Drill", new Vector2(SpawnStats.drillSpawn.minSpawn, SpawnStats.drillSpawn.maxSpawn), 
					   							new Vector2(-150, 1400), SpawnStats.drillSpawn.percentSpawn, dLvl3, dLvl4, "miniGame2"), 
			new SpecialSpawner("enemies/Drill", new Vector2(SpawnStats.drillSpawn.minSpawn, SpawnStats.drillSpawn.maxSpawn), 
					   							new Vector2(-150, 1700), SpawnStats.drillSpawn.percentSpawn, dLvl4, dLvl5, "miniGame2"), 
			
			new SpecialSpawner("enemies/HotPepper", new Vector2(SpawnStats.hotPepperSpawn.minSpawn, SpawnStats.hotPepperSpawn.maxSpawn), 
					   							Vector2.zero, SpawnStats.hotPepperSpawn.percentSpawn, 0, dLvl5, "miniGame1"), 
			
			new SpecialSpawner("enemies/HoneyPot", new Vector2(SpawnStats.honeyPotSpawn.minSpawn, SpawnStats.honeyPotSpawn.maxSpawn), 
					   							new Vector2(0, 400), SpawnStats.honeyPotSpawn.percentSpawn, 0, dLvl1, "soRare"), 
			new SpecialSpawner("enemies/HoneyPot", new Vector2(SpawnStats.honeyPotSpawn.minSpawn, SpawnStats.honeyPotSpawn.maxSpawn), 
					   							new Vector2(15, 818.75f), SpawnStats.honeyPotSpawn.percentSpawn, dLvl1, dLvl2, "soRare"), 
			new SpecialSpawner("enemies/HoneyPot", new Vector2(SpawnStats.honeyPotSpawn.minSpawn, SpawnStats.honeyPotSpawn.maxSpawn), 
					   							new Vector2(30, 1237.5f), SpawnStats.honeyPotSpawn.percentSpawn, dLvl2, dLvl3, "soRare"), 
			new SpecialSpawner("enemies/HoneyPot", new Vector2(SpawnStats.honeyPotSpawn.minSpawn, SpawnStats.honeyPotSpawn.maxSpawn), 
					   							new Vector2(45, 1656.25f), SpawnStats.honeyPotSpawn.percentSpawn, dLvl3, dLvl4, "soRare"), 
			new SpecialSpawner("enemies/HoneyPot", new Vector2(SpawnStats.honeyPotSpawn.minSpawn, SpawnStats.honeyPotSpawn.maxSpawn), 
					   							new Vector2(60, 2075), SpawnStats.honeyPotSpawn.percentSpawn, dLvl4, dLvl5, "soRare"),	
			
			new SpecialSpawner("enemies/Genie", new Vector2(SpawnStats.honeyPotSpawn.minSpawn * 0.8f, SpawnStats.honeyPotSpawn.maxSpawn * 0.8f), 
					   							new Vector2(0, 2050), SpawnStats.genieSpawn.percentSpawn, 0, -1, "soRare"), 
			
			new SpecialSpawner("enemies/NyanEaster", new Vector2(SpawnStats.nyanSpawn.minSpawn, SpawnStats.nyanSpawn.maxSpawn), 
					   							new Vector2(-150, 1800), SpawnStats.nyanSpawn.percentSpawn, dLvl1 * 0.10f, dLvl5, "soRareHoliday")
		};
		
		// Six rows of door rectangles holding 13, 14, 16, 18, 22 and 22 entries. Each DoorAsset
		// takes 0 or 1, then two points whose coordinates all lie between 0 and 1, the second
		// above and to the right of the first, so each pair reads as opposite corners of a
		// rectangle in that range. Several rows end with a repeated entry, and the last row is ten
		// identical 0 entries followed by twelve identical 1 entries.
		doorAssets = new DoorAsset[][]
		{
			new DoorAsset[]
			{
				new DoorAsset(0, new Vector2(0.034f, 0.665f), new Vector2(0.267f, 0.793f)),
				new DoorAsset(1, new Vector2(0.068f, 0.492f), new Vector2(0.243f, 0.623f)),
				
				new DoorAsset(0, new Vector2(0.052f, 0.303f), new Vector2(0.275f, 0.475f)),
				
				new DoorAsset(0, new Vector2(0.143f, 0.045f), new Vector2(0.433f, 0.200f)),
				new DoorAsset(0, new Vector2(0.182f, 0.451f), new Vector2(0.415f, 0.579f)),
				
				new DoorAsset(1, new Vector2(0.175f, 0.166f), new Vector2(0.536f, 0.333f)),
				
				
				new DoorAsset(1, new Vector2(0.330f, 0.722f), new Vector2(0.504f, 0.853f)),
				new DoorAsset(0, new Vector2(0.372f, 0.281f), new Vector2(0.633f, 0.401f)),
				
				new DoorAsset(0, new Vector2(0.479f, 0.136f), new Vector2(0.718f, 0.314f)),
				new DoorAsset(1, new Vector2(0.558f, 0.511f), new Vector2(0.841f, 0.683f)),
				
				new DoorAsset(1, new Vector2(0.632f, 0.033f), new Vector2(0.941f, 0.225f)),
				
				new DoorAsset(1, new Vector2(0.772f, 0.732f), new Vector2(0.920f, 0.821f)),
				new DoorAsset(1, new Vector2(0.772f, 0.732f), new Vector2(0.920f, 0.821f)),
				
			},
			
			new DoorAsset[]
			{
				new DoorAsset(1, new Vector2(0.050f, 0.597f), new Vector2(0.223f, 0.711f)),
				new DoorAsset(1, new Vector2(0.050f, 0.697f), new Vector2(0.223f, 0.783f)),
				
				new DoorAsset(0, new Vector2(0.024f, 0.347f), new Vector2(0.272f, 0.625f)),
				
				new DoorAsset(1, new Vector2(0.064f, 0.181f), new Vector2(0.301f, 0.387f)),
				
				new DoorAsset(0, new Vector2(0.118f, 0.022f), new Vector2(0.378f, 0.204f)),
				
				new DoorAsset(0, new Vector2(0.270f, 0.683f), new Vector2(0.547f, 0.873f)),
				
				
				new DoorAsset(1, new Vector2(0.301f, 0.429f), new Vector2(0.561f, 0.615f)),
				
				new DoorAsset(0, new Vector2(0.350f, 0.245f), new Vector2(0.547f, 0.368f)),
				
				new DoorAsset(0, new Vector2(0.467f, 0.567f), new Vector2(0.715f, 0.684f)),
				new DoorAsset(0, new Vector2(0.521f, 0.347f), new Vector2(0.686f, 0.509f)),
				new DoorAsset(1, new Vector2(0.598f, 0.202f), new Vector2(0.947f, 0.485f)),
				
				new DoorAsset(1, new Vector2(0.598f, 0.021f), new Vector2(0.947f, 0.305f)),
				
				new DoorAsset(1, new Vector2(0.819f, 0.662f), new Vector2(0.946f, 0.751f)),
				new DoorAsset(1, new Vector2(0.819f, 0.662f), new Vector2(0.946f, 0.751f))
			},
			
			new DoorAsset[]
			{
				new DoorAsset(0, new Vector2(0.011f, 0.009f), new Vector2(0.207f, 0.249f)),
				
				new DoorAsset(1, new Vector2(0.036f, 0.291f), new Vector2(0.200f, 0.557f)),
				new DoorAsset(1, new Vector2(0.036f, 0.571f), new Vector2(0.344f, 0.809f)),
				
				new DoorAsset(0, new Vector2(0.185f, 0.009f), new Vector2(0.398f, 0.251f)),
				
				new DoorAsset(1, new Vector2(0.286f, 0.456f), new Vector2(0.443f, 0.545f)),
				
				new DoorAsset(0, new Vector2(0.226f, 0.735f), new Vector2(0.617f, 0.883f)),
				new DoorAsset(0, new Vector2(0.235f, 0.544f), new Vector2(0.616f, 0.698f)),
				new DoorAsset(0, new Vector2(0.241f, 0.306f), new Vector2(0.617f, 0.452f)),
				
				
				new DoorAsset(0, new Vector2(0.373f, 0.009f), new Vector2(0.568f, 0.251f)),
				
				new DoorAsset(1, new Vector2(0.442f, 0.456f), new Vector2(0.553f, 0.545f)),
				
				new DoorAsset(0, new Vector2(0.540f, 0.009f), new Vector2(0.736f, 0.251f)),
				
				new DoorAsset(1, new Vector2(0.546f, 0.456f), new Vector2(0.736f, 0.545f)),
				new DoorAsset(1, new Vector2(0.753f, 0.663f), new Vector2(0.864f, 0.752f)),
				new DoorAsset(1, new Vector2(0.753f, 0.663f), new Vector2(0.864f, 0.752f)),
				
				new DoorAsset(1, new Vector2(0.789f, 0.016f), new Vector2(0.938f, 0.442f)),
				new DoorAsset(1, new Vector2(0.836f, 0.168f), new Vector2(0.985f, 0.594f))
			},
			
			new DoorAsset[]
			{
				new DoorAsset(1, new Vector2(0.014f, 0.415f), new Vector2(0.213f, 0.671f)),
				
				new DoorAsset(0, new Vector2(0.040f, 0.250f), new Vector2(0.188f, 0.331f)),
				
				new DoorAsset(1, new Vector2(0.014f, 0.037f), new Vector2(0.241f, 0.222f)),
				new DoorAsset(0, new Vector2(0.186f, 0.434f), new Vector2(0.329f, 0.568f)),
				new DoorAsset(0, new Vector2(0.159f, 0.701f), new Vector2(0.396f, 0.859f)),
				new DoorAsset(0, new Vector2(0.226f, 0.293f), new Vector2(0.395f, 0.387f)),
				new DoorAsset(1, new Vector2(0.215f, 0.527f), new Vector2(0.413f, 0.785f)),
				
				new DoorAsset(0, new Vector2(0.214f, 0.037f), new Vector2(0.555f, 0.192f)),
				
				new DoorAsset(0, new Vector2(0.394f, 0.583f), new Vector2(0.537f, 0.717f)),
				new DoorAsset(0, new Vector2(0.430f, 0.352f), new Vector2(0.585f, 0.437f)),
				new DoorAsset(1, new Vector2(0.411f, 0.682f), new Vector2(0.610f, 0.907f)),
				new DoorAsset(1, new Vector2(0.472f, 0.142f), new Vector2(0.730f, 0.332f)),
				new DoorAsset(1, new Vector2(0.433f, 0.433f), new Vector2(0.787f, 0.651f)),
				
				new DoorAsset(0, new Vector2(0.621f, 0.398f), new Vector2(0.788f, 0.490f)),
				new DoorAsset(1, new Vector2(0.592f, 0.061f), new Vector2(0.850f, 0.251f)),
				
				new DoorAsset(1, new Vector2(0.784f, 0.263f), new Vector2(0.943f, 0.435f)),
				new DoorAsset(1, new Vector2(0.848f, 0.595f), new Vector2(0.947f, 0.684f)),
				new DoorAsset(1, new Vector2(0.848f, 0.595f), new Vector2(0.947f, 0.684f))
			},
			
			new DoorAsset[]
			{
				new DoorAsset(0, new Vector2(0.015f, 0.263f), new Vector2(0.196f, 0.410f)),
				
				new DoorAsset(1, new Vector2(0.015f, 0.013f), new Vector2(0.209f, 0.168f)),
				
				new DoorAsset(1, new Vector2(0.027f, 0.517f), new Vector2(0.221f, 0.671f)),
				new DoorAsset(1, new Vector2(0.027f, 0.698f), new Vector2(0.231f, 0.792f)),
				
				new DoorAsset(0, new Vector2(0.166f, 0.137f), new Vector2(0.347f, 0.285f)),
				new DoorAsset(0, new Vector2(0.174f, 0.388f), new Vector2(0.355f, 0.536f)),
				
				new DoorAsset(1, new Vector2(0.194f, 0.746f), new Vector2(0.398f, 0.840f)),
				
				new DoorAsset(0, new Vector2(0.317f, 0.013f), new Vector2(0.498f, 0.161f)),
				
				new DoorAsset(1, new Vector2(0.317f, 0.263f), new Vector2(0.511f, 0.418f)),
				new DoorAsset(0, new Vector2(0.325f, 0.517f), new Vector2(0.506f, 0.664f)),
				new DoorAsset(1, new Vector2(0.351f, 0.698f), new Vector2(0.555f, 0.792f)),
				
				new DoorAsset(0, new Vector2(0.476f, 0.263f), new Vector2(0.657f, 0.410f)),
				new DoorAsset(0, new Vector2(0.476f, 0.387f), new Vector2(0.657f, 0.534f)),
				new DoorAsset(0, new Vector2(0.476f, 0.139f), new Vector2(0.657f, 0.286f)),
				new DoorAsset(0, new Vector2(0.476f, 0.517f), new Vector2(0.657f, 0.664f)),
				
				new DoorAsset(1, new Vector2(0.518f, 0.746f), new Vector2(0.722f, 0.840f)),
				
				new DoorAsset(1, new Vector2(0.655f, 0.013f), new Vector2(0.849f, 0.203f)),
				new DoorAsset(1, new Vector2(0.655f, 0.320f), new Vector2(0.849f, 0.510f)),
				new DoorAsset(1, new Vector2(0.655f, 0.165f), new Vector2(0.849f, 0.356f)),
				new DoorAsset(1, new Vector2(0.655f, 0.474f), new Vector2(0.849f, 0.664f)),
				
				new DoorAsset(1, new Vector2(0.816f, 0.710f), new Vector2(0.905f, 0.784f)),
				new DoorAsset(1, new Vector2(0.816f, 0.710f), new Vector2(0.905f, 0.784f))
			},
			
			new DoorAsset[]
			{
				new DoorAsset(0, new Vector2(0.027f, 0.019f), new Vector2(0.610f, 0.691f)),
				new DoorAsset(0, new Vector2(0.027f, 0.019f), new Vector2(0.610f, 0.691f)),
				new DoorAsset(0, new Vector2(0.027f, 0.019f), new Vector2(0.610f, 0.691f)),
				new DoorAsset(0, new Vector2(0.027f, 0.019f), new Vector2(0.610f, 0.691f)),
				new DoorAsset(0, new Vector2(0.027f, 0.019f), new Vector2(0.610f, 0.691f)),
				new DoorAsset(0, new Vector2(0.027f, 0.019f), new Vector2(0.610f, 0.691f)),
				new DoorAsset(0, new Vector2(0.027f, 0.019f), new Vector2(0.610f, 0.691f)),
				new DoorAsset(0, new Vector2(0.027f, 0.019f), new Vector2(0.610f, 0.691f)),
				new DoorAsset(0, new Vector2(0.027f, 0.019f), new Vector2(0.610f, 0.691f)),
				new DoorAsset(0, new Vector2(0.027f, 0.019f), new Vector2(0.610f, 0.691f)),
				
				new DoorAsset(1, new Vector2(0.025f, 0.018f), new Vector2(0.968f, 0.846f)),
				new DoorAsset(1, new Vector2(0.025f, 0.018f), new Vector2(0.968f, 0.846f)),
				new DoorAsset(1, new Vector2(0.025f, 0.018f), new Vector2(0.968f, 0.846f)),
				new DoorAsset(1, new Vector2(0.025f, 0.018f), new Vector2(0.968f, 0.846f)),
				new DoorAsset(1, new Vector2(0.025f, 0.018f), new Vector2(0.968f, 0.846f)),
				new DoorAsset(1, new Vector2(0.025f, 0.018f), new Vector2(0.968f, 0.846f)),
				new DoorAsset(1, new Vector2(0.025f, 0.018f), new Vector2(0.968f, 0.846f)),
				new DoorAsset(1, new Vector2(0.025f, 0.018f), new Vector2(0.968f, 0.846f)),
				new DoorAsset(1, new Vector2(0.025f, 0.018f), new Vector2(0.968f, 0.846f)),
				new DoorAsset(1, new Vector2(0.025f, 0.018f), new Vector2(0.968f, 0.846f)),
				new DoorAsset(1, new Vector2(0.025f, 0.018f), new Vector2(0.968f, 0.846f)),
				new DoorAsset(1, new Vector2(0.025f, 0.018f), new Vector2(0.968f, 0.846f))
			}
		};
	}
}
