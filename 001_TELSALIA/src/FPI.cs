/*
 * Acts as the scene's central UI controller. Awake stores the instance in the static inst, wires
 * listeners on Master.caller and SaveObject, and Start either opens the title screen or runs
 * FirstStart directly when the scene begins in-game. Button handlers that take a UIItem read and
 * write the persistent save sections through SaveObject.Get<T>() (Progress, KongStats, Times,
 * Settings, MissionSave), then usually call SaveObject.Save after setting progressCloud from
 * RealProgress. Screen changes go through TransitTo, whose callback also consumes the saveMe,
 * resetMe and realReset flags. Many steps are deferred with PuppetMaster.WaitToDo delays, so their
 * relative order depends on those delay values. OnSaveRefresh runs after every save reload and
 * re-derives the language, version migration, volumes and mission lists from the loaded data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using I2.Loc;
using DG.Tweening;
using tk2dRuntime.TileMap;
using KongregateMobile;
using Facebook.Unity;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Assets.SimpleAndroidNotifications;
using UnityEngine.SocialPlatforms;

public class FPI : MonoBehaviour {

	/// <summary>
	/// Run by afterAdCallback once an ad completes and the app has focus. ShowAdTest, ChestTwiceAd
	/// and ThreePinatasAd assign it just before calling ShowAd.
	/// </summary>
	public Action afterAdCallback0;
	/// <summary>
	/// Run by afterAdCallbackFailed when an ad fails; the ad flows point it at AdFailed, sometimes
	/// after hiding a page first.
	/// </summary>
	public Action afterAdCallbackFailed0;
	/// <summary>
	/// Invoked by NegativeSecondChance without a null check, so an ad flow must assign it before
	/// that button can be pressed; it holds the fallback reward for when no ad is watched.
	/// </summary>
	public Action afterAdUnavailable;
	/// <summary>
	/// Invoked last in OnFBConnect. FacebookConnectLoadLeaderboard and FacebookConnectInDebrief
	/// assign it, and the handlers they install set it back to null themselves.
	/// </summary>
	public Action CustomLoginCallback;

	public GameObject scrollCamera;
	public Caller caller = new Caller();
	/// <summary>
	/// Assigned in Awake; static helpers such as AddDustInMissionPage and handlers that use
	/// inst.loto rely on it.
	/// </summary>
	public static FPI inst;
	/// <summary>
	/// Created in Awake. Pinata flows assign its finishPinataCallback to choose what happens after
	/// the pinata screen closes.
	/// </summary>
	public Loto loto;
	/// <summary>
	/// While true, TransitTo skips its save step even when saveMe is set, and GotoShopFromGameplay
	/// and ShowTabOpponents switch to their tutorial pointer behaviour.
	/// </summary>
	public bool firstOpponentTuto;
	/// <summary>
	/// Settings.language stores an index into this array, so the order must stay fixed for saved
	/// indices to keep their meaning. SetLanguage passes the entry to
	/// LocalizationManager.CurrentLanguage, and OnShowSettings and ChangeLanguage build or parse
	/// button names from the same strings.
	/// </summary>
	private string[] languages = new string[] {"English","French","Italian (Italy)","Portuguese (Brazil)","Spanish (Castilian)","German (Germany)","Russian","Japanese","Korean","Chinese (Traditional)","Chinese (Simplified)"};

	public Dictionary<string, string> iosLeaderboardDictionairy = new Dictionary<string, string>
	{
		{"leaderboard_01", "01_LB_BestDistances"},
		{"leaderboard_02", "02_LB_BestStopwatchDistances"}
	};

	public Dictionary<string, string> androidLeaderboardDictionairy = new Dictionary<string, string>
	{
		{"leaderboard_01", "YOUR_LEADERBOARD_ID_01"},
		{"leaderboard_02", "YOUR_LEADERBOARD_ID_02"}
	};

	/// <summary>
	/// Defers itself through KongregateGameObject.nextFocusCallback while the app is unfocused, so
	/// the reward handler runs only after focus returns. Once focused it clears
	/// RealTimeClock.stopDoublemoneyDecrease and invokes afterAdCallback0 if one is set.
	/// </summary>
	public void afterAdCallback()
	{
		if (!KongregateGameObject.focused)
		{
			KongregateGameObject.nextFocusCallback = afterAdCallback;

			return;
		}

		RealTimeClock.stopDoublemoneyDecrease = false;

		if (afterAdCallback0 != null) {
			afterAdCallback0 ();
		}
	}

	/// <summary>
	/// Same focus deferral as afterAdCallback, for the failed-ad path, ending in
	/// afterAdCallbackFailed0.
	/// </summary>
	public void afterAdCallbackFailed()
	{
		if (!KongregateGameObject.focused)
		{
			KongregateGameObject.nextFocusCallback = afterAdCallbackFailed;
			
			return;
		}

		RealTimeClock.stopDoublemoneyDecrease = false;

		if(afterAdCallbackFailed0 != null) {
			afterAdCallbackFailed0();
		}
	}

	/// <summary>
	/// Set true inside the GotoTitleScreen transition, or right away in Start when the scene begins
	/// in-game. GetXPinatas opens the pinata screen only once this is true.
	/// </summary>
	public bool ready;
	/// <summary>
	/// One-shot skip flag. GetXPinatas sets it, and the next DecideNextDebriefScreen call clears it
	/// and returns without advancing the debrief.
	/// </summary>
	public bool blockNextDebrief;

	/// <summary>
	/// Stored in Progress as two parallel float lists, one for x and one for y. The getter pairs
	/// bonusPercentAppear1[i] with bonusPercentAppear2[i] for each index of the first list, so the
	/// second list must be at least as long. The setter replaces both lists with new ones. Example:
	/// assigning [(0.2, 0.5), (0.3, 0.7)] produces list1 [0.2, 0.3] and list2 [0.5, 0.7]. Assigning
	/// an empty list, as CheckIfLatestVersion does, clears both.
	/// </summary>
	static public List<Vector2> bonusPercentAppear {
		get {
			var ans = new List<Vector2>();
			var i = -1;
			while (++i < SaveObject.Get<Progress>().bonusPercentAppear1.Count) {
				ans.Add(new Vector2(SaveObject.Get<Progress>().bonusPercentAppear1[i],SaveObject.Get<Progress>().bonusPercentAppear2[i]));
			}
			return ans;
		}
		set {
			var val = value;
			SaveObject.Get<Progress>().bonusPercentAppear1 = new List<float>();
			SaveObject.Get<Progress>().bonusPercentAppear2 = new List<float>();
			var i = -1;
			while (++i < val.Count) {
				SaveObject.Get<Progress>().bonusPercentAppear1.Add(val[i].x);
				SaveObject.Get<Progress>().bonusPercentAppear2.Add(val[i].y);
			}
		}
	}

	/// <summary>
	/// Cache behind the shopItemExtension property, filled on first access.
	/// </summary>
	private static ShopItemExtension _shopItemExtension;
	public long previousGold;


	/// <summary>
	/// Creates the static pointer object used by the tutorial UI.PointTo calls, hides it and parks
	/// it far off-screen. Registers this instance and subscribes to the pause, resume,
	/// end-of-gameplay, new-level, purchase and audio events. Sets OnSaveRefresh as the save reload
	/// callback. Registers a per-update check and an Escape-key handler.
	/// </summary>
	void Awake ()
	{
		pointer = Puppet.instantiate("pointer");
		pointer.SetActive(false);
		pointer.transform.position = new Vector3(-1000,-10000,-10000);

		// Each SaveObject "Save" event also triggers a cloud upload through OnSaveCloud.
		SaveObject.caller.Listen("Save", OnSaveCloud);

		FPI.inst = this;
		loto = new Loto();
		Master.MandatoryInitialize();
		Master.caller.Listen("PauseGame", OnPauseGame);
		Master.caller.Listen("ResumeGame", OnResumeGame);
		Master.caller.Listen("endGameplay", OnEndGameplay);
		Master.caller.Listen("newLevel", OnNewCandy);
		SaveObject.SetRefreshCallback(OnSaveRefresh);
		Master.caller.Listen("updateNewPurchase", OnPurchase);
		Master.caller.Listen("AudioReady", OnAudioReady);
		// Runs cheatmetoday on every update under the key "cheat".
		PuppetMaster.SetUpdate(cheatmetoday, "cheat");
		// Escape goes to ConfirmPage, which either lets a "return" listener consume the press or
		// opens the minimize popup.
		PuppetMaster.GetStaticPuppet().RegisterControl(InputPhase.ButtonDown, KeyCode.Escape, ConfirmPage, "quitMe");

		// Volumes are applied at once if audio and the save are already usable. Exceptions are
		// swallowed because the AudioReady listener registered above applies them later anyway.
		try {
		OnAudioReady();
		} catch {}
	}

	/// <summary>
	/// Registered as FBLogoffCallback in FirstStart. Shows the not-connected buttons and the
	/// cantConnect notice and hides the connected ones, mirroring OnFBConnect.
	/// </summary>
	private void OnFBDisconnect()
	{
		UI.DoGetIfAvailable("buttonNotConnectedSplashScreen", (itm) => itm.gameObject.SetActive(true));
        UI.DoGetIfAvailable("buttonNotConnected", (itm) => itm.gameObject.SetActive(true));
        UI.DoGetIfAvailable("buttonConnected", (itm) => itm.gameObject.SetActive(false));
        UI.DoGetIfAvailable("FBConnectSettings", (itm) => itm.gameObject.SetActive(true));
		UI.DoGetIfAvailable("FBDisconnectSettings", (itm) => itm.gameObject.SetActive(false));
		UI.DoGetIfAvailable("cantConnect", (itm) => itm.gameObject.SetActive(true));
	}
	
	/// <summary>
	/// Registered as FBLoginCallback in FirstStart. FacebookConnect and CancelConnect overwrite or
	/// clear that callback, so after either runs this handler stops firing until FirstStart sets it
	/// again.
	/// </summary>
	private void OnFBConnect()
	{
		UI.DoGetIfAvailable("buttonNotConnectedSplashScreen", (itm) => itm.gameObject.SetActive(false));
		UI.DoGetIfAvailable("buttonNotConnected", (itm) => itm.gameObject.SetActive(false));
		UI.DoGetIfAvailable("buttonConnected", (itm) => itm.gameObject.SetActive(true));
		UI.DoGetIfAvailable("FBConnectSettings", (itm) => itm.gameObject.SetActive(false));
		UI.DoGetIfAvailable("FBDisconnectSettings", (itm) => itm.gameObject.SetActive(true));
		UI.DoGetIfAvailable("cantConnect", (itm) => itm.gameObject.SetActive(false));
		// Runs after the buttons are switched, so a custom handler sees the connected layout.
		if (CustomLoginCallback != null) CustomLoginCallback();
	}

	/// <summary>
	/// Handles the "newLevel" event. When the dc purchase flag is not set, it enables the
	/// double-candy offer button, refreshes its product flash and slides it in over 0.25 s from 600
	/// units above its resting spot at (599, 245, -10). VerifyIfMissionsCompleted hides it again.
	/// </summary>
	void OnNewCandy()
	{
		if (!SaveObject.Get<KongStats>().dc)
		{
			var but = UI.Get("buyDoubleCandiesInMissions").gameObject;
			but.SetActive(true);
			UI.Get<ProxyForMoneyShop>("buyDoubleCandiesInMissions").updateFlash("t10_candycloner");
			but.GetComponent<UIButton>().available = true;
			var targetPos = new Vector3(599, 245, -10f);
			but.transform.localPosition = targetPos + new Vector3(0, 600, 0);
			but.transform.DOLocalMove(targetPos, 0.25f).SetEase(Ease.OutQuad);
		}
	}


	/// <summary>
	/// Uploads the current save file to the cloud on every Save event. The false argument differs
	/// from ResetGame, which passes true.
	/// </summary>
	void OnSaveCloud ()
	{
		GooglePlayCloudSave.Instance.SaveToCloud(SaveObject.saveName,false);
	}		



	/// <summary>
	/// Escape handler. If any listener on the "return" event echoes true, the press counts as
	/// handled; otherwise the minimize confirmation opens.
	/// </summary>
	private void ConfirmPage()
	{
		if (Master.caller.Echo("return")) return;

		StartMinimize();
	}
	private void StartMinimize()
	{
		UI.GetPage("pop_minimizeMe").Show();
	}

	/// <summary>
	/// Hides the confirm popup, then calls the current Android activity's moveTaskToBack(true)
	/// through JNI, which puts the app in the background without ending it.
	/// </summary>
	public void Minimize(UIItem itm)
	{
		HideMe(itm);

		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		obj_Activity.Call<bool>("moveTaskToBack", true);
	}	

	/// <summary>
	/// While C, H, E, A and T are held together, each update adds 1000 gold and then another tenth
	/// of the new total. Example: 5000 becomes 6000 and then 6600. The save refresh then
	/// republishes the change.
	/// </summary>
	private void cheatmetoday()
	{
		if (Input.GetKey(KeyCode.C) && Input.GetKey(KeyCode.H) && Input.GetKey(KeyCode.E) && Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.T))	
		{
			SaveObject.Get<Progress>().golds += 1000;
			SaveObject.Get<Progress>().golds += (long)SaveObject.Get<Progress>().golds / 10;
			OnSaveRefresh();
		}		
	}

	private void OnAudioReady()
	{
		SetVolumes();
	}

	/// <summary>
	/// Guards against running before the save is initialized, because Awake's OnAudioReady call can
	/// come first. Copies the saved SFX and BGM levels onto the two master audio categories.
	/// </summary>
	private void SetVolumes()
	{
		if (SaveObject.initialized && SaveObject.Get<Settings>() != null) {
			AudioController.SetCategoryVolume("SFXMaster", SaveObject.Get<Settings>().SFXVol);
			AudioController.SetCategoryVolume("BGMMaster", SaveObject.Get<Settings>().BGMVol);
		}
	}

	public bool IsNoWebAndNoAmazon() {
		return true;
	}

	public bool IsNoWeb() {
		return true;
	}

	/// <summary>
	/// Runs on "updateNewPurchase", which GetXPinatas raises, so any purchase grant closes the sale
	/// screen.
	/// </summary>
	private void OnPurchase() {
		UI.GetPage("sc_newSale").Hide();
	}

	void StartLanguage (bool force = false)
	{
		// Language index -1 or past the table end, or a forced reset, falls back to the system
		// language ("Italian" picks "Italian (Italy)"). Any language not in the table maps to 0, English.
		if (SaveObject.Get<Settings>().language == - 1 || SaveObject.Get<Settings>().language >= languages.Length || force)
		{
			// StartsWith matches the enum name against each entry. For example,
			// SystemLanguage.Chinese gives "Chinese", which matches the first Chinese entry, index
			// 9, while "ChineseSimplified" matches no entry and falls to 0.
			SaveObject.Get<Settings>().language = Mathf.Max(0, Array.FindIndex(languages, l => l.StartsWith(Application.systemLanguage.ToString())));
		}
		
		SetLanguage();
	}
	
	/// <summary>
	/// Initializes the real-time clock first, since the later steps read it. Outside gameplay, the
	/// first NormalStart runs FirstStart inside the title-screen transition. When the scene starts
	/// in-game, it marks the controller ready and runs FirstStart immediately.
	/// </summary>
	void Start ()
	{
		RealTimeClock.Initialize();

		if (!Master.ingame)
		{
			NormalStart(first: true);
			
			PuppetMaster.gameState = GameState.Play;
		}
		else
		{
			ready = true;
			FirstStart();
		}
	}

	/// <summary>
	/// Destroys both variants of the mission debrief and pause pages immediately, then re-creates
	/// only the plain sc_missionsInDebrief and sc_pause pages after a delay of 5 each. The "1"
	/// variants are not rebuilt here.
	/// </summary>
	public void UpdateMissionScreens() {
		if (UI.Get("sc_missionsInDebrief1", false) != null)
			DestroyImmediate(UI.Get("sc_missionsInDebrief1").gameObject);

		if (UI.Get("sc_missionsInDebrief", false) != null)
			DestroyImmediate(UI.Get("sc_missionsInDebrief").gameObject);

		if (UI.Get("sc_pause1", false) != null)
			DestroyImmediate(UI.Get("sc_pause1").gameObject);

		if (UI.Get("sc_pause", false) != null)
			DestroyImmediate(UI.Get("sc_pause").gameObject);
		
		PuppetMaster.WaitToDo(() => {
			UI.PreloadPage("sc_missionsInDebrief");
		}, 5);

		
		PuppetMaster.WaitToDo(() => {
			UI.PreloadPage("sc_pause");
		}, 5);
	}

	
	void StartDoubleCashVerify()
	{
		Master.caller.Listen("", OnBeginDoubleCash);
		Master.caller.Listen("", OnEndDoubleCash);
	}

	private void OnEndDoubleCash()
	{
	}

	private void OnBeginDoubleCash()
	{
	}

	void StartMissions()
	{
		FPM.StartMissions();
	}




	/// <summary>
	/// Opens the title screen through a transition, then starts the gameplay1 music after a delay
	/// of 2.
	/// </summary>
	void NormalStart (bool first = false)
	{
		GotoTitleScreen(first: first);

		PuppetMaster.WaitToDo(() => { AudioController.PlayMusic("gameplay1"); }, 2);
	}

	/// <summary>
	/// Marks the player as past the first screen, which GotoTitleScreen resets to false, and
	/// destroys the title page object itself.
	/// </summary>
	public void OnHideTitleScreen(UIItem itm)
	{
		RealTimeClock.instance.fartherThanFirstScreen = true;
		Destroy(itm.gameObject);
	}


	/// <summary>
	/// Sets the start prompt text. For new-game-plus saves it shows the sticker, animated only
	/// while a new-game-plus reset is in progress (Show's argument is the instant flag), and then
	/// queues the pinata thanks for the next shop visit. The updated and updated2 flags from
	/// CheckIfLatestVersion each show their one-time announcement, then reset.
	/// </summary>
	public void OnShowTitleScreen(UIItem itm)
	{
		UI.Get<Localize>("text_to_play").SetTerm("button start touch");

		if (SaveObject.Get<Progress>().ngp > 0)
		{
			UI.GetPage("newNewGameSticker").Show(!newGamePlussing);

			if (newGamePlussing) willShowPinataThanks = true;
		}

		if (updated) {
			updated = false;
			MissionMaster2.Get("achiev_15_title").state = Mission2State.achievement;
			MissionMaster2.Get("achiev_15_title").progress = 0;
			UI.GetPage("sc_contentUpdate1").Show();
		}
		
		if (updated2) {
			updated2 = false;
			UI.Get<UIBBPopup>("pop_forDebrief").Show("bb timeAttack title" , "unlock timeAttack title", "unlock timeAttack desc", "ui_fx_icon_stopwatch_big");
		}
	}

	bool interruptedInMission;
	/// <summary>
	/// Set by the version-below-6 migration in CheckIfLatestVersion and consumed by the next title
	/// screen.
	/// </summary>
	bool updated;
	/// <summary>
	/// Set on the title screen during a new-game-plus reset; OnShowShop consumes it by scheduling
	/// ShowPinataThanks.
	/// </summary>
	bool willShowPinataThanks;
	/// <summary>
	/// Set by the version-below-9 migration when time attack is granted, and consumed by the next
	/// title screen.
	/// </summary>
	bool updated2;

	/// <summary>
	/// Clears the pending flag. If KongStats.pb is positive, it shows the popup with that count in
	/// four labels and sets each of the four consumable counts to pb, replacing the previous value
	/// rather than adding to it. Example: pb 3 with 7 chili bombs leaves 3 chili bombs.
	/// </summary>
	private void ShowPinataThanks()
	{
		willShowPinataThanks = false;

		if ((int)SaveObject.Get<KongStats>().pb > 0)
		{
			UI.GetPage("pop_pinatasForStart").Show();

			UI.Get<tk2dTextMesh>("buddy1").text = SaveObject.Get<KongStats>().pb.ToString();
			UI.Get<tk2dTextMesh>("buddy2").text = SaveObject.Get<KongStats>().pb.ToString();
			UI.Get<tk2dTextMesh>("buddy3").text = SaveObject.Get<KongStats>().pb.ToString();
			UI.Get<tk2dTextMesh>("buddy4").text = SaveObject.Get<KongStats>().pb.ToString();

			SaveObject.Get<Progress>().chiliBomb = SaveObject.Get<KongStats>().pb;
			SaveObject.Get<Progress>().fuelFajita = SaveObject.Get<KongStats>().pb;
			SaveObject.Get<Progress>().willDoubleMoney = SaveObject.Get<KongStats>().pb;
			SaveObject.Get<Progress>().paparazziPepper = SaveObject.Get<KongStats>().pb;

			UpdateConsumableDisplay();
		}
	}

	/// <summary>
	/// When set, the next TransitTo callback saves after running its action, unless
	/// firstOpponentTuto is set. The flag is cleared after every transition.
	/// </summary>
	static public bool saveMe = false;
	/// <summary>
	/// When set, the next TransitTo callback reloads the last saved file and restores a list of
	/// timers, settings and purchase flags onto it. This discards unsaved run progress. The flag is
	/// cleared after that transition.
	/// </summary>
	public bool resetMe = false;

	/// <summary>
	/// One-shot doubling for the next chest collection. GetChestMoney2 applies it and clears it.
	/// </summary>
	public bool doubleChest;

	/// <summary>
	/// Shared tutorial pointer created in Awake and passed to UI.PointTo.
	/// </summary>
	public static GameObject pointer;
	private bool onUpgradeChest;

	/// <summary>
	/// Called by SaveObject after a reload and directly after resets. It broadcasts the update
	/// events, tells Kongregate the user changed, fixes the language index, runs version migration
	/// and reapplies volumes. Mission lists are restarted from the save unless a new-game-plus
	/// reset is in progress. Two delayed blocks then rebuild the mission lineup and swap page
	/// variants.
	/// </summary>
	public void OnSaveRefresh ()
	{
		Master.caller.Call("SaveUpdated");
		Master.caller.Call("UpdateHasDoubleChestStatus");
		Master.caller.Call("SuperPinataStateChanged");
		Master.caller.Call("shopUpdated");

		KongregateGameObject.instance.OnUserChanged(true);

		StartLanguage();
		CheckIfLatestVersion();
		SetVolumes();
		
		if (!newGamePlussing)
			MissionMaster2.StartWithLoadedLists(SaveObject.Get<MissionSave>().activeMissions, SaveObject.Get<MissionSave>().finishedIds, SaveObject.Get<MissionSave>().unlocks,true);

		// The lineup rebuild waits 10 under the "resetMe" key. A player who has never finished a
		// rift or a new game plus and has no tutorial gets a fresh list with the tutorial mission
		// and 6 allowed. A first launch inside new game plus gets 3 allowed. Everyone else just
		// reloads the saved lists and refills the lineup.
		if (MissionMaster2.started)
		{
			PuppetMaster.WaitToDo(()=>{

			if (SaveObject.Get<Progress>().ngp == 0 && (int)SaveObject.Get<Progress>().rift == 0 && !SaveObject.Get<Progress>().hadTuto)
			{
				SaveObject.Get<Progress>().hadTuto = true;
				SaveObject.Get<MissionSave>().finishedIds = new List<string>();
				MissionMaster2.StartWithLoadedLists (SaveObject.Get<MissionSave>().activeMissions, SaveObject.Get<MissionSave>().finishedIds, SaveObject.Get<MissionSave>().unlocks,true);
				MissionPicker2.ResetAndRemoveSelectedMissions ();
				MissionMaster2.Unlock("tutoMission");
				MissionMaster2.Unlock("newGamePlus");
				SaveObject.Get<MissionSave>().numMissionsPicked = 0;
				SaveObject.Get<MissionSave>().numMissionsAllowed = 6;
				MissionPicker2.FillMissionLineup ();
			}
			else if (SaveObject.Get<Progress>().firstLaunch && SaveObject.Get<Progress>().ngp > 0)
			{
				MissionMaster2.StartWithLoadedLists (SaveObject.Get<MissionSave>().activeMissions, SaveObject.Get<MissionSave>().finishedIds, SaveObject.Get<MissionSave>().unlocks,true);
				MissionPicker2.ResetAndRemoveSelectedMissions ();
				MissionMaster2.Unlock("newGamePlus");
				SaveObject.Get<MissionSave>().numMissionsPicked = 0;
				SaveObject.Get<MissionSave>().numMissionsAllowed = 3;
				MissionPicker2.FillMissionLineup ();
			}
			else
			{
				MissionMaster2.StartWithLoadedLists (SaveObject.Get<MissionSave>().activeMissions, SaveObject.Get<MissionSave>().finishedIds, SaveObject.Get<MissionSave>().unlocks,true);
				MissionPicker2.FillMissionLineup ();
			}
			UpdateRecipeNumber();
			},10, "resetMe");
		}
		
		
		// After a delay of 1, keeps the debrief page variant consistent with the save. With ngp at
		// 0 or below, an existing sc_debrief2 is destroyed and sc_debrief preloaded after 5; with
		// ngp above 0 it is the reverse. Leftover "1" mission and pause pages are replaced the
		// same way.
		PuppetMaster.WaitToDo(()=>{
			if (SaveObject.Get<Progress>().ngp <= 0) {
				if (UI.Get("sc_debrief2", false) != null)
				{
					Destroy(UI.Get("sc_debrief2").gameObject);
					PuppetMaster.WaitToDo(()=>{
						UI.PreloadPage("sc_debrief");
					}, 5);
				}

			}
			else if (UI.Get("sc_debrief", false) != null)
			{
				Destroy(UI.Get("sc_debrief").gameObject);
				PuppetMaster.WaitToDo(()=>{
					UI.PreloadPage("sc_debrief2");
				}, 5);
			}

			if (UI.Get("sc_missionsInDebrief1", false) != null)
			{
				Destroy(UI.Get("sc_missionsInDebrief1").gameObject);
				PuppetMaster.WaitToDo(()=>{
					UI.PreloadPage("sc_missionsInDebrief");
				}, 5);
			}
			
			if (UI.Get("sc_pause1", false) != null)
			{
				Destroy(UI.Get("sc_pause1").gameObject);
				PuppetMaster.WaitToDo(()=>{
					UI.PreloadPage("sc_pause");
				}, 5);
			}

			// Logs back into Facebook when the save says the player was logged in but the SDK
			// currently is not.
			if ((bool)SaveObject.Get<KongStats>().LoggedInFacebook && !Facebook.Unity.FB.IsLoggedIn) {
				TELSALIA.FBManager.instance.InitNLogin();
			}
		},1);
		
	}

	/// <summary>
	/// Migrates saves from earlier versions. A version of 0 skips every step and is just stamped
	/// with Master.version. The blocks add up, so a save from version 3 runs the below-4, below-6
	/// and below-9 steps in that order.
	/// </summary>
	void CheckIfLatestVersion ()
	{
		if (SaveObject.Get<KongStats>().version != Master.version && SaveObject.Get<KongStats>().version != 0)
		{
			FPI.bonusPercentAppear = new List<Vector2>();
			if (SaveObject.Get<KongStats>().version < 4)
			{
				// Keeps the time left until lastPinataTick across the clock update. Example: tick
				// 1000 and now 900 give 100 s. If UpdateTimeInside moves now to 5000, the tick
				// becomes 5100.
				var numSec = (float)SaveObject.Get<Times>().lastPinataTick - SaveObject.Get<Times>().now;
				RealTimeClock.instance.UpdateTimeInside();
				SaveObject.Get<Times>().lastPinataTick = SaveObject.Get<Times>().now + numSec;
			}

			if (SaveObject.Get<KongStats>().version < 6) {
				if ((int)SaveObject.Get<Progress>().rift >= 1) {
					SaveObject.Get<Progress>().recipesSeen = true;
					SaveObject.Get<Progress>().candyGiveaway = SaveObject.Get<Progress>().rift;
					SaveObject.Get<Progress>().hadTuto = true;
				}

				// Sums the x components echoed by every "checkBoughtAdvancement" listener.
				// Example: 2000 gold and advancements whose x values total 1.5 give earn2 = 2000 +
				// 15000 = 17000.
				float purchasedInflation = 0;
				var advancements = Master.caller.Echo<Vector2>("checkBoughtAdvancement");
				var i = advancements.Length;

				while(i-- > 0)
					purchasedInflation += advancements[i].x;

				SaveObject.Get<KongStats>().earn2 = (long)((long)SaveObject.Get<Progress>().golds + purchasedInflation * 10000);//necessaire pour que le score du footer soit bon sur les joueurs déjà existants.

				// Allows three queued missions per rift reached; rift 4 gives 12.
				SaveObject.Get<MissionSave>().numMissionsAllowed = 3 * (int)SaveObject.Get<Progress>().rift;
				updated = true;
			}

			if (SaveObject.Get<KongStats>().version < 9 && (int)SaveObject.Get<Progress>().rift >= 1) {
				SaveObject.Get<Progress>().reachedTimeAttack = true;
				updated2 = true;
			}
		}

		// Stamped after migration, so each migration block runs only once per save.
		SaveObject.Get<KongStats>().version = Master.version;

		// A pinata tick more than an hour ahead of now is pulled back to now and marked ready.
		// Example: now 1000 and tick 5000 exceed 4600, so the tick becomes 1000 and pinataReady
		// becomes true.
		if ((float)SaveObject.Get<Times>().lastPinataTick > SaveObject.Get<Times>().now + 3600)
		{
			SaveObject.Get<Times>().lastPinataTick = (float)SaveObject.Get<Times>().now;
			SaveObject.Get<Times>().pinataReady = true;
		}
	}

	public bool HasPopTarts()
	{
		return (int)SaveObject.Get<Progress>().popTarts > 0;
	}

	/// <summary>
	/// Handles "endGameplay". Closes the mission session and instantly hides the debrief variant
	/// that matches ngp, plus the time-attack debrief, the HUD groups, the boss bar and the cash
	/// HUD.
	/// </summary>
	void OnEndGameplay()
	{
		MissionMaster2.EndGameplaySession ();
		if (SaveObject.Get<Progress>().ngp > 0)
		{
			UI.GetPage("sc_debrief2").Hide(true);
		}
		else
		{
			UI.GetPage("sc_debrief").Hide(true);
		}

		UI.GetPage("sc_debriefTimeAttack").Hide(true);

		UI.HideGroup("hud", true);
		UI.HideGroup("pauseHud", true);
		UI.HideGroup("battleGroup", true);
		UI.GetPage("bossHealth").Hide(true);
		UI.GetPage("hud_debriefCash").Hide(true);
	}

	/// <summary>
	/// Filled by OnPauseGame and read by OnResumeGame, so a resume must follow a pause for the list
	/// to exist.
	/// </summary>
	List<AudioObject> pausedAudios;
	bool showNotifPushPopup;

	/// <summary>
	/// Handles "PauseGame". Shows mission strips and the pause page, pauses the mission session,
	/// lowers BGM to 0.33 and pauses every SFX that is currently playing, keeping that list so
	/// resume unpauses the same objects.
	/// </summary>
	void OnPauseGame()
	{
		Master.caller.Call("ShowMissionStrips");
		UI.GetPage("sc_pause").Show();
		MissionMaster2.PauseGameplaySession();
		AudioController.SetCategoryVolume("BGM",.33f);
		pausedAudios = AudioController.GetPlayingAudioObjectsInCategory("SFX",false);

		var i = pausedAudios.Count;

		while(i-- > 0)
		{
			pausedAudios[i].Pause();
		}
	}


	/// <summary>
	/// Enters the Pause game state and slides the HUD mission panel to x = -370; HideMissionsInHud
	/// slides it back to 369.4663.
	/// </summary>
	public void ShowMissions(UIItem itm)
	{
		PuppetMaster.gameState = GameState.Pause;

		UI.Get("missionInHudPage").transform.DOLocalMoveX(-370, 0.3f);
		missionsShown = true;
	}

	/// <summary>
	/// Reverses OnPauseGame: hides the pause page, resumes missions, restores BGM to 1 and unpauses
	/// the stored SFX.
	/// </summary>
	void OnResumeGame()
	{
		UI.GetPage("sc_pause").Hide();
		MissionMaster2.ResumeGameplaySession();
		AudioController.SetCategoryVolume("BGM",1);
		var i = pausedAudios.Count;
		
		while(i-- > 0)
		{
			pausedAudios[i].Unpause();
		}
	}


	/// <summary>
	/// Music stops only when no transition is currently showing. On a first launch the transition
	/// opens the intro comic with the mission pages rebuilt and the shop preloaded; otherwise it
	/// goes to the hub.
	/// </summary>
	public void TitleScreenStart(UIItem itm)
	{
		if (SaveObject.Get<Progress>().firstLaunch)
		{
			if (transitionAvailable)
				AudioController.StopMusic();

			TransitTo(delegate
			{
				UpdateMissionScreens();
				UI.PreloadPage("sc_shop");
				AudioController.PlayMusic("shop");
				UI.GetPage("comicStrip_begin1").Show(true);
				UI.GetPage("sc_titleScreen").Hide();

			});

		}
		else
		{
			if (transitionAvailable)
				AudioController.StopMusic();
			TransitTo(
				GoToHub);
		}

	}

	public bool LeaderboardButtonDown() {
		return LeaderboardEntry.CanScrollDown ();
	}

	public bool LeaderboardButtonUp() {
		return LeaderboardEntry.CanScrollUp ();
	}
	

	/// <summary>
	/// Rebuilds mission pages, switches to shop music, shows the background and the shop instantly,
	/// and refreshes the recipe counters.
	/// </summary>
	void GoToHub()
	{
		UpdateMissionScreens();
		AudioController.PlayMusic("shop");
		UI.GetPage("sc_mainBG").Show();
		UI.GetPage("sc_shop").Show(true);
		UpdateRecipeNumber();
	}

	/// <summary>
	/// Requests the store inventory, starts purchasing setup if it has not been initialized, and
	/// refreshes the buy section. After a delay of 1 it recenters the item's "center" child, once
	/// the new entries exist.
	/// </summary>
	public void GetGameInventory(UIItem itm)
	{
		KongregateGameObject.instance.GetGameInventoryMobile();
		if (!KongregateGameObject.IAPInitialized)
			KongregateGameObject.instance.InitiatePurchasing();

		Master.caller.Call("changedBuyWithMoneySectionImmediate");
		
		PuppetMaster.WaitToDo(()=>{
			itm.transform.FindChild("center").GetComponent<CenterMe>().GetRends();
		},1);
	}

	/// <summary>
	/// Builds one callback around act. If immediate is set, the callback runs now and the flag
	/// resets. Otherwise UI input is disabled and the Transition component runs the callback. The
	/// callback always closes time attack, hides the click hint, re-enables input after 30, runs
	/// act, performs either the save or the reset reload, and finally clears realReset, resetMe and
	/// saveMe. Each flag therefore affects one transition only.
	/// </summary>
	public void TransitTo(Action act)
	{
		Action callback = () =>
		{
			SaveObject.Get<Progress>().timeAttackOpen = false;
			if (UI.GetPage("pop_youCanClick", false) != null)
				UI.GetPage("pop_youCanClick", false).Hide();

			PuppetMaster.WaitToDo(() => {
				UIControl.canControl = true;
			}, 30);
			act();
			
			// Saving is skipped during the first opponent tutorial. The reset branch below runs
			// only when saveMe did not trigger a save.
			if (saveMe && !firstOpponentTuto)
			{
				SaveObject.progressCloud = RealProgress();
				SaveObject.Save();
			}
			else if (resetMe)
			{
				// Snapshots the fields that must survive the reload: ad, chest, pinata, sale and
				// double-money timers, the clock, settings, the bg/na/sp purchase flags,
				// willDoubleMoney and the consumable counts. It then reloads the saved file and
				// writes them back. The locals are plain values, so they survive Load replacing
				// the data.
				RealTimeClock.instance.doNotNewSession = true;
				KongStats keep = SaveObject.Get<KongStats>();
				Progress keep2 = SaveObject.Get<Progress>();
				Times keep3 = SaveObject.Get<Times>();
				Settings keep4 = SaveObject.Get<Settings>();

				int pepper = (int)keep2.paparazziPepper;
				int fuel = (int)keep2.fuelFajita;
				int bomb = (int)keep2.chiliBomb;
				// The int cast drops any fraction of the clock value; 1234.7 is restored as 1234.
				int now = (int)keep3.now;
				float adTime = (float)keep3.adTime;
				float adBias = (float)keep3.adBias;
				float cwTime = (float)keep3.cwTime;
				float cwBias = (float)keep3.cwBias;
				float lastChestUpdate = (float)keep3.lastChestUpdate;
				float lastDoubleMoneyUpdate = (float)keep3.lastDoubleMoneyUpdate;
				float doubleMoneyTimeLeft = (float)keep3.doubleMoneyTimeLeft;
				float lastChestOpened = (float)keep3.lastChestOpened;
				float lastPinataTick = (float)keep3.lastPinataTick;
				float nextSale = (float)keep3.nextSale;
				float lastNextSaleUpdate = (float)keep3.lastNextSaleUpdate;
				float saleFinish = (float)keep3.saleFinish;
				float lastSaleFinishUpdate = (float)keep3.lastSaleFinishUpdate;
				float lastTotalTimeUpdate = (float)keep3.lastTotalTimeUpdate;
				bool inSale = keep3.inSale;
				int quality = keep4.quality;
				int language = keep4.language;
				float SFXVol = keep4.SFXVol;
				float BGMVol = keep4.BGMVol;
				float addedTime = keep3.addedTime;
				int willDoubleMoney = (int)keep2.willDoubleMoney;
				bool bg = (bool)keep.bg;
				bool na = (bool)keep.na;
				bool sp = (bool)keep.sp;
				bool pinataReady = (bool)keep3.pinataReady;

				// Reloads the last saved data, dropping anything changed since the previous save.
				SaveObject.Load();

				// Re-fetched after Load so the restored values are written into the objects Load
				// installed.
				keep2 = SaveObject.Get<Progress>();
				keep3 = SaveObject.Get<Times>();
				keep4 = SaveObject.Get<Settings>();
				keep = SaveObject.Get<KongStats>();

				keep.bg = bg;
				keep.na = na;
				keep.sp = sp;
				keep2.willDoubleMoney = willDoubleMoney;
				keep3.lastTotalTimeUpdate = lastTotalTimeUpdate;
				keep3.inSale = inSale;
				keep3.lastSaleFinishUpdate = lastSaleFinishUpdate;
				keep3.saleFinish = saleFinish;
				keep3.lastPinataTick = lastPinataTick;
				keep3.lastNextSaleUpdate = lastNextSaleUpdate;
				keep3.nextSale = nextSale;
				keep3.lastChestOpened = lastChestOpened;
				keep3.doubleMoneyTimeLeft = doubleMoneyTimeLeft;
				keep3.lastDoubleMoneyUpdate = lastDoubleMoneyUpdate;
				keep3.lastChestUpdate = lastChestUpdate;
				keep3.adBias = adBias;
				keep3.adTime = adTime;
				keep3.cwBias = cwBias;
				keep3.cwTime = cwTime;
				keep3.now = now;
				keep3.addedTime = addedTime;
				keep3.pinataReady = pinataReady;

				keep4.quality = quality;
				// Re-applies the localization only when the restored index differs from the
				// reloaded one.
				var changed = keep4.language != language;
				keep4.language = language;
				if (changed) SetLanguage();
				keep4.SFXVol = SFXVol;
				keep4.BGMVol = BGMVol;
				
				// With realReset set, the reloaded consumable counts are kept instead of the
				// pre-reset ones.
				if (!realReset) {
					keep2.paparazziPepper = pepper;
					keep2.fuelFajita = fuel;
					keep2.chiliBomb = bomb;
				}

				// Re-runs the full refresh so migration, missions and UI match the reloaded save.
				OnSaveRefresh();
			}
			realReset = resetMe = false;
			saveMe = false;
		};
		
		if (immediate) {
			callback();
			immediate = false;
		}
		else
		{
			// Input is disabled only when no transition is already on screen.
			if (!UI.GetPage("Transition").isShown) {
				UIControl.canControl = false;
			}
			UI.Get<Transition>("Transition").TransitTo(callback);
		}
	}

	/// <summary>
	/// True when the Transition page is not showing; TitleScreenStart stops music only in that
	/// case.
	/// </summary>
	public bool transitionAvailable {
		get {
			return !UI.Get<Transition>("Transition").isShown;
		}
	}

	public void GotoShopT(UIItem itm = null) {
		
	}
	
	/// <summary>
	/// Clears the past-first-screen marker, then inside the transition runs FirstStart if first,
	/// marks ready, hides everything, ends any running session and shows the title with full BGM.
	/// It clamps the pending pinata counts and, if any remain, blocks input for 10 before opening
	/// the pinata screen.
	/// </summary>
	public void GotoTitleScreen(UIItem itm = null, bool first = false)
	{
		RealTimeClock.instance.fartherThanFirstScreen = false;
		
		TransitTo(
			delegate
			{
				if (first)
				{
					FirstStart();
				}
				
				ready = true;
				UI.caller.Call("hideEverything");
				
				if (GameMaster.ingame) GameMaster.EndSession();
				
				AudioController.PlayMusic("gameplay1");
				
				UI.GetPage("sc_titleScreen").Show();
				
				Master.caller.Call("Transition");
				AudioController.SetCategoryVolume("BGM",1);

				// Pending super pinatas are capped at 15 and regular ones at 3. Example: nP 5
				// becomes 3, and nSP 20 becomes 15.
				SaveObject.Get<KongStats>().nSP = Mathf.Min((int)SaveObject.Get<KongStats>().nSP, 15);
				SaveObject.Get<KongStats>().nP = Mathf.Min((int)SaveObject.Get<KongStats>().nP, 3);
				
				if ((int)SaveObject.Get<KongStats>().nP > 0 || (int)SaveObject.Get<KongStats>().nSP > 0)
				{
					UIControl.canControl = false;
					PuppetMaster.WaitToDo(()=>{UIControl.canControl = true;
						// Regular pinatas open first. Only when nP is 0 or below does the super
						// pinata screen open.
						if ((int)SaveObject.Get<KongStats>().nP <= 0)
							BeginPinataBought(true);
						else
							BeginPinataBought(false);
					},10);
					


				}

				// Shows the low-memory notice on the title when Stub.lowMemory is set.
				if (Stub.lowMemory)
					UI.GetPage("pop_lowMemoryDevice").Show();
				
			});
	}

	/// <summary>
	/// One-time setup. It starts missions, preloads achievements, fixes the language, sets up the
	/// notification button and listens for chest upgrades to refresh key stats. It also starts
	/// purchasing, destroys any existing debrief pages and wires the Facebook login and logoff
	/// handlers.
	/// </summary>
	void FirstStart()
	{
		StartMissions();
		
		UI.PreloadPage("sc_achievements");
		
		StartDoubleCashVerify();
		StartLanguage();
		SetPushNotificationsOnStart();

		Master.caller.Listen("updateUpgradeChest", ShowChestKeyStats);

		KongregateGameObject.instance.InitiatePurchasing();

		if (UI.Get("sc_debrief2", false) != null)
			DestroyImmediate(UI.Get("sc_debrief2").gameObject);

		if (UI.Get("sc_debrief", false) != null)
			DestroyImmediate(UI.Get("sc_debrief").gameObject);

		TELSALIA.FBManager.instance.FBLoginCallback = OnFBConnect;
		TELSALIA.FBManager.instance.FBLogoffCallback = OnFBDisconnect;
	}

	/// <summary>
	/// When true, the next TransitTo runs its callback at once with no transition animation, and
	/// the flag resets.
	/// </summary>
	bool immediate;
	/// <summary>
	/// True between OnShowShop and OnHideShop.
	/// </summary>
	public static bool shopShown;
	/// <summary>
	/// When set together with resetMe, the reset reload keeps the reloaded consumable counts
	/// instead of restoring the pre-reset ones. Cleared after each transition.
	/// </summary>
	public bool realReset;

	public void UpdateShop (UIItem itm = null)
	{
		Master.caller.Call("shopUpdated");
	}

	/// <summary>
	/// Looks up the ShopItemExtension under sc_shop on first access and reuses it afterwards.
	/// </summary>
	public static ShopItemExtension shopItemExtension {
		get {
			if (_shopItemExtension != null)
				return _shopItemExtension;

			return _shopItemExtension = UI.GetPage("sc_shop").GetComponentInChildren<ShopItemExtension>();
		}
	}

	/// <summary>
	/// Stops music and starts a gameplay session inside a transition.
	/// </summary>
	public void PlayGame(UIItem itm = null)
	{
		AudioController.StopMusic();
		TransitTo(GameMaster.BeginSession);
	}

	/// <summary>
	/// CallPause ignores presses while this is false; CanPauseFalse and CanPauseTrue set it from UI
	/// events.
	/// </summary>
	public bool canPause = true;

	public void CanPauseFalse(UIItem itm = null)
	{
		canPause = false;
	}

	
	public void CanPauseTrue(UIItem itm = null)
	{
		canPause = true;
	}

	public void CallPause(UIItem itm)
	{
		if (!canPause) return;

		GameMaster.Pause();
	}

	public void ResumeGame(UIItem itm)
	{
		GameMaster.Resume();
	}

	/// <summary>
	/// Ignored while the settings page is open; otherwise flips between pause and resume.
	/// </summary>
	public void TogglePause(UIItem itm)
	{
		
		if (UI.GetPage("sc_settings").isShown) return;

		if (GameMaster.paused)
			GameMaster.Resume();
		else
			GameMaster.Pause();
	}

	/// <summary>
	/// While the debrief is still animating, the first press only finishes it; a later press
	/// restarts. GotoShopFromGameplayInDebrief and ShowHiScoresInDebrief follow the same pattern.
	/// </summary>
	public void RestartGameInDebrief(UIItem itm)
	{
		if (Debrief.inst.InDebrief) {
			Debrief.inst.FinishDebrief();
		}
		else {
			RestartGame(itm);
		}
	}

	public void RestartGame(UIItem itm)
	{
		TransitTo(GameMaster.Restart);
	}

	/// <summary>
	/// Like RestartGame, but the transition also reloads the last saved file through the resetMe
	/// branch.
	/// </summary>
	public void RestartGame2(UIItem itm)
	{
		resetMe = true;
		TransitTo(GameMaster.Restart);
	}

	public void EndGame(UIItem itm = null)
	{
		GameMaster.EndSession();
	}

	/// <summary>
	/// Sets resetMe, so leaving to the shop from pause reloads the last saved file and drops the
	/// abandoned run's unsaved changes.
	/// </summary>
	public void GotoShopFromPause(UIItem itm)
	{
		resetMe = true;
		AudioController.StopMusic();
		TransitTo(GotoShopFromGameplayT);
	}

	/// <summary>
	/// Routes through the tutorial variant while the first opponent tutorial is active.
	/// </summary>
	public void GotoShopFromGameplay(UIItem itm)
	{
		if (!FPI.inst.firstOpponentTuto)
			TransitTo(GotoShopFromGameplayT);
		else
			TransitTo(GotoShopFromGameplayTuto);
	}

	/// <summary>
	/// Ends the session into the shop, then points at the opponent tab and disables every button
	/// except that tab and the two quit-confirm buttons.
	/// </summary>
	void GotoShopFromGameplayTuto()
	{
		AudioController.PlayMusic("shop");
		GotoShopFromGameplayT();
		UI.PointTo("tabOpponent", pointer);
		UIButton.DisableAllBut("tabOpponent", "bt_yesQuit", "bt_noQuit");
	}

	/// <summary>
	/// Ends the session and opens the shop instantly with shop music.
	/// </summary>
	void GotoShopFromGameplayT()
	{
		AudioController.PlayMusic("shop");
		EndGame();
		UI.GetPage("sc_mainBG").Show();
		UI.GetPage("sc_shop").Show(true);
	}


	public void SelectMe(UIItem itm)
	{
		
	}

	public void UnSelectMe(UIItem itm)
	{
		
	}


	/// <summary>
	/// Picks sc_debrief2 for new-game-plus saves (ngp above 0) and sc_debrief otherwise.
	/// </summary>
	internal void ShowDebrief()
	{
		if (SaveObject.Get<Progress>().ngp > 0)
		{
			UI.GetPage("sc_debrief2").Show();
		}
		else
		{
			UI.GetPage("sc_debrief").Show();
		}
	}

	/// <summary>
	/// Starts the debrief and hides the fast-forward button for a delay of 30, so it cannot be
	/// pressed as the debrief opens.
	/// </summary>
	public void OnShowDebrief(UIItem itm)
	{
		Debrief.inst.OnShowDebrief();
		UI.Get("bt_fastForward").gameObject.SetActive(false);
		PuppetMaster.WaitToDo(()=>
		                      {
			UI.Get("bt_fastForward").gameObject.SetActive(true);
		}, 30);


		
	}

	public void ShowShopMain(UIItem itm)
	{
		UI.GetPage("mainShop").Show();
	}
	
	public void ShowShopMainInstant(UIItem itm)
	{
		UI.GetPage("mainShop").Show(true);
	}
	
	public void ShowShopEnemies(UIItem itm)
	{
		UI.GetPage("enemyShop").Show();
	}

	/// <summary>
	/// Marks the shop shown and refreshes consumables, shop items, chest keys, the double-money
	/// timer, the clock and the recipe counters and buttons. It then checks for unlock popups, runs
	/// the post-rift reset feedback once per finished rift, and schedules the pinata thanks after
	/// 50 when it is pending.
	/// </summary>
	public void OnShowShop(UIItem itm)
	{
		shopShown = true;
		UpdateConsumableDisplay();
		UpdateShop();
		ShowChestKeyStats();
		
		Loto.BeginTwiceMoneyForRealReal();
		RealTimeClock.instance.UpdateTimeInside();
		
		UpdateRecipeNumber();
		UpdateRecipeButton();

		AudioController.SetCategoryVolume("BGM",1);

		CheckForPopupsAndFingers();

		if (SaveObject.Get<Progress>().justFinishedRift) {
			SaveObject.Get<Progress>().justFinishedRift = false;
			JustFinishedRiftFeedback();
		}

		if (willShowPinataThanks)
			PuppetMaster.WaitToDo(ShowPinataThanks, 50);
	}

	/// <summary>
	/// The first time, it shows the reset-over popup after 30 and stores the second step in
	/// theNextAction, so it runs when CheckIfAnythingElse fires. Later calls run the second step
	/// directly.
	/// </summary>
	void JustFinishedRiftFeedback()
	{
		if (!SaveObject.Get<Progress>().shownRiftReset) {
			SaveObject.Get<Progress>().shownRiftReset = true;
			theNextAction = JustFinishedRiftFeedback2;
			PuppetMaster.WaitToDo(()=>{
				UI.GetPage("pop_ResetOver").Show();
			}, 30);
		}
		else {
			JustFinishedRiftFeedback2();
		}
	}

	/// <summary>
	/// After 30, raises "ResetOnNewRift2", then "ResetOnNewRift", then "shopUpdated" in that order,
	/// and saves.
	/// </summary>
	void JustFinishedRiftFeedback2()
	{
		PuppetMaster.WaitToDo(()=>{
			Master.caller.Call("ResetOnNewRift2");
			Master.caller.Call("ResetOnNewRift");
			Master.caller.Call("shopUpdated");

			SaveObject.progressCloud = RealProgress();
			SaveObject.Save();
		}, 30);
	}
	/// <summary>
	/// Single pending follow-up, run by CheckIfAnythingElse. Assigning it replaces any earlier
	/// pending action.
	/// </summary>
	Action theNextAction;

	/// <summary>
	/// After a delay of 1 under the key "hermesismymaster", and only for saves not in new game
	/// plus, it shows at most one unlock popup per call. Recipes come first (rift above 1), then
	/// the glitch shop (rift above 2), then time travel (rift above 5). Each marks its flag and
	/// queues this method again. Example: a save reaching rift 6 with nothing unlocked sees the
	/// three popups one after another, as each is closed.
	/// </summary>
	public void CheckForPopupsAndFingers()
	{
		PuppetMaster.WaitToDo(()=>{
			if (SaveObject.Get<Progress>().ngp <= 0) {
				if ((int)SaveObject.Get<Progress>().rift > 1 && !SaveObject.Get<Progress>().recipesUnlocked)
				{
					theNextAction = CheckForPopupsAndFingers;
					UI.GetPage("pop_restoredRecipeBook").Show();
					SaveObject.Get<Progress>().recipesUnlocked = true;
				}
				else if ((int)SaveObject.Get<Progress>().rift > 2 && !SaveObject.Get<Progress>().glitchUnlocked)
				{
					UI.GetPage("pop_glitchShopUnlocked").Show();
					SaveObject.Get<Progress>().glitchUnlocked = true;
					theNextAction = CheckForPopupsAndFingers;
				}
				else if ((int)SaveObject.Get<Progress>().rift > 5 && !SaveObject.Get<Progress>().timeTravelUnlocked)
				{
					UI.GetPage("pop_timeTravelUnlocked").Show();
					SaveObject.Get<Progress>().timeTravelUnlocked = true;
					theNextAction = CheckForPopupsAndFingers;
				}
			}

			// After 2 more, shows each pointer arrow while its section is reachable by rift, not
			// yet visited, and the save is not in new game plus.
			PuppetMaster.WaitToDo(()=>{

				UI.Get("pointerRecipeSection").gameObject.SetActive((int)SaveObject.Get<Progress>().rift > 1 && !SaveObject.Get<Progress>().recipesSeen && SaveObject.Get<Progress>().ngp <= 0);
				UI.Get("pointerGlitchShop").gameObject.SetActive((int)SaveObject.Get<Progress>().rift > 2 && !SaveObject.Get<Progress>().glitchSeen && SaveObject.Get<Progress>().ngp <= 0);
				UI.Get("pointerNewGamePlus").gameObject.SetActive((int)SaveObject.Get<Progress>().rift > 5 && !SaveObject.Get<Progress>().timeTravelSeen && SaveObject.Get<Progress>().ngp <= 0);
			},2);
		}, 1, "hermesismymaster");

		

	}

	/// <summary>
	/// Takes and clears theNextAction before invoking it, so the action can queue another
	/// follow-up, as CheckForPopupsAndFingers does.
	/// </summary>
	public void CheckIfAnythingElse(UIItem itm)
	{
		if (theNextAction != null) {
			var act = theNextAction;
			theNextAction = null;
			act();
		}
	}

	/// <summary>
	/// Each section unlocks when (reachedBag and rift above its threshold), or the save is in new
	/// game plus, or the section was already seen. The thresholds are 1, 2 and 5, and &amp;&amp;
	/// binds tighter than ||. Example: reachedBag false, rift 3 and glitchSeen true unlock only the
	/// glitch shop.
	/// </summary>
	void UpdateRecipeButton()
	{
		if (SaveObject.Get<Progress>().reachedBag && (int)SaveObject.Get<Progress>().rift > 1 || SaveObject.Get<Progress>().ngp > 0 || SaveObject.Get<Progress>().recipesSeen)
		{
			UI.Get("recipeSectionLocked").gameObject.SetActive(false);
			UI.Get("recipeSection").gameObject.SetActive(true);
		}
		else
		{
			UI.Get("recipeSectionLocked").gameObject.SetActive(true);
			UI.Get("recipeSection").gameObject.SetActive(false);
		}

		if (SaveObject.Get<Progress>().reachedBag && (int)SaveObject.Get<Progress>().rift > 2 || SaveObject.Get<Progress>().ngp > 0 || SaveObject.Get<Progress>().glitchSeen)
		{
			UI.Get("gotoGlitchShopLocked").gameObject.SetActive(false);
			UI.Get("gotoGlitchShop").gameObject.SetActive(true);
		}
		else
		{
			UI.Get("gotoGlitchShopLocked").gameObject.SetActive(true);
			UI.Get("gotoGlitchShop").gameObject.SetActive(false);
		}
		
		if (SaveObject.Get<Progress>().reachedBag && (int)SaveObject.Get<Progress>().rift > 5 || SaveObject.Get<Progress>().ngp > 0 || SaveObject.Get<Progress>().timeTravelSeen)
		{
			UI.Get("gotoNewGamePlusLocked").gameObject.SetActive(false);
			UI.Get("gotoNewGamePlus").gameObject.SetActive(true);
		}
		else
		{
			UI.Get("gotoNewGamePlusLocked").gameObject.SetActive(true);
			UI.Get("gotoNewGamePlus").gameObject.SetActive(false);
		}
	}

	
	/// <summary>
	/// After 2 under its key, it starts the money and pop-tart label alternation when pop tarts are
	/// positive. Otherwise it cancels the alternation, leaves money visible and hides both notices.
	/// The count label is updated either way.
	/// </summary>
	public void UpdatePopTarts()
	{
		PuppetMaster.WaitToDo(
			()=>{
		if ((int)SaveObject.Get<Progress>().popTarts > 0)
		{
			PopTartFlashMoney();
			UI.GetPage("poptartNotif").Show();
			UI.GetPage("poptartNotif2").Show();
		}
		else
		{
			PuppetMaster.CancelWaitToDo("flashPoptarts");
			PopTartFlashMoney(false);
			
			UI.GetPage("poptartNotif").Hide();
			UI.GetPage("poptartNotif2").Hide();

		}
		UI.Get<tk2dTextMesh>("poptarts").text = UI.spacify((int)SaveObject.Get<Progress>().popTarts);
			},2,"overrideBecuzItsHard");
	}

	/// <summary>
	/// Shows the money label and, unless goon is false, schedules PopTartFlashPopTart after 60
	/// under "flashPoptarts". The two methods ping-pong until that key is cancelled.
	/// </summary>
	private void PopTartFlashMoney(bool goon = true)
	{
		UI.Get("poptarts").transform.parent.gameObject.SetActive(false);
		UI.Get("money").transform.parent.gameObject.SetActive(true);
		
		if (goon)
		PuppetMaster.WaitToDo(()=>{PopTartFlashPopTart();},60, "flashPoptarts");
	}

	/// <summary>
	/// Counterpart of PopTartFlashMoney: shows the pop-tart label and schedules the switch back
	/// after 60.
	/// </summary>
	private void PopTartFlashPopTart(bool goon = true)
	{
		UI.Get("poptarts").transform.parent.gameObject.SetActive(true);
		UI.Get("money").transform.parent.gameObject.SetActive(false);
		
		if (goon)
			PuppetMaster.WaitToDo(()=>{PopTartFlashMoney();},60, "flashPoptarts");
	}




	public void showComicStripBegin2(UIItem itm)
	{
		AudioController.Play("BB3_SFX_Comic_Page_Flip");
		UI.GetPage("comicStrip_begin2").Show();
	}
	public void showComicStripBegin3(UIItem itm)
	{
		AudioController.Play("BB3_SFX_Comic_Page_Flip");
		UI.GetPage("comicStrip_begin3").Show();
	}
	public void showComicStripEnd2(UIItem itm)
	{
		AudioController.Play("BB3_SFX_Comic_Page_Flip");
		UI.GetPage("comicStrip_end2").Show();
	}
	public void endComicEnd(UIItem itm)
	{

		RestartGame(itm);
	}

	public void OnHideShop(UIItem itm)
	{
		shopShown = false;
	}

	public void CallNewChar(UIItem itm)
	{
		GameHelper.instance.CallNewChar();
	}

	public void ShowTabConsumables(UIItem itm)
	{
		UI.GetPage("consumableShop").Show();
	}
	public void HideMe2(UIItem itm)
	{

	}
	/// <summary>
	/// Does nothing for a null item. While a pinata is on screen, only the minimize popup may be
	/// hidden. It hides the UIPage that encloses the item; if that lookup or Hide throws, it falls
	/// back to a UIPage on the item itself when there is one.
	/// </summary>
	public void HideMe(UIItem itm)
	{
		if (itm == null) return;

		if (Loto.pinataShown)
			if (itm.GetComponentInParent<UIPage>() == null || itm.GetComponentInParent<UIPage>().name != "pop_minimizeMe")
				return;

		try {
		itm.GetComponentInParent<UIPage>().Hide();
		} catch {
			if ((bool)itm.GetComponent<UIPage>())
				itm.GetComponent<UIPage>().Hide();
		}
	}

	public void Flash()
	{
		UI.GetPage("WhiteFlash").Show();
	}


	/// <summary>
	/// Hides the HUD group before requesting ad type 0. The result comes back through
	/// afterAdCallback or afterAdCallbackFailed.
	/// </summary>
	public void ShowAd(UIItem itm = null)
	{
		UI.HideGroup("hud");
		KongregateGameObject.instance.ShowAd(0);
	}

	/// <summary>
	/// Requests ad type 3, closes the second-chance popup and, after 60 under the key "noAdLa",
	/// shows the no-ad popup.
	/// </summary>
	public void JustShowAd(UIItem itm = null)
	{
		KongregateGameObject.instance.ShowAd(3);
		UI.GetPage("pop_secondChance").Hide();

		PuppetMaster.WaitToDo(NoAdAvailable,60,"noAdLa");
	}


	/// <summary>
	/// Wires the three ad outcomes (pinata cards, no pinata, AdFailed), shows the ad, and sends the
	/// player back to the title when the pinata ends.
	/// </summary>
	public void ShowAdTest(UIItem itm = null)
	{
		afterAdCallback0 = () => ShowPinata2();
		inst.afterAdUnavailable = ()=>inst.NoPinata(null);
		afterAdCallbackFailed0 = () => AdFailed();
		ShowAd(null);
		loto.finishPinataCallback = () => GotoTitleScreen();
	}



	/// <summary>
	/// Hides the focus-lost page. After 3, it shows the no-ad popup if ads are unavailable, or
	/// re-offers the ad through the second-chance popup otherwise.
	/// </summary>
	public void AdFailed()
	{
		UI.GetPage("FocusLost").Hide();
		if (!KongregateGameObject.adsAvailable)
		{
			PuppetMaster.WaitToDo(NoAdAvailable, 3);
		}
		else
		{
			PuppetMaster.WaitToDo(()=>{
				UI.GetPage("pop_secondChance").Show();
			}, 3);
		}


	}

	public void NoAdAvailable()
	{
		UI.GetPage("pop_secondChance").Hide();
		UI.GetPage("pop_noAdavailable").Show();

	}

	public void ShowPinataAfter(UIItem itm = null)
	{
		ShowPinata(itm);
		HideMe(itm);
	}

	/// <summary>
	/// Opens the super variant when asked for, or always when the permanent sp purchase flag is
	/// set.
	/// </summary>
	public void BeginPinataBought(bool isSuper)
	{
		PinataPage.isSuper = isSuper || (bool)SaveObject.Get<KongStats>().sp;

		UI.Get<PinataPage>("pop_getPinata").ShowPinataDirect();
	}

	public void BeginPinata(UIItem itm)
	{
		loto.BeginPinata(false);
		UI.Get<Localize>("pinataContinue").SetTerm("click to continue mobile");
	}

	public void BeginSuperPinata(UIItem itm)
	{
		loto.BeginPinata(true);
	}


	/// <summary>
	/// Posts the best time-attack distance scaled by 0.01 and truncated, only while logged in.
	/// Example: 12345.6 posts 123.
	/// </summary>
	internal static void PostScore()
	{
		if (Facebook.Unity.FB.IsLoggedIn) {
			TELSALIA.FBManager.instance.highScoreFacebook = (int)((float)SaveObject.Get<Progress>().bestDistanceTA*0.01f);
			TELSALIA.FBManager.instance.PostScore();
		}
	}

	public void HitPinata(UIItem itm)
	{
		loto.HitPinata();
	}

	public void PressFinishPinataButton(UIItem itm)
	{
		loto.FinishFinishPinata();
		UI.Get<PinataPage>("pop_getPinata").FinishedPinata();
	}

	internal void ChestMax()
	{
		UI.Get("fullClip").gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises "openChests" and closes the chest offer and second-chance popups.
	/// </summary>
	public void GetChestMoney(UIItem itm) {
		Master.caller.Call("openChests");
		UI.GetPage("pop_getChest").Hide();
		UI.GetPage("pop_secondChance").Hide();
	}

	/// <summary>
	/// Restarts the chest timer and clamps the stored gold to chestMax. The gold is multiplied by 2
	/// for a pending doubleChest, which is consumed, and by 2 again for the bc flag. Example: 500
	/// in the chest with both gives 2000. The amount goes to gold, earn and earn2, with CheckEarn
	/// rolling earn2 over. Then the chest is emptied, listeners are told, a pending upgrade runs
	/// and the game saves.
	/// </summary>
	public void GetChestMoney2(UIItem itm)
	{
		SaveObject.Get<Times>().lastChestUpdate = SaveObject.Get<Times>().now;

		if ((long)SaveObject.Get<Progress>().goldsInChest >= RealTimeClock.chestMax)
			SaveObject.Get<Progress>().goldsInChest = (long)RealTimeClock.chestMax;

		long mult = 1;

		if (doubleChest) {
			mult *= 2;
			doubleChest = false;
		}

		if ((bool)SaveObject.Get<KongStats>().bc) {
			mult *= 2;
		}

		long moneyToAdd = Mathf.RoundToInt((float)(long)SaveObject.Get<Progress>().goldsInChest) * mult;
		SaveObject.Get<Progress>().golds += moneyToAdd;
		SaveObject.Get<KongStats>().earn2 += moneyToAdd;
		SaveObject.Get<KongStats>().earn += moneyToAdd;
		CheckEarn();
		
		SaveObject.Get<Progress>().goldsInChest = 0;
		RealTimeClock.resetChest();

		UpdateChestMoney();

		UI.Get("fullClip").gameObject.SetActive(false);

		Master.caller.Call("shopUpdated");
		Master.caller.Call("ResetChests");
		
		if (onUpgradeChest)
		{
			UpgradeChest2();
		}
		
		SaveObject.progressCloud = RealProgress();
		SaveObject.Save();
	}

	/// <summary>
	/// Carries earn2 into earn3 once it passes 9e18, one step per call. Example: 9.2e18 becomes
	/// 0.2e18 and earn3 rises by 1. RealProgress combines both fields.
	/// </summary>
	public static void CheckEarn ()
	{
		if (SaveObject.Get<KongStats>().earn2 > 9000000000000000000L)
		{
			SaveObject.Get<KongStats>().earn2 -= 9000000000000000000L;
			SaveObject.Get<KongStats>().earn3 ++;
		}
	}

	public void UpdateChestMoney()
	{
		Master.caller.Call("UpdateChestMoney");
	}

	/// <summary>
	/// Below chest level 2 the chest page is not shown. Instead the first-unlock popup opens when
	/// enough keys are held, or the need-more-keys popup when they are not.
	/// </summary>
	public void ShowChest(UIItem itm)
	{
		if ((int)SaveObject.Get<Progress>().chestLevel <= 1)
		{
			if (ChestCanBeUpgraded())
			{
				UI.GetPage("pop_chestUnlockFirst").Show();
			}
			else
			{
				UI.GetPage("pop_chestNeedMoreKeys").Show();
			}
			
			return;
		}

		UI.GetPage("sc_chest").Show();
	}
	
	/// <summary>
	/// Upgrades the chest, saves with a fresh progressCloud and closes the popup.
	/// </summary>
	public void UnlockFirstChest(UIItem itm)
	{
		UpgradeChest(itm);

		SaveObject.progressCloud = RealProgress();
		SaveObject.Save();
		HideMe(itm);
	}

	public void ShowAchievements(UIItem itm)
	{
		UI.GetPage("sc_achievements").Show();
	}

	/// <summary>
	/// During the first opponent tutorial, points at the inside of Slot2 and disables all buttons
	/// except the first unknown opponent and the quit confirm pair.
	/// </summary>
	public void ShowTabOpponents(UIItem itm)
	{
		UI.GetPage("opponentShop").Show();

		if (inst.firstOpponentTuto)
		{
			UI.PointTo(GameObject.Find("Slot2").transform.FindChild("inside").gameObject, pointer);
			UIButton.DisableAllBut("OpponentUnknown1", "bt_yesQuit", "bt_noQuit");
		}
	}
	/// <summary>
	/// Restart that also reloads the last saved file through the resetMe branch of TransitTo.
	/// </summary>
	public void RestartGameFromPause(UIItem itm)
	{
		resetMe = true;
		RestartGame(itm);
	}

	/// <summary>
	/// Full wipe that keeps the bg, na, sp and dc purchase flags and earn2. The title transition is
	/// requested first, and its callback runs later. SaveObject.NewGame then replaces the data, the
	/// cloud copy is overwritten (second argument true) and missions restart from the fresh lists.
	/// The kept values go into the new KongStats object, and the game saves.
	/// </summary>
	public void ResetGame(UIItem itm)
	{

		HideMe(itm);
		UI.GetPage("sc_settings").Hide();
		if (GameMaster.ingame) GameMaster.EndSession();
		GotoTitleScreen();
		KongStats keep = SaveObject.Get<KongStats>();
		
		bool bg = (bool) keep.bg;
		bool na = (bool)keep.na;
		bool sp = (bool)keep.sp;
		bool dc = (bool)keep.dc;
		long earn2 = keep.earn2;
		SaveObject.NewGame();
		GooglePlayCloudSave.Instance.SaveToCloud(SaveObject.saveName,true);
		MissionMaster2.StartWithLoadedLists (SaveObject.Get<MissionSave>().activeMissions, SaveObject.Get<MissionSave>().finishedIds, SaveObject.Get<MissionSave>().unlocks,true);
		keep = SaveObject.Get<KongStats>();
		keep.bg = bg;
		keep.na = na;
		keep.sp = sp;
		keep.dc = dc;
		keep.earn2 = earn2;
		SaveObject.progressCloud = RealProgress();
		SaveObject.Save();



	}
	
	/// <summary>
	/// Shows the stomp tutorial, gives 100 stomp points, ends first-launch status and shows the
	/// HUD.
	/// </summary>
	internal void ShowTutoPopupStomp(UIItem itm = null)
	{
		UI.GetPage("pop_tutoStomp").Show();

		MainChar.instance.stompPoints = 100;
		SaveObject.Get<Progress>().firstLaunch = false;
		UI.ShowGroup("hud");

	}

	public void BeginStompListenForPopup(UIItem itm)
	{
		// Listens for mouse button 1; ClosePopupAndStomp unregisters itself first, so it fires
		// once.
		Inputs.RegisterControl(InputPhase.ButtonDown,ControllerButton.MOUSE,1,ClosePopupAndStomp);
	}

	void ClosePopupAndStomp()
	{
		Inputs.UnRegisterControl(InputPhase.ButtonDown,ControllerButton.MOUSE,1,ClosePopupAndStomp);
		UI.GetPage("pop_tutoStomp").Hide();
		UI.ShowGroup("pauseHud");
		UI.GetPage("missionBeginning").Hide(true);
		Master.caller.Call("showMissionIcons");

		// Performs the tutorial stomp only if the character is not already stomping, refilling
		// stomp points and slowing time briefly.
		if (!MainChar.instance.stomping) {
			MainChar.instance.stompPoints = 100;
			MainChar.instance.TryToStompOnInput();
			MainChar.instance.SlowMoInstant(0.2f, 10, 0.2f);
		}
	}

	public void OnPressKong(UIItem itm)
	{
		KongregateAPI.GetAPI().Mobile.OpenKongregateWindow();
	}
	
	public void ShowHiScores(UIItem itm)
	{
		KongregateAPI.GetAPI().Mobile.OpenKongregateWindow("high_scores");
	}
	
	/// <summary>
	/// Initializes the clock if needed, flags the chest as being viewed until OnHideChest, updates
	/// the time, and shows how many keys the next chest level needs.
	/// </summary>
	public void OnShowChest(UIItem itm)
	{
		RealTimeClock.Initialize();
		RealTimeClock.seeingChest = true;
		RealTimeClock.instance.UpdateTimeInside();
		UI.Get<tk2dTextMesh>("NumToUpgrade").text = GetNumKeysTargetToShow().ToString();
	}

	public void FinishedPopup(UIItem itm)
	{
		Master.caller.Call("finishedPopup");
	}
	
	public void OnHideChest(UIItem itm)
	{
		RealTimeClock.seeingChest = false;
	}
	
	/// <summary>
	/// With the na flag, the doubled amount is granted without an ad. When no video is available,
	/// the plain amount is granted. Otherwise the choice popup opens.
	/// </summary>
	public void GetChestMoneyPop(UIItem itm)
	{
		if ((bool)SaveObject.Get<KongStats>().na)
		{
			doubleChest = true;
			GetChestMoney(null);
		}
		else if (!KongregateGameObject.instance.CheckIfVideoAvailable())
			GetChestMoney(null);
		else
			UI.GetPage("pop_getChest").Show();
	}


	/// <summary>
	/// An ad completion doubles the chest, a failure goes to AdFailed, and an unavailable ad pays
	/// the plain amount.
	/// </summary>
	public void ChestTwiceAd(UIItem itm)
	{
		afterAdCallback0 = GetChestMoneyDoubleOnAd;
		afterAdCallbackFailed0 = () => AdFailed();
		afterAdUnavailable = ()=>GetChestMoney(null);
		ShowAd(null);
	}

	/// <summary>
	/// Grants the doubled chest and reports an "ad_end" analytics event describing the reward.
	/// </summary>
	public void GetChestMoneyDoubleOnAd()
	{
		GetChestMoneyDouble(null);
		
		string nameOfEvent = "ad_end";
		
		Dictionary<string,object> parameters = new Dictionary<string, object>();
		
		parameters.Add("reward", "Double chest money");
		parameters.Add("ad_type", "Rewarded Video");
		parameters.Add("context_of_offer", "Double chest offer");
		
		KongregateGameObject.AddEvent(nameOfEvent, parameters);
	}



	/// <summary>
	/// The chest poster is always shown; the recipe poster depends on reachedBag.
	/// </summary>
	public void OnShowHub(UIItem itm)
	{
		UI.Get("showChestPoster").gameObject.SetActive(true);
		UI.Get("noChestPoster").gameObject.SetActive(false);
		UI.Get("showRecipePoster").gameObject.SetActive(SaveObject.Get<Progress>().reachedBag);
		UI.Get("noRecipePoster").gameObject.SetActive(!SaveObject.Get<Progress>().reachedBag);
		UpdateRecipeNumber();
	}
	
	/// <summary>
	/// Sets the one-shot double and raises adTime to at least a random 80 to 160. Example: adTime
	/// 50 with a roll of 120 becomes 120, while adTime 200 stays 200.
	/// </summary>
	public void GetChestMoneyDouble(UIItem itm)
	{
		doubleChest = true;
		SaveObject.Get<Times>().adTime = Mathf.Max(SaveObject.Get<Times>().adTime,UnityEngine.Random.Range(80f,160f));
		GetChestMoney(itm);
	}
	

	public void ShowConsumableBuy(UIItem itm)
	{
		UI.GetPage("pop_consumableBuy").Show();
	}

	/// <summary>
	/// Shared by TogglePortal and ToggleTimeAttack. Each toggle sets it and schedules its reset
	/// after 50 in the late phase. Both toggles schedule that reset before setting the flag, so the
	/// nested call one makes to the other is not blocked.
	/// </summary>
	public bool OnCooldown;
	public float totalDistance;
	/// <summary>
	/// Not read or written by any method in this class.
	/// </summary>
	bool wasCanControl;

	/// <summary>
	/// Portal and time attack are kept exclusive. Opening the portal while time attack is open
	/// first closes time attack, and that inner call sees the portal still closed, so it does not
	/// call back. Then the saved portal state flips and the game helper opens or closes the portal.
	/// </summary>
	public void TogglePortal(UIItem itm)
	{
		if (OnCooldown) return;
		GameMaster.allPlaysPuppet.WaitToDo(() => OnCooldown = false,50,null,UpdatePhase.Late);
		
		if (SaveObject.Get<Progress>().timeAttackOpen && !SaveObject.Get<Progress>().portalOpen) ToggleTimeAttack(itm);
		OnCooldown = true;
		SaveObject.Get<Progress>().portalOpen = !SaveObject.Get<Progress>().portalOpen;

		
		if (SaveObject.Get<Progress>().portalOpen)
		{

			GameHelper.instance.OpenPortal();
		}
		else
		{

			GameHelper.instance.ClosePortal();
		}
	}

	/// <summary>
	/// Adds 1000 plus a tenth of the current gold in one step. Example: 5000 becomes 6500. It then
	/// refreshes the save.
	/// </summary>
	public void AddCash(UIItem itm)
	{
		SaveObject.Get<Progress>().golds += (1000+(long)SaveObject.Get<Progress>().golds/10);
		SaveObject.Refresh();
	}

	/// <summary>
	/// Records an ad special event for the run and spawns the pinata fairy after closing settings.
	/// </summary>
	public void ShowPinataAskTest(UIItem itm = null)
	{
		UI.GetPage("sc_settings").Hide();
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.Ad);
		MainChar.instance.SpawnPinataFairy();
	}


	/// <summary>
	/// With the na flag, the ad offer is skipped: a regular pinata opens directly and its end
	/// advances the debrief after 10. Otherwise the offer page opens, in super form if sp is owned.
	/// </summary>
	public void ShowPinataAsk(UIItem itm = null)
	{
		if ((bool)SaveObject.Get<KongStats>().na) {
			inst.loto.finishPinataCallback = () => 
			PuppetMaster.WaitToDo(Debrief.inst.DecideNextDebriefScreen, 10);
			inst.BeginPinataBought(false);
			return;
		}

		PinataPage.isSuper = (bool)SaveObject.Get<KongStats>().sp;
		UI.GetPage("pop_getPinata").Show();
	}

	/// <summary>
	/// Blocks input for 15 while the debrief's gummy ad starts.
	/// </summary>
	public void ShowPinata(UIItem itm)
	{
		UIControl.canControl = false;

		PuppetMaster.WaitToDo(()=>{
			UIControl.canControl = true;
		}, 15);

		Debrief.inst.ShowAdFromGummy();

	}

	/// <summary>
	/// Closes the offer popups and runs afterAdUnavailable, the fallback reward set by the current
	/// ad flow.
	/// </summary>
	public void NegativeSecondChance(UIItem itm)
	{
		HideMe(itm);
		UI.GetPage("pop_getPinata").Hide();
		UI.GetPage("pop_secondChance").Hide();
		afterAdUnavailable();
	}

	/// <summary>
	/// In gameplay it blocks input for 15, closes the pinata popups and advances the debrief after
	/// 45 under the key "nextDebriefOnPinata". Outside gameplay it only closes the timed-pinata
	/// screen.
	/// </summary>
	public void NoPinata(UIItem itm)
	{
		if (GameMaster.ingame) {
			UIControl.canControl = false;

			PuppetMaster.WaitToDo(()=>{
				UIControl.canControl = true;
			}, 15);

			HideMe(itm);
			UI.GetPage("pop_getPinata").Hide();
			UI.GetPage("pop_secondChance").Hide();
			PuppetMaster.WaitToDo(()=>
			{
				Debrief.inst.DecideNextDebriefScreen();
				
			}, 45, "nextDebriefOnPinata");
		}
		else {
			HideMe(itm);
			UI.GetPage("sc_timedPinatas").Hide();
		}
	}

	public void ContinueToAfterAd(UIItem itm)
	{
		afterAdCallback();
	}

	/// <summary>
	/// Advances the debrief when the pinata ends, and opens it without logging an ad reward.
	/// </summary>
	public void ShowAdIntro(UIItem itm = null)
	{
		inst.loto.finishPinataCallback = Debrief.inst.DecideNextDebriefScreen;
		ShowPinata2(forIntro: true);
	}

	/// <summary>
	/// Continues the pinata page after the ad; only the non-intro path reports the "ad_end"
	/// analytics event.
	/// </summary>
	public void ShowPinata2(UIItem itm = null, bool forIntro = false)
	{
		UI.GetPage("pop_secondChance").Hide();
		UI.Get<PinataPage>("pop_getPinata").continueAfterAd();

		if (!forIntro) {
			string nameOfEvent = "ad_end";

			Dictionary<string,object> parameters = new Dictionary<string, object>();

			parameters.Add("reward", "Pinata cards");
			parameters.Add("ad_type", "Rewarded Video");
			parameters.Add("context_of_offer", "Pinata offer");

			KongregateGameObject.AddEvent(nameOfEvent, parameters);
		}
	}

	public void OnShowCantBuy(UIItem itm)
	{
		UI.GetPage("sc_BuyWithMoney").Hide();
	}

	public void OnHideCantBuy(UIItem itm)
	{
	}
	public void buyFajita(UIItem itm)
	{

	}

	public void BuyChili(UIItem itm)
	{

	}


	public void BuyPaparazzi(UIItem itm)
	{

	}

	/// <summary>
	/// Takes the text after "Language" in the item name. Example: "btChangeLanguageFrench" gives
	/// "French", index 1. A name not in the table gives -1, which becomes 0 (English).
	/// </summary>
	public void ChangeLanguage(UIItem itm)
	{
		string name = itm.name;
		var toRemove = "Language";
		name = name.Substring(name.IndexOf(toRemove) + toRemove.Length);
		
		SaveObject.Get<Settings>().language = Array.IndexOf(languages, name);
		
		if (SaveObject.Get<Settings>().language < 0)
		{
			SaveObject.Get<Settings>().language = 0;
		}
		
		
		SetLanguage();
	}

	/// <summary>
	/// Requires the saved index to be within the languages array; StartLanguage and ChangeLanguage
	/// keep it there.
	/// </summary>
	void SetLanguage()
	{
		var lang = languages[SaveObject.Get<Settings>().language];
		
		LocalizationManager.CurrentLanguage = lang;
	}

	/// <summary>
	/// Consumes one blockNextDebrief, set by GetXPinatas. Otherwise it advances the debrief only
	/// during gameplay.
	/// </summary>
	public void DecideNextDebriefScreen(UIItem itm = null)
	{
		if (blockNextDebrief) {
			blockNextDebrief = false;
			return;
		}

		if (GameMaster.ingame) {
			Debrief.inst.DecideNextDebriefScreen();
		}
	}

	public void FinishGameClose(UIItem itm)
	{
		DecideNextDebriefScreen();
		
	}

	/// <summary>
	/// At the last chest level it only saves. Otherwise it blocks input. At level 0 it finishes
	/// immediately with no key animation; above that it grants the "buyButton" permission, removing
	/// it first so it is never listed twice, and spawns the key object 400 units nearer the camera.
	/// </summary>
	internal void SpawnKey(Vector3 pos)
	{
		if ((int)SaveObject.Get<Progress>().chestLevel >= ShopStats.keysForChest.Length - 1)
		{
			SaveObject.progressCloud = RealProgress();
			SaveObject.Save();
			return;
		}
		UIControl.canControl = false;
		if ((int)SaveObject.Get<Progress>().chestLevel == 0)
		{
			OnSpawnKeyFinished();
			return;
		}
		UIButton.specialPermissions.Remove("buyButton");
		UIButton.specialPermissions.Add("buyButton");
		Puppet.instantiate("KeyForChest", pos + new Vector3(0, 0, -400), null);
	}

	/// <summary>
	/// Withdraws the permission, refreshes key stats and restores input. If enough keys are held,
	/// the chest upgrades once; if it could still upgrade after that, the unlock popup invites the
	/// next one. Then it saves.
	/// </summary>
	public void OnSpawnKeyFinished()
	{
		UIButton.specialPermissions.Remove("buyButton");
		ShowChestKeyStats();
		UIControl.canControl = true;
		
		if (ChestCanBeUpgraded())
		{
			
			UpgradeChest2();
			RealTimeClock.instance.UpdateTimeInside();
		}

		if (ChestCanBeUpgraded())
		{
			UI.GetPage("pop_chestUnlockFirst").Show();
		}
		SaveObject.progressCloud = RealProgress();
		SaveObject.Save();
		
	}

	/// <summary>
	/// Shows keys gained within the current level against the keys that level needs, or "max" at
	/// the last level. The second label is updated only when it exists.
	/// </summary>
	private void ShowChestKeyStats()
	{
		
		if ((int)SaveObject.Get<Progress>().chestLevel < ShopStats.keysForChest.Length - 1)
		{
			UI.Get<tk2dTextMesh>("KeyText1").text = GetNumKeysToShow().ToString() + " / " + GetNumKeysTargetToShow().ToString();
			if ((bool)UI.Get("KeyText2", true)) {
				UI.Get<tk2dTextMesh>("KeyText2").text = GetNumKeysToShow().ToString() + " / " + GetNumKeysTargetToShow().ToString();
			}
		}
		else
		{
			UI.Get<tk2dTextMesh>("KeyText1").text = "max";
		}
		
	}

	/// <summary>
	/// keysForChest holds running key totals indexed by chest level. An upgrade is possible below
	/// the last index when numKeys reaches the total for level + 1. Example with totals {0, 1, 4,
	/// 10}: level 1 and 3 keys cannot upgrade, since 3 &lt; 4, and ShowChestKeyStats shows "2 / 3".
	/// </summary>
	public bool ChestCanBeUpgraded()
	{
		return (int)SaveObject.Get<Progress>().chestLevel < ShopStats.keysForChest.Length - 1 && !(SaveObject.Get<Progress>().numKeys < ShopStats.keysForChest[(int)SaveObject.Get<Progress>().chestLevel + 1]);
	}

	private int GetNumKeysToShow()
	{
		return SaveObject.Get<Progress>().numKeys - ShopStats.keysForChest[(int)SaveObject.Get<Progress>().chestLevel];
	}

	/// <summary>
	/// Keys between the current level's total and the next one; 0 at the last level.
	/// </summary>
	private int GetNumKeysTargetToShow()
	{
		if ((int)SaveObject.Get<Progress>().chestLevel >= ShopStats.keysForChest.Length - 1)
		{
			return 0;
		}
		return ShopStats.keysForChest[(int)SaveObject.Get<Progress>().chestLevel + 1] - ShopStats.keysForChest[(int)SaveObject.Get<Progress>().chestLevel];
	}


	/// <summary>
	/// Adds pinatas to the pending counts, using Mathf.Max so a negative stored count cannot
	/// swallow the grant. Example: stored -2 plus 1 gives 1, not -1. It blocks the next debrief
	/// advance and saves after 2 only when the current run has no special events. When ready and no
	/// pinata is showing, it opens the regular screen, or the super one if only supers were
	/// granted.
	/// </summary>
	public void GetXPinatas(int numPinatas, int numSuperPinatas)
	{
		inst.blockNextDebrief = true;
		SaveObject.Get<KongStats>().nP = Mathf.Max(numPinatas, (int)SaveObject.Get<KongStats>().nP + numPinatas);
		SaveObject.Get<KongStats>().nSP = Mathf.Max(numSuperPinatas, (int)SaveObject.Get<KongStats>().nSP + numSuperPinatas);
		if (GameMaster.playerStats == null || GameMaster.playerStats.specialEvents.Count == 0)
		{
			SaveObject.progressCloud = RealProgress();
			PuppetMaster.WaitToDo(SaveObject.Save, 2);
		}

		if (!Loto.pinataShown && ready) {
			if (numPinatas <= 0) {
				if (numSuperPinatas > 0)
					BeginPinataBought(true);
			}
			else
				BeginPinataBought(false);
		}

		Master.caller.Call("updateNewPurchase");
	}

	public void UpgradeChest(UIItem itm)
	{
		UpgradeChest2();
	}

	/// <summary>
	/// Raises the level and unlocks the mission named after the previous level; going from 1 to 2
	/// unlocks "ChestLvl1". The "updateUpgradeChest" event refreshes key stats through the listener
	/// FirstStart registers. Reaching level 2 shows a different popup from other levels.
	/// </summary>
	public void UpgradeChest2(UIItem itm = null)
	{
		SaveObject.Get<Progress>().chestLevel++;
		MissionMaster2.Unlock("ChestLvl"+((int)SaveObject.Get<Progress>().chestLevel-1));
		onUpgradeChest = false;
		Master.caller.Call("updateUpgradeChest");
		
		if ((int)SaveObject.Get<Progress>().chestLevel == 2)
			UI.GetPage("pop_pinataTimeUnlocked").Show();
		else
			UI.GetPage("pop_pinataUpgraded").Show();
	}

	internal static void EnterFlashSale()
	{
		FlashSale.DecideForADiscount();
	}

	static void DecideForADiscount()
	{
		
	}
	
	internal static void FinishSale()
	{
		FlashSale.FinishSale();
	}

	public void ShowMoneySection1(UIItem itm)
	{
		UI.GetPage("sc_BuyWithMoneySection1").Show();
	}
	
	public void ShowMoneySection2(UIItem itm)
	{
		UI.GetPage("sc_BuyWithMoneySection2").Show();
	}
	
	public void ShowMoneySection2Instant(UIItem itm)
	{
		UI.GetPage("sc_BuyWithMoneySection2").Show(true);
	}
	
	public void ShowBuyWithMoney(UIItem itm)
	{
		UI.GetPage("sc_BuyWithMoney").Show();
	}
	
	public void ShowMoneySection3(UIItem itm)
	{
		UI.GetPage("sc_BuyWithMoneySection3").Show();
	}

	/// <summary>
	/// Halves BGM, then in a transition ends any session into the shop and opens the buy-with-money
	/// page.
	/// </summary>
	public void GotoFlash(UIItem itm)
	{
		AudioController.SetCategoryVolume("BGM",.5f);
		TransitTo(()=>{
			GotoShopFromGameplayT();
			UI.GetPage("sc_BuyWithMoney").Show();
		});
	}


	public void ShowSettings(UIItem itm)
	{
		UI.GetPage("sc_settings").Show();
	}
	
	public void OnSFXSliderUpdated(UISlider slider)
	{
		SaveObject.Get<Settings>().SFXVol = slider.percent;
		AudioController.SetCategoryVolume("SFXMaster", SaveObject.Get<Settings>().SFXVol);
	}
	
	public void OnBGMSliderUpdated(UISlider slider)
	{
		SaveObject.Get<Settings>().BGMVol = slider.percent;
		AudioController.SetCategoryVolume("BGMMaster", SaveObject.Get<Settings>().BGMVol);
	}
	
	/// <summary>
	/// Loads the sliders from the save and selects the current language's button. If that button is
	/// missing, the language is reset from the system setting and the lookup is tried once more.
	/// The restore-purchases layout is adjusted each time.
	/// </summary>
	public void OnShowSettings(UIItem itm)
	{
		UI.Get<UISlider>("SFXSlider").percent = SaveObject.Get<Settings>().SFXVol;
		UI.Get<UISlider>("BGMSlider").percent = SaveObject.Get<Settings>().BGMVol;
		
		if (UI.Get<UIButton>("btChangeLanguage" + languages[SaveObject.Get<Settings>().language]) != null)
			UI.Get<UIButton>("btChangeLanguage" + languages[SaveObject.Get<Settings>().language]).Select();
		else
		{
			StartLanguage(true);
			if (UI.Get<UIButton>("btChangeLanguage" + languages[SaveObject.Get<Settings>().language]) != null)
				UI.Get<UIButton>("btChangeLanguage" + languages[SaveObject.Get<Settings>().language]).Select();
		}
		IsRestorePurchasesButtonRequired();
	}
	
	public void ResetGameMaybePopup(UIItem itm)
	{
		UI.GetPage("sc_reallyReset").Show();
	}
	
	public void CreditPopup(UIItem itm)
	{
		UI.GetPage("sc_credits").Show();
	}
	
	/// <summary>
	/// The pack handlers grant 10, 5 or 3 super pinatas, or one regular pinata, through
	/// GetXPinatas.
	/// </summary>
	public void pinataPack4(UIItem itm)
	{
		GetXPinatas(0, 10);
	}
	
	public void pinataPack3(UIItem itm)
	{
		GetXPinatas(0, 5);
	}
	
	public void pinataPack2(UIItem itm)
	{
		GetXPinatas(0, 3);
	}
	
	public void pinataPack1(UIItem itm)
	{
		GetXPinatas(1,0);
	}

	/// <summary>
	/// While true, card flips make no sound; ShowMySelectClip sets it for 25.
	/// </summary>
	public bool CardFlipPrevent;

	public void CardFlip(Component card)
	{
		CardFlip2(card,false);
	}

	/// <summary>
	/// Rotates the card's parent in two tweens, each lasting a random 0.1 to 0.15 s. The first goes
	/// to 90 or 270 degrees, where OnCardFlipTransition swaps the face; the second, delayed by the
	/// first's duration, finishes at 180 or 360. The parent's current y below 170 picks the first
	/// pair. The collider is off during the flip so it cannot be tapped again. The card also hops
	/// up 10 units, or 30 when isLarge, and back.
	/// </summary>
	public void CardFlip2(Component card, bool isLarge)
	{

		if (!CardFlipPrevent)
			AudioController.Play("BB3_SFX_Card_Flips");

		Collider2D col = card.GetComponent<Collider2D>();
		var rand = UnityEngine.Random.Range(.1f, .15f);
		var rand2 = UnityEngine.Random.Range(.1f, .15f);
		
		
		if (col) col.enabled = false;
		if (card.transform.parent.rotation.eulerAngles.y < 170)
		{
			card.transform.parent.DORotate(new Vector3(0, 90, 0), rand, RotateMode.FastBeyond360).SetEase(Ease.InQuad).OnComplete(()=>
			{
				OnCardFlipTransition(card, false);
			});
			
			
			card.transform.parent.DORotate(new Vector3(0, 180, 0), rand2, RotateMode.FastBeyond360).SetEase(Ease.OutQuad).SetDelay(rand).OnComplete(()=>
			{
				if (col) col.enabled = true;
			});
		}
		else
		{
			card.transform.parent.DORotate(new Vector3(0, 270, 0), rand, RotateMode.FastBeyond360).SetEase(Ease.InQuad).OnComplete(()=>
			{
				OnCardFlipTransition(card, true);
			});
			
			card.transform.parent.DORotate(new Vector3(0, 360, 0), rand2, RotateMode.FastBeyond360).SetEase(Ease.OutQuad).SetDelay(rand).OnComplete(()=>
			{
				if (col) col.enabled = true;
			});
		}
		
		card.transform.DOLocalMoveY(10 + (isLarge ? 20 : 0), rand).SetEase(Ease.OutQuad);
		card.transform.DOLocalMoveY(0, rand2).SetEase(Ease.InQuad).SetDelay(rand);
	}

	/// <summary>
	/// At the edge-on midpoint, negates the parent's x and z scale when flipping to 180. Since a
	/// 180-degree y rotation maps (x, y, z) to (-x, y, -z), the two cancel and the card does not
	/// render mirrored. At 360 the scale is positive again. It adds a random tilt of up to 2
	/// degrees and briefly activates an inactive card to send FlipTransition, restoring its state
	/// afterwards.
	/// </summary>
	void OnCardFlipTransition(Component card, bool straight)
	{
		Vector3 scale = card.transform.parent.localScale;
		scale.x = Mathf.Abs(scale.x);
		scale.z = Mathf.Abs(scale.z);

		if (!straight)
		{
			scale.x *= -1;
			scale.z *= -1;
		}

		Vector3 rotation = card.transform.rotation.eulerAngles;
		rotation.z = UnityEngine.Random.Range(-2f,2f);
		
		card.transform.rotation = Quaternion.Euler(rotation);
		card.transform.parent.localScale = scale;

		bool active = card.gameObject.activeSelf;
		if (!active) card.gameObject.SetActive(true);
		card.SendMessage("FlipTransition", SendMessageOptions.DontRequireReceiver);
		if (!active) card.gameObject.SetActive(false);
	}

	/// <summary>
	/// These section handlers store the shown section in a static field before broadcasting, so
	/// listeners can read currentSection or currentBuySection.
	/// </summary>
	public void OnShowShopSection(UIItem section) {
		currentSection = section.transform;
		Master.caller.Call("changedShopSection");
	}
	
	public void OnShowShopSectionImmediate(UIItem section) {
		currentSection = section.transform;
		Master.caller.Call("changedShopSectionImmediate");
	}
	
	public void OnShowShopBuySection(UIItem section) {
		currentBuySection = section.transform;
		Master.caller.Call("changedBuyWithMoneySection");
	}

	public void OnShowShopBuySectionImmediate(UIItem section) {
		currentBuySection = section.transform;
		Master.caller.Call("changedBuyWithMoneySectionImmediate");
	}

	public static Transform currentSection;
	public static Transform currentBuySection;

	/// <summary>
	/// Cycles the quality setting from 0 to 5, wrapping back to 0, and shows the new value on the
	/// item.
	/// </summary>
	public void ChangeQuality(UIItem itm)
	{
		SaveObject.Get<Settings>().quality ++;

		if (SaveObject.Get<Settings>().quality > 5)
			SaveObject.Get<Settings>().quality = 0;

		itm.GetComponentInChildren <tk2dTextMesh> ().text = SaveObject.Get<Settings>().quality.ToString ();
	}

	/// <summary>
	/// Highlights the item and mutes card-flip sounds for 25 under the key "cardFlipPrevent".
	/// </summary>
	public void ShowMySelectClip(UIItem itm)
	{
		itm.transform.FindChild("selected").GetComponent<Renderer>().enabled = true;

		CardFlipPrevent = true;

		PuppetMaster.WaitToDo (() => {
			CardFlipPrevent = false;
		}, 25, "cardFlipPrevent");

	}

	public void HideMySelectClip(UIItem itm)
	{
		itm.transform.FindChild("selected").GetComponent<Renderer>().enabled = false;
	}

	/// <summary>
	/// Total seconds = the remaining double-money time, floored at 0, plus each stored doubler ×
	/// cashDoublerTime × 60. Example: 90 s left, 2 doublers and cashDoublerTime 10 give 90 + 1200 =
	/// 1290. Zero shows "--:--". The three consumable counts are shown as they are.
	/// </summary>
	public static  void UpdateConsumableDisplay()
	{
		int sec = Mathf.Max(0, (int)(float)SaveObject.Get<Times>().doubleMoneyTimeLeft) + (int)((int)SaveObject.Get<Progress>().willDoubleMoney * CharacterStats.cashDoublerTime * 60);

		if (sec > 0)
			UI.Get<tk2dTextMesh> ("doubleMoneyText").text = UI.Timify(sec);
		else 
			UI.Get<tk2dTextMesh> ("doubleMoneyText").text = "--:--";

		UI.Get<tk2dTextMesh> ("tacoText").text = SaveObject.Get<Progress>().paparazziPepper.ToString ();
		UI.Get<tk2dTextMesh> ("bombText").text = SaveObject.Get<Progress>().chiliBomb.ToString ();
		UI.Get<tk2dTextMesh> ("rocketText").text = SaveObject.Get<Progress>().fuelFajita.ToString ();
	}


	/// <summary>
	/// The price starts as "??" and is replaced only when the store has a price for the product.
	/// The flash product is used while the current sale is the double chest.
	/// </summary>
	public void GetSecondChestFromChestPage(UIItem itm)
	{
		UI.GetPage("pop_buyChest").Show();
		var text = UI.Get<tk2dTextMesh>("textForChestBuy");
		text.text = "??";
		bool sale = SaveObject.Get<Progress>().currentSale == "t05_doublechest";
		
		if (sale)
		{
			if (KongregateGameObject.instance.prices.ContainsKey("t02_doublechest_flash"))
				text.text = KongregateGameObject.instance.prices["t02_doublechest_flash"].ToString();
		}
		else if (KongregateGameObject.instance.prices.ContainsKey("t05_doublechest"))
		{
			text.text = KongregateGameObject.instance.prices["t05_doublechest"].ToString();
		}
	}


	/// <summary>
	/// Buys the flash or regular double-chest product depending on the current sale, then closes
	/// the popup.
	/// </summary>
	public void BuySecondChest(UIItem itm)
	{

		bool sale = SaveObject.Get<Progress>().currentSale == "t05_doublechest";
		
		KongregateGameObject.instance.BuySomething(sale ? "t02_doublechest_flash" : "t05_doublechest");

		HideMe(itm);
	}

	public void ShowPinataTest(UIItem itm)
	{

		HideMe(itm);
		UI.GetPage("sc_pinata").Show();
	}

	public void GotoShopFromHub(UIItem itm)
	{
		UI.GetPage("sc_shop").Show();
	}

	/// <summary>
	/// Shows the shop instantly, deselects the two tabs and hides it again instantly, resetting the
	/// selection without visible animation.
	/// </summary>
	internal static void ResetSelectionInShop()
	{
		UI.GetPage("sc_shop").Show(true);
		UI.Get<UIButton>("tabMainchar").Select(false);
		UI.Get<UIButton>("launch").Select(false);
		UI.GetPage("sc_shop").Hide(true);

	}

	/// <summary>
	/// Adds 4 hours (14400 s) to Times.addedTime and refreshes.
	/// </summary>
	public void AddTime(UIItem itm)
	{
		SaveObject.Get<Times>().addedTime += 4 * 3600;
		SaveObject.Refresh();
	}

	/// <summary>
	/// Prepares the last boss display and shows the boss bar with its content at the page origin.
	/// </summary>
	internal void ShowLastBossLifebar()
	{
		UI.Get<DisplayItems>("opponents").ShowLastBoss();
		UI.GetPage("bossHealth").Show();
		UI.GetPage("bossHealth").transform.FindChild("content").localPosition = default(Vector3);
	}

	/// <summary>
	/// Labels the analytics by whether the current sale id contains "_pinatas", then buys that
	/// sale's flash product. The debrief advances when the pinata ends.
	/// </summary>
	public void BuyInFlashSale(UIItem itm)
	{
		loto.finishPinataCallback = () => DecideNextDebriefScreen();
		KongregateGameObject.instance.SetStoreAnalytics("flash_pop", SaveObject.Get<Progress>().currentSale.Contains("_pinatas") ? "pinata pack" : "permanent premium");
		KongregateGameObject.instance.BuySomething(BuyWithMoneyButton.buyWithMoneyItems [SaveObject.Get<Progress>().currentSale].myBuyFlash);
	}

	public void RestartGameDebrief(UIItem itm)
	{
		
	}

	public void FastForwardDebrief(UIItem itm)
	{
		Debrief.inst.FinishDebrief();
	}

	public void GotoShopFromGameplayInDebrief(UIItem itm)
	{
		if (Debrief.inst.InDebrief) {
			Debrief.inst.FinishDebrief();
		}
		else {
			GotoShopFromGameplay(itm);
		}
	}

	public void ShowHiScoresInDebrief(UIItem itm)
	{
		if (Debrief.inst.InDebrief) {
			Debrief.inst.FinishDebrief();
		}
		else {
			ShowHiScores(itm);
		}
	}

	/// <summary>
	/// When p is the product currently on sale and the sale was active, it announces the end, moves
	/// saleFinish into the past and closes the sale.
	/// </summary>
	internal void CheckFlashSale(string p)
	{
		if (SaveObject.Get<Progress>().currentSale == p && SaveObject.Get<Progress>().wasInSale) {
			Master.caller.Call("NoMoreSale");
			SaveObject.Get<Times>().saleFinish = -10;
			FlashSale.FinishSaleForReal();
		}
	}


	/// <summary>
	/// Shows the pinata entity page and plays its "show" clip, then reparents the item under its
	/// popup at unit scale and zero position.
	/// </summary>
	public void PutMeInPinataAnim(UIItem itm)
	{
		UI.GetPage("sc_pinataEntity").Show();
		UI.Get<MovieClip>("sc_pinataEntity").gotoAndPlay("show");
		itm.transform.parent = UI.GetPage("sc_pinataEntity").transform.FindChild("popuptest/popup");
		itm.transform.localScale = new Vector3(1,1,1);
		itm.transform.localPosition = new Vector3(0,0,0);
	}
	public void SpawnFlashSale(UIItem itm)
	{
		EnterFlashSale();
	}

	/// <summary>
	/// Places the hub at x = -2020 before showing it, so it enters from that side.
	/// </summary>
	public void GotoMainScreen(UIItem itm)
	{
		UI.GetPage("sc_hub").transform.localPosition = new Vector3(-2020,0,0);
		UI.GetPage("sc_hub").Show();
	}

	/// <summary>
	/// Picks new gummy colours, with color1 in 5 to 13 and color3 in 5 to 19 (the int Range maximum
	/// is exclusive), and re-rolls color2 until it differs from color1. It restarts after 60.
	/// </summary>
	public void FinishedGameRestart(UIItem itm)
	{
		HideMe(itm);
		SaveObject.Get<Progress>().riftGummyColor1 = UnityEngine.Random.Range(5,14);
		SaveObject.Get<Progress>().riftGummyColor3 = UnityEngine.Random.Range(5,20);
		do {
		SaveObject.Get<Progress>().riftGummyColor2 = UnityEngine.Random.Range(5,14);
		} while (SaveObject.Get<Progress>().riftGummyColor1 == SaveObject.Get<Progress>().riftGummyColor2);

		
		PuppetMaster.WaitToDo(()=>{
		RestartGame(itm);
		}, 60);
	}

	internal void ShowFocusLost()
	{
		UI.GetPage("FocusLost").Show();
	}

	internal void HideFocusLost()
	{
		UI.GetPage("FocusLost").Hide();
	}



	/// <summary>
	/// ShowClickMe disables UI input, and HideClickMe restores it after 3.
	/// </summary>
	public void ShowClickMe(UIItem itm)
	{
		UIControl.canControl = false;
	}

	public void HideClickMe(UIItem itm)
	{
		PuppetMaster.WaitToDo(()=>{
		UIControl.canControl = true;
		},3);
	}

	public void FullScreen(UIItem itm)
	{
		Screen.fullScreen = !Screen.fullScreen;
	}




	/// <summary>
	/// Activates the popup's grandparent clip and restarts it, then deactivates it and stops it
	/// again after 1 and 2. After 40 in the late phase it reactivates, plays, jumps 0.4 into the
	/// clip and shows the card glow.
	/// </summary>
	internal void ShowUnlockPopup()
	{
		UI.Get("pop_forDebrief").transform.parent.parent.gameObject.SetActive(true);

		MovieClip clp = UI.Get("pop_forDebrief").transform.parent.parent.GetComponent<MovieClip>();
		clp.clip.stop();
		clp.clip.play();
		clp.gameObject.SetActive(false);
		PuppetMaster.WaitToDo(()=>clp.clip.stop(),1);
		PuppetMaster.WaitToDo(()=>clp.clip.stop(),2);
		PuppetMaster.WaitToDo(()=>{
			clp.gameObject.SetActive(true);
			clp.Play();
			clp.clip.OnUpdate(.4f);
			UI.GetPage("card_glow").Show();
		},40,null,phase: UpdatePhase.Late);
	}

	/// <summary>
	/// Forwards the click to the parent launcher and disables the button for 120, so repeated taps
	/// are ignored.
	/// </summary>
	public void ClickParent(UIItem itm)
	{
		itm.GetComponentInParent<UIReactionShowLauncha>().OnClick();
		itm.GetComponent<UIButton>().available = false;
		PuppetMaster.WaitToDo(()=>itm.GetComponent<UIButton>().available = true,120);
	}

	/// <summary>
	/// Marks recipes checked and seen, refreshes counters and unlocked recipes, and re-runs the
	/// popup check so the next pointer or unlock appears.
	/// </summary>
	public void OnRecipesOpen(UIItem itm = null)
	{
		SaveObject.Get<Progress>().checkedRecipesForStuff = true;
		UpdateRecipeNumber();
		Master.caller.Call("UpdateRecipesUnlocked");
		SaveObject.Get<Progress>().recipesSeen = true;
		CheckForPopupsAndFingers();
	}

	/// <summary>
	/// Returns early when the main recipe label does not exist. Both counters show the piece count
	/// once the bag is reached or in new game plus, and "--" before. Each badge shows only when a
	/// listener reports something available and that section has not been checked yet.
	/// </summary>
	public void UpdateRecipeNumber()
	{
		if(UI.Get("numRecipesInMain", false)==null)
			return;
		
		if (SaveObject.Get<Progress>().reachedBag || SaveObject.Get<Progress>().ngp > 0)
		{
			UI.Get<tk2dTextMesh>("numRecipesInMain").text = UI.Get<tk2dTextMesh>("nbPieces").text = SaveObject.Get<Progress>().recipePieces.ToString();
		}
		else
		{
			UI.Get<tk2dTextMesh>("numRecipesInMain").text = UI.Get<tk2dTextMesh>("nbPieces").text = "--";
		}
		UI.Get("buyableRecipes").gameObject.SetActive(Master.caller.Echo("ArecipeIsAvailable") && !SaveObject.Get<Progress>().checkedRecipesForStuff);
		UI.Get("buyableGlitch").gameObject.SetActive(Master.caller.Echo("AglitchIsAvailable") && !SaveObject.Get<Progress>().checkedGlitchForStuff);
	}

	public void unlockRecipe(UIItem itm = null)
	{
		itm.GetComponentInParent<RecipeThumb>().UnlockMe();
	}

	/// <summary>
	/// Opens the page named "sc_" plus the parent thumbnail's recipe.
	/// </summary>
	public void openRecipe(UIItem itm = null)
	{
		UI.GetPage("sc_"+itm.GetComponentInParent<RecipeThumb>().myRecipe).Show();
	}

	public void ShowRecipes(UIItem itm)
	{
		UI.GetPage("sc_recipes").Show();
	}

	public void ShowRecipesLocked(UIItem itm)
	{
		UI.GetPage("pop_missingRecipeBook").Show();
	}

	public void ShowGlitchShopLocked(UIItem itm)
	{
		UI.GetPage("pop_glitchShopLocked").Show();
	}
	
	public void ShowNewGamePlusScreenLocked(UIItem itm)
	{
		UI.GetPage("pop_timeTravelLocked").Show();
	}
	
	
	/// <summary>
	/// The first time, the pushes-notification prompt is queued for when the pinata ends. It grants
	/// one pinata, closes the timed screen, clears pinataReady and updates the clock.
	/// </summary>
	public void GetSinglePinataFromTimed(UIItem itm)
	{
		if (!SaveObject.Get<Progress>().firstTimedPinata) {
			SaveObject.Get<Progress>().firstTimedPinata = true;
			loto.finishPinataCallback = ()=> UI.GetPage("pop_pushNotif").Show();
		}
		
		GetXPinatas(1, 0);
		UI.GetPage("sc_timedPinatas").Hide();
		SaveObject.Get<Times>().pinataReady = false;
		RealTimeClock.instance.UpdateTimeInside();
	}
	
	/// <summary>
	/// An ad success grants 3 pinatas and an unavailable ad grants 1, both clearing pinataReady; a
	/// failure goes to AdFailed. The first-time notification prompt is queued as in
	/// GetSinglePinataFromTimed.
	/// </summary>
	public void ThreePinatasAd(UIItem itm)
	{
		afterAdCallback0 = ()=> {
			UI.GetPage("sc_timedPinatas").Hide();
			GetXPinatas(3, 0);
			SaveObject.Get<Times>().pinataReady = false;
		};
		
		afterAdCallbackFailed0 = () => {
			UI.GetPage("sc_timedPinatas").Hide();
			AdFailed();
		};
		
		afterAdUnavailable = ()=>{
			UI.GetPage("sc_timedPinatas").Hide();
			GetXPinatas(1, 0);
			SaveObject.Get<Times>().pinataReady = false;
		};
		
		ShowAd(null);

		if (!SaveObject.Get<Progress>().firstTimedPinata) {
			SaveObject.Get<Progress>().firstTimedPinata = true;
			loto.finishPinataCallback = ()=> UI.GetPage("pop_pushNotif").Show();
		}

		RealTimeClock.instance.UpdateTimeInside();
	}
	
	public void ThreePinatasNoAd()
	{
		UI.GetPage("sc_timedPinatas").Hide();
		SaveObject.Get<Times>().pinataReady = false;
		GetXPinatas(3, 0);
		RealTimeClock.instance.UpdateTimeInside();
	}

	/// <summary>
	/// Every label starts at "??" and the static text is always hidden. The flash stripe shows only
	/// while the current sale is the candy cloner. In a sale the stripe holds the flash price, if
	/// the store has one, and the dynamic label holds the regular price. Outside a sale only the
	/// dynamic label gets the regular price. A missing price leaves "??".
	/// </summary>
	public void PopupBuyDoubleCandies(UIItem itm)
	{
		UI.GetPage("pop_buyCandies").Show();
		var text = UI.Get<tk2dTextMesh>("textForCloneBuy");
		var price = text.transform.parent.parent.FindChild("flashSaleStripe/GameObject/flashSaleRebatePrice").GetComponent<tk2dTextMesh>();
		var price2 = text.transform.parent.parent.FindChild("flashSaleStripe/GameObject/flashSaleRebatePriceDynamic").GetComponent<TextMesh>();
		var text2 = UI.Get("textDynamicForCloneBuy").GetComponent<TextMesh>();
		text.text = "??";
		text2.text = "??";
		bool sale = SaveObject.Get<Progress>().currentSale == "t10_candycloner";
		text.transform.parent.parent.FindChild("flashSaleStripe").gameObject.SetActive(sale);

		if (sale)
		{

			if (KongregateGameObject.instance.prices.ContainsKey("t05_candycloner_flash")) {
				price.text = KongregateGameObject.instance.prices["t05_candycloner_flash"].ToString();
				price2.text = KongregateGameObject.instance.prices["t05_candycloner_flash"].ToString();
				text.gameObject.SetActive(false);
				price.gameObject.SetActive(false);
			}
			else
			{
				text.gameObject.SetActive(false);
				price.gameObject.SetActive(false);
				text2.text = "??";
				price2.text = "??";
			}

			if (KongregateGameObject.instance.prices.ContainsKey("t10_candycloner"))
			{
				text.gameObject.SetActive(false);
				text2.text = KongregateGameObject.instance.prices["t10_candycloner"].ToString();
			} else
			{
				text.gameObject.SetActive(false);
				text2.text = "??";

			}
		}
		else if (KongregateGameObject.instance.prices.ContainsKey("t10_candycloner"))
		{
			text.gameObject.SetActive(false);
			text2.text = KongregateGameObject.instance.prices["t10_candycloner"].ToString();
		}
		else
		{
			text.gameObject.SetActive(false);
			text2.text = "??";

		}
	}

	/// <summary>
	/// Same price layout as PopupBuyDoubleCandies, for the super pinata products.
	/// </summary>
	public void PopupBuySuperPinata(UIItem itm)
	{
		UI.GetPage("pop_buySuper").Show();
		var text = UI.Get<tk2dTextMesh>("textForPinataBuy");
		var price = text.transform.parent.parent.FindChild("flashSaleStripe/GameObject/flashSaleRebatePrice").GetComponent<tk2dTextMesh>();
		var price2 = text.transform.parent.parent.FindChild("flashSaleStripe/GameObject/flashSaleRebatePriceDynamic").GetComponent<TextMesh>();
		var text2 = UI.Get("textDynamicForPinataBuy").GetComponent<TextMesh>();
		text.text = "??";
		text2.text = "??";
		bool sale = SaveObject.Get<Progress>().currentSale == "t12_superpinatas";

		text.transform.parent.parent.FindChild("flashSaleStripe").gameObject.SetActive(sale);
		
		if (sale)
		{

			if (KongregateGameObject.instance.prices.ContainsKey("t06_superpinatas_flash")) {
				price.text = KongregateGameObject.instance.prices["t06_superpinatas_flash"].ToString();
				price2.text = KongregateGameObject.instance.prices["t06_superpinatas_flash"].ToString();
				text.gameObject.SetActive(false);
				price.gameObject.SetActive(false);
			}
			else
			{
				text.gameObject.SetActive(false);
				price.gameObject.SetActive(false);
				text2.text = "??";
				price2.text = "??";
			}

			if (KongregateGameObject.instance.prices.ContainsKey("t12_superpinatas"))
			{
				text.gameObject.SetActive(false);
				text2.text = KongregateGameObject.instance.prices["t12_superpinatas"].ToString();
			}
			else
			{
				text.gameObject.SetActive(false);
				text2.text = "??";

			}
		}
		else if (KongregateGameObject.instance.prices.ContainsKey("t12_superpinatas"))
		{
			text.gameObject.SetActive(false);
			text2.text = KongregateGameObject.instance.prices["t12_superpinatas"].ToString();
		}
		else
		{
			text.gameObject.SetActive(false);
			text2.text = "??";

		}
	}

	/// <summary>
	/// True only when all four permanent purchase flags are set; boughtAll checks the same flags.
	/// </summary>
	public bool EverythingBought()
	{
		return (bool)SaveObject.Get<KongStats>().na && (bool)SaveObject.Get<KongStats>().bg && (bool)SaveObject.Get<KongStats>().dc && (bool)SaveObject.Get<KongStats>().sp;
	}

	public void BuySuperPinata(UIItem itm)
	{
		bool sale = SaveObject.Get<Progress>().currentSale == "t12_superpinatas";
		
		KongregateGameObject.instance.BuySomething(sale ? "t06_superpinatas_flash" : "t12_superpinatas");

		KongregateGameObject.instance.SetStoreAnalytics("timed pinata screen", "permanent premium");
		HideMe(itm);
	}

	/// <summary>
	/// Same price layout as PopupBuyDoubleCandies, for the bundle of everything.
	/// </summary>
	public void PopupBuyEverything(UIItem itm)
	{
		UI.GetPage("pop_buyEverything").Show();
		var text = UI.Get<tk2dTextMesh>("textEverythingBuy");
		var price = text.transform.parent.parent.FindChild("flashSaleStripe/GameObject/flashSaleRebatePrice").GetComponent<tk2dTextMesh>();
		var price2 = text.transform.parent.parent.FindChild("flashSaleStripe/GameObject/flashSaleRebatePriceDynamic").GetComponent<TextMesh>();
		var text2 = UI.Get("textDynamicForEverythingBuy").GetComponent<TextMesh>();
		text.text = "??";
		text2.text = "??";
		// && binds tighter than ||, so a holiday event shows the stripe even when everything is
		// owned; a regular sale needs something still unbought. BuyEverything checks only the
		// holiday and sale flags.
		bool sale = Master.isHolidayEvent || 
					Master.isSale && !boughtAll();
		
		text.transform.parent.parent.FindChild("flashSaleStripe").gameObject.SetActive(sale);
		
		if (sale)
		{
			
			if (KongregateGameObject.instance.prices.ContainsKey("t15_everything_discounted")) {
				price.text = KongregateGameObject.instance.prices["t15_everything_discounted"].ToString();
				price2.text = KongregateGameObject.instance.prices["t15_everything_discounted"].ToString();
				text.gameObject.SetActive(false);
				price.gameObject.SetActive(false);
			}
			else
			{
				text.gameObject.SetActive(false);
				price.gameObject.SetActive(false);
				text2.text = "??";
				price2.text = "??";
			}
			
			if (KongregateGameObject.instance.prices.ContainsKey("t30_everything"))
			{
				text.gameObject.SetActive(false);
				text2.text = KongregateGameObject.instance.prices["t30_everything"].ToString();
			} else
			{
				text.gameObject.SetActive(false);
				text2.text = "??";
				
			}
		}
		else if (KongregateGameObject.instance.prices.ContainsKey("t30_everything"))
		{
			text.gameObject.SetActive(false);
			text2.text = KongregateGameObject.instance.prices["t30_everything"].ToString();
		}
		else
		{
			text.gameObject.SetActive(false);
			text2.text = "??";
			
		}
	}
	
	public void BuyEverything(UIItem itm)
	{
		bool sale = Master.isHolidayEvent || Master.isSale;
		
		KongregateGameObject.instance.BuySomething(sale ? "t15_everything_discounted" : "t30_everything");

		KongregateGameObject.instance.SetStoreAnalytics("premium shop", "permanent premium");
		HideMe(itm);
	}

	public void ButtonReaction(UIItem itm)
	{
		AudioController.Play("click");
	}

	/// <summary>
	/// Plays the click and pops the item from 1.4 scale back to 1 over 0.33 s with an overshoot
	/// ease.
	/// </summary>
	public void ButtonReaction2(Transform itm)
	{
		AudioController.Play("click");
		itm.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
		itm.transform.DOScale(1, 0.33f).SetEase(Ease.OutBack);
	}

	/// <summary>
	/// The rating-flow handlers block input for 15 under the key "RatingFlowDisabledControls"
	/// before showing the next rating page.
	/// </summary>
	public void GoRatePop(UIItem itm)
	{
		UIControl.canControl = false;
		PuppetMaster.WaitToDo(()=>{
			UIControl.canControl = true;
		}, 15, "RatingFlowDisabledControls");
		UI.GetPage("sc_rateGamePop").Show();
	}

	public void GoFeedbackPop(UIItem itm)
	{
		UIControl.canControl = false;
		PuppetMaster.WaitToDo(()=>{
			UIControl.canControl = true;
		}, 15, "RatingFlowDisabledControls");
		UI.GetPage("sc_feedbackGamePop").Show();
	}

	/// <summary>
	/// Shows the sad ending, hides the rating and feedback pages after 18, then hides the outer
	/// rating popup 6 later. HideRatingFlow2 does the same for the "2" pages.
	/// </summary>
	public void HideRatingFlow(UIItem itm)
	{
		UIControl.canControl = false;
		PuppetMaster.WaitToDo(()=>{
			UIControl.canControl = true;
		}, 15, "RatingFlowDisabledControls");
		UI.GetPage("sc_sadRatingFlowEnd").Show();
		PuppetMaster.WaitToDo(()=>{
			UI.GetPage("sc_rateGamePop").Hide();
			UI.GetPage("sc_feedbackGamePop").Hide();
			UI.GetPage("sc_sadRatingFlowEnd").Hide();
			PuppetMaster.WaitToDo(()=>{
				UI.GetPage("pop_rateMe").Hide();
			}, 6, "RatingFlowInside");
		}, 18, "RatingFlowWTD");
	}

	public void startRatingFlowTest(UIItem itm)
	{
		UI.GetPage("pop_rateMe").Show();
	}


	public void GoRatePop2(UIItem itm)
	{
		UIControl.canControl = false;
		PuppetMaster.WaitToDo(()=>{
			UIControl.canControl = true;
		}, 15, "RatingFlowDisabledControls");
		UI.GetPage("sc_rateGamePop2").Show();
	}
	
	public void GoFeedbackPop2(UIItem itm)
	{
		UIControl.canControl = false;
		PuppetMaster.WaitToDo(()=>{
			UIControl.canControl = true;
		}, 15, "RatingFlowDisabledControls");
		UI.GetPage("sc_feedbackGamePop2").Show();
	}
	
	public void HideRatingFlow2(UIItem itm)
	{
		UIControl.canControl = false;
		PuppetMaster.WaitToDo(()=>{
			UIControl.canControl = true;
		}, 15, "RatingFlowDisabledControls");
		UI.GetPage("sc_sadRatingFlowEnd").Show();
		PuppetMaster.WaitToDo(()=>{
			UI.GetPage("sc_rateGamePop2").Hide();
			UI.GetPage("sc_feedbackGamePop2").Hide();
			UI.GetPage("sc_sadRatingFlowEnd").Hide();
			PuppetMaster.WaitToDo(()=>{
				UI.GetPage("pop_rateMe2").Hide();
			}, 6, "RatingFlowInside");
		}, 18, "RatingFlowWTD");
	}
	
	public void startRatingFlowTest2(UIItem itm)
	{
		UI.GetPage("pop_rateMe2").Show();
	}

	/// <summary>
	/// Opens the store page for this app's bundle identifier and shows the thanks page after 5.
	/// </summary>
	public void GoRateOnline(UIItem itm)
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id="+Application.bundleIdentifier);
		
		PuppetMaster.WaitToDo(()=>{
			UI.GetPage("sc_thanksRatingFlowEnd").Show();
		}, 5, "RatingFlowWTD");
	}

	/// <summary>
	/// Closes whichever rating popup is open along with its pages, the outer popup 6 after the
	/// rest.
	/// </summary>
	public void GoRateOnlineAfterThanks(UIItem itm)
	{
		if (UI.GetPage("pop_rateMe").isShown) {
			UI.GetPage("sc_rateGamePop").Hide();
			UI.GetPage("sc_feedbackGamePop").Hide();
			UI.GetPage("sc_thanksRatingFlowEnd").Hide();
			PuppetMaster.WaitToDo(()=>{
				UI.GetPage("pop_rateMe").Hide();
			}, 6, "RatingFlowWTD");
		}
		else if (UI.GetPage("pop_rateMe2").isShown) {
			UI.GetPage("sc_rateGamePop2").Hide();
			UI.GetPage("sc_feedbackGamePop2").Hide();
			UI.GetPage("sc_thanksRatingFlowEnd").Hide();
			PuppetMaster.WaitToDo(()=>{
				UI.GetPage("pop_rateMe2").Hide();
			}, 6, "RatingFlowWTD");
		}
	}



	/// <summary>
	/// The button's "shader" overlay is shown while notifications are off and hidden while they are
	/// on. The button is skipped when it does not exist.
	/// </summary>
	public void SetPushNotificationsOnStart()
	{
		if (SaveObject.Get<Settings>().pushNotifications)
		{
			if (UI.Get("bt_pushNoti", false) != null)
				UI.Get<UIButton>("bt_pushNoti").transform.FindChild("shader").GetComponent<Renderer>().enabled = false;
			
		}
		else
		{
			if (UI.Get("bt_pushNoti", false) != null)
				UI.Get<UIButton>("bt_pushNoti").transform.FindChild("shader").GetComponent<Renderer>().enabled = true;
		}

	}

	public void TooglePushNotifications(UIItem itm)
	{
		if (SaveObject.Get<Settings>().pushNotifications) {
			NoPushNotif(itm);
		} else {
			YesPushNotif(itm);
		}
	}

	/// <summary>
	/// Only runs with notifications enabled and at chest level 2 or more. The delay until the
	/// pinatas refill is lastPinataTick + hoursToFillPinatas × 3600 - now. Example: tick 1000, 4
	/// hours and now 5000 give 10400 s. The notification is scheduled after 120 under its key.
	/// </summary>
	public void SendPushNotification()
	{
		if (!SaveObject.Get<Settings>().pushNotifications) return;


		double time = (float)SaveObject.Get<Times>().lastPinataTick + RealTimeClock.hoursToFillPinatas* 60 * 60 - SaveObject.Get<Times>().now;


		if ((int)SaveObject.Get<Progress>().chestLevel >= 2)
		{
			PuppetMaster.WaitToDo(()=>{
			NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(time), "Burrito Bison Launcha Libre", LocalizationManager.GetTermTranslation("push notif android desc"), new Color(0.75f, 0.75f, 0.75f), NotificationIcon.BBLL);
			},120,"YesnotificationPinata");
		}
	}



	public void TestLocalNotifications(UIItem itm)
	{
		NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(3), "Burrito Bison Launcha Libre", LocalizationManager.GetTermTranslation("push notif android desc"), new Color(0.75f, 0.75f, 0.75f), NotificationIcon.BBLL);
	}



	/// <summary>
	/// Hides the restore-purchases button, moves Restart to the Credits column and, when a
	/// notification button exists, moves it to the Support column on Restart's row. Without that
	/// button, push aliases restart and is not moved twice.
	/// </summary>
	public void IsRestorePurchasesButtonRequired()
	{
		Transform restart = UI.Get<UIButton>("bt_Restart").transform;
		Transform push =restart;
		if (UI.Get<UIButton>("bt_pushNoti", false) != null)
			push = UI.Get<UIButton>("bt_pushNoti").transform;
		Transform credits = UI.Get<UIButton>("bt_credits").transform;
		Transform purchase = UI.Get<UIButton>("bt_restorePurchases").transform;
		Transform support = UI.Get<UIButton>("bt_support").transform;


		
		purchase.gameObject.SetActive(false);
		restart.localPosition = new Vector3(credits.localPosition.x, restart.localPosition.y, restart.localPosition.z);
		if (push != restart)
			push.localPosition = new Vector3(support.localPosition.x, restart.localPosition.y, restart.localPosition.z);
	}
	
	public void RestorePurchases(UIItem itm)
	{
		KongregateGameObject.instance.RestorePurchases();
	}
	
	public void SupportEmailUs(UIItem itm)
	{
		string email = "support@studio.example";

		Application.OpenURL("mailto:" + email);
	}	

	string EscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}


	public void YesPushNotif0(UIItem itm)
	{
		HideMe(itm);
		YesPushNotif(itm);
	}

	public void NoPushNotif0(UIItem itm)
	{
		HideMe(itm);
		NoPushNotif(itm);
	}

	/// <summary>
	/// Cancels every scheduled notification before enabling and scheduling a fresh one, so none are
	/// duplicated.
	/// </summary>
	public void YesPushNotif(UIItem itm)
	{
		NotificationManager.CancelAll();
		SaveObject.Get<Settings>().pushNotifications = true;
		UI.Get<UIButton>("bt_pushNoti").transform.FindChild("shader").GetComponent<Renderer>().enabled = false;
		SendPushNotification();
	}
	
	/// <summary>
	/// The overlay changes at once, but the setting is cleared and the notifications cancelled only
	/// after 50 under the key "NoPushNotif".
	/// </summary>
	public void NoPushNotif(UIItem itm)
	{
		UI.Get<UIButton>("bt_pushNoti").transform.FindChild("shader").GetComponent<Renderer>().enabled = true;
		PuppetMaster.WaitToDo(()=>{

		SaveObject.Get<Settings>().pushNotifications = false;
		Debug.Log("Disabling Push Notifications...");
		NotificationManager.CancelAll();
		},50,"NoPushNotif");
	}

	/// <summary>
	/// Shows achievements directly when already signed in. Otherwise it signs in first. On success
	/// it clears notRegistered, uploads the save and loads achievements, setting
	/// previouslyBuffedOut when either listed id is found, then submits all achievements. On
	/// failure it marks the player unregistered.
	/// </summary>
	public void OpenGameServices(UIItem itm)
	{
		if (Social.localUser.authenticated) {
			Social.ShowAchievementsUI();
		}
		else {
			Social.localUser.Authenticate((bool x) => {
				if (x) {
					Social.ShowAchievementsUI();
					SaveObject.Get<Settings>().notRegistered = false;

					GooglePlayCloudSave.Instance.SaveToCloud(SaveObject.saveName,false);

					Social.LoadAchievements (achievements => {
						var num = achievements.Length;
						while (num-->0) {
							if (achievements[num].id == "12_BuffedOut" || achievements[num].id == "YOUR_ACHIEVEMENT_ID_12") {
								SaveObject.Get<Progress>().previouslyBuffedOut = true;
							}
						}
						MissionMaster2.SubmitAllAchievements();
					});
				}
				else {
					SaveObject.Get<Settings>().notRegistered = true;
				}
			});
		}
	}

	internal static bool TransitionNoShown() {
		return !UI.GetPage("Transition").isShown;
	}

	/// <summary>
	/// Preloads two shop pages and sets up the mission page. It then plays a chain of star
	/// animations: candy stars, then rift stars (MissionScreen2), then mission stars
	/// (MissionScreen3), then MissionScreen4. A stage with no stars goes straight to the next. The
	/// double-candy offer is hidden.
	/// </summary>
	public void VerifyIfMissionsCompleted(UIItem itm)
	{
		UI.PreloadPage("sc_BuyWithMoney");
		UI.PreloadPage("sc_shop");
		NotificationStar[] allStars = GameMaster.caller.Echo<NotificationStar>("callCandy");
		SetupMissionDebriefPage();
		if (allStars.Length == 0)
		{
			MissionScreen2();
		}
		else
		{
			PuppetMaster.WaitToDo(()=>{
				PopNextStar(allStars, allStars.Length, delegate{
					MissionScreen2();
				});
			},30);
		}
		if (UI.Get("buyDoubleCandiesInMissions", false))
			UI.Get("buyDoubleCandiesInMissions").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Counts p down before indexing, so stars fly from the end of the array to index 0. Each
	/// arrival adds one dust and launches the next. The last waits 25 before finishAction. The
	/// array must not be empty. Example: 3 stars fly in the order 2, 1, 0.
	/// </summary>
	void PopNextStar(NotificationStar[] allStars, int p, Action finishAction)
	{
		p--;
		NotificationStar notif = allStars[p];
		AudioController.Play("BB3_SFX_Cash_Bag");
		if (p != 0)
		{
			notif.gotoTarget(delegate
			                 {
				AudioController.Play("Toto_CoinGet_2");
				AddDustInMissionPage();
				PopNextStar(allStars, p, finishAction);
			}, UI.Get("candyIconInMissions").transform.position + new Vector3(0, 0, -10));
		}
		else
		{
			notif.gotoTarget(delegate
			                 {
				AudioController.Play("Toto_CoinGet_2");
				AddDustInMissionPage();
				PuppetMaster.WaitToDo(finishAction, 25);
			}, UI.Get("candyIconInMissions").transform.position + new Vector3(0, 0, -10));
		}
	}

	/// <summary>
	/// Collects rift stars from "callRiftAdd" listeners and, after 30, flies them before
	/// MissionScreen3.
	/// </summary>
	void MissionScreen2()
	{
		NotificationStar[] allStars = GameMaster.caller.Echo<NotificationStar>("callRiftAdd");
		if (allStars.Length == 0)
		{
			MissionScreen3();
			return;
		}
		PuppetMaster.WaitToDo(()=>{
			PopNextRift(allStars, allStars.Length, delegate{
				MissionScreen3();
			});
		}, 30);
	}

	/// <summary>
	/// Collects mission stars from "callRiftStar" listeners and, after 30, flies them before
	/// MissionScreen4.
	/// </summary>
	void MissionScreen3()
	{
		NotificationStar[] allStars = GameMaster.caller.Echo<NotificationStar>("callRiftStar");
		if (allStars.Length == 0)
		{
			MissionScreen4();
			return;
		}
		PuppetMaster.WaitToDo(()=>{
			PopNextMission(allStars, allStars.Length, delegate{
			MissionScreen4();
			});
		}, 30);
	}
	
	/// <summary>
	/// Same countdown as PopNextStar, with each arrival adding one rift and the last waiting 40.
	/// </summary>
	void PopNextRift(NotificationStar[] allStars, int p, Action finishAction)
	{
		p--;
		NotificationStar notif = allStars[p];
		AudioController.Play("BB3_SFX_Cash_Bag");
		if (p != 0)
		{
			notif.gotoTarget(delegate{AddRiftInMissionPage(); PopNextRift(allStars, p, finishAction);}, UI.Get("vortexIconMission").transform.position + new Vector3(0, 0, -10));
		}
		else
		{
			notif.gotoTarget(delegate{
				AddRiftInMissionPage();
				PuppetMaster.WaitToDo(finishAction,40);
			}, UI.Get("vortexIconMission").transform.position + new Vector3(0, 0, -10));
		}
	}

	/// <summary>
	/// Checks completed missions after 60 when one was accomplished, or after 1 otherwise, and
	/// shows completed missions after 30.
	/// </summary>
	void MissionScreen4()
	{
		PuppetMaster.WaitToDo(()=>{
			UI.Get<MissionPageForDebrief>("sc_missionsInDebrief").VerifyIfMissionsCompleted();
		}, MissionPicker2.hasMissionAccomplished ? 60 : 1);
		PuppetMaster.WaitToDo(()=>{
			Master.caller.Call("ShowCompletedMissions");
		},30);
	}
	
	/// <summary>
	/// Each star also schedules the page's CanContinue0 after 200 under the key
	/// "canContinueShotgun". While missions remain, stars fly to the queue text and add 3 allowed
	/// missions each. Otherwise they fly to the no-more-missions banner and the next star follows
	/// after 5. On the final star, the no-mission branch does not call finishAction.
	/// </summary>
	void PopNextMission(NotificationStar[] allStars, int p, Action finishAction)
	{
		p--;
		NotificationStar notif = allStars[p];
		AudioController.Play("BB3_SFX_Cash_Bag");
		PuppetMaster.WaitToDo(UI.Get<MissionPageForDebrief>("sc_missionsInDebrief").CanContinue0, 200, "canContinueShotgun");
		if (p != 0)
		{
			if (MissionPicker2.hasMission)
			{
				notif.gotoTarget(delegate{AudioController.Play("Toto_env_targetimpact_000"); ShowMissionsInQueue(); PopNextMission(allStars, p, finishAction);}, UI.Get("descriptionForMissionQueue").transform.position + new Vector3(0, 0, -10));
			}
			else
			{
				notif.gotoTarget(delegate{  AudioController.Play("Toto_env_targetimpact_000"); ShowMissionsInQueue2();
					PuppetMaster.WaitToDo(()=>{
						PopNextMission(allStars, p, finishAction);
					},5);
				}, UI.Get("NoMoreMissions").transform.position + new Vector3(0, 0, -10));
			}
		}
		else
		{
			UI.Get<MissionPageForDebrief>("sc_missionsInDebrief").somethingMoved = true;
			if (MissionPicker2.hasMission)
			{
				notif.gotoTarget(delegate{AudioController.Play("Toto_env_targetimpact_000"); ShowMissionsInQueue(); PuppetMaster.WaitToDo(finishAction, 40);}, UI.Get("descriptionForMissionQueue").transform.position + new Vector3(0, 0, -10));
			}
			else
			{
				notif.gotoTarget(delegate{AudioController.Play("Toto_env_targetimpact_000"); ShowMissionsInQueue2();}, UI.Get("NoMoreMissions").transform.position + new Vector3(0, 0, -10));
			}
		}
	}

	public bool willUpdateMissions;
	public bool missionsShown;
	public bool needTuto;

	/// <summary>
	/// Each mission star adds 3 allowed missions, refreshes the queue display with the star flash,
	/// and sets willUpdateMissions.
	/// </summary>
	void ShowMissionsInQueue()
	{
		SaveObject.Get<MissionSave>().numMissionsAllowed += 3;
		UpdateMissionQueueShown(false, true);
		willUpdateMissions = true;
	}
	
	/// <summary>
	/// Adds 3 allowed missions, re-checks completed missions after 3 and hides the no-more-missions
	/// banner.
	/// </summary>
	void ShowMissionsInQueue2()
	{
		SaveObject.Get<MissionSave>().numMissionsAllowed += 3;
		PuppetMaster.WaitToDo(()=>{
			UI.Get<MissionPageForDebrief>("sc_missionsInDebrief").VerifyIfMissionsCompleted();
		}, 3);

		UI.GetPage("NoMoreMissions").Hide();
	}

	/// <summary>
	/// Color.clear means "not captured yet". On the first star the original sprite and text colours
	/// are stored, and each later flash tweens back to them.
	/// </summary>
	Color colnextmissions = Color.clear;
	Color colnextmissions2 = Color.clear;
	
	/// <summary>
	/// Returns when the mission page is inactive. Queued missions are allowed minus picked: 9 and 7
	/// give "+2" with the plural text, while fewer than 2, including 0 or negatives, uses the
	/// singular text. Once the final achievement is accomplished, at least 104 missions are picked
	/// and none remain, the all-clear page appears once and the queue indicators are hidden after
	/// 1.
	/// </summary>
	public void UpdateMissionQueueShown(bool instant, bool onStar = false)
	{
		if (!UI.Get<MissionPageForDebrief>("sc_missionsInDebrief").gameObject.activeInHierarchy)
		{
			return;
		}
		int num = SaveObject.Get<MissionSave>().numMissionsAllowed - SaveObject.Get<MissionSave>().numMissionsPicked;
		if (num > 0)
		{
			UI.GetPage("nextmissions").Show(instant);
		}
		else
		{
			UI.GetPage("nextmissions").Hide(instant);
		}
		if (onStar)
		{
			PuppetMaster.WaitToDo(UI.Get<MissionPageForDebrief>("sc_missionsInDebrief").CanContinue0, 200, "canContinueShotgun");
			if (colnextmissions == Color.clear)
			{
				colnextmissions = UI.Get("nextmissions").GetComponentInChildren<tk2dSlicedSprite>().color;
				colnextmissions2 = UI.Get("nextmissions").GetComponentInChildren<tk2dTextMesh>().color;
			}
			UI.Get("nextmissions").GetComponentInChildren<tk2dSlicedSprite>().color = Color.white;
			// Each star flashes the queue badge white and tweens it back to the stored colour,
			// with the text popping from 2× scale.
			UI.Get("nextmissions").GetComponentInChildren<tk2dSlicedSprite>().DOSpriteColor(colnextmissions, 0.1f).SetEase(Ease.InSine);
			UI.Get("nextmissions").GetComponentInChildren<tk2dTextMesh>().color = Color.white;
			UI.Get("nextmissions").GetComponentInChildren<tk2dTextMesh>().transform.localScale = new Vector3(2f, 2f, 1f);
			UI.Get("nextmissions").GetComponentInChildren<tk2dTextMesh>().transform.DOScale(1, 0.2f).SetEase(Ease.OutQuad);
			UI.Get("nextmissions").GetComponentInChildren<tk2dTextMesh>().DOSpriteColor(colnextmissions2, 0.4f).SetEase(Ease.InSine);
		}
		if (num < 2)
		{
			UI.Get<tk2dTextMesh>("descriptionForMissionQueue").text = "+" + num + " " + LocalizationManager.GetTermTranslation("missions queued desc");
		}
		else
		{
			UI.Get<tk2dTextMesh>("descriptionForMissionQueue").text = "+" + num + " " + LocalizationManager.GetTermTranslation("missions queued plural desc");
		}
		if (MissionPicker2.hasMission)
		{
			UI.GetPage("NoMoreMissions").Hide(instant);
		}
		else
		{
			UI.GetPage("NoMoreMissions").Show(instant);
		}
		if (MissionMaster2.Get("achiev_15_title").state == Mission2State.accomplished && SaveObject.Get<MissionSave>().numMissionsPicked >= 104 && !MissionPicker2.hasMission)
		{
			if (!UI.GetPage("allMissionsClear").isShown)
			{
				UI.GetPage("allMissionsClear").Show(instant);
				if (!instant)
				{
					// Input stays disabled here for the animated all-clear, and the page starts
					// black.
					UIControl.canControl = false;
					AudioController.Play("PercussionStinger_1");
					UI.GetPage("allMissionsClear").GetComponent<tk2dSprite>().color = new Color(0f, 0f, 0f, 1f);
				}
				else
				{
					UI.GetPage("allMissionsClear").GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
				}
			}
			PuppetMaster.WaitToDo(delegate
			{
				UI.GetPage("nextmissions").Hide(instant: true);
				UI.GetPage("NoMoreMissions").Hide(instant: true);
			}, 1);
		}
	}
	
	/// <summary>
	/// Both gauges use the raw candy count, not doubled by dc, plus the assigned candies and
	/// current dust. They update only when the missions gauge exists.
	/// </summary>
	void SetupMissionDebriefPage()
	{
		if (UI.Get<CandyBar> ("CandyBarInMissions", false)) {
			UI.Get<CandyBar>("CandyBarInMissions").UpdateGauge(GetAmountOfCandiesRaw(), amountOfAssignedCandies, (long) SaveObject.Get<Progress>().candyDust, true);
			UI.Get<CandyBar>("CandyBarInPause").UpdateGauge(GetAmountOfCandiesRaw(), amountOfAssignedCandies, (long) SaveObject.Get<Progress>().candyDust, true);
		}
		UpdateAllDustsectionInMission();
		UpdateMissionQueueShown(true);
	}
	
	/// <summary>
	/// Shows this run's dust, the current multiplier and their product on the mission and pause
	/// pages. Example: 7 dust and multiplier 3 show 21.
	/// </summary>
	public void UpdateAllDustsectionInMission()
	{
		if (UI.Get<CandyBar> ("CandyBarInMissions", false)) {
			UI.Get<tk2dTextMesh>("candyBaseInMission").text = UI.spacify(SaveObject.Get<Progress>().candyDustThisGame);
			UI.Get<tk2dTextMesh>("candyMultiplierInMission").text = UI.spacify((int)CharacterStats.currentTokenMultiplier);
			UI.Get<tk2dTextMesh>("candyProductInMission").text = UI.spacify(SaveObject.Get<Progress>().candyDustThisGame * (int)CharacterStats.currentTokenMultiplier);

			UI.Get<tk2dTextMesh>("candyBaseInPause").text = UI.spacify(SaveObject.Get<Progress>().candyDustThisGame);
			UI.Get<tk2dTextMesh>("candyMultiplierInPause").text = UI.spacify((int)CharacterStats.currentTokenMultiplier);
			UI.Get<tk2dTextMesh>("candyProductInPause").text = UI.spacify(SaveObject.Get<Progress>().candyDustThisGame * (int)CharacterStats.currentTokenMultiplier);
		}
	}

	public void ClickContinueMissionDebrief(UIItem itm)
	{
		PuppetMaster.WaitToDo(()=>{
			UI.Get<MissionPageForDebrief>("sc_missionsInDebrief").Continue();
		}, 1);
	}



	
	/// <summary>
	/// With more than 4 cards they go in two rows 380 apart: numbers above half go to the lower row
	/// (y - 200) renumbered from 1, the rest to the upper row (y + 220), and total is halved.
	/// Otherwise one row 450 apart. Each row is centred on the camera. Example: 6 cards and number
	/// 5 give lower row, number 2, total 3, initialX = cx - 380, so x = cx.
	/// </summary>
	public void OpenCard(Vector3 startPos, int number,int total)
	{
		PinataCard card = Puppet.instantiate("ui/bonusTicket").GetComponent<PinataCard>();
		card.transform.position = startPos;
		
		Vector3 finalCenter = UI.camera.transform.position;
		float dist = total > 4 ? 380 : 450;

		if (total > 4) {
			if (number > total * 0.5f) {
				number -= total / 2;
				finalCenter.y -= 200;
			}
			else {
				finalCenter.y += 220;
			}

			total /= 2;
		}

		float initialX = finalCenter.x - (total - 1) * dist * 0.5f;
		Vector3 targetPos = new Vector3(initialX + dist*(number-1), finalCenter.y, finalCenter.z + 200);
		
		loto.ShowPrizeModular(card, targetPos);
	}


	private void UpdateNextGameStats() 
	{
	}


	public static float moneyMultWithNewGame {
		get {
			return CharacterStats.cashMultiplier((int)SaveObject.Get<Progress>().cashMultFromNewGameLevel);
		}
	}

	/// <summary>
	/// Pending increases from the new-game-plus shop, added on top of the saved levels by the
	/// properties below and cleared by ResetAllNewGameStats.
	/// </summary>
	public int addedOverclock, addedMoneyMult, addedMoneyStart, addedTokenMult;
	public int spentTokens;
	public int addedTokens;
	
	/// <summary>
	/// Candies still spendable: saved candiesTotal plus addedTokens, minus spentTokens.
	/// </summary>
	public int currentTokens
	{
		get {
			return currentTokensTotal - spentTokens;
		}
	}
	
	public int currentTokensTotal
	{
		get {
			return (int)SaveObject.Get<Progress>().candiesTotal + addedTokens;
		}
	}
	
	public int newGameGoldStartLevel
	{
		get {
			return (int)SaveObject.Get<Progress>().startingCashLevel + addedMoneyStart;
		}
	}
	
	public int newGameGoldMultiplierLevel
	{
		get {
			return (int)SaveObject.Get<Progress>().cashMultFromNewGameLevel + addedMoneyMult;
		}
	}
	
	public int newGameOverclockLevel
	{
		get {
			return (int)SaveObject.Get<Progress>().overclockLevel + addedOverclock;
		}
	}
	
	public int newGameMaxMultiplierLevel
	{
		get {
			return (int)SaveObject.Get<Progress>().tokenMultiplierLevel + addedTokenMult;
		}
	}
	
	
	public void OnNewGameScreenShown(UIItem itm)
	{
		TransferTokens();
		ResetAllNewGameStats();
		UpdateNextGameStats();
	}
	
	void TransferTokens()
	{
		
	}
	
	
	void ResetAllNewGameStats()
	{
		addedOverclock = addedMoneyMult = addedMoneyStart = addedTokenMult = spentTokens = 0;
	}
	

	public void RaiseMoneyMult(UIItem itm)
	{
		
	}
	
	
	public void RaiseMaxOverclock(UIItem itm)
	{
		
	}
	
	
	public void RaiseMaxMultiplier(UIItem itm)
	{
		
	}
	
	
	public void StartingMoney(UIItem itm)
	{
		
	}
	
	
	
	public void NewGamePlusActivate(UIItem itm)
	{
		NewGamePlusShop.inst.OnPressNewGameButton(itm);
	}

	public bool enoughForNextCandy(float number)
	{
		return number >= ShopStats.dustNeeded;
	}

	/// <summary>
	/// The run counter gets the raw amount, but the dust pool gets amount × currentTokenMultiplier.
	/// Example: 4 with multiplier 3 adds 12 before updateDust converts it into candies.
	/// </summary>
	public void addDustThisGame(int number)
	{
		SaveObject.Get<Progress>().candyDustThisGame += number;
		updateDust((long)SaveObject.Get<Progress>().candyDust + number * CharacterStats.currentTokenMultiplier);
	}

	/// <summary>
	/// Raises rift by one whatever the argument, flags a finished rift when a "MustResetOverclock"
	/// listener agrees, and credits the dust gained by the new multiplier.
	/// </summary>
	public void addRiftThisGame(int number)
	{
		SaveObject.Get<Progress>().rift++;
		if (Master.caller.Echo("MustResetOverclock"))
			SaveObject.Get<Progress>().justFinishedRift = true;
		addDustFromMultiplier();
	}

	/// <summary>
	/// Computes this run's dust product with rift one lower, restores rift and credits the
	/// difference. Example: 10 dust with a multiplier of 2 before and 3 after adds 10.
	/// </summary>
	public void addDustFromMultiplier()
	{
		SaveObject.Get<Progress>().rift--;
		float before = SaveObject.Get<Progress>().candyDustThisGame * CharacterStats.currentTokenMultiplier;
		SaveObject.Get<Progress>().rift++;
		float gained = SaveObject.Get<Progress>().candyDustThisGame * CharacterStats.currentTokenMultiplier - before;
		updateDust((long)SaveObject.Get<Progress>().candyDust + gained);
	}

	/// <summary>
	/// Sets the pool, then converts each full dustNeeded into one candy. Example: dustNeeded 100
	/// and 250 give 2 candies with 50 left.
	/// </summary>
	public void updateDust(float number)
	{
		SaveObject.Get<Progress>().candyDust = (long)number;
		while (enoughForNextCandy((long)SaveObject.Get<Progress>().candyDust))
		{
			SaveObject.Get<Progress>().candyDust -= ShopStats.dustNeeded;
			SaveObject.Get<Progress>().candiesTotal++;
		}
	}

	public void updateDustVisualInMissions()
	{
		if (UI.Get<CandyBar>("CandyBarInMissions", false))
			UI.Get<CandyBar>("CandyBarInMissions").UpdateGauge(GetAmountOfCandiesRaw(), amountOfAssignedCandies, (long)SaveObject.Get<Progress>().candyDust, false);
		UpdateAllDustsectionInMission();
	}

	public void NewGamePlusActivate2(UIItem itm = null)
	{
		NewGamePlusShop.inst.ConfirmAndNewGamePlus();
	}
	
	/// <summary>
	/// True from the start of NewGamePlusActivate3 until just before its OnSaveRefresh call.
	/// OnShowTitleScreen and OnSaveRefresh behave differently while it is set.
	/// </summary>
	bool newGamePlussing;
	bool isRatingFlowAlreadyUnlocked2;
	
	/// <summary>
	/// Resets into the next new-game-plus cycle. It snapshots everything that carries over, wipes
	/// the save with NewGame and writes the values back into the new objects. ngp rises by one and
	/// consumables and double money are zeroed. A fixed set of feature flags is forced on, and gold
	/// restarts from the starting-cash level. Half the recipe pieces are kept, rounded up. Three
	/// achievement progress values are restored after the refresh. It then plays the cutscene,
	/// swaps the debrief page and saves after 5.
	/// </summary>
	public void NewGamePlusActivate3(UIItem itm = null)
	{
		int rift = (int) SaveObject.Get<Progress>().rift;

		newGamePlussing = true;
		isRatingFlowAlreadyUnlocked2 = SaveObject.Get<Progress>().isRatingFlowUnlocked2;
		bool isAerodynamicsUnlocked = SaveObject.Get<Progress>().isAerodynamicsUnlocked;
		Progress keep2 = SaveObject.Get<Progress>();
		KongStats keep = SaveObject.Get<KongStats>();
		Settings keep4 = SaveObject.Get<Settings>();
		Times keep3 = SaveObject.Get<Times>();
		float addedMissionTime = MissionMaster2.Get("achiev_04_title").progress;
		float addedMissionTime2 = MissionMaster2.Get("achiev_18_title").progress;
		float addedMissionTime3 = MissionMaster2.Get("achiev_19_title").progress;

		int idk = (int)keep2.ngp + 1;
		int overclockLevel = (int)keep2.overclockLevel;
		int tokenMultiplierLevel = (int)keep2.tokenMultiplierLevel;
		int cashMultFromNewGameLevel = (int)keep2.cashMultFromNewGameLevel;
		int startingCashLevel = (int)keep2.startingCashLevel;
		int chiliBomb = (int)keep2.chiliBomb;
		int fuel = (int)keep2.fuelFajita;
		bool gummyBoostAvailable = keep2.gummyBoostAvailable;
		bool alreadyLoggedInFacebook = keep2.alreadyLoggedInFacebook;
		int pepper = (int)keep2.paparazziPepper;
		float doubleMoneyTimeLeft = (float)keep3.doubleMoneyTimeLeft;
		float lastPinataTick = (float)keep3.lastPinataTick;
		
		
		
		List<string> unlockedRecipes = keep2.unlockedRecipes;
		// Example: 5 pieces keeps 3 and loses 2.
		int num = Mathf.CeilToInt((int)keep2.recipePieces / 2f);
		numRecipesToLose = (int)keep2.recipePieces - num;
		int candiesTotal = (int)keep2.candiesTotal;
		bool polloPlayed = keep2.polloPlayed;
		bool showNyan = keep2.showNyan;
		bool drillHit = keep2.drillHit;
		bool adGummy = keep2.adGummy;
		bool gumblerDone = keep2.gumblerDone;
		bool opponents6Available = keep2.opponents6Available;
		string currentSale = keep2.currentSale;
		bool wasInSale = keep2.wasInSale;
		bool flashUnlocked = keep2.flashUnlocked;
		int timeAttackTotalLevel = (int)keep2.timeAttackTotalLevel;
		long timeAttackTotalPoints = (long)keep2.timeAttackTotalPoints;
		bool reachedTimeAttack = keep2.reachedTimeAttack;
		bool timeAttackOpenOnce = keep2.timeAttackOpenOnce;
		long spent = keep.spent;
		long earn22 = keep.earn2;
		int earn32 = keep.earn3;
		bool clickedMissions = keep2.clickedMissions;
		long earn = keep.earn;
		List<int> listOfCaughtSpecials = keep2.listOfCaughtSpecials;
		List<string> unlockedMods = keep2.unlockedMods;
		List<string> activeMods = keep2.activeMods;
		bool na = (bool)keep.na;
		bool bg = (bool)keep.bg;
		int nP = (int)keep.nP;
		int nSP = (int)keep.nSP;
		bool sp = (bool)keep.sp;
		bool dc = (bool)keep.dc;
		int pb = (int)keep.pb;
		// Having the buffed-out state now or before is kept as previouslyBuffedOut.
		bool previouslyBuffedOut = keep2.buffedOut || keep2.previouslyBuffedOut;
		float BGMVol = keep4.BGMVol;
		float SFXVol = keep4.SFXVol;
		int language = keep4.language;
		int quality = keep4.quality;
		long candyDust = (long)keep2.candyDust;
		bool pushNotifications = keep4.pushNotifications;
		bool notRegistered = keep4.notRegistered;
		float nextSale = keep3.nextSale;
		float lastNextSaleUpdate = keep3.lastNextSaleUpdate;
		float saleFinish = keep3.saleFinish;
		float lastSaleFinishUpdate = keep3.lastSaleFinishUpdate;
		float bestDistance = (float)keep2.bestDistance;
		float bestDistanceTA = (float)keep2.bestDistanceTA;
		float bestDistanceRift = (float)keep2.bestDistanceRift;
		List<string> characters = keep2.characters;
		bool inSale = keep3.inSale;
		List<string> flashSold = keep3.flashSold;
		

		
		// Replaces the save data; the snapshot locals above are the only copy of the old values.
		SaveObject.NewGame();

		keep2 = SaveObject.Get<Progress>();
		keep = SaveObject.Get<KongStats>();
		keep4 = SaveObject.Get<Settings>();
		keep3 = SaveObject.Get<Times>();

		keep2.unlockedMods = unlockedMods;
		keep2.activeMods = activeMods;
		keep3.flashSold = flashSold;
		keep3.inSale = inSale;
		keep3.lastSaleFinishUpdate = lastSaleFinishUpdate;
		keep3.saleFinish = saleFinish;
		keep3.lastNextSaleUpdate = lastNextSaleUpdate;
		keep3.nextSale = nextSale;
		keep4.notRegistered = notRegistered;
		keep4.pushNotifications = pushNotifications;
		keep4.quality = quality;
		keep4.language = language;
		keep4.SFXVol = SFXVol;
		keep4.BGMVol = BGMVol;
		keep2.chiliBomb = 0;
		keep2.fuelFajita = 0;
		keep2.willDoubleMoney = 0;
		keep2.paparazziPepper = 0;
		keep3.doubleMoneyTimeLeft = 0f;
		keep2.showNyan = showNyan;
		keep2.currentSale = currentSale;
		keep2.flashUnlocked = flashUnlocked;
		keep2.wasInSale = wasInSale;
		keep2.adGummy = adGummy;
		keep2.clickedMissions = clickedMissions;
		keep2.unlockedRecipes = unlockedRecipes;
		keep2.drillHit = drillHit;
		keep2.listOfCaughtSpecials = listOfCaughtSpecials;
		keep2.characters = characters;
		keep2.polloPlayed = polloPlayed;
		keep2.candyDust = candyDust;
		keep2.recipePieces = num;
		keep2.bestDistanceRift = bestDistanceRift;
		keep2.bestDistance = bestDistance;
		keep2.bestDistanceTA = bestDistanceTA;
		keep2.firstTimedPinata = true;
		
		keep2.ngp = idk;
		keep2.overclockLevel = overclockLevel;
		keep2.tokenMultiplierLevel = tokenMultiplierLevel;
		keep2.cashMultFromNewGameLevel = cashMultFromNewGameLevel;
		keep2.startingCashLevel = startingCashLevel;
		keep2.gumblerDone = gumblerDone;
		keep2.opponents6Available = opponents6Available;
		keep2.opponents3Available = true;
		keep2.opponents4Available = true;
		keep2.opponents5Available = true;
		keep2.isStrengthUnlocked = true;
		keep2.candiesTotal = candiesTotal;
		keep2.isCakeCarverUnlocked = true;
		keep2.isCopControlUnlocked = true;
		keep2.isCorruptedCopsUnlocked = true;
		keep2.isLuckyGummyUnlocked = true;
		keep2.isBodyBuildingUnlocked = true;
		keep2.isLuckUnlocked = true;
		keep2.isRatingFlowUnlocked = true;
		keep2.isRatingFlowUnlocked2 = isRatingFlowAlreadyUnlocked2;
		keep2.isBarrelUnlocked = true;
		keep2.isFlappyUnlocked = true;
		keep2.isCactusUnlocked = true;
		keep2.isDrillUnlocked = true;
		keep2.previouslyBuffedOut = previouslyBuffedOut;
		keep2.isLuckyGummyUnlocked = true;
		keep2.opponentsAvailable = true;
		keep2.consumablesAvailable = true;
		keep2.firstLaunch = false;
		keep2.polloPlayed = true;
		keep2.portalOpenedOnce = true;
		keep2.isStompInDoorUnlocked = true; 
		keep2.reachedTimeAttack = reachedTimeAttack;
		keep2.timeAttackOpenOnce = timeAttackOpenOnce;
		keep2.gummyBoostAvailable = gummyBoostAvailable;
		keep2.alreadyLoggedInFacebook = alreadyLoggedInFacebook;
		keep2.timeAttackTotalLevel = timeAttackTotalLevel;
		keep2.timeAttackTotalPoints = timeAttackTotalPoints;

		// Aerodynamics stays unlocked when the old save reached rift 14 or had it already; the
		// mission increment follows after 60.
		if (rift >= 14 || isAerodynamicsUnlocked) {
			keep2.isAerodynamicsUnlocked = true;
			PuppetMaster.WaitToDo(()=>
			{
				MissionMaster2.Increment("unlockAerodynamism", 1f);
			},60);
		}
		

		keep2.golds = CharacterStats.startingMoney(startingCashLevel);
		keep2.recipesSeen = true;
		keep.na = na;
		keep.bg = bg;
		keep.nP = nP;
		keep.nSP = nSP;
		keep.sp = sp;
		keep.dc = dc;
		keep.pb = pb;
		keep.spent = spent;
		keep.earn = earn;
		keep.earn2 = earn22;
		keep.earn3 = earn32;
		// Needs numRecipesToLose, set above, to schedule the flying recipe pieces.
		ShowTimeTravelCutscene();
		GameHelper.SetAddGummySpawnTime();
		PuppetMaster.WaitToDo(()=>{MissionMaster2.Increment("timeTravel",1f);}, 60);
		ResetAllNewGameStats();
		// Cleared before OnSaveRefresh so the refresh also restarts mission lists from the new
		// save.
		newGamePlussing = false;
		OnSaveRefresh();
		// Set after OnSaveRefresh, so the refresh's pinata-tick clamp does not change it.
		keep3.lastPinataTick = 0;

		SaveObject.Get<MissionSave>().numMissionsAllowed = 3;
		MissionMaster2.Unlock("newGamePlus");
		MissionMaster2.Get("achiev_04_title").progress = addedMissionTime;
		MissionMaster2.Get("achiev_18_title").progress = addedMissionTime2;
		MissionMaster2.Get("achiev_19_title").progress = addedMissionTime3;

		MissionMaster2.Set("numLaunchador", 2);
		MissionPicker2.ResetAndRemoveSelectedMissions();
		MissionPicker2.FillMissionLineup();
		// With 3 allowed and 3 picked, the queue starts at +0.
		SaveObject.Get<MissionSave>().numMissionsPicked = 3;
		if (UI.Get("sc_debrief", false) != null) {
			Destroy(UI.Get("sc_debrief").gameObject);
			SaveObject.progressCloud = RealProgress();

			PuppetMaster.WaitToDo(()=>{
				UI.PreloadPage("sc_debrief2");
			}, 5);
		}

		// The first new game plus makes BigBoomBack play its enlarged entrance once.
		if (SaveObject.Get<Progress>().ngp == 1)
			showBig = true;

		PuppetMaster.WaitToDo(SaveObject.Save,5);
	}




	/// <summary>
	/// Stops music and, in a transition, shows the black page and the cutscene with a sound after
	/// 88. DOTween durations are in seconds: people shrink from 12× from 3.6 s, the bag grows from
	/// 2.1 s, colours swap around 9 s, rotation ramps from 6 s, people vanish at 11.75 s, and the
	/// bag shakes and finally scales to 40 at 12.75 s, whose completion runs
	/// ShowTimeTravelCutscene2.
	/// </summary>
	void ShowTimeTravelCutscene()
	{
		AudioController.StopMusic();
			
		TransitTo(()=>{
			

			UI.GetPage("sc_newGamePlusShop").Hide(instant:true);
			UI.GetPage("pop_confirmNewGamePlus").Hide(instant:true);
			UI.GetPage("black").Show();
			PuppetMaster.WaitToDo(()=>{
				AudioController.Play("BB3_CUTSC_Time_Travel");
				
			}, 88);

			UI.Get<tk2dSprite>("black").DOSpriteColor(new Color(0, 0, 0, 0), 0f).SetDelay(0f);

			UIPage page = UI.GetPage("TimeTravelCutscene");

			page.Show();

			Transform peopleGroup = page.transform.FindChild("peopleGroup");

			Rotate peopleRotate = peopleGroup.GetComponent<Rotate>();

			Transform bag = page.transform.FindChild("bag");

			ColorUnifier col = peopleGroup.GetComponent<ColorUnifier>();

			ColorUnifier col3 = page.transform.FindChild("bg").GetComponentInChildren<ColorUnifier>();

			Transform bg = page.transform.FindChild("bg");
			Rotate bgRotate = bg.GetComponent<Rotate>();
			
			peopleRotate.rotateSpeed = 2;
			bgRotate.rotateSpeed = 0;
			
			DOTween.To(()=>bgRotate.rotateSpeed, x=> bgRotate.rotateSpeed = x, -0.2f, 6).SetEase(Ease.InQuad);
			
			col.color = new Color(0,0,0,1);
			bag.GetComponent<tk2dSprite>().color = new Color(0,0,0,1);
			col3.color = new Color(1,1,1,1);
			peopleGroup.localScale = new Vector3(12,12,1);
			bag.localScale = new Vector3(0,0,1);
			
			peopleGroup.DOScale(1, 6).SetDelay(3.6f).SetEase(Ease.OutQuart);
			bag.DOScale(1.5f, 9.5f).SetDelay(2.1f).SetEase(Ease.InOutSine);
			
			col.DOColor(new Color(1,1,1,1), 4).SetDelay(9.35f);
			col3.DOColor(new Color(0,0,0,1), 3).SetDelay(8.7f);
			bag.GetComponent<tk2dSprite>().DOSpriteColor(new Color(1,1,1,1), 3).SetDelay(9);
			
			DOTween.To(()=>peopleRotate.rotateSpeed, x=> peopleRotate.rotateSpeed = x, 40, 11).SetDelay(6).SetEase(Ease.InOutQuad);
			DOTween.To(()=>bgRotate.rotateSpeed, x=> bgRotate.rotateSpeed = x, -10, 10).SetDelay(6).SetEase(Ease.InQuad);

			
			peopleGroup.DOScale(0, .3f).SetDelay(11.75f).SetEase(Ease.OutQuart);
			bag.DOScale(0.65f, .65f).SetDelay(11.8f).SetEase(Ease.OutQuad);

			bag.DOShakePosition(1.6f, 15, 30, 90).SetDelay(11.95f);
			
			
			bag.DOScale(40, .2f).SetDelay(12.75f).SetEase(Ease.OutQuad).OnComplete(ShowTimeTravelCutscene2);

			// Spreads the lost pieces between delays 340 and 620, with the step (620 - 340) /
			// count. Example: 2 pieces give a step of 140, spawning at 480 and 340. Each closure
			// copies the index into i to keep its own value. The loop leaves the field at -1.
			if (numRecipesToLose > 0)
			{
				int time = 340;
				int maxt = 620;

				int division = (maxt - time) / numRecipesToLose;

				while(numRecipesToLose-- > 0)
				{
					int i = numRecipesToLose;
					PuppetMaster.WaitToDo(()=>{SpawnARecipePieceForCutscene(i);},
					                      numRecipesToLose*division + time);
				}
			}
		});
	}
	
	
	
	/// <summary>
	/// Spawns a piece at the people group and moves it every update along the direction from the
	/// camera to that group, at a random whole speed from 5 to 11. The per-index update key and the
	/// "endCutscene" listener destroy and stop it when the cutscene ends.
	/// </summary>
	void SpawnARecipePieceForCutscene(int i)
	{
		Transform people = UI.GetPage("TimeTravelCutscene").transform.FindChild("peopleGroup/characters (2)");
		Vector2 vec = (people.position - UI.camera.transform.position).normalized;
		GameObject piece = Puppet.instantiate("recipe_piece");
		piece.transform.position = people.transform.position + new Vector3(0,0,.1f);
		float spd = UnityEngine.Random.Range(5, 12);
		PuppetMaster.SetUpdate(()=>{
			piece.transform.Translate(vec * spd);
		}, "updatePiece"+i);
		Master.caller.Listen("endCutscene", ()=>{
			Destroy(piece);
			PuppetMaster.SetUpdate(null,"updatePiece"+i);
		});
	}
	
	public bool HasDoubleCandy()
	{
		return (bool)SaveObject.Get<KongStats>().dc;
	}
	
	/// <summary>
	/// Restores the black sprite's opaque colour, swaps in the flash and comic, and hides the
	/// cutscene pages. It raises "endCutscene" to clean up the pieces, then removes its listeners
	/// so they do not pile up.
	/// </summary>
	void ShowTimeTravelCutscene2()
	{
		UI.Get<tk2dSprite>("black").GetComponent<tk2dSprite>().color = new Color(0, 0, 0, 1);
		UI.GetPage("black").Hide();
		UI.GetPage("WhiteFlash3").Show();
		UI.GetPage("comicStrip_begin2").Show(); 
		UI.GetPage("sc_newGamePlusShop").Hide(instant:true);
		UI.GetPage("pop_confirmNewGamePlus").Hide(instant:true);
		UI.GetPage("TimeTravelCutscene").Hide();
		Master.caller.Call("endCutscene");
		Master.caller.CancelListen("endCutscene");
	}
	
	bool CanBuySomethingInNewGame()
	{
		return NewGamePlusShop.inst.numAvailableCandies > 0;
	}
	
	int numRecipesToLose;
	
	public void ShowNewGamePlusScreen(UIItem itm)
	{
		UI.GetPage("sc_newGamePlusShop").Show();
	}
	
	/// <summary>
	/// Earned candies are candiesTotal plus timeAttackTotalLevel, doubled with the dc flag, minus
	/// assigned levels. Example: 10 + 2 doubled is 24, and 5 assigned leaves 19.
	/// </summary>
	internal static int GetAmountOfFreeCandies()
	{
		if ((bool)SaveObject.Get<KongStats>().dc) {
			return ((int)SaveObject.Get<Progress>().candiesTotal + (int)SaveObject.Get<Progress>().timeAttackTotalLevel) * 2 - amountOfAssignedCandies;
		}
		return (int)SaveObject.Get<Progress>().candiesTotal + (int)SaveObject.Get<Progress>().timeAttackTotalLevel - amountOfAssignedCandies;
	}
	
	internal static int GetAmountOfCandies() {
		if ((bool)SaveObject.Get<KongStats>().dc) {
			return ((int)SaveObject.Get<Progress>().candiesTotal + (int)SaveObject.Get<Progress>().timeAttackTotalLevel) * 2;
		}
		return (int)SaveObject.Get<Progress>().candiesTotal + (int)SaveObject.Get<Progress>().timeAttackTotalLevel;
	}
	
	internal static int GetAmountOfCandiesRaw() {
			return (int)SaveObject.Get<Progress>().candiesTotal + (int)SaveObject.Get<Progress>().timeAttackTotalLevel;
	}
	
	/// <summary>
	/// Sums the four new-game-plus levels, counting any negative level as 0.
	/// </summary>
	public static int amountOfAssignedCandies {
		get {
			return Mathf.Max(0,(int)SaveObject.Get<Progress>().overclockLevel) 
				+  Mathf.Max(0,(int)SaveObject.Get<Progress>().cashMultFromNewGameLevel) 
					+  Mathf.Max(0,(int)SaveObject.Get<Progress>().startingCashLevel) 
					+  Mathf.Max(0,(int)SaveObject.Get<Progress>().tokenMultiplierLevel);
		}
	}
	
	/// <summary>
	/// True when the rift exceeds the maximum multiplier the current level allows.
	/// </summary>
	public bool RiftOverflow()
	{
		return CharacterStats.maxTokenMult((int)SaveObject.Get<Progress>().tokenMultiplierLevel) < (int)SaveObject.Get<Progress>().rift;
	}
	
	public static bool CandyLeveling;
	/// <summary>
	/// Shared scale tween for the candy and vortex icon pulses; each new pulse kills the previous
	/// one so rapid hits restart it cleanly.
	/// </summary>
	static DG.Tweening.Tweener twe = null;

	public bool HasNotGotBuffedOut()
	{
		if (!MissionMaster2.started)
			return false;
		return (MissionMaster2.Get("achiev_12_title").data.state != Mission2State.accomplished) && !SaveObject.Get<Progress>().previouslyBuffedOut;
	}
	
	
	/// <summary>
	/// Credits one dust through inst, refreshes the mission gauge and pulses the candy icon from
	/// 1.5× scale.
	/// </summary>
	internal static void AddDustInMissionPage()
	{
		inst.addDustThisGame(1);
		inst.updateDustVisualInMissions();
		if (twe != null) twe.Kill();
		UI.Get("candyIconInMissions").transform.parent.localScale = new Vector3(1.5f, 1.5f, 1);
		twe = UI.Get("candyIconInMissions").transform.parent.DOScale(1, 0.15f);
	}
	
	
	/// <summary>
	/// Credits one rift. When the rift now exceeds the multiplier cap, it pops the warning with a
	/// flip sound; otherwise it pulses the vortex icon.
	/// </summary>
	void AddRiftInMissionPage()
	{
		inst.addRiftThisGame(1);
		inst.updateDustVisualInMissions();
		if (twe != null) twe.Kill();

		if (RiftOverflow())
		{
			AudioController.Play("BB3_SFX_Card_Flips");
			var trans = UI.Get("warningRiftInDebrief").transform.GetChild(0);
			trans.gameObject.SetActive(true);
			trans.localScale = new Vector3(2, 2, 1);
			trans.DOScale(1, 0.15f).SetEase(Ease.InQuad);
		}
		else
		{
			AudioController.Play("Toto_env_targetimpact_000");
			UI.Get("vortexIconMission").transform.parent.localScale = new Vector3(1.5f, 1.5f, 1);
			twe = UI.Get("vortexIconMission").transform.parent.DOScale(1, 0.15f);
		}
	}
	
	public void RegisterToCenter(UIItem itm)
	{
		itm.GetComponentInParent<CenterMe>().GetRends();
	}


	public void RegisterToCenter2(Transform itm)
	{
		CenterMe c = itm.GetComponentInParent<CenterMe>();
		if (c != null)
			c.GetRends();
	}



	public void UpdatePauseScreen(UIItem itm)
	{
		SetupMissionDebriefPage();
		UpdateMissionQueueShownPause();
	}
	
	/// <summary>
	/// Pause-screen version of UpdateMissionQueueShown, always instant. The all-clear state takes
	/// priority and returns early. Here num at or below 1 uses the singular text.
	/// </summary>
	public void UpdateMissionQueueShownPause()
	{
		var instant = true;
		int num = SaveObject.Get<MissionSave>().numMissionsAllowed - SaveObject.Get<MissionSave>().numMissionsPicked;

		if (MissionMaster2.Get("achiev_15_title").state == Mission2State.accomplished && SaveObject.Get<MissionSave>().numMissionsPicked >= 104 && !MissionPicker2.hasMission)
		{
			UI.GetPage("allMissionsClearPause").Show(instant);
			UI.GetPage("nextmissionsPause").Hide(instant);
			UI.GetPage("NoMoreMissionsPause").Hide(instant);
			return;
		}
		
		if (num > 0)
			UI.GetPage("nextmissionsPause").Show(instant);
		else
			UI.GetPage("nextmissionsPause").Hide(instant);
		
		
		if (num <= 1)
			UI.Get<tk2dTextMesh>("descriptionForMissionQueuePause").text = "+" + num + " " + LocalizationManager.GetTermTranslation("missions queued desc");
		else
			UI.Get<tk2dTextMesh>("descriptionForMissionQueuePause").text = "+" + num + " " + LocalizationManager.GetTermTranslation("missions queued plural desc");
		
		if (MissionPicker2.hasMission)
			UI.GetPage("NoMoreMissionsPause").Hide(instant);
		else
			UI.GetPage("NoMoreMissionsPause").Show(instant);
	}

	public void SelectMyModEntry(UIItem itm) {
		itm.GetComponentInParent<ModEntry>().OnSelect();
	}
	
	internal bool TurnMeOn()
	{
		return !SaveObject.Get<Progress>().unlockedMods.Contains("bob");
	}

	public void ShowGlitchShop(UIItem itm)
	{
		UI.GetPage("sc_modShop").Show();
		SaveObject.Get<Progress>().glitchSeen = true;
		SaveObject.Get<Progress>().checkedGlitchForStuff = true;
		UpdateRecipeNumber();
		CheckForPopupsAndFingers();
	}
	
	public void ActivateScrollCamera(UIItem itm)
	{
	}

	public void DeactivateScrollCamera(UIItem itm)
	{
	}
	
	/// <summary>
	/// Toggles the HUD mission panel; showing it cancels the pending "tweenMissionPage" tween and
	/// records that missions were clicked.
	/// </summary>
	public void ShowMissionsInHud(UIItem itm)
	{
		if (!missionsShown) {
			missionsShown = true;
			PuppetMaster.GetStaticPuppet(GameState.Play).CancelTween("tweenMissionPage");
			UI.Get("missionInHudPage").transform.DOLocalMoveX(-370, 0.3f);
			SaveObject.Get<Progress>().clickedMissions = true;
			
		}
		else
		{
			HideMissionsInHud();
		}
	}
	
	public void HideMissionsInHud()
	{
		missionsShown = false;
		UI.Get("missionInHudPage").transform.DOLocalMoveX(369.4663f, 0.3f);
	}

	/// <summary>
	/// At the end of the intro comic, saves not in new game plus start gameplay and new-game-plus
	/// saves go to the title.
	/// </summary>
	public void FinishStrip3(UIItem itm)
	{
		if (SaveObject.Get<Progress>().ngp <= 0)
			PlayGame();
		else
			NormalStart();
	}
	
	/// <summary>
	/// Shows 12 candy shards per stored giveaway; 3 shows 36.
	/// </summary>
	public void GiveCandy()
	{
		UI.GetPage("pop_freeCandyShard").Show();
		UI.Get<tk2dTextMesh>("NumCandiesToGive").text = ((int)SaveObject.Get<Progress>().candyGiveaway * 12).ToString();
	}
	
	/// <summary>
	/// Disables input, then credits giveaway × 12 through addDustThisGame, which also applies the
	/// multiplier. Example: 3 with multiplier 2 adds 72 to the pool. It refreshes the shop display
	/// and zeroes the giveaway.
	/// </summary>
	public void GiveTheDust(UIItem itm)
	{
		UIControl.canControl = false;
		addDustThisGame((int)SaveObject.Get<Progress>().candyGiveaway * 12);
		UI.Get<NewGamePlusShop>("sc_newGamePlusShop", true).UpdateDust(false);
		SaveObject.Get<Progress>().candyGiveaway = 0;
	}

	public bool showBig = false;

	/// <summary>
	/// Consumes showBig once: scales the item from 3× back to 1 over 1.7 s.
	/// </summary>
	public void BigBoomBack(UIItem itm)
	{
		if (showBig)
		{
			itm.transform.localScale = new Vector3(3, 3, 1);
			itm.transform.DOScale(1,1.7f).SetEase(Ease.InQuint);
			showBig = false;
		}
	}

	/// <summary>
	/// Adds the "beast" character once and sets its mission. The book-completed popup shows now and
	/// the unlock popup is queued for CheckIfAnythingElse.
	/// </summary>
	internal void FinishedRecipes()
	{
		if (!SaveObject.Get<Progress>().characters.Contains("beast")) {
			SaveObject.Get<Progress>().characters.Add("beast");
			MissionMaster2.Set("recipeUnlocked",4);
		}
		UI.GetPage("pop_RecipeBookCompleted").Show();
		theNextAction = () => UI.GetPage("pop_beastUnlocked").Show();
	}

	/// <summary>
	/// Only with the "launchaSwitch" mod active. Destroys the fairies and the current character,
	/// advances the character index, and loads the prefab named by that entry at the old position.
	/// The paparazzi state carries over.
	/// </summary>
	public void ChangePeopleMaybe(UIItem itm)
	{
		if (!SaveObject.Get<Progress>().activeMods.Contains("launchaSwitch")) return;

		GameMaster.caller.Call("destroyFairies");
		MainChar oldMC = FindObjectOfType<MainChar>();
		GameObject old = oldMC.gameObject;
		Vector3 pos = old.transform.position;
		bool paparazzi = MainChar.instance.isPaparazzi;
		Destroy(old);
		SaveObject.Get<ConfigureStats>().currentChar ++;

		GameHelper.instance.CycleChar2();

		GameMaster.sessionStats.currentChar = SaveObject.Get<Progress>().characters[SaveObject.Get<ConfigureStats>().currentChar];
		GameObject status = (GameObject)Instantiate(Resources.Load(GameMaster.sessionStats.currentChar));
		status.transform.position = pos;
		MainChar.instance.flashExplosion();

		MainChar.instance.isPaparazzi = paparazzi;
		Resources.UnloadUnusedAssets();
	}


	/// <summary>
	/// Score = floor(sqrt(earn2)) × 1000, plus sqrt(9e18) × 1000 for each rollover in earn3.
	/// Example: earn2 1,000,000 and earn3 0 give 1,000,000; each rollover adds 3,000,000,000,000.
	/// </summary>
	public static long RealProgress()
	{
		var te = (long)System.Math.Sqrt(SaveObject.Get<KongStats>().earn2);
		te *= 1000;
		te +=(long) System.Math.Sqrt(9e18) * 1000 * SaveObject.Get<KongStats>().earn3;
		
		return te;
	}

	public void ShowCloudPopUp(UIItem itm)
	{
		// Offers cloud saving, or confirms it is already on when wantCloud is set.
		if (!SaveObject.Get<KongStats>().wantCloud) {
			UI.GetPage("pop_useCloud").Show();
		} else {
			UI.GetPage("pop_useCloudAlreadyEnabled").Show();
		}
	}

	/// <summary>
	/// Buys the flash or regular candy cloner depending on the current sale, after labelling the
	/// analytics.
	/// </summary>
	public void BuyCloner(UIItem itm)
	{
		bool sale = SaveObject.Get<Progress>().currentSale == "t10_candycloner";

		KongregateGameObject.instance.SetStoreAnalytics("mission screen", "permanent premium");
		KongregateGameObject.instance.BuySomething(sale ? "t05_candycloner_flash" : "t10_candycloner");

		HideMe(itm);
	}

	internal void GetCandyDoubler()
	{
		if (UI.Get<CandyBar>("CandyBarInMissions", false))
			UI.Get<CandyBar>("CandyBarInMissions").UpdateGauge(GetAmountOfCandiesRaw(), amountOfAssignedCandies, (long)SaveObject.Get<Progress>().candyDust, true);
	}

	/// <summary>
	/// Blocks input. After 15 it whitens the item, plays a chime, pops its scale from 2 and spawns
	/// sparkles up to 50 units around it at several delays. Input returns 25 after that.
	/// </summary>
	public void BigSplosion(UIItem itm)
	{
		UIControl.canControl = false;
		PuppetMaster.WaitToDo(()=>{
			itm.GetComponent<tk2dSprite>().color = new Color(1,1,1,1);
			AudioController.Play("BB3_SFX_Pinata_Celebration_Chime");
			Puppet.instantiate("ui/cardSparkles", itm.transform.position -  new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), -1));
			Puppet.instantiate("ui/cardSparkles", itm.transform.position -  new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), -1));
			PuppetMaster.WaitToDo(()=>
			{
				Puppet.instantiate("ui/cardSparkles", itm.transform.position -  new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), -1));
			},1);

			PuppetMaster.WaitToDo(()=>
			{
				Puppet.instantiate("ui/cardSparkles", itm.transform.position -  new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), -1));
			},2);
			PuppetMaster.WaitToDo(()=>
			{
				Puppet.instantiate("ui/cardSparkles", itm.transform.position -  new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), -1));
			},5);
			
			PuppetMaster.WaitToDo(()=>
			{
				Puppet.instantiate("ui/cardSparkles", itm.transform.position -  new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), -1));
			},2);
			PuppetMaster.WaitToDo(()=>
			{
				Puppet.instantiate("ui/cardSparkles", itm.transform.position -  new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), -1));
			},4);
			PuppetMaster.WaitToDo(()=>
			{
				Puppet.instantiate("ui/cardSparkles", itm.transform.position -  new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), -1));
			},10);
			PuppetMaster.WaitToDo(()=>
			{

				UIControl.canControl = true;
			},25);
			itm.transform.localScale = new Vector3(2,2,1);
			itm.transform.DOScale(1,.35f).SetEase(Ease.OutBack);
		}, 15);
	}

	public void ShowMoneySection4(UIItem itm)
	{
		UI.GetPage("sc_BuyWithMoneySection4").Show();
	}
	public static bool boughtAll()
	{
		return (bool)SaveObject.Get<KongStats>().dc && (bool)SaveObject.Get<KongStats>().sp && (bool)SaveObject.Get<KongStats>().na && (bool)SaveObject.Get<KongStats>().bg;
	}

	public bool OnFlashSaleEverything() {
		return (Master.isHolidayEvent || Master.isSale) && !boughtAll();
	}

	/// <summary>
	/// Mirror of TogglePortal: opening time attack first closes an open portal. The first opening
	/// also hides its hint popup. The saved state flips, the display is enabled or disabled with a
	/// sound, and the chrono icon springs from a squashed scale.
	/// </summary>
	public void ToggleTimeAttack(UIItem itm)
	{
		if (OnCooldown) return;
		GameMaster.allPlaysPuppet.WaitToDo(() => OnCooldown = false,50,null,UpdatePhase.Late);

		if (SaveObject.Get<Progress>().portalOpen && !SaveObject.Get<Progress>().timeAttackOpen) TogglePortal(itm);
		OnCooldown = true;
		SaveObject.Get<Progress>().timeAttackOpen = !SaveObject.Get<Progress>().timeAttackOpen;
		if (!SaveObject.Get<Progress>().timeAttackOpenOnce) UI.GetPage("pop_youCanClickTA").Hide();
		SaveObject.Get<Progress>().timeAttackOpenOnce = true;

		if (SaveObject.Get<Progress>().timeAttackOpen) {
			AudioController.Play("BB3_SFX_Rocket_Meter_Refill");
			FindObjectOfType<TimeAttackPortalDisplay>().Enable();
		}
		else {
			AudioController.Play("BB3_SFX_Cable_Stretch");
			FindObjectOfType<TimeAttackPortalDisplay>().Disable();
		}
		var icon = GameObject.Find("timeAttackChrono").transform.FindChild("timeAttack").GetComponent<tk2dSprite>();
		icon.scale = new Vector3(1, .5f);
		icon.DOSpriteScale(new Vector3(.85f, .85f), 0.80f).SetEase(Ease.OutElastic);
	}

	/// <summary>
	/// During gameplay a successful login loads the friends leaderboard. Outside gameplay the login
	/// callback is cleared, which also removes the OnFBConnect handler FirstStart set.
	/// </summary>
	public void FacebookConnect(UIItem itm)
	{
		if (GameMaster.ingame) {
			TELSALIA.FBManager.instance.FBLoginCallback = () => TELSALIA.FBManager.instance.LoadLeaderboard(GameHelper.instance.OnFacebookFriendsLoaded);
		} else {
			TELSALIA.FBManager.instance.FBLoginCallback = null;
		}
		TELSALIA.FBManager.instance.InitNLogin();
	}

	/// <summary>
	/// Without a login it closes the debrief and asks the player to connect. Otherwise it sets the
	/// player's own score to bestDistanceTA × 0.01 and sorts entries by descending score. Ranks are
	/// numbered from 1 at the top: scores 50, 80, 20 become 80 rank 1, 50 rank 2, 20 rank 3.
	/// </summary>
	public void OnShowLeaderboards(UIItem itm)
	{
		if (!Facebook.Unity.FB.IsLoggedIn) {
			UI.GetPage("sc_timeAttackDebrief").Hide(true);
			UI.GetPage("pop_connectFacebook").Show();
			return;
		}

		if (TELSALIA.FBManager.instance.myEntry != null)
			TELSALIA.FBManager.instance.myEntry.SetScore((int)((float)SaveObject.Get<Progress>().bestDistanceTA*0.01f));
		if (TELSALIA.FBManager.instance.facebookEntries != null) {
			TELSALIA.FBManager.instance.facebookEntries.Sort((FacebookEntry x, FacebookEntry y) => y.scoreInt - x.scoreInt);
			var i = TELSALIA.FBManager.instance.facebookEntries.Count;
			while (i-- > 0)
				TELSALIA.FBManager.instance.facebookEntries[i].rank = i+1;
		}


		

		LeaderboardEntry.FirstShow();
	}

	/// <summary>
	/// Scrolls the leaderboard by five entries per press.
	/// </summary>
	public void ScrollLeaderboardUp(UIItem itm)
	{
		LeaderboardEntry.ShowWithFirstIndex(LeaderboardEntry.firstShown - 5);
	}

	public void ScrollLeaderboardDown(UIItem itm)
	{
		LeaderboardEntry.ShowWithFirstIndex(LeaderboardEntry.firstShown + 5);
	}

	public void ClickContinueLeaderboard(UIItem itm)
	{
		UI.GetPage("sc_timeAttackDebrief").Hide();
	}

	public void ShowHiScoresInDebriefTA(UIItem itm)
	{
		UI.GetPage("sc_timeAttackDebrief").Show();
	}

	public void FacebookFindFriends(UIItem itm)
	{
		string appLinkUrl, previewImageUrl;
		
		const string myAppLinkUrl = "https://fb.me/YOUR_APP_LINK_ID";
		const string myImageLinkUrl = "https://lh3.googleusercontent.com/YOUR_PREVIEW_IMAGE_ID";

		appLinkUrl = myAppLinkUrl;
		previewImageUrl = myImageLinkUrl;

		
		FB.Mobile.AppInvite(
			new System.Uri(appLinkUrl), 
			new System.Uri(previewImageUrl), 
			OnInviteFinished);
	}
	
	void OnInviteFinished(Facebook.Unity.IAppInviteResult result) {
		return;
	}

	public void FacebookDisconnect(UIItem itm)
	{
		TELSALIA.FBManager.instance.LogoutFB();
	}

	public bool LoggedToFacebook() {
		return Facebook.Unity.FB.IsLoggedIn;
	}

	/// <summary>
	/// False when not logged in, so the empty-friends state shows only for logged-in players with
	/// no entries.
	/// </summary>
	public bool NoFriend() {
		if (!Facebook.Unity.FB.IsLoggedIn) return false;
		return TELSALIA.FBManager.instance.facebookEntries.Count <= 0;
	}

	/// <summary>
	/// After login, OnFBConnect runs ShowLeaderboards. A login that starts mid-debrief also flags
	/// the debrief to refresh its Facebook data.
	/// </summary>
	public void FacebookConnectLoadLeaderboard(UIItem itm)
	{
		CustomLoginCallback = ShowLeaderboards;
		if (!Facebook.Unity.FB.IsLoggedIn && Debrief.debriefStep > 0)
			Debrief.refreshFB = true;
		TELSALIA.FBManager.instance.InitNLogin();
	}

	public bool HasAlreadyLoggedInFacebook()
	{
		return SaveObject.Get<Progress>().alreadyLoggedInFacebook || Facebook.Unity.FB.IsLoggedIn;
	}

	/// <summary>
	/// Clears the custom callback so it runs once. When no entries exist yet, it shows a loading
	/// page and loads them. When loading finishes it redisplays the leaderboard and posts the best
	/// score when the debrief shows one.
	/// </summary>
	void ShowLeaderboards() {
		UI.GetPage("pop_connectFacebook").Hide();
		UI.GetPage("sc_timeAttackDebrief").Show();
		CustomLoginCallback = null;
		if (TELSALIA.FBManager.instance.facebookEntries == null || TELSALIA.FBManager.instance.facebookEntries.Count <= 0) {
			UI.GetPage("pop_loadingFacebook").Show();
			TELSALIA.FBManager.instance.LoadLeaderboard((List<FacebookEntry> x) => {
				GameHelper.instance.OnFacebookFriendsLoaded(x);
				OnShowLeaderboards(null);
				if (Debrief.inst.willShowBestDist)
					PostScore();
			});
		}
	}
	public bool IsNGP() {
		return SaveObject.Get<Progress>().ngp > 0;
	}

	public void NoLeaderboard(UIItem itm)
	{
		UI.GetPage("pop_connectFacebook").Hide();
		PuppetMaster.WaitToDo(Debrief.inst.DecideNextDebriefScreen, 10);
	}

	/// <summary>
	/// After login, loads the leaderboard and posts the score if it is a new best. When the
	/// total-points field is visible, it subtracts this run's points (distance × 0.01) from
	/// timeAttackTotalPoints. It then hides and reshows the time-attack debrief so it is rebuilt.
	/// The callback clears itself right after starting the load.
	/// </summary>
	public void FacebookConnectInDebrief(UIItem itm)
	{
		CustomLoginCallback = () => {
			TELSALIA.FBManager.instance.LoadLeaderboard((List<FacebookEntry> x) => {
				GameHelper.instance.OnFacebookFriendsLoaded(x);
				if (Debrief.inst.willShowBestDist)
					PostScore();
				if (UI.Get("fieldTotalPoints").gameObject.activeSelf) {
					SaveObject.Get<Progress>().timeAttackTotalPoints -= (int)(GameHelper.instance.distance*0.01f);
				}
				
				UI.GetPage("sc_debriefTimeAttack").Hide();
				UI.GetPage("sc_debriefTimeAttack").Show();
			});
			
			CustomLoginCallback = null;
		};
		TELSALIA.FBManager.instance.InitNLogin();
	}

	/// <summary>
	/// Closes the popup and drops any pending login handler.
	/// </summary>
	public void CancelConnect(UIItem itm)
	{
		HideMe(itm);
		TELSALIA.FBManager.instance.FBLoginCallback = null;
	}
}
