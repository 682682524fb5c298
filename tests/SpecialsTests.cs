using System;
using System.Linq;
using UnityEngine;
using Xunit;

// J14: the special gummies' powers: touching one switches the wrestler to its state (MainChar.EnterSpecial), which ends back in the normal state.
public class SpecialsTests
{
	// Flings a run and puts the special gummy (on the ground, or at the given height) where the falling wrestler meets it; returns the state it starts.
	static MainCharState Enter(string path, Type state, SpecialEnemyType special = SpecialEnemyType.none, float height = -600)
	{
		RunScene.Boot();
		SaveObject.Get<Progress>().firstLaunch = false;
		if (special != SpecialEnemyType.none) RunScene.Enemy(path, typeof(BasicEnemy), special);
		RunScene.Play();
		RunScene.Fling();
		Engine.Run(1);
		var hero = MainChar.instance;
		for (int i = 0; i < 300 && (hero.vY >= 0 || hero.y > height + 100); i++) Engine.Frame();
		var gummy = RunScene.Spawn(path, 20, height);
		for (int i = 0; i < 15 && !(state.IsInstanceOfType(hero.currentState)); i++) Engine.Frame();
		RunScene.NoErrors();
		Assert.IsType(state, hero.currentState);
		Assert.True(gummy.caught);
		return hero.currentState;
	}

	// Enters the special's state and follows it until it ends.
	static void Touch(string path, Type state, SpecialEnemyType special = SpecialEnemyType.none, float height = -600)
	{
		var entered = Enter(path, state, special, height);
		for (int i = 0; i < 1800 && MainChar.instance.currentState == entered; i++) Engine.Frame();
		Assert.NotSame(entered, MainChar.instance.currentState);
		Engine.Run(3);
		RunScene.NoErrors();
	}

	[Fact] public void Pogo() => Fresh.Run(() => Touch("enemies/Pogo", typeof(MainCharStatePogo)));
	[Fact] public void Barrel() => Fresh.Run(() => Touch("enemies/Barrel", typeof(MainCharStateBarrel)));
	[Fact] public void Flappy() => Fresh.Run(() => Touch("enemies/Flappy", typeof(MainCharStateFlappy)));
	[Fact] public void Drill() => Fresh.Run(() => Touch("enemies/Drill", typeof(MainCharStateDrill)));
	[Fact] public void Cactus() => Fresh.Run(() => Touch("enemies/HotPepper", typeof(MainCharStateInfiniteStomp)));
	[Fact] public void HoneyPot() => Fresh.Run(() => Touch("enemies/HoneyPot", typeof(MainCharStateHoneyPot)));
	[Fact] public void Firework() => Fresh.Run(() => Touch("test/balloon", typeof(MainCharStateFirework), SpecialEnemyType.balloon));
	[Fact] public void Genie() => Fresh.Run(() => Touch("test/genie", typeof(MainCharStateGenie), SpecialEnemyType.genie));
	[Fact] public void Nyan() => Fresh.Run(() => Touch("enemies/NyanEaster", typeof(MainCharStateNyan)));
	[Fact] public void Pinata() => Fresh.Run(() => Touch("enemies/AdGummy", typeof(MainCharStatePinata), height: -225));

	// J14: in the honey ball an explosive gummy's boost is a big one: it is taken, and it takes the controls for a moment as big boosts do.
	[Fact]
	public void TheHoneyBallTakesAnExplosiveGummysBigBoost() => Fresh.Run(() =>
	{
		Enter("enemies/HoneyPot", typeof(MainCharStateHoneyPot));
		var hero = MainChar.instance;
		Engine.Run(0.5f);
		Assert.True(MainCharState.canControl);
		var bomb = RunScene.Spawn("enemies/01_base/explosiveFlying", 0, hero.y);
		for (int i = 0; i < 10 && !bomb.alreadyGiven; i++) Engine.Frame();
		Assert.True(bomb.alreadyGiven);
		Assert.False(MainCharState.canControl);
		RunScene.NoErrors();
	});

	// J14: a special gummy killed without being caught (here by a blast) still counts as a special kill and bursts its
	// parts, also at a quality below 4, which draws no splatter.
	[Fact]
	public void ABlastedSpecialCountsAsASpecialKillAtLowQuality() => Fresh.Run(() =>
	{
		RunScene.Boot();
		SaveObject.Get<Progress>().firstLaunch = false;
		GameMaster.settings.quality = 3;
		RunScene.Play();
		RunScene.Fling();
		Engine.Run(1);
		int kills = 0;
		MissionMaster2.caller.Listen("specialKill", () => kills++);
		var flappy = RunScene.Spawn("enemies/Flappy", 2000, -600);
		flappy.isSpecial = true; // as the game's prefab marks it, with a splurt colour
		flappy.splurtColor = Color.white;
		flappy.getExploded();
		Engine.Run(0.5f);
		Assert.Equal(1, kills);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("FlappyKeyPart"));
		RunScene.NoErrors();
	});

	// J14: the drill's moles throw dirt; pausing the game stops it, resuming starts it again.
	[Fact]
	public void PausingStopsTheMolesDirt() => Fresh.Run(() =>
	{
		Enter("enemies/Drill", typeof(MainCharStateDrill));
		Mole mole = null;
		for (int i = 0; i < 300 && mole == null; i++)
		{
			Engine.Frame();
			mole = UnityEngine.Object.FindObjectsOfType<Mole>().FirstOrDefault(m => m.transform.position.x > -1000 && !m.isGolden);
		}
		var dirt = mole.GetComponentInChildren<ParticleSystem>();
		Assert.True(dirt.isPlaying);
		FPI.inst.CallPause(null);
		Engine.Frame();
		Assert.False(dirt.isPlaying);
		FPI.inst.ResumeGame(null);
		Engine.Frame();
		Assert.True(dirt.isPlaying);
		RunScene.NoErrors();
	});
}
