/*
 * Defines the shop's catalogue of purchasable game modifiers and builds it lazily. The static
 * `mods` property creates the list on its first read by calling Start. Every later read returns
 * that same list instance. Each entry carries an id, a price, localisation terms for its title and
 * description, a sprite name, and an optional lock check.
 */
using System;
using System.Collections.Generic;

public class Mod
{
    /// <summary>
    /// Backing list for `mods`. It stays null until the first read of `mods` fills it.
    /// </summary>
    private static List<Mod> _mods;
    public int price;
    public string id;
    public string lockedText;
    /// <summary>
    /// Optional predicate. When it is set and returns true, ModEntry shows the locked panel with
    /// `lockedText` instead of the buy or toggle panel.
    /// </summary>
    public Func<bool> lockedVerif;
    public string title;
    public string description;
    public string pic;

    /// <summary>
    /// Both `lockedText` and `lockedVerif` are optional, defaulting to empty and null. Every entry
    /// built in Start relies on these defaults, so none of them can be locked by this check.
    /// </summary>
    public Mod(string id, int price, string title, string description, string pic, string lockedText = "", Func<bool> lockedVerif = null)
    {
        this.id = id;
        this.price = price;
        this.description = description;
        this.pic = pic;
        this.lockedText = lockedText;
        this.lockedVerif = lockedVerif;
        this.title = title;
    }

    /// <summary>
    /// Runs Start only while `_mods` is null. Changes made to the returned list are therefore seen
    /// by every later caller.
    /// </summary>
    public static List<Mod> mods
    {
        get
        {
            if(_mods == null)
                Start();
            return _mods;                
        }
    }
    
    /// <summary>
    /// The ids added here are the strings that ModEntry stores in `Progress.unlockedMods` and
    /// `Progress.activeMods`. `pic` is the sprite name passed to `tk2dSprite.SetSprite`.
    /// </summary>
    private static void Start()
    {
        _mods = new List<Mod>();
        _mods.Add(new Mod("timeCandyShardGummy",        3,  "glitch shop time candy title", "glitch shop time candy desc",        "icon_glitch_timecandy"));
        _mods.Add(new Mod("strawberryGummies",          6,  "glitch shop strawberry gummies title", "glitch shop strawberry gummies desc", "icon_glitch_skingummy"));
        _mods.Add(new Mod("rainbowGummies",             6,  "glitch shop disco title", "glitch shop disco desc",               "icon_glitch_rainbow"));
        _mods.Add(new Mod("reverseScreen",              6,  "glitch shop inverted title", "glitch shop inverted desc",             "icon_glitch_righttoleft"));
        _mods.Add(new Mod("jellygenie",                 12, "glitch shop gumbler title", "glitch shop gumbler desc",              "icon_glitch_gumbler"));
        _mods.Add(new Mod("zoomOut",                    12, "glitch shop zoomedout title", "glitch shop zoomedout desc",              "icon_glitchzoomedout"));
        _mods.Add(new Mod("launchaSwitch",              12, "glitch shop launchaswitch title", "glitch shop launchaswitch desc",         "icon_glitch_manualselection"));
    }
}
