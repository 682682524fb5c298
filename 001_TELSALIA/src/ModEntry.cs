/*
 * Drives one shop row for a Mod, and a row is inert until Setup runs. Setup binds the Mod, caches
 * the row's child objects and registers an availability echo. It then calls OnEnable, which shows
 * exactly one of three panels: locked, buy, or an on/off toggle. OnSelect routes a press to
 * TryToBuy when the mod isn't yet unlocked, and to Toggle when it is. Both paths change the saved
 * Progress lists, refresh `SaveObject.progressCloud` from `FPI.RealProgress` and save. The toggle
 * graphics follow the `toggled` field through UpdateToggle.
 */
using I2.Loc;
using UnityEngine;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class ModEntry : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Setup. While it is null, OnEnable returns without changing any panel.
    /// </summary>
    private Mod source;    
    private GameObject lockedGo;    
    private GameObject buyGo;
    private GameObject toggleGo;
    /// <summary>
    /// Mirrors whether `source.id` is in `activeMods`. It is reloaded by OnEnable's toggle branch
    /// and by Toggle.
    /// </summary>
    private bool toggled;
    private Transform buttonToggle;
    private tk2dTextMesh buttonToggleText;

    public void Setup(Mod source)
    {
        this.source = source;
        // These lookups expect the row to contain children with exactly these names. If one is
        // missing, FindChild yields null and the chained GetComponent call throws.
        transform.FindChild("description").GetComponent<Localize>().SetTerm(source.description);
        transform.FindChild("title").GetComponent<Localize>().SetTerm(source.title);
        transform.FindChild("icon/icon1").GetComponent<tk2dSprite>().SetSprite(source.pic);
        
        lockedGo = transform.FindChild("locked").gameObject;        
        buyGo = transform.FindChild("buyButton").gameObject;
        toggleGo = transform.FindChild("toggle").gameObject;


        buyGo.GetComponentInChildren<tk2dTextMesh>().text = source.price.ToString();
        lockedGo.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = source.lockedText;

        buttonToggle = toggleGo.transform.FindChild("button");
        buttonToggleText = toggleGo.transform.FindChild("onoff").GetComponent<tk2dTextMesh>();

        // Registers returnAvailable on `Master.caller` under the "AglitchIsAvailable" echo name.
        Master.caller.ListenEcho("AglitchIsAvailable", returnAvailable);
        // Called directly because Unity may already have run OnEnable while `source` was still
        // null. Calling it here applies the correct panel immediately.
        OnEnable();

    }

    /// <summary>
    /// True only if the player can afford the mod and doesn't already own it. For example, price 6
    /// with 6 recipePieces and the id not unlocked gives true, while 5 pieces gives false.
    /// </summary>
    private bool returnAvailable()
    {
        return source.price <= SaveObject.Get<Progress>().recipePieces && !SaveObject.Get<Progress>().unlockedMods.Contains(source.id);
    }

    private void OnEnable()
    {
        if (source == null) return;        
        // The lock check runs first, so a locked mod hides both buy and toggle even when it is
        // already unlocked.
        if (source.lockedVerif != null && source.lockedVerif())
        {
            lockedGo.SetActive(true);            
            buyGo.SetActive(false);
            toggleGo.SetActive(false);
        }
        else if (!SaveObject.Get<Progress>().unlockedMods.Contains(source.id))
        {
            lockedGo.SetActive(false);            
            buyGo.SetActive(true);
            toggleGo.SetActive(false);
        }
        else
        {
            lockedGo.SetActive(false);
            buyGo.SetActive(false);
            toggleGo.SetActive(true);
            toggled = SaveObject.Get<Progress>().activeMods.Contains(source.id);
            // Passing true snaps the switch into place without tweens, so reopening the shop shows
            // the saved state at once.
            UpdateToggle(true);
        }
    }

    /// <summary>
    /// Has two poses. "On" puts the button at x 124, turned 180 degrees about Y, with its label at
    /// x -36. "Off" puts the button at x -120, unrotated, with the label at x 36. With `instant`,
    /// the pose is written directly. Otherwise DOTween moves the button over 0.3s and rotates it
    /// over 0.2s, while the label moves over 0.2s after a 0.1s delay.
    /// </summary>
    private void UpdateToggle(bool instant)
    {
        if (toggled)
        {            
            buttonToggleText.text = "on";
            if (instant)
            {
                Vector3 pos = buttonToggle.transform.localPosition;
                pos.x = 124;
                buttonToggle.transform.localPosition = pos;
                pos = buttonToggle.transform.localRotation.eulerAngles;
                pos.y = 180;
                buttonToggle.transform.localRotation = Quaternion.Euler(pos);
                pos = buttonToggleText.transform.localPosition;
                pos.x = -36;
                buttonToggleText.transform.localPosition = pos;
            }
            else
            {
                buttonToggle.transform.DOLocalMoveX(124, .3f);
                buttonToggle.transform.DOLocalRotate(new Vector3(0, 180, 0), .2f);
                buttonToggleText.transform.DOLocalMoveX(-36, .2f).SetDelay(.1f);
            }
        }
        else
        {
            buttonToggleText.text = "off";
            if (instant)
            {
                Vector3 pos = buttonToggle.transform.localPosition;
                pos.x = -120;
                buttonToggle.transform.localPosition = pos;
                pos = buttonToggle.transform.localRotation.eulerAngles;
                pos.y = 0;
                buttonToggle.transform.localRotation = Quaternion.Euler(pos);
                pos = buttonToggleText.transform.localPosition;
                pos.x = 36;
                buttonToggleText.transform.localPosition = pos;
            }
            else
            {
                buttonToggle.transform.DOLocalRotate(new Vector3(0, 0, 0), .2f);
                buttonToggle.transform.DOLocalMoveX(-120, .3f);
                buttonToggleText.transform.DOLocalMoveX(36, .2f).SetDelay(.1f);
            }            
        }
    }
    public void Toggle()
    {       
        AudioController.Play("click");
        // The new state comes from the saved list, not from the `toggled` field, so the toggle
        // always flips whatever Progress currently holds.
        toggled = !SaveObject.Get<Progress>().activeMods.Contains(source.id);
        if (toggled)
            SaveObject.Get<Progress>().activeMods.Add(source.id);
        else
        {
            SaveObject.Get<Progress>().activeMods.Remove(source.id);            
        }
        UpdateToggle(false);

        SaveObject.progressCloud = FPI.RealProgress();
        SaveObject.Save();
    }

    public void OnSelect()
    {
        // Presses on a locked entry are ignored.
        if (source.lockedVerif != null && source.lockedVerif())
        {
            return;
        }

        if (!SaveObject.Get<Progress>().unlockedMods.Contains(source.id))
        {
            FPI.inst.ButtonReaction2(buyGo.transform);
            TryToBuy();
        }
        else
        {
            Toggle();
        }
    }
    /// <summary>
    /// Does nothing when the player has too few pieces; nothing is deducted and no panel changes.
    /// </summary>
    private void TryToBuy()
    {
        if (SaveObject.Get<Progress>().recipePieces >= source.price)
        {
            Buy();
        }
    }

    private void Buy()
    {
        MissionMaster2.Increment("boughtGlitch", 1);
        Progress progress = SaveObject.Get<Progress>();
        // For example, holding 10 pieces and buying a price-12 mod is refused by TryToBuy, while
        // buying a price-6 mod leaves 4.
        progress.recipePieces -= source.price;
        SaveObject.Get<Progress>().unlockedMods.Add(source.id);
        // A newly bought mod is also switched on right away.
        SaveObject.Get<Progress>().activeMods.Add(source.id);
        // Re-runs the panel choice. Since the id is now unlocked, this reaches the toggle branch
        // and shows the row as "on".
        OnEnable();
        FPI.inst.UpdateRecipeNumber();
        
        SaveObject.progressCloud = FPI.RealProgress();
        SaveObject.Save();
    }
}
