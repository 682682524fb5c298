using System.Linq;
using UnityEngine;
using Xunit;

// J10 start a run, J11 launch and fly, J12 stomp, J13 gummies, J15 doors.
public class RunTests
{
	// J10: the title's play button (FPI.PlayGame) starts a run with the saved character, opponent and mods.
	[Fact]
	public void PlayStartsARunWithTheSavedCharacterOpponentAndMods() => Fresh.Run(() =>
	{
		RunScene.Boot();
		var prog = SaveObject.Get<Progress>();
		prog.firstLaunch = false;
		prog.characters.Add("pineapple");
		SaveObject.Get<ConfigureStats>().currentChar = 1;
		prog.curOpponent = 2;
		prog.curOpponentHealth = 5;
		prog.activeMods.Add("jellygenie");
		RunScene.Play();
		Assert.True(GameMaster.ingame);
		Assert.True(MainChar.instance.isPineapple);
		Assert.Equal(0, SaveObject.Get<ConfigureStats>().currentChar);
		Assert.Equal("ChocolateBunny(Clone)", BasicRingOpponent.inst.transform.parent.name);
		Assert.Equal(GameHelper.enemiesNames[2], UI.Get<I2.Loc.Localize>("opponentName").Term);
		Assert.Equal(1, GameHelper.genieHave);
		// the genie mod's particles are pooled for the run
		Assert.Equal(1, Puppet.GetStack("enemies/02_particles/GeniePart").Count);
		RunScene.NoErrors();
	});

	// J10: a stored character index past the owned characters is refused: the first one runs.
	[Fact]
	public void AStoredCharacterOutOfRangeRunsTheFirstOne() => Fresh.Run(() =>
	{
		RunScene.Boot();
		SaveObject.Get<ConfigureStats>().currentChar = 7;
		RunScene.Play();
		Assert.True(MainChar.instance.isBison);
		RunScene.NoErrors();
	});

	// J11: the fling hits the ring opponent, the run flies, bounces and slows down until it ends; the best distance is saved and the debrief begins.
	[Fact]
	public void FlingFliesUntilTooSlowThenSavesTheBestAndBeginsTheDebrief() => Fresh.Run(() =>
	{
		RunScene.Boot();
		SaveObject.Get<Progress>().firstLaunch = false;
		RunScene.Play();
		bool debrief = false;
		GameMaster.caller.Listen("beginDebrief", () => debrief = true);
		RunScene.Fling();
		Engine.Run(1);
		Assert.IsType<MainCharStateNormal>(MainChar.instance.currentState);
		Assert.True(GameHelper.instance.generalSpeed > 14);
		Assert.True(SaveObject.Get<Progress>().curOpponentHealth < CharacterStats.opponentHealth);
		Engine.Run(15);
		Assert.True(MainChar.instance.isDead);
		Assert.True(GameHelper.instance.distance > 1000);
		Assert.Equal(GameHelper.instance.distance, (float)SaveObject.Get<Progress>().bestDistance);
		Assert.True(debrief);
		RunScene.NoErrors();
	});

	// J11: the opponent's stance when hit decides the launch: open = perfect (2.5x damage), normal, defend = electrocuted (no damage, speed 30).
	[Fact] public void AnOpenOpponentGivesAPerfectLaunch() => Fresh.Run(() => Stance("open", 2.5f));
	[Fact] public void ANormalOpponentGivesANormalLaunch() => Fresh.Run(() => Stance("normal", 1f));
	[Fact] public void ADefendingOpponentElectrocutes() => Fresh.Run(() => Stance("defend", 0f));

	static void Stance(string stance, float damage)
	{
		RunScene.Boot();
		var prog = SaveObject.Get<Progress>();
		prog.firstLaunch = false;
		// (the first opponent, 0, never electrocutes)
		prog.curOpponent = 1;
		prog.curOpponentHealth = CharacterStats.opponentHealth;
		RunScene.Play();
		float health = prog.curOpponentHealth;
		RunScene.Fling();
		BasicRingOpponent.inst.clip.Stop();
		BasicRingOpponent.inst.curStance = stance;
		for (int i = 0; i < 120 && MainChar.instance.generalSpeed == 0; i++) Engine.Frame();
		Assert.Equal(health - damage * CharacterStats.bodybuilding, prog.curOpponentHealth, 3);
		if (stance == "defend") Assert.Equal("launchElectrocuted", Field("currentAnim"));
		else Assert.Equal(CharacterStats.launchPower * (stance == "open" ? CharacterStats.opponentPerfectLaunch : CharacterStats.opponentNormalLaunch), MainChar.instance.generalSpeed, 3);
		RunScene.NoErrors();
	}

	static object Field(string name)
	{
		return (name == "currentAnim" ? typeof(Base) : typeof(MainChar)).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(MainChar.instance);
	}

	// A run of the given character, flung and flying (1 s after the fling).
	static MainChar Flying(string character = "burritoBison")
	{
		RunScene.Boot();
		var prog = SaveObject.Get<Progress>();
		prog.firstLaunch = false;
		prog.characters[0] = character;
		RunScene.Play();
		RunScene.Fling();
		Engine.Run(1);
		return MainChar.instance;
	}

	// J12: a tap in the air spends a stomp point and dives with rockets; the ground rebounds it. Without fuel the tap is refused ("badStomp").
	[Fact]
	public void TapStompsWithFuelAndIsRefusedWithout() => Fresh.Run(() =>
	{
		var hero = Flying();
		float fuel = hero.stompPoints;
		Assert.True(fuel >= 1);
		RunScene.Tap();
		Assert.True(hero.stomping);
		Assert.Equal(fuel - 1, hero.stompPoints);
		Assert.True(hero.vY <= -45);
		for (int i = 0; i < 120 && hero.stomping; i++) Engine.Frame();
		Assert.False(hero.stomping);
		Assert.True(hero.vY >= 35);
		hero.stompPoints = 0;
		bool bad = false;
		Master.caller.Listen("badStomp", () => bad = true);
		Engine.Run(0.3f);
		RunScene.Tap();
		Assert.True(bad);
		Assert.False(hero.stomping);
		RunScene.NoErrors();
	});

	// J12: the pineapple's stomp is a hook: it pulls itself to the gummy below and smashes it.
	[Fact]
	public void ThePineappleHooksTheGummyBelow() => Fresh.Run(() =>
	{
		var hero = Flying("pineapple");
		var gummy = RunScene.Spawn("enemies/01_base/flyingBasic1", 250, hero.y - 250);
		RunScene.Tap();
		Assert.True((bool)Field("hooking"));
		Assert.True(gummy.hooked);
		Engine.Run(0.25f);
		Assert.True(gummy.isDead);
		RunScene.NoErrors();
	});

	// J12: el pollo's stomp flaps and holds while pressed, then dives at 55 or more when let go.
	[Fact]
	public void ThePolloFlapsWhileHeldThenDives() => Fresh.Run(() =>
	{
		var hero = Flying("pollo");
		RunScene.Touch(TouchPhase.Began, Vector2.zero);
		Engine.Run(0.2f);
		Assert.True((bool)Field("holdingBackStomp1"));
		Assert.True(hero.stomping);
		RunScene.Touch(TouchPhase.Ended, Vector2.zero);
		Assert.True(hero.vY <= -55);
		RunScene.NoErrors();
	});

	// J12: the bison falling fast stomps by itself, spending no fuel.
	[Fact]
	public void TheBisonFreeFallStomps() => Fresh.Run(() =>
	{
		var hero = Flying();
		float fuel = hero.stompPoints;
		hero.vY = 70;
		for (int i = 0; i < 200 && !hero.fallStomping; i++) Engine.Frame();
		Assert.True(hero.fallStomping);
		Assert.Equal(fuel, hero.stompPoints);
		RunScene.NoErrors();
	});

	// The falling wrestler of a flung run meets a gummy spawned on the ground just ahead of where it lands.
	static BasicEnemy Landing(string path)
	{
		var hero = Flying();
		for (int i = 0; i < 300 && (hero.vY >= 0 || hero.y > -500); i++) Engine.Frame();
		return RunScene.Spawn(path, 20, -600);
	}

	// J13: landing on a gummy smashes it; its coins fly to the wrestler and are credited to the run's money.
	[Fact]
	public void LandingOnAGummySmashesItAndItsCoinsPay() => Fresh.Run(() =>
	{
		var gummy = Landing("enemies/01_base/basic1");
		long before = GameMaster.playerStats.killMoney;
		for (int i = 0; i < 15 && !gummy.isDead; i++) Engine.Frame();
		Assert.True(gummy.isDead);
		Engine.Run(1.5f);
		Assert.True(GameMaster.playerStats.killMoney >= before + (long)gummy.cashToGive);
		Assert.Equal(UI.spacify(GameMaster.playerStats.killMoney), UI.Get<tk2dTextMesh>("hud_cashThisRun").text);
		RunScene.NoErrors();
	});

	// J13: a cop under the wrestler slows it (at least 2 speed) and bounces it up hurt.
	[Fact]
	public void ACopSlowsTheWrestler() => Fresh.Run(() =>
	{
		var cop = Landing("enemies/01_base/police");
		float speed = MainChar.instance.generalSpeed;
		for (int i = 0; i < 15 && !cop.caught; i++) Engine.Frame();
		Assert.True(cop.caught);
		Assert.True(MainChar.instance.generalSpeed <= speed - 2);
		Assert.True(MainChar.instance.vY >= 38);
		RunScene.NoErrors();
	});

	// J13: a cash gummy gives a cash bag, which flies to the camera and pays GummyStats.cashGummy.
	[Fact]
	public void ACashGummyPaysItsBag() => Fresh.Run(() =>
	{
		Landing("enemies/01_base/cashWalker");
		long before = GameMaster.playerStats.killMoney;
		Engine.Run(0.2f);
		Assert.NotNull(Object.FindObjectOfType<CashBag>());
		Engine.Run(3);
		Assert.True(GameMaster.playerStats.killMoney >= before + (long)GummyStats.cashGummy);
		RunScene.NoErrors();
	});

	// J13: flying above the sky traps the wrestler in cotton candy (+0.5 stomp); falling back it crashes down with a cotton explosion (+35 speed).
	[Fact]
	public void TheCottonCandyCeilingTrapsThenBlastsTheWrestler() => Fresh.Run(() =>
	{
		var hero = Flying();
		hero.stompPoints = 0;
		hero.vY = 150;
		for (int i = 0; i < 120 && !hero.inCottonCandy; i++) Engine.Frame();
		Assert.True(hero.inCottonCandy);
		Assert.True(hero.stompPoints >= 0.5f);
		float speed = hero.generalSpeed;
		for (int i = 0; i < 600 && hero.inCottonCandy; i++) Engine.Frame();
		Assert.False(hero.inCottonCandy);
		Assert.True(hero.generalSpeed >= speed + 30);
		RunScene.NoErrors();
	});

	// J15: a fast enough run breaks into the first cake door: it carves bites (kept in the save), the cake view's camera keeps its place while the door covers the screen, and the exit pays the door's money and moves to the next step.
	[Fact]
	public void AFastRunBreaksThroughTheFirstDoor() => Fresh.Run(() =>
	{
		var hero = Flying();
		GameHelper.instance.distance = Level1.dLvl1 - 4500;
		hero.generalSpeed = 100;
		for (int i = 0; i < 60 && !Door.inst; i++) Engine.Frame();
		var door = Door.inst;
		Vector3 cakeView = door.cakeCam.localPosition;
		long money = GameMaster.playerStats.killMoney;
		for (int i = 0; i < 120 && GameHelper.instance.currentStep == 0; i++) Engine.Frame();
		Assert.Equal(1, GameHelper.instance.currentStep);
		for (int i = 0; i < 120 && hero.inDoorMode; i++) Engine.Frame();
		Engine.Run(1.5f);
		Assert.Equal(cakeView, door.cakeCam.localPosition);
		Assert.True(GameMaster.playerStats.killMoney >= money + (long)door.money);
		Assert.Contains(SaveObject.Get<Progress>().doors[0], row => row.Any(cell => cell != -1));
		RunScene.NoErrors();
	});

	// J15: a door used again from the pool blocks like a new one: after the first door is broken through and pooled, the
	// same door clamps the camera 200 short of it for a wrestler too slow to break it; and after a falling death has eased
	// that clamp past the door, the door cleared away and used again clamps 200 short once more.
	[Fact]
	public void APooledDoorUsedAgainClampsTheCamera() => Fresh.Run(() =>
	{
		var hero = Flying();
		GameHelper.instance.distance = Level1.dLvl1 - 4500;
		hero.generalSpeed = 100;
		for (int i = 0; i < 60 && !Door.inst; i++) Engine.Frame();
		var door = Door.inst;
		for (int i = 0; i < 600 && Door.inst; i++) Engine.Frame();
		Assert.Null(Door.inst);
		Door Again()
		{
			var d = Puppet.instantiate("Doors/Door1", hero.transform.position + new Vector3(1500, 0, 0)).GetComponent<Door>();
			d.transform.parent = GameHelper.instance.levelContainer;
			hero.generalSpeed = 20;
			Engine.Frame();
			return d;
		}
		Assert.Same(door, Again());
		Assert.Equal(door.transform.position.x - 200, Cameraman.inst.maxX, 1);
		hero.isDead = true;
		hero.y = -600;
		Engine.Run(2.5f);
		Assert.True(Cameraman.inst.maxX > door.transform.position.x);
		GameMaster.caller.Call("ClearEverything");
		Assert.Same(door, Again());
		Assert.Equal(door.transform.position.x - 200, Cameraman.inst.maxX, 1);
		RunScene.NoErrors();
	});
}
