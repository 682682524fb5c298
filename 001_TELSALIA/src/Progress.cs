/*
 * Stores player progress as public fields on one component, many of them in CodeStage obscured
 * types that keep values masked in memory. The class has no methods; other code reads and writes
 * the fields directly. GummyStats reads the gummy upgrade levels through
 * SaveObject.Get<Progress>() and uses them as table indices, so anything that writes those fields
 * must keep them in range.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Progress : MonoBehaviour {

	/// <summary>
	/// A new Progress starts with this set to true.
	/// </summary>
	public bool firstLaunch = true;

	public ObscuredFloat bestDistance;
	public ObscuredFloat bestDistanceTA;
	public ObscuredLong timeAttackTotalPoints;
	public ObscuredInt timeAttackTotalLevel;
	public ObscuredInt rift;
	public ObscuredLong golds;
	public ObscuredInt bounciness;
	public ObscuredInt launchPower;
	public ObscuredInt maxStomp;
	public ObscuredInt oil;
	public ObscuredInt pickpocket;
	public ObscuredInt strength;
	public ObscuredInt speedometer;
	public ObscuredInt bodybuilding;
	public ObscuredInt cakecarver;
	public ObscuredInt extractor;
	public ObscuredInt copControl;
	public ObscuredInt luck;
	public ObscuredInt aerodynamics;
	public ObscuredInt stompInDoor;	
	public ObscuredInt opponent2;
	public ObscuredInt opponent3;
	public ObscuredInt opponent4;
	public ObscuredInt opponent5;
	public ObscuredInt opponent6;
	public bool opponent5Defeated;
	public bool isStrengthUnlocked;
	public bool isCakeCarverUnlocked;
	public bool isCopControlUnlocked;
	public bool isCorruptedCopsUnlocked;
	public bool isLuckyGummyUnlocked;
	public bool isBodyBuildingUnlocked;
	public bool isLuckUnlocked;
	public bool isRatingFlowUnlocked;
	public bool isRatingFlowUnlocked2;
	public bool isAerodynamicsUnlocked;
	public bool isStompInDoorUnlocked;
	public bool isBarrelUnlocked;
	public bool isFlappyUnlocked;
	public bool isDrillUnlocked;
	public bool isCactusUnlocked;
	/// <summary>
	/// These levels are cast to int and used directly as array indices in GummyStats. For example,
	/// pogo must stay below 8, drill below 6 and flappy below 7.
	/// </summary>
	public ObscuredInt pogo;
	/// <summary>
	/// The rest of this group has the same kind of bound, set by the GummyStats table lengths.
	/// barrel, explosives, cashFilled, balloon and corruptedCop must stay below 8, hotPepper below
	/// 7, and stickyBall below 6.
	/// </summary>
	public ObscuredInt barrel;
	public ObscuredInt flappy;
	public ObscuredInt drill;
	public ObscuredInt hotPepper;
	public ObscuredInt stickyBall;
	public ObscuredInt explosives;
	public ObscuredInt cashFilled;
	public ObscuredInt balloon;
	public ObscuredInt corruptedCop;

	public bool adGummy;
	public ObscuredInt paparazziPepperUpgrade;
	public ObscuredInt cashDoubleUpgrade;
	public ObscuredInt fuelFajitaUpgrade;
	public ObscuredInt chiliBombUpgrade;
	public ObscuredInt paparazziPepper;
	public ObscuredInt fuelFajita;
	public ObscuredInt chiliBomb;

	public bool firstTimeTaco;
	public bool firstTimeFajita;
	public bool firstTimeChili;
	public bool firstTimeMoneyachi;

	/// <summary>
	/// This list, like bonusPercentAppear1, bonusPercentAppear2, unlockedMods and activeMods, has
	/// no initializer, unlike the collections declared with initial values further down.
	/// </summary>
	public List<int> listOfCaughtSpecials;

	public float curOpponentHealth;

	public List<float> bonusPercentAppear1;
	public List<float> bonusPercentAppear2;

	public int curOpponent;

	/// <summary>
	/// opponent2 to opponent6 start at 0, but this one starts at 1, stored in the obscured type
	/// through an explicit cast.
	/// </summary>
	public ObscuredInt opponent1 = (ObscuredInt)1;
	public ObscuredInt gummyBoost;
	public int newOpponent;
	public bool opponentsAvailable = false;
	public bool opponents3Available;
	public bool opponents4Available;
	public bool opponents5Available;
	public bool opponents6Available;
	public bool consumablesAvailable;
	public bool reachedBag;
	public bool portalOpenedOnce;
	public bool portalOpen;
	public bool newRift;
	public int numDoors;
	public int numKeys;
	/// <summary>
	/// Each door entry is a jagged array of longs; numDoors and numKeys are separate counts
	/// declared next to this list.
	/// </summary>
	public List<long[][]> doors = new List<long[][]>();
	/// <summary>
	/// The list starts with one entry, "burritoBison", which is also the default currentChar in
	/// SessionStats.
	/// </summary>
	public List<string> characters = new List<string>(){ "burritoBison" };
	/// <summary>
	/// Maps a string key to a list of floats and starts empty.
	/// </summary>
	public Dictionary<string, List<float>> discounts = new Dictionary<string,List<float>>();
	public List<List<int>> doorAssets = new  List<List<int>>();
	public string currentSale;
	public bool wasInSale;
	public bool flashUnlocked;
	/// <summary>
	/// Each flag from here through isLuckUnlockedNew matches, by name, an isXUnlocked flag above
	/// with "New" added.
	/// </summary>
	public bool isBodyBuildingUnlockedNew;
	public bool isBarrelUnlockedNew;
	public bool isCorruptedCopsUnlockedNew;
	public bool isFlappyUnlockedNew;
	public bool isDrillUnlockedNew;
	public bool isCactusUnlockedNew;
	public bool isCakeCarverUnlockedNew;
	public bool isCopControlUnlockedNew;
	public bool isLuckyGummyUnlockedNew;
	public bool isStrengthUnlockedNew;
	public bool isRatingFlowUnlockedNew;
	public bool isAerodynamicsUnlockedNew;
	public bool isStompInDoorUnlockedNew;
	public bool isLuckUnlockedNew;
	public ObscuredFloat bestDistanceRift;
	public ObscuredInt twiceMoney;
	public bool drillHit;
	/// <summary>
	/// This starts at 1000, not 0.
	/// </summary>
	public float lastBossHealth = 1000;
	public bool polloPlayed;
	public ObscuredFloat bestDistanceCumulated;
	public int riftGummyColor1;
	public int riftGummyColor2;
	public int riftGummyColor3;
	public ObscuredInt willDoubleMoney;
	public List<int> opponentQueue = new List<int>();
	public List<int> kodOpponents = new List<int>();
	public ObscuredInt recipePieces;
	public bool firstTimedPinata;
	public ObscuredInt overclockLevel;
	public ObscuredInt tokenMultiplierLevel;
	public ObscuredInt cashMultFromNewGameLevel;
	public ObscuredInt startingCashLevel;
	public ObscuredInt chestLevel;
	public ObscuredLong goldsInChest;
	public ObscuredInt candiesTotal;
	public ObscuredLong candyDust;
	public int ngp;
	public long candyDustThisGame;
	public bool buffedOut;
	public ObscuredInt overclockPrice;
	public List<string> unlockedRecipes = new List<string>();
	public ObscuredInt popTarts;
	public bool showNyan = false;
	public bool recipesSeen;
	public bool alreadyLoggedInFacebook;

	public List<string> unlockedMods;
	public List<string> activeMods;
	public bool clickedMissions;
	public bool glitchUnlocked;
	public bool glitchSeen;
	public bool timeTravelUnlocked;
	public bool timeTravelSeen;
	public bool recipesUnlocked;
	public ObscuredInt candyGiveaway;
	public bool hadTuto;
	public int lastStep;
	public bool checkedRecipesForStuff;
	public bool checkedGlitchForStuff;
	public bool reachedTimeAttack;
	public bool shownRiftReset;
	public bool justFinishedRift;
	public bool previouslyBuffedOut;
	public bool gumblerDone;
	public bool timeAttackOpen;
	public bool timeAttackOpenOnce;
	public bool gummyBoostAvailable = false;
}
