using System;
using UnityEngine;
using Xunit;

// J14: the special gummies' powers: touching one switches the wrestler to its state (MainChar.EnterSpecial), which ends back in the normal state.
public class SpecialsTests
{
	// Flings a run, puts the special gummy (on the ground, or at the given height) where the falling wrestler meets it and follows the state it starts until it ends.
	static MainCharState Touch(string path, Type state, SpecialEnemyType special = SpecialEnemyType.none, float height = -600)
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
		var entered = hero.currentState;
		for (int i = 0; i < 1800 && hero.currentState == entered; i++) Engine.Frame();
		Assert.NotSame(entered, hero.currentState);
		RunScene.NoErrors();
		return entered;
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
}
