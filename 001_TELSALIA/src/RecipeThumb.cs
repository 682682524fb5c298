/*
 * A recipe thumbnail shows an unlock button with its piece cost while its recipe is locked, and an
 * open button once unlocked. It answers an availability query, refreshes on UpdateRecipesUnlocked,
 * and UnlockMe spends saved recipe pieces to unlock.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class RecipeThumb : MonoBehaviour
{
    public string myRecipe;
    public int numPiecesNeeded;
    private GameObject btWatch;
    private tk2dTextMesh numToUnlock;
    private GameObject btUnlock;

    void Awake()
    {
        Master.caller.Listen("UpdateRecipesUnlocked", OnUpdate);
        // Answers the echo query through CheckifAvailable.
        Master.caller.ListenEcho("ArecipeIsAvailable", CheckifAvailable);
        btUnlock = transform.FindChild("bt_unlock").gameObject;
        btWatch = transform.FindChild("bt_open").gameObject;
        numToUnlock = btUnlock.GetComponentInChildren<tk2dTextMesh>();
    }

    bool CheckifAvailable()
    {
        // True only when enough pieces are saved and the recipe is not unlocked yet.
        return (Int32)SaveObject.Get<Progress>().recipePieces >= numPiecesNeeded &&
            !SaveObject.Get<Progress>().unlockedRecipes.Contains(myRecipe);
    }

    private void OnUpdate()
    {
        if (SaveObject.Get<Progress>().unlockedRecipes.Contains(myRecipe))
        {
            Unlocked();
        }
        else
        {
            Locked();
        }
        
    }

    void Unlocked()
    {
        btUnlock.SetActive(false);
        btWatch.SetActive(true);
    }

    void Locked()
    {
        btUnlock.SetActive(true);
        btWatch.SetActive(false);
        numToUnlock.text = numPiecesNeeded.ToString();
    }

    void OnDestroy()
    {
        Master.caller.CancelListen("UpdateRecipesUnlocked", OnUpdate);
        Master.caller.CancelListenEcho("ArecipeIsAvailable", CheckifAvailable);
    }

    internal void UnlockMe()
    {
        if ((Int32)SaveObject.Get<Progress>().recipePieces >= numPiecesNeeded)
        {
            SaveObject.Get<Progress>().unlockedRecipes.Add(myRecipe);
            Progress saveobject = SaveObject.Get<Progress>();
            // Deducts the cost from the obscured counter: 7 pieces with 5 needed leaves 2.
            saveobject.recipePieces = (ObscuredInt)((Int32)saveobject.recipePieces - numPiecesNeeded);
            MissionMaster2.Increment("recipeUnlocked", 1);
            // Refreshes every listening thumbnail, this one included.
            Master.caller.Call("UpdateRecipesUnlocked");
            FPI.inst.UpdateRecipeNumber();
            // Fires exactly when the fourth recipe becomes unlocked.
            if (SaveObject.Get<Progress>().unlockedRecipes.Count == 4)
            {
                FPI.inst.FinishedRecipes();
            }
            // The cloud progress value is updated before saving.
            SaveObject.progressCloud = FPI.RealProgress();
            SaveObject.Save();
        }
    }
}
