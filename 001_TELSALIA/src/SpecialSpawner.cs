/*
 * Decides when to place a special gummy from a prefab path as the run's special-spawn distance
 * grows. updateSpawn is polled: once the distance passes lastSpawn + distForNextSpawn, it checks
 * the active window, rolls a chance, spawns through the basic spawner and reschedules. Rarer types
 * use static pity multipliers that grow per failed roll and reset to 1 on success.
 */
using UnityEngine;

public class SpecialSpawner {

    //SpawnTimers for spawning endless categories
    public float distForNextSpawn;
    /// <summary>
    /// Threshold of the previous attempt, advanced by the gap rather than set to the current
    /// distance.
    /// </summary>
    public float lastSpawn;
    /// <summary>
    /// x and y are the min and max gap between attempts.
    /// </summary>
    public Vector2 spawnFrequency;
    public string path;
    public Vector2 spawnHeight;
    /// <summary>
    /// Compared against Random.value, so a scaled chance of 1 or more always spawns; zero skips
    /// rolling.
    /// </summary>
    private float percentAppear;
    public float beginning;
    public float ending;
    public string type;
    public bool isSpeedBoost;
    public bool isMiniGame;

	public SpecialSpawner(string toSpawn, Vector2 spawnFrequency, Vector2 spawnHeight, float percentAppear, float beginning = 0.0f, float ending = -1.0f, string whatType = "")
	{
		this.path = toSpawn;
        this.spawnFrequency = spawnFrequency;
        this.beginning = beginning;
        this.ending = ending;
        this.spawnHeight = spawnHeight;
        this.percentAppear = percentAppear;
        this.type = whatType;
        lastSpawn = 0;
	    // The first gap is drawn from 0, not spawnFrequency.x, so the first attempt can come
	    // before the usual minimum.
	    distForNextSpawn = Random.Range (0.0f, spawnFrequency.y);

		GameMaster.caller.Listen<float> ("continueSpawn", onContinueSpawn);
	}

    /// <summary>
    /// Shared by every instance of the same type; 1 means no boost.
    /// </summary>
    private static float increaseSpawnChanceBonus = 1f;
    private static float increaseSpawnChanceSpdBoost = 1f;
    private static float increaseSpawnChanceMiniGame1 = 1f;
    private static float increaseSpawnChanceMiniGame2 = 1f;
    private static float increaseSpawnChanceSoRare = 1f;
    private static float increaseSpawnChanceSoRareHoliday = 1f;

    //try to spawn a special gummy and returns true if one spawned
    public bool updateSpawn() {
	    // One attempt per call, so a large distance jump is caught up over later calls.
	    if(GameHelper.instance.specialSpawnDistance >= lastSpawn + distForNextSpawn) {	//it's time to spawn!
	        bool spawnedSpecialGummy = false;

	        if(currentlyActive && percentAppear != 0) {
                if (type == "spdBoost") {
	                if (UnityEngine.Random.value < evaluateChanceToSpawn(percentAppear, increaseSpawnChanceSpdBoost)) {
	                    increaseSpawnChanceSpdBoost = 1f;
	                    spawnedSpecialGummy = spawnTheSpecialGummy();
	                } else {
	                    // A miss raises the next chance, e.g. with avgUpgLvlsForSpecialSpawn 2 the
	                    // multiplier grows by 0.05.
	                    increaseSpawnChanceSpdBoost += 0.010f + 0.020f * GameHelper.avgUpgLvlsForSpecialSpawn;
	                }
	            } else if (type == "miniGame1") {
                    if (UnityEngine.Random.value < evaluateChanceToSpawn(percentAppear, increaseSpawnChanceMiniGame1)) {
                        increaseSpawnChanceMiniGame1 = 1f;
	                    spawnedSpecialGummy = spawnTheSpecialGummy();
	                } else {
                        increaseSpawnChanceMiniGame1 += 0.010f + 0.020f * GameHelper.avgUpgLvlsForSpecialSpawn;
	                }
	            } else if (type == "miniGame2") {
                    if (UnityEngine.Random.value < evaluateChanceToSpawn(percentAppear, increaseSpawnChanceMiniGame2)) {
                        increaseSpawnChanceMiniGame2 = 1f;
	                    spawnedSpecialGummy = spawnTheSpecialGummy();
	                } else {
                        increaseSpawnChanceMiniGame2 += 0.010f + 0.020f * GameHelper.avgUpgLvlsForSpecialSpawn;
	                }
	            }
	            else if(type == "bonus") {
                    if (UnityEngine.Random.value < evaluateChanceToSpawn(percentAppear, increaseSpawnChanceBonus)) {
                        increaseSpawnChanceBonus = 1f;
                        spawnedSpecialGummy = spawnTheSpecialGummy();
	                } else {
                        increaseSpawnChanceBonus += 0.015f + 0.015f * GameHelper.avgUpgLvlsForSpecialSpawn;
	                }
                } else if(type == "soRare") {
                    if (UnityEngine.Random.value < evaluateChanceToSpawn(percentAppear, increaseSpawnChanceSoRare)) {
                        increaseSpawnChanceSoRare = 1f;
                        spawnedSpecialGummy = spawnTheSpecialGummy();
                    } else {
                        // Rare types grow by a fixed 0.03 per miss, regardless of upgrades.
                        increaseSpawnChanceSoRare += 0.030f;
                    }
                } else if (type == "soRareHoliday") {
                    if (UnityEngine.Random.value < evaluateChanceToSpawn(percentAppear, increaseSpawnChanceSoRareHoliday)) {
                        increaseSpawnChanceSoRareHoliday = 1f;
                        spawnedSpecialGummy = spawnTheSpecialGummy();
                    } else {
                        increaseSpawnChanceSoRareHoliday += 0.030f;
                    }
                } else {//Normal
                    //normal rolls one
                    if ( UnityEngine.Random.value < percentAppear && percentAppear != 0 ) {// if possible to spawn and result to spawn then spawn it
                        spawnedSpecialGummy = spawnTheSpecialGummy();
                    }
	            }
            }

	        // Runs even when inactive or after a failed roll, so the threshold keeps moving.
	        DetermineNewSpawn(spawnedSpecialGummy);

	        return spawnedSpecialGummy;
	    }

	    return false;
	}

    /// <summary>
    /// Outside rifts the luck factor starts at 1 - 0.2 per currentStep (floor 0.4), and each luck
    /// point adds 0.2 while below 1, else 0.35, capped at 5. For example, currentStep 0 and luck 2
    /// give 1.0, 1.35, 1.7, so base 0.05 with pity 1.2 yields 0.102. In rifts it is 0.6 + 0.1 per
    /// luck point.
    /// </summary>
    private float evaluateChanceToSpawn(float baseValue, float boostSpawnOverFailure) {
        float bingoMulta;
        if (GameHelper.instance.riftLevel == 0) {
            bingoMulta = Mathf.Max(1f - GameHelper.instance.currentStep * 0.2f, 0.4f);
            for (int i = CharacterStats.luck; i > 0 ; i--) {
                if(bingoMulta < 1f)
                    bingoMulta += 0.2f;
                else
                    bingoMulta += 0.35f;
            }
            bingoMulta = Mathf.Min(bingoMulta, 5f);
        } else {
            bingoMulta = 0.6f + CharacterStats.luck * 0.1f;
        }

        return baseValue * boostSpawnOverFailure * bingoMulta;
    }

    /// <summary>
    /// Hands the new object to the basic spawner at spawnHeight, then passes type and path to
    /// RetardSpecialsRandom; always returns true.
    /// </summary>
    private bool spawnTheSpecialGummy() {
        GameObject newGummyGO = Puppet.instantiate(path);

		GameHelper.instance.spawnerBasic.Spawn(newGummyGO, spawnHeight, 0);
        GameHelper.instance.spawnerBasic.RetardSpecialsRandom(type, path);
        return true;
    }

    private void onContinueSpawn( float amount ){
    }

	    /// <summary>
	    /// A missed attempt shortens the new gap (0.5 for spdBoost, 0.75 otherwise); a successful
	    /// miniGame lengthens it by 1.3.
	    /// </summary>
	    private void DetermineNewSpawn(bool hasSpawned) {
	        lastSpawn = lastSpawn + distForNextSpawn;
	        distForNextSpawn = Random.Range (spawnFrequency.x, spawnFrequency.y);

	        if(!hasSpawned) {//if it hasn't spawned, keep next
	            if(type == "spdBoost")
	                distForNextSpawn *= 0.5f;
	            else
	                distForNextSpawn *= 0.75f;
	        }
	        else if(type.StartsWith("miniGame"))
	            distForNextSpawn *= 1.3f;

	        //Evaluate if the distance until next spawn should be increased or not, based on the characters speed
	        if (MainChar.instance.generalSpeed >= 250.0f) {
	            // Speed shortens the gap by up to 75%: speed 375, luck 6, riftLevel 0 give factor
	            // 1 - 0.5*125/250 = 0.75, so 112.5 becomes 84.375. Luck above 6 lowers the
	            // requirement only to the 250 floor; higher rift levels and lower luck raise it.
	            float deltaBonusSpeed = MainChar.instance.generalSpeed - 250.0f;
	            int reduceBounsSpeedRequiredSpeed = (CharacterStats.luck - 6) * 100;
	            int baseSpeedRequired = 250 + (int)(GameHelper.instance.riftLevel * 30f) - reduceBounsSpeedRequiredSpeed;//early on you need to achieve 250 to make it increase

	            int bonusSpeedRequired = Mathf.Max (baseSpeedRequired, 250);
	            float percenttageIncreaseDependeingOnSpeed = Mathf.Max ( 1.0f - 0.50f * (deltaBonusSpeed / bonusSpeedRequired), 0.25f);

	            distForNextSpawn *= percenttageIncreaseDependeingOnSpeed;
	        }
	    }

    public bool currentlyActive {
        get {
            // Active strictly after beginning and, unless ending is -1, strictly before ending.
            return ((GameHelper.instance.distance < ending && ending != -1) || ending == -1) && GameHelper.instance.distance > beginning;
        }
    }
}
