/*
 * Builds the game's mission catalogue and relays mission progress to the platform achievement
 * service. StartMissions constructs each Mission2, TimedMission2 and MultipleGoalsMission2,
 * chaining setters that attach triggers, locks, pictures and callbacks. It then installs
 * OnAchievement2 as MissionMaster2's achievement callback and, for a signed-in user, asks
 * MissionMaster2 to submit all achievements before refreshing the save through FPI. The private
 * static callbacks are the hooks the chained setters refer to, and some share static counters such
 * as gummiesKilled and numLaunches. Achievement reports are queued by id and sent one at a time,
 * so a burst of updates becomes a paced series of reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using Random = UnityEngine.Random;

/// <summary>
/// Static holder for the mission setup and achievement plumbing; it is never instantiated here, and
/// all its state is static and shared across every mission that references its callbacks.
/// </summary>
public class FPM
{
    /// <summary>
    /// Keys are the same mission ids used for the achievement missions in StartMissions, each
    /// paired with a second identifier string; its key set mirrors androidAchievementsDictionairy
    /// entry for entry.
    /// </summary>
    private static Dictionary<string, string> iosAchievementsDictionairy = new Dictionary<string, string>()
    {
        { "achiev_01_title", "01_FirstPinata"},
        { "achiev_02_title", "02_NewLaunchador"},
        { "achiev_03_title", "03_ThreeLaunchadores"},
        { "achiev_04_title", "04_100GummyBomb"},
        { "achiev_05_title", "05_AllLittleBuddies"},
        { "achiev_06_title", "06_CottonCandy"},
        { "achiev_07_title", "07_AllOpponentsDefeated"},
        { "achiev_08_title", "08_CookingBook"},
        { "achiev_09_title", "09_MixTheFlavours"},
        { "achiev_10_title", "10_FirstRecipe"},
        { "achiev_11_title", "11_SmallBuddyBought"},
        { "achiev_12_title", "12_BuffedOut"},
        { "achiev_13_title", "13_BunkerBomb"},
        { "achiev_14_title", "14_CakeEater"},
        { "achiev_15_title", "15_YesSir"},
        { "achiev_16_title", "16_Rifts"},
        { "achiev_17_title", "17_TimeTravel"},
        { "achiev_18_title", "18_Glitches"},
        { "achiev_19_title", "19_TheChef" },
        {"achiev_20_title", "20_JonZzzeena"},
        {"achiev_21_title", "21_DevDistance"}
    };

    /// <summary>
    /// Looked up by OnAchievement2 with the mission id, so every achievement mission id that can
    /// raise the callback needs a key here or the deferred report throws KeyNotFoundException.
    /// </summary>
    private static Dictionary<string, string> androidAchievementsDictionairy = new Dictionary<string, string>()
    {
        { "achiev_01_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_01"},
        { "achiev_02_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_02"},
        { "achiev_03_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_03"},
        { "achiev_04_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_04"},
        { "achiev_05_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_05"},
        { "achiev_06_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_06"},
        { "achiev_07_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_07"},
        { "achiev_08_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_08"},
        { "achiev_09_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_09"},
        { "achiev_10_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_10"},
        { "achiev_11_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_11"},
        { "achiev_12_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_12"},
        { "achiev_13_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_13"},
        { "achiev_14_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_14"},
        { "achiev_15_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_15"},
        { "achiev_16_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_16"},
        { "achiev_17_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_17"},
        { "achiev_18_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_18"},
        { "achiev_19_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_19"},
        { "achiev_20_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_20"},
        { "achiev_21_title", "YOUR_PLAY_GAMES_ACHIEVEMENT_ID_21"}
    };

    /// <summary>
    /// Running count of ground gummy kills for the elPollo1 mission; AddKill raises it, while
    /// BeginFlying, the touchGround lambda and CompileKill set it back to zero.
    /// </summary>
    private static int gummiesKilled;
    /// <summary>
    /// Counts calls to PlayWithNose; nothing in this class ever resets it, so it keeps growing for
    /// the life of the process.
    /// </summary>
    private static int numLaunches = 0;

    /// <summary>
    /// Latest pending report action per achievement id; a newer update for the same id replaces the
    /// older action, so only the most recent one runs.
    /// </summary>
    private static Dictionary<string, Action> achievementSubmissions = new Dictionary<string, Action>();
    /// <summary>
    /// FIFO order of ids waiting to be reported; each id appears at most once, matched by one entry
    /// in achievementSubmissions.
    /// </summary>
    private static List<string> achievementSubmissionsL = new List<string>();
    /// <summary>
    /// True while a delayed submission is scheduled, so only one report is in flight at a time and
    /// later updates just join the queue.
    /// </summary>
    private static bool coolingDownAchievement = false;
    /// <summary>
    /// Offset added to the fourth constructor argument of the later missions, so "1 + levelTen"
    /// passes 11 and "5 + levelTen" passes 15, keeping them apart from the 0 and -10 values used by
    /// the first missions.
    /// </summary>
    private static int levelTen = 10;
    /// <summary>
    /// Creates every mission once, then wires achievement reporting; the constructed objects are
    /// not kept here, so whatever registration they need comes from the Mission2 constructors
    /// themselves.
    /// </summary>
    public static void StartMissions()
    {
        // Achievement missions: the first argument doubles as the key into the achievement
        // dictionaries, the second is the event that advances progress, the third is the goal, and
        // all share -123456789 as their fourth argument.
        new Mission2("achiev_01_title", "pinataOpened", 1, -123456789);
        // achiev_02 and achiev_03 listen to the same numLaunchador event, with goals 1 and 2, so
        // the second launch reaches both targets.
        new Mission2("achiev_02_title", "numLaunchador", 1, -123456789);
        new Mission2("achiev_03_title", "numLaunchador", 2, -123456789);
        new Mission2("achiev_04_title", "killBombCarrier", 100, -123456789);
        new Mission2("achiev_05_title", "buddiesMet", 4, -123456789);
        new Mission2("achiev_06_title", "cottonCandyImpact", 1, -123456789);
        new Mission2("achiev_07_title", "opponentsDefeated", 5, -123456789);
        new Mission2("achiev_08_title", "storyCompleted", 1, -123456789);
        // Progress here is cleared by ResetOnStartGameplay, so the six mixes must happen within a
        // single gameplay session.
        new Mission2("achiev_09_title", "mixTheFlavours", 6, -123456789).ResetOnStartGameplay();
        new Mission2("achiev_10_title", "recipeUnlocked", 1, -123456789);
        new Mission2("achiev_11_title", "buddiesLaunch", 4, -123456789);
        // Progress for this mission is computed by CheckShopBought, which scales the shop
        // completion ratio onto the goal of 200.
        new Mission2("achiev_12_title", "buffedOut", 200, -123456789).SetCheck(CheckShopBought);
        new Mission2("achiev_13_title", "chiliBunkerPortal", 1, -123456789);
        // The only achievement with a fractional goal, .9, and it also passes string.Empty as a
        // fifth argument.
        new Mission2("achiev_14_title", "cakeEaten", .9f, -123456789, string.Empty);
        // Goal is 105, written as 100 + 5.
        new Mission2("achiev_15_title", "missionComplete", 100+5, -123456789);
        new Mission2("achiev_16_title", "unlockAerodynamism", 1, -123456789);
        new Mission2("achiev_17_title", "timeTravel", 1, -123456789);
        new Mission2("achiev_18_title", "boughtGlitch", 3, -123456789);
        // Shares recipeUnlocked with achiev_10; achiev_10 completes on the first unlock and this
        // one on the fourth.
        new Mission2("achiev_19_title", "recipeUnlocked", 4, -123456789);
        new Mission2("achiev_20_title", "timeAttackComplete", 6, -123456789);
        new Mission2("achiev_21_title", "timeAttackHiScore", 220000, -123456789);

        // Starting missions use -10 as their fourth argument and are all locked behind
        // tutoMission; the first counts both ground and flying jellyRoger kills, but only while a
        // stomp is active (between startStomp and stompFinished).
        new Mission2("initialMission1", "jellyRogerKilled", 5, -10, "jellyRoger", 2).AddProgressTrigger("jellyRogerFlyingKilled").SetActivateDeactivateTrigger("startStomp", "stompFinished", true, false).SetPicture("icon_missions_jellyRoger").SetLock("tutoMission");
        new Mission2("initialMission2", "inPuncheus", 1, -10, "puncheusPilot").SetPicture("icon_missions_puncheusPilot").SetLock("tutoMission");
        new Mission2("initialMission3", "doorExit", 1, -10, "initialMission3", 3).SetPicture("icon_missions_doorsGiant").SetLock("tutoMission");
        // Missions with 0 as the fourth argument form the first tier of each group and carry the
        // newGamePlus lock; the later tiers use levelTen offsets and a chest-level lock.
        new Mission2("basicGummies0", "groundGummyKilled", 150, 0, "basicGummies", 1).AddProgressTrigger("flyingGummyKilled").SetActivateDeactivateTrigger("startStomp", "stompFinished", true, false).SetLock("newGamePlus").SetPicture("icon_missions_rocketSlam");
        // Several missions add flyingGummyKilled as a second progress trigger so ground and
        // airborne kills feed the same counter.
        new Mission2("basicGummies1",       "groundGummyKilled", 325,  1 + levelTen, "basicGummies", 3).SetLock("ChestLvl3").AddProgressTrigger("flyingGummyKilled").ResetOnStartGameplay().SetPicture("icon_missions_gummyBasic");
        new Mission2("basicGummies2",       "groundGummyKilled", 300,  2 + levelTen, "basicGummies", 2).SetLock("ChestLvl3").AddProgressTrigger("flyingGummyKilled").SetActivateDeactivateTrigger("startSpecial", "specialFinished").SetPicture("icon_missions_gummyBasic");
        new Mission2("basicGummies3",       "groundGummyKilled", 1500, 3 + levelTen, "basicGummies", 2).SetLock("ChestLvl3").AddProgressTrigger("flyingGummyKilled").SetPicture("icon_missions_gummyBasic");
        new Mission2("basicGummies4",       "groundGummyKilled", 250,  4 + levelTen, "basicGummies", 1).SetLock("ChestLvl3").AddProgressTrigger("flyingGummyKilled").SetActivateDeactivateTrigger("startStomp", "stompFinished", true, false).SetPicture("icon_missions_rocketSlam");
        // Timed trials share the distanceCovered event, the launch trigger and the 12750 target;
        // only the number after "launch" differs (90, 75, 60, 45). startRift fails the attempt.
        new TimedMission2("timeTrial0", "distanceCovered", "launch", 90, 12750, levelTen, "timeTrial", 2).SetLock("ChestLvl7").ResetOnStartGameplay().SetFailTrigger("startRift").SetLock("newGamePlus").SetPicture("icon_missions_timeAttack");
        new TimedMission2("timeTrial2", "distanceCovered", "launch", 75, 12750, 1 +levelTen, "timeTrial", 2).SetLock("ChestLvl8").ResetOnStartGameplay().SetFailTrigger("startRift").SetPicture("icon_missions_timeAttack");
        new TimedMission2("timeTrial3", "distanceCovered", "launch", 60, 12750, 3 +levelTen, "timeTrial", 3).SetLock("ChestLvl8").ResetOnStartGameplay().SetFailTrigger("startRift").SetPicture("icon_missions_timeAttack");
        new TimedMission2("timeTrial4", "distanceCovered", "launch", 45, 12750, 5 +levelTen, "timeTrial", 4).SetLock("ChestLvl3").ResetOnStartGameplay().SetFailTrigger("startRift").SetPicture("icon_missions_timeAttack");
        // Giant door missions only count doorReached while a special is active (startSpecial to
        // specialFinished).
        new Mission2("crashDoorSpecial0",   "doorReached",  1,  0, "giantDoors",1).SetActivateDeactivateTrigger("startSpecial", "specialFinished", true, false).SetLock("newGamePlus").SetPicture("icon_missions_doorsGiant");
        new Mission2("crashDoorSpecial2",   "doorReached",  3,  2 +levelTen, "giantDoors", 2).SetLock("ChestLvl3").SetActivateDeactivateTrigger("startSpecial", "specialFinished", true, false).SetPicture("icon_missions_doorsGiant");
        new Mission2("crashDoorSpecial4",   "doorReached",  2,  4 +levelTen, "giantDoors", 2).SetLock("ChestLvl3").SetActivateDeactivateTrigger("startSpecial", "specialFinished", true, false).ResetOnStartGameplay().SetPicture("icon_missions_doorsGiant");
        new Mission2("crashDoorCotonCandy",   "doorCottonCrash",  1,  3 +levelTen, "giantDoors", 3).SetLock("ChestLvl3").SetPicture("icon_missions_doorsGiant");
        // Distance missions use ResetOnStartGameplay together with a hurt reset or fail trigger,
        // so the distance must be covered in one session without taking damage; distanceUnhurt0
        // gets two SetLock calls.
        new Mission2("distanceUnhurt0",     "distanceCovered",  2500,              0, "distanceUnhurt", 3).ResetOnStartGameplay().SetResetTrigger("hurt").SetLock("ChestLvl2").SetType("distance").SetLock("newGamePlus", "ChestLvl1").SetPicture("icon_missions_distance");
        new Mission2("distanceUnhurt1",     "distanceCovered",  7500,       1 +levelTen, "distanceUnhurt", 3).SetLock("ChestLvl3").ResetOnStartGameplay().SetResetTrigger("hurt").SetType("distance").SetPicture("icon_missions_distance");
        new Mission2("distanceUnhurt2",     "distanceCovered",  12750,       2 +levelTen, "distanceUnhurt", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetFailTrigger("hurt").SetType("distance").SetFailTrigger("startRift").SetPicture("icon_missions_distance");
        // OnSetRiftDistance rewrites this mission's goal whenever setRiftDistance fires, so the
        // 11000 passed here is only the starting goal.
        new Mission2("distanceUnhurt4",     "distanceCovered",  11000,       4+levelTen, "distanceUnhurt", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetResetTrigger("hurt").SetType("distance").SetPicture("icon_missions_distance").SetCustomTrigger("setRiftDistance", OnSetRiftDistance);
        // Speed missions use the onUpdate type and are only active between launch and endRun; the
        // reset triggers overSpeed and underMaxSpeed restart the timed count when the speed
        // condition breaks.
        new Mission2("speedLimit0",         "timeOverSpeed",    30,        0, "speedLimit", 2).SetType("onUpdate").SetActivateDeactivateTrigger("launch", "endRun", true, false).SetLock("newGamePlus", "ChestLvl2").SetPicture("icon_missions_speedometer");
        new Mission2("speedLimit1",         "timeUnderSpeed",   10,         1 +levelTen, "speedLimit", 3).SetLock("ChestLvl3").ResetOnStartGameplay().SetResetTrigger("overSpeed").SetType("onUpdate").SetActivateDeactivateTrigger("launch", "endRun", true, false).SetPicture("icon_missions_speedometer");
        new Mission2("speedLimit2",         "timeOverSpeed",    30,         2 +levelTen, "speedLimit", 1).SetLock("ChestLvl3").ResetOnStartGameplay().SetResetTrigger("underMaxSpeed").SetType("onUpdate").SetActivateDeactivateTrigger("launch", "endRun", true, false).SetPicture("icon_missions_speedometer");
        new Mission2("speedLimit3",         "timeOverSpeed",    240,        3 +levelTen, "speedLimit", 2).SetLock("ChestLvl3").SetType("onUpdate").SetActivateDeactivateTrigger("launch", "endRun", true, false).SetPicture("icon_missions_speedometer");
        new Mission2("speedLimit4",         "timeUnderSpeed",   30,         4 +levelTen, "speedLimit", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetResetTrigger("overSpeed").SetType("onUpdate").SetActivateDeactivateTrigger("launch", "endRun", true, false).SetPicture("icon_missions_speedometer");
        // Uses the curSpd type with SetKeepMax(false) and a goal of 800, unlike the time-based
        // speed missions above it.
        new Mission2("speedLimit5",         "curSpd",           800,        5 +levelTen, "speedLimit", 2).SetLock("ChestLvl3").SetType("curSpd").SetKeepMax(false).ResetOnStartGameplay().SetActivateDeactivateTrigger("launch", "endRun", true, false).SetPicture("icon_missions_speedometer");
        new Mission2("hunnyPotter0",        "groundGummyKilled",50, 0,          "hunnyPotter", 3).AddProgressTrigger("flyingGummyKilled").SetActivateDeactivateTrigger("inHunnyPotter", "outHunnyPotter", true, false).SetLock("newGamePlus", "ChestLvl3").SetPicture("icon_missions_hunnyPotter");
        new Mission2("hunnyPotter1",        "inHunnyPotter",2,        1 +levelTen, "hunnyPotter", 2).SetLock("ChestLvl3").SetPicture("icon_missions_hunnyPotter");
        new Mission2("hunnyPotter2",        "policeKilled", 25,         2 +levelTen, "hunnyPotter", 4).SetLock("ChestLvl3").SetActivateDeactivateTrigger("inHunnyPotter", "outHunnyPotter", true, false).SetPicture("icon_missions_hunnyPotter");
        new Mission2("hunnyPotter3",        "gummyVictimKilled",5,      3 +levelTen, "hunnyPotter", 3).SetLock("ChestLvl3").SetActivateDeactivateTrigger("explodePotter", "explodePotterFinish", true, false).SetPicture("icon_missions_hunnyPotter");
        new Mission2("hunnyPotter4",        "inHunnyPotter",4,        4 +levelTen, "hunnyPotter", 2).SetLock("ChestLvl3").SetPicture("icon_missions_hunnyPotter");
        new Mission2("robber0",             "robbearGroundKilled", 12,   0,  "robber", 2).AddProgressTrigger("robbearFlyingKilled").SetLock("newGamePlus").SetPicture("icon_missions_robbear");
        new Mission2("robber1",             "robbearGroundKilled", 4,    1 +levelTen, "robber", 1).SetLock("ChestLvl3").AddProgressTrigger("robbearFlyingKilled").ResetOnStartGameplay().SetPicture("icon_missions_robbear");
        // MultipleGoalsMission2 pairs the primary goal of 2 ground kills with a second goal of 1
        // flying kill set by SetGoal.
        new MultipleGoalsMission2("robber2",  "robbearGroundKilled", 2,    2 +levelTen, "robber", 1).SetGoal("robbearFlyingKilled", 1).SetLock("ChestLvl3").ResetOnStartGameplay().SetPicture("icon_missions_robbear");
        new Mission2("robber3",             "robbearFlyingKilled", 4,    3 +levelTen, "robber", 1).SetLock("ChestLvl3").SetPicture("icon_missions_robbear");
        new Mission2("robber4",             "robbearGroundKilled", 5,    4 +levelTen, "robber", 1).SetLock("ChestLvl3").AddProgressTrigger("robbearFlyingKilled").SetActivateDeactivateTrigger("startSpecial", "specialFinished", true, false).SetPicture("icon_missions_robbear");
        new Mission2("jellyRoger0",         "jellyRogerKilled", 7,       0,  "jellyRoger", 1).AddProgressTrigger("jellyRogerFlyingKilled").SetLock("newGamePlus").SetPicture("icon_missions_jellyRoger");
        new Mission2("jellyRoger1",         "jellyRogerFlyingKilled", 6, 1 +levelTen, "jellyRoger", 1).SetLock("ChestLvl3").SetPicture("icon_missions_jellyRoger");
        new Mission2("jellyRoger2",         "jellyRogerKilled",   4, 2 +levelTen, "jellyRoger", 1).SetLock("ChestLvl3").ResetOnStartGameplay().AddProgressTrigger("jellyRogerFlyingKilled").SetPicture("icon_missions_jellyRoger");
        new Mission2("jellyRoger3",         "jellyRogerKilled",   10, 3 +levelTen, "jellyRoger", 2).SetLock("ChestLvl3").AddProgressTrigger("jellyRogerFlyingKilled").SetPicture("icon_missions_jellyRoger");
        // Activated by jellyRogerKilled and deactivated by bounce, so only a special touched
        // between those two events counts.
        new Mission2("jellyRoger4",         "touchAnySpecial",    1,  4 +levelTen, "jellyRoger", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetActivateDeactivateTrigger("jellyRogerKilled", "bounce", true, true).SetPicture("icon_missions_jellyRoger");
        new Mission2("teddyFlare0",         "touchAnySpecial",    1,  0,  "teddyFlare", 2).SetActivateDeactivateTrigger("stompOffTeddyFlare", "bounce", true, false).SetLock("newGamePlus").SetPicture("icon_missions_teddyFlare");
        new Mission2("teddyFlare1",         "touchAnySpecial",    2,  1 +levelTen, "teddyFlare", 2).SetLock("ChestLvl3").SetActivateDeactivateTrigger("stompOffTeddyFlare", "bounce", true, false).SetPicture("icon_missions_teddyFlare");
        new Mission2("teddyFlare2",         "inFlare",            3,  2 +levelTen, "teddyFlare", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetPicture("icon_missions_teddyFlare");
        new Mission2("teddyFlare3",         "touchAnySpecial",    2,  3 +levelTen, "teddyFlare", 3).SetLock("ChestLvl3").ResetOnStartGameplay().SetActivateDeactivateTrigger("stompOffTeddyFlare", "bounce", true, false).SetPicture("icon_missions_teddyFlare");
        new Mission2("teddyFlare4",         "inFlare",            8,  4 +levelTen, "teddyFlare", 1).SetLock("ChestLvl3").SetPicture("icon_missions_teddyFlare");
        new Mission2("wannabear0",          "wannabearKilled",    10, 0,  "wannabear", 1).SetLock("newGamePlus", "ChestLvl1").SetPicture("icon_missions_wannabear");
        new Mission2("wannabear1",          "wannabearKilled",    6,  1 +levelTen, "wannabear", 1).ResetOnStartGameplay().SetLock("ChestLvl3").SetPicture("icon_missions_wannabear");
        new Mission2("wannabear2",          "wannabearKilled",    20, 2 +levelTen, "wannabear", 1).SetLock("ChestLvl3").SetPicture("icon_missions_wannabear");
        new Mission2("wannabear3",          "wannabearKilled",    10, 3 +levelTen, "wannabear", 1).SetLock("ChestLvl3").ResetOnStartGameplay().SetPicture("icon_missions_wannabear");
        new Mission2("wannabear4",          "wannabearKilled",    30, 4 +levelTen, "wannabear", 1).SetLock("ChestLvl3").SetPicture("icon_missions_wannabear");
        new Mission2("wannabear5",          "wannabearKilled",    5,  5 +levelTen, "wannabear", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetResetTrigger("wannabearMissed").SetPicture("icon_missions_wannabear");
        new Mission2("puncheusPilot0",      "groundGummyKilled",  30, 0,              "puncheusPilot", 2).AddProgressTrigger("flyingGummyKilled").SetActivateDeactivateTrigger("inPuncheus", "outPuncheus", true, false).SetLock("newGamePlus").SetPicture("icon_missions_puncheusPilot");
        new Mission2("puncheusPilot1",      "inPuncheus",         2,    1 +levelTen, "puncheusPilot", 2).ResetOnStartGameplay().SetLock("ChestLvl3").SetPicture("icon_missions_puncheusPilot");
        new Mission2("puncheusPilot2",      "puncheusPilotHitHigh",3,   2 +levelTen, "puncheusPilot", 3).SetLock("ChestLvl3").SetPicture("icon_missions_puncheusPilot");
        new Mission2("puncheusPilot3",      "puncheusPilotSuccess",3,   3 +levelTen, "puncheusPilot", 1).SetLock("ChestLvl3").SetPicture("icon_missions_puncheusPilot");
        // Two reset triggers: entering a Puncheus again or ending the run clears the hit count, so
        // the four hits have to come within one ride.
        new Mission2("puncheusPilot4",      "puncheusPilotHit",   4,    4 +levelTen, "puncheusPilot", 1).SetLock("ChestLvl3").SetResetTrigger("inPuncheus").SetResetTrigger("endRun").SetPicture("icon_missions_puncheusPilot");
        new Mission2("jelEBoom0",           "jelEBoomSuccess",    3,    0,              "jelEBoom", 2).SetLock("newGamePlus", "ChestLvl1").SetPicture("icon_missions_jelEBoom");
        new Mission2("jelEBoom1",           "jelEBoomSmash",      5,    1 +levelTen, "jelEBoom", 2).SetLock("ChestLvl3").SetPicture("icon_missions_jelEBoom");
        new Mission2("jelEBoom2",           "inJelEBoom",         2,    2 +levelTen, "jelEBoom", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetPicture("icon_missions_jelEBoom");
        // Has both an activate/deactivate pair and an extra deactivate trigger on outJelEBoom, so
        // leaving the JelEBoom also stops the count.
        new Mission2("jelEBoom3",           "flyingGummyKilled",  2,    3 +levelTen, "jelEBoom", 4).SetLock("ChestLvl3").SetActivateDeactivateTrigger("barrelShoot", "touchBarrel", true, false).SetDeactivateTrigger("outJelEBoom", false).SetPicture("icon_missions_jelEBoom");
        new Mission2("jelEBoom4",           "gummyVictimKilled",  1,    4 +levelTen, "jelEBoom", 2).SetLock("ChestLvl3").SetActivateDeactivateTrigger("barrelShoot", "touchBarrel", true, false).SetPicture("icon_missions_jelEBoom");
        new Mission2("gumdalf0",            "flyingGummyKilled",  8,    0,              "gumdalf", 4).SetActivateDeactivateTrigger("inGumdalf", "outGumdalf", true, false).SetLock("newGamePlus", "ChestLvl2").SetPicture("icon_missions_gumdalf");
        new Mission2("gumdalf1",            "gumdalfSuccess",     3,    1 +levelTen, "gumdalf", 1).SetLock("ChestLvl3").SetPicture("icon_missions_gumdalf");
        new Mission2("gumdalf2",            "flyingGummyKilled",  10,   2 +levelTen, "gumdalf", 2).SetLock("ChestLvl3").SetActivateDeactivateTrigger("inGumdalf", "outGumdalf", true, false).SetPicture("icon_missions_gumdalf");
        new Mission2("gumdalf3",            "inGumdalf",          2,    3 +levelTen, "gumdalf", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetPicture("icon_missions_gumdalf");
        new Mission2("gumdalf4",            "flyingGummyKilled",  4,    4 +levelTen, "gumdalf", 3).SetLock("ChestLvl3").ResetOnStartGameplay().SetActivateDeactivateTrigger("inGumdalf", "outGumdalf", true, false).SetResetTrigger("inGumdalf").SetPicture("icon_missions_gumdalf");
        new Mission2("gumdalf4_1",          "touchAnySpecial",    1,    4 +levelTen, "gumdalf", 3).SetLock("ChestLvl3").SetActivateDeactivateTrigger("inGumdalf", "outGumdalf", true, false).SetPicture("icon_missions_gumdalf");
        // Both the success and the caught-cash goals must be met before outPricklyPair resets the
        // progress.
        new MultipleGoalsMission2("pricklyPair0",     "pricklyPairSuccess",       1,    0,              "pricklyPair", 1).SetGoal("PricklyCashCaught", 1).SetResetTrigger("outPricklyPair").SetLock("newGamePlus", "ChestLvl3").SetPicture("icon_missions_pricklyPair");
        // Counts policePassed only between inPricklyPair2 and outPricklyPair0, with outPricklyPair
        // as a further deactivate trigger.
        new Mission2("pricklyPair1",        "policePassed",             20,   1 +levelTen, "pricklyPair", 2).SetLock("ChestLvl3").SetActivateDeactivateTrigger("inPricklyPair2", "outPricklyPair0", true, false).SetDeactivateTrigger("outPricklyPair", true).SetPicture("icon_missions_pricklyPair");
        new Mission2("pricklyPair2",        "inPricklyPair",            3,    2 +levelTen, "pricklyPair", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetPicture("icon_missions_pricklyPair");
        new Mission2("pricklyPair3",        "flyingGummyKilled",        7,    3 +levelTen, "pricklyPair", 1).SetLock("ChestLvl3").SetActivateDeactivateTrigger("inPricklyPair", "outPricklyPair", true, false).SetPicture("icon_missions_pricklyPair");
        new Mission2("pricklyPair4",        "pricklyPairSuccess",       5,    4 +levelTen, "pricklyPair", 2).SetLock("ChestLvl3").SetResetTrigger("PricklyNotCaught").SetResetTrigger("PricklyNotCaught2").SetPicture("icon_missions_pricklyPair");
        // The SetVerification callback IncrementNoSucceed returns false for every input, and the
        // pricklyPairSuccess custom trigger calls CheckIfSucceedPrickly6 to mark the mission
        // achieved once progress reaches the goal of 3.
        new Mission2("pricklyPair4_1",      "policePassed",             3,    4 +levelTen, "pricklyPair", 2).SetLock("ChestLvl3").SetActivateDeactivateTrigger("inPricklyPair2", "outPricklyPair0", true, false).SetResetTrigger("outPricklyPair").SetCustomTrigger("pricklyPairSuccess", CheckIfSucceedPrickly6).SetVerification(IncrementNoSucceed).SetPicture("icon_missions_pricklyPair");

        // The wormageddon missions use the icon name icon_missions_wormaggedon, spelled
        // differently from the mission ids.
        new Mission2("wormageddon0",        "molegummyKilled",25,             0, "wormageddon", 2).ResetOnStartGameplay().SetActivateDeactivateTrigger("inWormageddon", "outWormageddon", true, false).SetLock("newGamePlus", "ChestLvl3").SetPicture("icon_missions_wormaggedon");
        new Mission2("wormageddon1",        "wormageddonSuccess",3,      1 +levelTen, "wormageddon", 1).SetLock("ChestLvl3").SetPicture("icon_missions_wormaggedon");
        new Mission2("wormageddon2",        "touchAnySpecial",   6,      2 +levelTen, "wormageddon", 3).SetLock("ChestLvl3").SetActivateDeactivateTrigger("inWormageddon", "outWormageddon", true, false).SetPicture("icon_missions_wormaggedon");
        new Mission2("wormageddon3",        "inCotonCandy",      3,      3 +levelTen, "wormageddon", 3).SetLock("ChestLvl3").SetActivateDeactivateTrigger("diamondBlast", "goDown", true, false).SetPicture("icon_missions_wormaggedon");
        new Mission2("wormageddon4",        "molegummyKilled",   50,     4 +levelTen, "wormageddon", 1).SetLock("ChestLvl3").ResetOnStartGameplay().SetActivateDeactivateTrigger("inWormageddon", "outWormageddon", true, false).SetPicture("icon_missions_wormaggedon");

        // Police missions; cop2 also resets on startStomp, so the three kills must happen inside a
        // single stomp.
        new Mission2("cop0",                "policeKilled",     7,     0,              "cop", 2).ResetOnStartGameplay().SetLock("newGamePlus", "ChestLvl2").SetPicture("icon_missions_cops");
        new Mission2("cop1",                "policeKilled",     20,    1 +levelTen, "cop", 1).SetLock("ChestLvl3").SetActivateDeactivateTrigger("startSpecial", "specialFinished", true, false).SetPicture("icon_missions_cops");
        new Mission2("cop2",                "policeKilled",     3,     2 +levelTen, "cop", 1).SetLock("ChestLvl3").ResetOnStartGameplay().SetActivateDeactivateTrigger("startStomp", "stompFinished", true, false).SetResetTrigger("startStomp").SetPicture("icon_missions_cops");
        new Mission2("cop3",                "policeKilled",     50,    3 +levelTen, "cop", 1).SetLock("ChestLvl3").SetPicture("icon_missions_cops");
        new Mission2("cop4",                "policeKilled",     25,    4 +levelTen, "cop", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetPicture("icon_missions_cops");

        // failPerfectLaunch clears the count, so the required perfect launches must come in an
        // unbroken sequence.
        new Mission2("perfectLaunch0",      "perfectLaunch",    2,     0,            "perfectLaunch", 1).SetResetTrigger("failPerfectLaunch").SetLock("newGamePlus").SetPicture("icon_missions_launch");
        // Fails on touchOpponent or InRift, so story end has to be reached without either
        // happening; perfectLaunch2 fails on notInRift instead.
        new Mission2("perfectLaunch1",      "reachStoryEnd",    1,     1 +levelTen, "perfectLaunch", 1).SetLock("ChestLvl3").SetFailTrigger("touchOpponent").SetFailTrigger("InRift").SetPicture("icon_missions_launch");
        new Mission2("perfectLaunch1_1",    "perfectLaunch",    4,     1 +levelTen, "perfectLaunch", 2).SetLock("ChestLvl3").SetResetTrigger("failPerfectLaunch").SetPicture("icon_missions_launch");
        new Mission2("perfectLaunch2",      "doorBusted",       1,     2 +levelTen, "perfectLaunch", 3).SetLock("ChestLvl3").SetFailTrigger("touchOpponent").SetFailTrigger("notInRift").SetPicture("icon_missions_launch");
        new Mission2("perfectLaunch3",      "perfectLaunch",    5,     3 +levelTen, "perfectLaunch", 2).SetLock("ChestLvl3").SetResetTrigger("failPerfectLaunch").SetPicture("icon_missions_launch");

        // Counts kills only during a stomp, deactivates early on jellyRogerKilled, and resets at
        // each startStomp, so all six kills must land in one stomp.
        new Mission2("rocketSlam0",         "groundGummyKilled", 6,         0,     "rocketSlam", 1).AddProgressTrigger("flyingGummyKilled").ResetOnStartGameplay().SetActivateDeactivateTrigger("startStomp", "stompFinished", true, false).SetDeactivateTrigger("jellyRogerKilled", false).SetResetTrigger("startStomp").SetLock("newGamePlus").SetPicture("icon_missions_rocketSlam");
        new Mission2("rocketSlam1",         "rocketSlamRefill",  18,        1 +levelTen, "rocketSlam", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetPicture("icon_missions_rocketSlam");
        new Mission2("rocketSlam2",         "rocketSlamRefill",  75,        2 +levelTen, "rocketSlam", 2).SetLock("ChestLvl3").SetPicture("icon_missions_rocketSlam");
        new Mission2("rocketSlam3",         "rocketSlamRefill",  20,        3 +levelTen, "rocketSlam", 2).SetLock("ChestLvl3").SetActivateDeactivateTrigger("inCotonCandy", "outCotonCandy", true, false).SetPicture("icon_missions_rocketSlam");
        new Mission2("rocketSlam4",         "rocketSlamRefill",  25,        4 +levelTen, "rocketSlam", 1).SetLock("ChestLvl3").SetActivateDeactivateTrigger("startSpecial", "specialFinished", true, false).SetPicture("icon_missions_rocketSlam");

        new Mission2("sweetImpact0",        "inCotonCandy", 1,       0, "sweetImpact", 2).SetLock("newGamePlus", "ChestLvl3").SetPicture("icon_missions_cotonCandy");
        new Mission2("sweetImpact1",        "inCotonCandy", 2,       1 +levelTen, "sweetImpact", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetPicture("icon_missions_cotonCandy");
        new Mission2("sweetImpact2",        "gummyKilledBySweetImpact", 75,      2 +levelTen, "sweetImpact", 2).SetLock("ChestLvl3").SetPicture("icon_missions_cotonCandy");
        new Mission2("sweetImpact3",        "inCotonCandy", 4,       3 +levelTen, "sweetImpact", 2).SetLock("ChestLvl3").ResetOnStartGameplay().SetPicture("icon_missions_cotonCandy");
        // Activation here is driven by the IsLowSpeed update callback rather than by trigger
        // events.
        new Mission2("sweetImpact4",        "inCotonCandy", 1,       4 +levelTen, "sweetImpact", 2).SetLock("ChestLvl3").SetActivateDeactivateUpdate(IsLowSpeed).SetPicture("icon_missions_cotonCandy");
        new Mission2("sweetImpact5",        "inCotonCandy", 1,       5 +levelTen, "sweetImpact", 3).SetLock("ChestLvl3").SetActivateDeactivateTrigger("doorBusted", "doorOver", true, false).SetPicture("icon_missions_cotonCandy");

        // Character missions: each counts its event only while its move is active, for example
        // touchAnySpecial between beginHook and endHook.
        new Mission2("burritoBison1",     "groundGummyKilled",30,       2 +levelTen, "mainchars", 1).SetLock("ChestLvl3").AddProgressTrigger("flyingGummyKilled").SetActivateDeactivateTrigger("freeFallStomp", "stompFinished", true, false).SetPicture("icon_missions_burritoBison");
        new Mission2("PineAppleSpank1",  "touchAnySpecial",   15,       3 +levelTen, "mainchars", 1).SetLock("ChestLvl3").SetActivateDeactivateTrigger("beginHook", "endHook", true, false).SetPicture("icon_missions_pineappleSpank");
        // Kill batching: flyingPollo activates the mission and zeroes the count, each
        // groundGummyKilled adds one, touchGround discards the batch, notFlyingPollo hands it to
        // CompileKill, which feeds the mission's own groundGummyKilledWhileFlying event, and
        // notFlyingPollo2 deactivates.
        new Mission2("elPollo1", "groundGummyKilledWhileFlying",   35,      4 +levelTen, "mainchars", 4).SetLock("ChestLvl3").SetActivateTrigger("flyingPollo", true, false).SetCustomTrigger("flyingPollo", BeginFlying).SetCustomTrigger("groundGummyKilled", AddKill).SetDeactivateTrigger("notFlyingPollo2", true).SetCustomTrigger("notFlyingPollo", CompileKill).SetCustomTrigger("touchGround", (x) => { gummiesKilled = 0; }).SetType("aftermath").SetPicture("icon_missions_elPollo");
        // Progress comes from PlayWithNose on every endRun rather than from runCompleted events
        // alone.
        new Mission2("playWithNose1", "runCompleted",   1,              2 +levelTen, "playWithNose", 2).SetLock("ChestLvl3").SetCustomTrigger("endRun", PlayWithNose).SetPicture("icon_missions_nose");

        // The airMaster timed missions pass the same value twice (12, 12 and 15, 15); any ground
        // kill, hurt, ground touch or going below ground resets them, and endRun deactivates them.
        new TimedMission2("airMaster1",     "time",            "launch", 12, 12, 1 + levelTen, "airMaster", 4).SetLock("ChestLvl3").ResetOnStartGameplay().SetResetTrigger("groundGummyKilled").SetResetTrigger("hurt").SetResetTrigger("touchGround").SetResetTrigger("belowGround").SetDeactivateTrigger("endRun", false).SetPicture("icon_missions_airMaster");
        new Mission2("airMaster2",          "flyingGummyKilled",        10, 2 + levelTen, "airMaster", 3).SetLock("ChestLvl3").SetResetTrigger("groundGummyKilled").SetResetTrigger("hurt").SetResetTrigger("touchGround").SetResetTrigger("belowGround").SetPicture("icon_missions_airMaster");
        new TimedMission2("airMaster3",     "time",            "launch", 15, 15, 3 + levelTen, "airMaster", 3).SetLock("ChestLvl3").ResetOnStartGameplay().SetResetTrigger("groundGummyKilled").SetResetTrigger("hurt").SetResetTrigger("touchGround").SetResetTrigger("belowGround").SetDeactivateTrigger("endRun", false).SetPicture("icon_missions_airMaster");
        new Mission2("airMaster4",          "flyingGummyKilled",        15, 4 + levelTen, "airMaster", 3).SetLock("ChestLvl3").SetResetTrigger("groundGummyKilled").SetResetTrigger("hurt").SetResetTrigger("touchGround").SetResetTrigger("belowGround").SetPicture("icon_missions_airMaster");

        // Specials only count between inSpecial and noMoreSpecialExtended; specialGummies4 also
        // resets on noMoreSpecial.
        new Mission2("specialGummies1",     "inSpecialBegin", 2, 1 + levelTen, "specialGummies", 1).SetLock("ChestLvl3").SetActivateDeactivateTrigger("inSpecial", "noMoreSpecialExtended", true, false).SetPicture("icon_missions_transfertTo");
        new Mission2("specialGummies2",     "inSpecialBegin", 2, 2 + levelTen, "specialGummies", 2).SetLock("ChestLvl3").SetActivateDeactivateTrigger("inSpecial", "noMoreSpecialExtended", true, false).ResetOnStartGameplay().SetPicture("icon_missions_transfertTo");
        new Mission2("specialGummies4",     "inSpecialBegin", 2, 4 + levelTen, "specialGummies", 5).SetLock("ChestLvl3").SetActivateDeactivateTrigger("inSpecial", "noMoreSpecialExtended", true, false).SetResetTrigger("noMoreSpecial").ResetOnStartGameplay().SetPicture("icon_missions_transfertTo");

        // The callback is assigned after all missions exist and before SubmitAllAchievements runs.
        MissionMaster2.UpdateAchievementCallback = OnAchievement2;
        // Submission is only attempted for a signed-in user; otherwise progress is reported later
        // as missions raise the callback.
        if (Social.Active.localUser.authenticated)
            MissionMaster2.SubmitAllAchievements();
        // Runs last, once the mission set and the achievement callback are in place.
        FPI.inst.OnSaveRefresh();
    }

    /// <summary>
    /// Custom trigger for distanceUnhurt4; it replaces the mission's goal with a value derived from
    /// the total distance.
    /// </summary>
    private static void OnSetRiftDistance(Mission2 obj)
    {
        // Subtracts 12000 and scales by 0.01, so a total distance of 15000 gives a goal of (15000
        // - 12000) * 0.01 = 30.
        obj.goal = (FPI.inst.totalDistance - 12000)* 0.01f;
    }

    /// <summary>
    /// Verification callback for pricklyPair4_1; it ignores both arguments and returns false for
    /// every call.
    /// </summary>
    private static bool IncrementNoSucceed(Mission2 arg1, bool arg2)
    {
        return false;
    }

    /// <summary>
    /// Achieves the mission as soon as progress has reached the goal; below the goal it does
    /// nothing.
    /// </summary>
    private static void CheckIfSucceedPrickly6(Mission2 obj)
    {
        if (obj.progress >= obj.goal)
            obj.Achieved();
    }

    /// <summary>
    /// Custom endRun trigger for playWithNose1; numLaunches counts calls across runs.
    /// </summary>
    private static void PlayWithNose(Mission2 obj)
    {
        // The post-increment compares the old value: calls one to three see 0, 1 and 2 and add
        // nothing, and the fourth and every later call (old value 3 or more) add one progress.
        if (numLaunches++ > 2)
            obj.progress++;
    }

    /// <summary>
    /// Closes a flight's kill batch for elPollo1 and forwards it as a single increment.
    /// </summary>
    private static void CompileKill(Mission2 obj)
    {
        // With no kills counted it returns before deactivating, so the mission stays active.
        if (gummiesKilled == 0) return;
        // The batch is only credited while the main character is still El Pollo; for example five
        // kills send Increment with 5 under the mission's own event name.
        if (MainChar.instance.isPollo)
            MissionMaster2.Increment("groundGummyKilledWhileFlying", gummiesKilled);
        // Cleared whether or not the batch was credited, so kills never carry into the next
        // flight.
        gummiesKilled = 0;
        obj.Deactivate();
    }

    /// <summary>
    /// Called for every groundGummyKilled event through elPollo1's custom trigger.
    /// </summary>
    private static void AddKill(Mission2 obj)
    {
        gummiesKilled ++;
    }

    /// <summary>
    /// Starts a fresh batch when flying begins, so kills counted before takeoff are dropped.
    /// </summary>
    private static void BeginFlying(Mission2 obj)
    {
        gummiesKilled = 0;
    }

    /// <summary>
    /// Activation check for sweetImpact4; true when the general speed is below 50.5.
    /// </summary>
    private static bool IsLowSpeed(Mission2 arg)
    {
        // Reads GameHelper's speed only when a main character exists; with none it falls through
        // to false.
        if (MainChar.instance != null)
            return GameHelper.instance.generalSpeed < 50.5f;
        return false;
    }

    /// <summary>
    /// Schedules Deactivate on the shared allPlaysPuppet, keyed by mission id so each mission has
    /// its own wait.
    /// </summary>
    private static void DeactivateAfterShortTime(Mission2 obj)
    {
        // The key is the mission id plus "deactivate", which ties the wait to one mission.
        GameMaster.allPlaysPuppet.WaitToDo(obj.Deactivate, 1, obj.id + "deactivate", UpdatePhase.Update, 0);
    }

    /// <summary>
    /// Counts hits in a short window using the per-mission "reach2" slot; hits outside gameplay are
    /// ignored.
    /// </summary>
    private static void PunchFirework(Mission2 obj)
    {
        if (GameMaster.ingame)
        {
            // The indexer stores a per-mission counter under the key "reach2".
            obj["reach2"]++;
            // The second hit in the window adds one progress and cancels the pending counter
            // reset.
            if (obj["reach2"] >= 2)
            {
                obj.progress++;
                // Cancels by the same key the else branch uses to schedule.
                GameMaster.allPlaysPuppet.CancelWaitToDo(obj.id + "punchFirework");
            }
            else
                GameMaster.allPlaysPuppet.WaitToDo(delegate
                {
                    // If no second hit arrives before the wait of 10 ends, the counter goes back
                    // to 0 and the window closes.
                    obj["reach2"] = 0;
                },
                10, obj.id + "punchFirework", UpdatePhase.Update, 0);
        }
    }

    /// <summary>
    /// Check callback for the buffedOut achievement; it derives progress from shop completion and
    /// writes save flags once the mission is accomplished.
    /// </summary>
    private static void CheckShopBought(Mission2 mission)
    {
        // Collects one Vector2 per responder to the checkBoughtAdvancement query and sums them.
        Vector2[] all = Master.caller.Echo<Vector2>("checkBoughtAdvancement");
        Vector2 measure = new Vector2();
        // Iterates from the last element down; the order does not matter because the sum is
        // commutative.
        for (int i = all.Length; i-- > 0;)
            measure += all[i];
        // Scales the combined ratio onto the goal: results (3, 10) and (2, 10) sum to (5, 20), and
        // 5 / 20 * 200 gives a progress of 50.
        mission.progress = measure.x / measure.y * mission.goal;
        // Only runs once the mission reports the accomplished state, which can follow the progress
        // just assigned.
        if (mission.state == Mission2State.accomplished)
        {
            // Sets both buffedOut flags and clamps overclockLevel to at least 0, all on the same
            // Progress save object.
            SaveObject.Get<Progress>().buffedOut = true; 
            SaveObject.Get<Progress>().previouslyBuffedOut = true;
            SaveObject.Get<Progress>().overclockLevel = Mathf.Max(0, SaveObject.Get<Progress>().overclockLevel);
        }
    }


    /// <summary>
    /// Achievement callback installed by StartMissions; it queues a report for the mission instead
    /// of sending it right away.
    /// </summary>
    private static void OnAchievement2(Mission2Data obj)
    {
        // The percentage is computed when the action runs, not now, so a queued report always
        // sends the latest progress.
        Action action = delegate
        {
            // Progress as a percentage of the goal: 50 out of 200 reports 25.
            double v = MissionMaster2.Get(obj.id).progress / MissionMaster2.Get(obj.id).goal * 100f;
            if (Social.Active.localUser.authenticated)
                Social.Active.ReportProgress(androidAchievementsDictionairy[obj.id], v,
                    AchievementReported);
        };
        // Overwrites any pending action for the same id, so quick updates to one mission produce
        // one report.
        achievementSubmissions[obj.id] = action;
        // The id keeps its first place in the queue; a repeat update does not move it or add a
        // duplicate.
        if(!achievementSubmissionsL.Contains(obj.id))
            achievementSubmissionsL.Add(obj.id);
        // Starts draining the queue unless a submission is already scheduled.
        SubmitNewAchievement();
    }

    /// <summary>
    /// Drains the queue one entry per delayed callback, scheduling the next submission only after
    /// the current one has run.
    /// </summary>
    private static void SubmitNewAchievement()
    {
        // Does nothing when the queue is empty or a submission is already waiting, which
        // guarantees a single pending wait.
        if (achievementSubmissionsL.Count > 0 && !coolingDownAchievement)
        {
            // Set before scheduling so any call made during the wait only adds to the queue.
            coolingDownAchievement = true;
            PuppetMaster.WaitToDo(delegate
            {
                // Takes the oldest id and removes it from both the list and the map before
                // running, keeping the two in step.
                string id = achievementSubmissionsL[0];
                achievementSubmissionsL.RemoveAt(0);
                Action action = achievementSubmissions[id];
                achievementSubmissions.Remove(id);
                // The action itself checks authentication again, so an entry taken while signed
                // out is dropped without a report.
                action();
                coolingDownAchievement = false;
                // Re-enters to schedule the next queued id, spacing reports out by the same wait
                // each time.
                SubmitNewAchievement();
            },
            70, "achievementSubmissionNow", GameState.Play);
        }

    }

    /// <summary>
    /// Completion handler passed to ReportProgress; the success flag is not used.
    /// </summary>
    private static void AchievementReported(bool obj)
    {
    }
}
