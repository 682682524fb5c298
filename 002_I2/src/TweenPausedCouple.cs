/*
 * Holds a group of DOTween tweens that play only while neither paused nor suspended. These are two
 * independent flags, one for user pauses and one for the owner being disabled. Setting either flag
 * pauses every tween, and the tweens play again only once both are clear. Get reuses pooled
 * instances and starts the group paused if its master is not playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
class TweenPausedCouple
{
    public Tween[] tween;
    private bool _paused;
    private bool _suspended;
    public Tween master;
    private static Stack<TweenPausedCouple> cache = new Stack<TweenPausedCouple>();
    public bool paused
    {
        get
        {
            return _paused;
        }
        set
        {
            // Example: with suspended true, clearing paused leaves the tweens paused until
            // suspended clears too.
            if (value != _paused)
            {
                if (value)
                    Pause();
                else if (!_suspended)
                    Play();
                _paused = value;
            }
        }
    }
    public bool suspended
    {
        get
        {
            return _suspended;
        }
        set
        {
            if (value != _suspended)
            {
                if (value)
                    Pause();
                else if (!_paused)
                    Play();
                _suspended = value;
            }
        }
    }
    public static TweenPausedCouple Get(Tween[] tween, Tween master, bool suspended)
    {
        TweenPausedCouple instance = null;
        if (cache.Count > 0)
            instance = cache.Pop();
        else
            instance = new TweenPausedCouple();
        instance.tween = tween;
        // A master that is not playing yet counts as paused.
        instance._paused = !master.IsPlaying();
        instance._suspended = suspended;
        if (instance._paused || instance._suspended)
            instance.Pause();
        else
            instance.Play();
        instance.master = master;
        return instance;
    }
    internal void Kill()
    {
        suspended = true;
        paused = true;
        // Detaches the owner's OnKill callback so killing the master does not call back into it;
        // Kill(false) stops the tweens without completing them.
        master.OnKill(null);
        for (int i = 0; i < tween.Length; i++)
        {
            if (tween[i] != null)
                tween[i].Kill(false);
        }
    }
    //we tried not to rely except than in these two methods to the content of the iterator, we should remut toward iterator service then
    private void Pause()
    {
        for (int i = 0; i < tween.Length; i++)
        {
            if (tween[i] != null)
                tween[i].Pause();
        }
    }
    private void Play()
    {
        for (int i = 0; i < tween.Length; i++)
        {
            if (tween[i] != null)
                tween[i].Play();
        }
    }
}
