/*
 * Keeps a set of child particle systems in step with the object's enable state and pooling. Awake
 * caches the systems. Disabling records which were playing and pauses them all, and enabling plays
 * those again, stopping any that Stop marked so they resume stopped. OnInstantiate restarts every
 * system from time 0, and OnPool clears live particles.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class ParticlePuppet : Puppet
{
	private ParticleSystem[] parts = new ParticleSystem[0];
	private bool[] particlesWerePlaying;
	private Dictionary<ParticleSystem, bool> isPausedDict = new Dictionary<ParticleSystem, bool>();

	protected override void Awake()
	{
		base.Awake();
		this.parts = base.GetComponentsInChildren<ParticleSystem>();
		int i = this.parts.Length;
		while(i-- > 0)
		{
			isPausedDict[this.parts[i]] = false;
		}

		// Holds one flag per entry of parts, written on disable and read on enable.
		this.particlesWerePlaying = new bool[this.parts.Length];
	}

	void OnInstantiate()
	{
		int i = this.particlesWerePlaying.Length;
		while(i-- > 0)
		{
			this.particlesWerePlaying[i] = true;
		}
		this.play();
		this.timeTo0();
	}

	private void timeTo0()
	{
		int i = this.parts.Length;
		while(i-- > 0)
		{
			this.parts[i].time = 0f;
		}
	}

	private void play()
	{
		int i = this.parts.Length;
		while(i-- > 0)
		{
			this.parts[i].Play();
			isPausedDict[parts[i]] = false;
		}
	}

	void OnPool()
	{
		int i = this.parts.Length;
		while (i-- > 0)
		{
			this.parts[i].Clear();	
		}
	}

	public void Stop(ParticleSystem toPause)
	{
		isPausedDict[toPause] = true;
		toPause.Stop();
	}

	public void PlayOne(ParticleSystem toPlay)
	{
		isPausedDict[toPlay] = false;
		toPlay.Play();
	}

	protected override void OnDisable()
	{
		int i = this.parts.Length;
		while(i-- > 0)
		{
			this.particlesWerePlaying[i] = this.parts[i].isPlaying;
			
			this.parts[i].Pause();
		}

		base.OnDisable();
	}

	protected override void OnEnable()
	{
		int i = this.parts.Length;
		while(i-- > 0)
		{
			if(this.particlesWerePlaying[i])
			{
				ParticleSystem part = parts[i];
				part.Play();
				// Playing and then stopping lets an explicitly stopped system finish its remaining
				// particles without emitting new ones.
				if (isPausedDict[part])
					part.Stop();
			}
		}
		base.OnEnable();
	}
}
