// Replaces the ClockStone audio toolkit (AudioController, AudioObject, AudioCategory): a sound device with no sound that keeps what plays and the category volumes; with no clip data a sound plays until stopped, Play in category "SFX", PlayMusic in "BGM".
using System.Collections.Generic;
using UnityEngine;

public class AudioCategory
{
	public string Name;
	public float Volume = 1;
}

public class AudioObject : UnityEngine.Object
{
	public string audioID { get; internal set; }
	public AudioCategory category { get; internal set; }
	public float volume = 1, pitch = 1;
	bool playing = true, paused;

	public bool IsPlaying() { return playing && !paused; }
	/// <summary>
	/// The delay is ignored, so the object counts as playing at once; ClockStone's AudioObject.Play
	/// starts the sound after the delay.
	/// </summary>
	public void Play(float delay = 0)
	{
		paused = false;
		if (playing) return;
		playing = true;
		AudioController.playing.Add(this);
	}
	public void Stop()
	{
		if (!playing) return;
		playing = paused = false;
		AudioController.playing.Remove(this);
	}
	public void Pause() { paused = playing; }
	public void Unpause() { paused = false; }
	/// <summary>
	/// FadeIn leaves the volume unchanged and FadeOut stops at once, whereas the toolkit ramps the
	/// volume over the given time.
	/// </summary>
	public void FadeIn(float fadeInTime) { }
	public void FadeOut(float fadeOutTime) { Stop(); }
}

public class AudioController : MonoBehaviour
{
	internal static readonly List<AudioObject> playing = new List<AudioObject>();
	static readonly Dictionary<string, AudioCategory> categories = new Dictionary<string, AudioCategory>();
	static AudioObject music;

	static AudioCategory Category(string name)
	{
		AudioCategory c;
		if (!categories.TryGetValue(name, out c)) categories[name] = c = new AudioCategory { Name = name };
		return c;
	}
	static AudioObject Begin(string audioID, string category, float volume)
	{
		var a = new AudioObject { audioID = audioID, category = Category(category), volume = volume, name = audioID };
		playing.Add(a);
		return a;
	}

	public static AudioObject Play(string audioID) { return Play(audioID, 1); }
	public static AudioObject Play(string audioID, float volume, float delay = 0, float startTime = 0) { return Begin(audioID, "SFX", volume); }
	public static AudioObject PlayMusic(string audioID) { return PlayMusic(audioID, 1); }
	public static AudioObject PlayMusic(string audioID, float volume, float delay = 0, float startTime = 0)
	{
		StopMusic();
		return music = Begin(audioID, "BGM", volume);
	}
	public static bool StopMusic(float fadeOut = 0)
	{
		if (music == null) return false;
		music.Stop();
		music = null;
		return true;
	}
	public static void PauseMusic(float fadeOut = 0) { if (music != null) music.Pause(); }
	public static void UnpauseMusic(float fadeIn = 0) { if (music != null) music.Unpause(); }

	public static void SetCategoryVolume(string name, float volume) { Category(name).Volume = volume; }
	public static float GetCategoryVolume(string name) { return Category(name).Volume; }

	public static List<AudioObject> GetPlayingAudioObjectsInCategory(string categoryName, bool includePausedAudio = false)
	{
		var list = new List<AudioObject>();
		foreach (AudioObject a in playing)
			if (a.category.Name == categoryName && (includePausedAudio || a.IsPlaying())) list.Add(a);
		return list;
	}
}
