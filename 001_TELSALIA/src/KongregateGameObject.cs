/*
 * Connects the game's save data to its platform services: the Kongregate SDK for analytics, stats
 * and receipt checks, IronSource rewarded video, Google Play Games sign-in and cloud save, and
 * Unity IAP. Awake keeps the first instance across scene loads and sets up every service once, and
 * the static store controller and pending-purchase tables are shared through that instance. A
 * store purchase goes from BuyProductID to the store, then ProcessPurchase, then
 * KongPurchaseProcess, which queues it and asks Kongregate to verify it. A later verification
 * event reaches OnReceiptVerificationComplete, and ProductBoughtAfterVerification then sets the
 * KongStats ownership flags, grants piñatas and saves. InitializePurchasing must reach
 * OnInitialized before store prices can be read, products bought or owned items recovered.
 */
using IronSourceJSON;
using Kongregate;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class KongregateGameObject : MonoBehaviour, IStoreListener
{
    #region Global instance

    /// <summary>
    /// Set, together with userId and gameAuthToken, only by OnKongregateAPILoaded from a
    /// '|'-separated user info string.
    /// </summary>
    private bool isKongregate = false;
    private int userId;
    /// <summary>
    /// Handle returned by KongregateAPI.Initialize in Awake; username, SubmitStat and AddEvent use
    /// it directly, so they need Awake to have run first.
    /// </summary>
    public static KongregateAPI kongregate;
    /// <summary>
    /// The first KongregateGameObject to wake up; any later copy destroys its own GameObject. The
    /// static AddEvent reads analytics properties through this reference.
    /// </summary>
    public static KongregateGameObject instance;
    /// <summary>
    /// One-shot action: OnApplicationFocus runs it and clears it the next time the app regains
    /// focus, but only if the Kongregate API exists.
    /// </summary>
    public static Action nextFocusCallback;
    private string uniqueUserId;
    /// <summary>
    /// Written by CheckIfVideoAvailable and by the IronSource availability event;
    /// RewardedVideoInitFailEvent reads it to choose between granting the reward and reporting a
    /// failure.
    /// </summary>
    public bool rewardedVideoAvailability = false;
    private bool inventoryUpToDate = false;
    /// <summary>
    /// Set by ReceiveItemPrice; while it stays false, every Kongregate event that reaches
    /// EventCallback or EventCallback2 calls GetGameInventory again.
    /// </summary>
    public bool hasGameInventory = false;
    /// <summary>
    /// Set once any store price is copied into prices. GetGameInventoryMobile returns early when it
    /// is true, so the prices.Add calls in AddEntriesFromDictionary do not run a second time with
    /// keys already present.
    /// </summary>
    public bool hasMobileGameInventory = false;

    private Dictionary<string, object> mTransactionsInVerification = new Dictionary<string, object>();

    /// <summary>
    /// One-shot callback that OnInitialized runs and clears; RestorePurchases parks itself here so
    /// it runs again once the store is ready.
    /// </summary>
    private Action OnInitializedCallback;
    public static Texture2D savedImage;
    /// <summary>
    /// Both references are set only in OnInitialized, and IsInitialized requires both to be
    /// non-null.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    #endregion Global instance

    private bool requesting = false;
    /// <summary>
    /// The bundle identifier plus a dot, put in front of each short product id to form the store
    /// id. ProcessPurchase and ProductBoughtAfterVerification take it off again by keeping the text
    /// after the last dot, e.g. "com.a.b" + "t08_noad" gives "com.a.b.t08_noad" and then
    /// "t08_noad".
    /// </summary>
    private string bid = "";

    public static bool focused = false;
    /// <summary>
    /// Set by the IronSource rewarded event and used up when the ad closes, so closing an ad grants
    /// the reward only if the rewarded event came first.
    /// </summary>
    private bool rewarded;
    /// <summary>
    /// True from the UnityPurchasing.Initialize call until OnInitialized or OnInitializeFailed; it
    /// stops a second initialization while one is still pending.
    /// </summary>
    private bool requestingIAP;

    /// <summary>
    /// The save string read in Awake right after the "player" save is loaded.
    /// </summary>
    public static string localSave;

    /// <summary>
    /// When true, rewarded video counts as always available and grants at once, and BuySomething
    /// grants items locally without going through the store.
    /// </summary>
    public static bool isExpoMode = false;

    /// <summary>
    /// Third '|'-separated field of the user info string handled by OnKongregateAPILoaded.
    /// </summary>
    private string gameAuthToken = string.Empty;

    #region JS API integration

    /// <summary>
    /// Passed to IronSource.Agent.init in StartSupersonic.
    /// </summary>
    private string appKey = "IRONSOURCE_APP_KEY";

    #endregion JS API integration

    /// <summary>
    /// Maps a short product id to its price text. It is filled from store metadata by
    /// AddEntriesFromDictionary or from "id:price" strings by ReceiveItemPrice.
    /// </summary>
    public Dictionary<string, string> prices = new Dictionary<string, string>();

    /// <summary>
    /// Maps a transaction id (the receipt's orderId, or an empty key when the receipt has none) to
    /// the product waiting for Kongregate verification. An entry stays until its status is no
    /// longer "PROCESSING".
    /// </summary>
    private static Dictionary<string, Product> mPendingPurchases = new Dictionary<string, Product>();

    /// <summary>
    /// Transaction ids queued by VerifyRestoredProduct. When their verification completes they are
    /// granted again, but they are neither reported as sales nor confirmed to the store.
    /// </summary>
    private static HashSet<string> mRestoredTransactions = new HashSet<string>();

    /// <summary>
    /// Analytics fields set by SetStoreAnalytics and sent with each StartPurchase and
    /// FinishPurchase call that BuyProductID and OnReceiptVerificationComplete make.
    /// </summary>
    private Dictionary<string, object> purchaseFields = new Dictionary<string, object>();
    /// <summary>
    /// Set only in OnInitialized; GetGameInventoryMobile does nothing until it is true.
    /// </summary>
    public static bool IAPInitialized = false;

    // Product identifiers for all products capable of being purchased: 
    // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
    // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
    // also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)
    public static string[] iapConsumableIDs =  {
		"t01_pinatas1",
		"t03_pinatas2",
		"t01_pinatas2_flash",
		"t02_pinatas2_flash",
		"t05_pinatas3",
		"t02_pinatas3_flash",
		"t04_pinatas3_flash",
		"t03_pinatas3_flash",
		"t07_pinatas4",
		"t03_pinatas4_flash",
		"t05_pinatas4_flash",
		"t04_pinatas4_flash",
		"t09_pinatas5",
		"t06_pinatas5_flash",
		"t05_pinatas5_flash"
    };

    /// <summary>
    /// Ownership items. tryToRecuperate groups the tiers and sale variants of one item by the text
    /// after the first underscore, e.g. "doublegolds" for both "t10_doublegolds" and
    /// "t04_doublegolds_flash".
    /// </summary>
    public static string[] iapNonConsumableIDs = {
		"t10_doublegolds",
		"t04_doublegolds_flash",
		"t07_doublegolds_flash",
		"t05_doublegolds_flash",
		"t08_noad",
		"t03_noad_flash",
		"t06_noad_flash",
		"t04_noad_flash",
		"t06_superpinatas",
		"t02_superpinatas_flash",
		"t12_superpinatas",
		"t08_superpinatas_flash",
		"t06_superpinatas_flash",
		"t10_candycloner",
		"t05_candycloner_flash",
		"t30_everything",
		"t15_everything_discounted",
		"t05_doublechest",
		"t02_doublechest_flash",
	};

    /// <summary>
    /// Switched by the KongregateAdsAvailable and KongregateAdsUnavailable messages.
    /// </summary>
    public static bool adsAvailable = true;

    /// <summary>
    /// Sets up every service once. A duplicate instance only computes bid and then destroys its own
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        bid = Application.bundleIdentifier + ".";

        KongregateAPI.Settings.Debug = false;

        if (instance != null)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        else
        {
            instance = this;
            // The cloud callbacks are assigned before SocialLogin below, because a successful
            // sign-in starts a cloud load whose result comes back through them.
            GooglePlayCloudSave.FailCallback = OnLoadFail;
            GooglePlayCloudSave.LoadCallback = OnLoadedFromCloud;
            // The local "player" save is loaded first, so the cloud merge in OnLoadedFromCloud has
            // a local copy to compare against.
            SaveObject.Initialize();
            SaveObject.Load("player");
            localSave = SaveObject.GetSaveString();
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
            // The KongregateAPI.Settings values are all assigned before KongregateAPI.Initialize
            // below, so they are in place when it runs.
            string appToken = "KONGREGATE_APP_TOKEN_DEV";
            KongregateAPI.Settings.SwrveAppId = 0;
            KongregateAPI.Settings.SwrveApiKey = "SWRVE_API_KEY";
            KongregateAPI.Settings.AdjustEnvironment = "production";
            // This second assignment is the token that is actually passed to Initialize.
            appToken = "KONGREGATE_APP_TOKEN";
            KongregateAPI.Settings.SwrveConfig = new Dictionary<string, object>()
			{
				{"swrve.senderId","GCM_SENDER_ID"}
			};
            KongregateAPI.Settings.AdjustAppToken = "ADJUST_APP_TOKEN";
            KongregateAPI.Settings.AdjustEventTokenMap = new Dictionary<string, object>()
			{
				{"sale","ADJUST_SALE_TOKEN"},
				{"session","ADJUST_SESSION_TOKEN"},
				{"install","ADJUST_INSTALL_TOKEN"}
			};

            uniqueUserId = DeviceID.id;
            kongregate = KongregateAPI.Initialize(0L, appToken);
            // StartSupersonic runs after Initialize; ad event handlers later use the Kongregate
            // analytics through AddEvent.
            StartSupersonic();
            kongregate.Mobile.ButtonSetNativeRendering(false);

            // Saved games are enabled here because SocialLogin uses GooglePlayCloudSave to load
            // and save through Play Games.
            var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
				.EnableSavedGames()
				.Build();

            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            // recommended for debugging:
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
            // Activate the Google Play Games platform
            GooglePlayGames.PlayGamesPlatform.Activate();

            // A failed sign-in sets notRegistered to true, so a player whose sign-in failed is not
            // prompted again at startup; a later success sets it back to false.
            if (!SaveObject.Get<Settings>().notRegistered)
            {
                SocialLogin();
            }

            // The ready case is handled here directly because the event listener is only
            // registered on the next line.
            if (kongregate.IsReady())
            {
                OnAPIReady();
            }

            // EventCallback2 receives both the event name and its JSON, but only the name is used
            // to dispatch.
            kongregate.SetEventBundleListener(gameObject, EventCallback2);

            // The property dictionary is built again from the save on each call, so every
            // analytics event carries current values. AddEvent registers the same set again
            // through instance.
            KongregateAPI.GetAPI().Analytics.SetCommonPropsCallback(delegate
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("game_username", username);
                dictionary.Add("doors_passed", numDoorsPassed);
                dictionary.Add("max_distance", maxDistance);
                dictionary.Add("soft_currency_balance", currencyBalance);
                dictionary.Add("soft_currency_spent", currencySpent);
                dictionary.Add("soft_currency_earned", currencyEarn);
                dictionary.Add("soft_currency_2_balance", currencyBalance2);
                dictionary.Add("soft_currency_2_spent", currencySpent2);
                dictionary.Add("soft_currency_2_earned", currencyEarn2);

                return dictionary;
            });
        }
    }

    /// <summary>
    /// Registers every listed consumable and non-consumable with Unity IAP.
    /// </summary>
    public void InitiatePurchasing()
    {
        InitializePurchasing(iapConsumableIDs, iapNonConsumableIDs);
    }

    /// <summary>
    /// On success it checks the loaded achievements for either of two ids, resubmits all
    /// achievements, clears notRegistered and starts a cloud load that ends in OnLoadedFromCloud.
    /// On failure it only sets notRegistered.
    /// </summary>
    private void SocialLogin()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Social.LoadAchievements(achievements =>
                {
                    int i = achievements.Length;
                    // Counts from Length-1 down to 0; an empty array skips the loop.
                    while (i-- > 0)
                    {
                        if (achievements[i].id == "12_BuffedOut" || achievements[i].id == "CgkImaGRjoUDEAIQCw")
                        {
                            SaveObject.Get<Progress>().previouslyBuffedOut = true;
                        }
                    }
                    // Called inside the LoadAchievements callback, so previouslyBuffedOut is
                    // already set when the achievements are resubmitted.
                    MissionMaster2.SubmitAllAchievements();
                });
                SaveObject.Get<Settings>().notRegistered = false;

                GooglePlayCloudSave.Instance.LoadFromCloud(SaveObject.saveName);
            }
            else
            {
                SaveObject.Get<Settings>().notRegistered = true;
            }
        });
    }

    /// <summary>
    /// A failed cloud load leaves the local save as it is.
    /// </summary>
    private void OnLoadFail()
    {
    }

    /// <summary>
    /// Keeps whichever copy, cloud or local, has the higher FPI.RealProgress; a tie keeps the local
    /// copy and pushes it back to the cloud. The four ownership flags are then ORed, so an item
    /// owned in either copy survives. Example: local progress 500 with na true and cloud progress
    /// 800 with na false keeps the cloud save, then sets na back to true.
    /// </summary>
    private void OnLoadedFromCloud(string save)
    {
        // Taken before any load, so both the local-wins branch and the catch can put back the
        // exact local save.
        string localSave = SaveObject.GetSaveString();
        try
        {
            long localProgress = FPI.RealProgress();
            KongStats localKS = SaveObject.Get<KongStats>();
            bool hasGoldDoubler = localKS.bg;
            bool hasNoAds = localKS.na;
            bool hasSuperPinatas = localKS.sp;
            bool hasCandyDoubler = localKS.dc;
            SaveObject.LoadFromString(save);

            Debug.Log(FPI.RealProgress() + "<=" + localProgress);
            // Uses <= so a tie keeps the local copy.
            if (FPI.RealProgress() <= localProgress)
            {
                //local copy is better, load back
                SaveObject.LoadFromString(localSave);
                GooglePlayCloudSave.Instance.SaveToCloud(SaveObject.saveName, true);
            }
            // Fetched again because the KongStats in use now come from whichever save was loaded
            // last; the bools copied above still hold the local values.
            localKS = SaveObject.Get<KongStats>();
            localKS.bg = hasGoldDoubler || localKS.bg;
            localKS.na = hasNoAds || localKS.na;
            localKS.sp = hasSuperPinatas || localKS.sp;
            localKS.dc = hasCandyDoubler || localKS.dc;
        }
        catch (Exception e)
        {
            // Any failure while loading or comparing the cloud data puts the local save back and
            // overwrites the cloud with it.
            SaveObject.LoadFromString(localSave);
            GooglePlayCloudSave.Instance.SaveToCloud(SaveObject.saveName, true);
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Applies the same progress comparison and flag merge as OnLoadedFromCloud. The copy compared
    /// against comes from SaveObject.Load instead of a string, nothing is uploaded, and the winning
    /// progress is stored in SaveObject.progressCloud.
    /// </summary>
    private void OnLoadedFromCloudIOS()
    {
        string localSave = SaveObject.GetSaveString();
        try
        {
            long localProgress = FPI.RealProgress();
            KongStats localKS = SaveObject.Get<KongStats>();
            bool hasGoldDoubler = localKS.bg;
            bool hasNoAds = localKS.na;
            bool hasSuperPinatas = localKS.sp;
            bool hasCandyDoubler = localKS.dc;
            SaveObject.Load(string.Empty);

            if (FPI.RealProgress() <= localProgress)
            {
                //local copy is better, load back
                SaveObject.LoadFromString(localSave);
            }
            SaveObject.progressCloud = FPI.RealProgress();
            localKS = SaveObject.Get<KongStats>();
            localKS.bg = hasGoldDoubler || localKS.bg;
            localKS.na = hasNoAds || localKS.na;
            localKS.sp = hasSuperPinatas || localKS.sp;
            localKS.dc = hasCandyDoubler || localKS.dc;
        }
        catch (Exception e)
        {
            SaveObject.LoadFromString(localSave);
            Debug.Log(e);
        }
    }

    private void iosAchievementReportStatus(bool result)
    {
    }

    /// <summary>
    /// Returns at once while a store connection exists or is still pending. Otherwise it registers
    /// each id with the bid prefix, using the first array as consumables and the second as
    /// non-consumables.
    /// </summary>
    public void InitializePurchasing(string[] iapC, string[] iapNC)
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized() || requestingIAP)
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        for (int i = 0; i < iapC.Length; i++)
        {
            builder.AddProduct(bid + iapC[i], ProductType.Consumable);
        }
        for (int i = 0; i < iapNC.Length; i++)
        {
            builder.AddProduct(bid + iapNC[i], ProductType.NonConsumable);
        }
        // Set before Initialize so that a call made while the result is still on its way returns
        // early.
        requestingIAP = true;
        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Second currency, earned: the total number of keys held in Progress.
    /// </summary>
    public long currencyEarn2
    {
        get
        {
            long result = SaveObject.Get<Progress>().numKeys;
            return result;
        }
    }

    /// <summary>
    /// Second currency, spent: the entry of ShopStats.keysForChest at the current chestLevel, cast
    /// to int.
    /// </summary>
    public long currencySpent2
    {
        get
        {
            long result = ShopStats.keysForChest[(int)SaveObject.Get<Progress>().chestLevel];
            return result;
        }
    }

    /// <summary>
    /// Keys held minus the key cost at the current chest level; e.g. numKeys 12 with
    /// keysForChest[level] 5 gives 7.
    /// </summary>
    public long currencyBalance2
    {
        get
        {
            long result = SaveObject.Get<Progress>().numKeys - ShopStats.keysForChest[(int)SaveObject.Get<Progress>().chestLevel];
            return result;
        }
    }

    /// <summary>
    /// Gold earned and spent come from KongStats counters, and the gold balance comes from
    /// Progress.golds.
    /// </summary>
    public long currencyEarn
    {
        get
        {
            long result = SaveObject.Get<KongStats>().earn;
            return result;
        }
    }

    public long currencySpent
    {
        get
        {
            long result = SaveObject.Get<KongStats>().spent;
            return result;
        }
    }

    public long currencyBalance
    {
        get
        {
            long result = SaveObject.Get<Progress>().golds;
            return result;
        }
    }

    /// <summary>
    /// When time attack is open it reports bestDistanceTA. Otherwise it reports bestDistanceRift if
    /// that is above zero, else bestDistance. Each is scaled by 0.01, e.g. a bestDistance of 12345
    /// reports 123.45.
    /// </summary>
    public float maxDistance
    {
        get
        {
            if (SaveObject.Get<Progress>().timeAttackOpen)
            {
                return (float)SaveObject.Get<Progress>().bestDistanceTA * 0.01f;
            }
            float result = ((float)SaveObject.Get<Progress>().bestDistanceRift > 0f) ? ((float)SaveObject.Get<Progress>().bestDistanceRift * 0.01f) : ((float)SaveObject.Get<Progress>().bestDistance * 0.01f);
            return result;
        }
    }

    /// <summary>
    /// numDoors plus rift cast to int.
    /// </summary>
    public int numDoorsPassed
    {
        get
        {
            return SaveObject.Get<Progress>().numDoors + (int)SaveObject.Get<Progress>().rift;
        }
    }

    /// <summary>
    /// Read through the static kongregate handle, so it needs Awake to have run.
    /// </summary>
    public string username
    {
        get
        {
            return kongregate.Services.GetUsername();
        }
    }

    /// <summary>
    /// Sets up IronSource for rewarded video only, subscribes the ad event handlers, reads the
    /// current availability, turns on network tracking and runs IronSource's integration check.
    /// </summary>
    private void StartSupersonic()
    {
        IronSource.Agent.init(appKey, IronSourceAdUnits.REWARDED_VIDEO);

        // Add Rewarded Video Events
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += VideoStartEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += VideoEndEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoInitFailEvent;

        // Gives rewardedVideoAvailability a starting value before any availability event arrives.
        CheckIfVideoAvailable();
        IronSource.Agent.shouldTrackNetworkState(true);

        IronSource.Agent.validateIntegration();
    }

    /// <summary>
    /// Expo mode forces availability to true. The result is both stored and returned, so ShowAd and
    /// RewardedVideoInitFailEvent see the same value.
    /// </summary>
    public bool CheckIfVideoAvailable()
    {
        if (isExpoMode)
        {
            this.rewardedVideoAvailability = true;
        }
        else
            this.rewardedVideoAvailability = IronSource.Agent.isRewardedVideoAvailable();
        return this.rewardedVideoAvailability;
    }

    private void VideoEndEvent()
    {
    }

    private void VideoStartEvent()
    {
    }

    /// <summary>
    /// Keeps the cached availability in step with IronSource between explicit checks.
    /// </summary>
    private void VideoAvailabilityChangedEvent(bool available)
    {
        rewardedVideoAvailability = available;
    }

    /// <summary>
    /// If the rewarded event came before the close, it runs FPI.inst.afterAdCallback and clears the
    /// flag. Otherwise it only turns the BGM category back up.
    /// </summary>
    private void RewardedVideoAdClosedEvent()
    {
        if (rewarded)
        {
            FPI.inst.afterAdCallback();
            rewarded = false;
        }
        else
        {
            AudioController.SetCategoryVolume("BGM", 1.0f);
        }
    }

    /// <summary>
    /// Only raises a flag; the reward itself is granted when the ad closes.
    /// </summary>
    private void RewardedVideoAdRewardedEvent(IronSourcePlacement obj)
    {
        rewarded = true;
    }

    private void RewardedVideoAdOpenedEvent()
    {
        AudioController.SetCategoryVolume("BGM", 0.0f);
    }

    /// <summary>
    /// If video was reported available, the failure is treated as a watched ad: it runs
    /// afterAdCallback with BGM still at 0. Otherwise it runs the failure callback if one is set,
    /// picks the no-ad popup term and turns the BGM back up.
    /// </summary>
    private void RewardedVideoInitFailEvent(IronSourceError obj)
    {
        if (rewardedVideoAvailability)
        {
            AudioController.SetCategoryVolume("BGM", 0.0f);
            FPI.inst.afterAdCallback();
            rewarded = false;
        }
        else
        {
            if (FPI.inst.afterAdCallbackFailed != null)
                FPI.inst.afterAdCallbackFailed();
            // Error code 520 selects the "pop no store" term; every other code selects "ads
            // unavailable".
            if (obj.getErrorCode() == 520)
                UI.Get<I2.Loc.Localize>("pop_noAdavailable").SetTerm("pop no store");
            else
                UI.Get<I2.Loc.Localize>("pop_noAdavailable").SetTerm("ads unavailable");
            AudioController.SetCategoryVolume("BGM", 1.0f);
        }
    }

    private void RewardedVideoInitSuccessEvent()
    {
    }

    /// <summary>
    /// Dispatches on the Kongregate event name. After any event, including unknown names,
    /// GetGameInventory is called while hasGameInventory is false.
    /// </summary>
    private void EventCallback(string eventName)
    {
        switch (eventName)
        {
            case "KONG_API_EVENT_READY":
                OnAPIReady();
                break;

            case "KONG_API_EVENT_USER_CHANGED":
                OnUserChanged(false);
                break;

            case "KONG_API_EVENT_USER_INVENTORY":
                UpdateInventory();
                break;

            case "KONG_API_EVENT_RECEIPT_VERIFICATION_COMPLETED":
                OnReceiptVerificationComplete();
                break;
        }
        if (!hasGameInventory)
        {
            GetGameInventory();
        }
    }

    /// <summary>
    /// Same dispatch as EventCallback for the two-argument listener registered in Awake; eventJSON
    /// is not read.
    /// </summary>
    private void EventCallback2(string eventName, string eventJSON)
    {
        switch (eventName)
        {
            case "KONG_API_EVENT_READY":
                OnAPIReady();
                break;

            case "KONG_API_EVENT_USER_CHANGED":
                OnUserChanged(false);
                break;

            case "KONG_API_EVENT_USER_INVENTORY":
                UpdateInventory();
                break;

            case "KONG_API_EVENT_RECEIPT_VERIFICATION_COMPLETED":
                OnReceiptVerificationComplete();
                break;
        }
        if (!hasGameInventory)
        {
            GetGameInventory();
        }
    }

    public void GetGameInventory()
    {
    }

    /// <summary>
    /// Fills prices only once, only on an iPhone, OSX or Android player, and only after IAP has
    /// been set up; otherwise it returns without doing anything.
    /// </summary>
    public void GetGameInventoryMobile()
    {
        if (hasMobileGameInventory)
            return;
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.Android)
            return;
        if (!IAPInitialized)
            return;

        AddEntriesFromDictionary(iapConsumableIDs);
        AddEntriesFromDictionary(iapNonConsumableIDs);
    }

    /// <summary>
    /// For each short id the store knows, it copies the localized price string into prices under
    /// the short id, without the bid prefix. Dictionary.Add requires that the key is not already
    /// present.
    /// </summary>
    private void AddEntriesFromDictionary(string[] dic)
    {
        for (int i = 0; i < dic.Length; i++)
        {
            string productID = dic[i];
            if (m_StoreController.products.WithID(bid + productID) != null)
            {
                string value = m_StoreController.products.WithID(bid + productID).metadata.localizedPriceString;
                prices.Add(productID, value);
                hasMobileGameInventory = true;
            }
        }
    }

    /// <summary>
    /// Clears requesting; the string argument is ignored.
    /// </summary>
    private void StopRequest(string nothing)
    {
        requesting = false;
    }

    // Receive assets inventory
    private void ReceiveItemPrice(string item)
    {
        // Parses "id:price" at the first colon, e.g. "t08_noad:1.99" stores "1.99" under
        // "t08_noad". The first price seen for an id wins, and the input must contain a colon.
        hasGameInventory = true;

        int separation = item.IndexOf(":");
        string ProductID = item.Substring(0, separation);
        if (prices.ContainsKey(ProductID))
        {
            return;
        }
        string itemPrice = item.Substring(separation + 1);

        prices.Add(ProductID, itemPrice);
    }

    // Read inventory
    private void UpdateInventory()
    {
        // Rebuilds each ownership flag from the Kongregate item list by plain assignment, so a
        // flag can also go back to false. It signals bc and sp changes, checks flash sales for
        // owned items, saves, and then uses up any remaining consumable items through UsePinata.
        inventoryUpToDate = true;

        // as we update double cash packs individually and these packs interfere with each other in the ways we handle it
        // we need to track the previously bought double cash pack to properly execute
        bool hadDoubleChest = SaveObject.Get<KongStats>().bc;

        // Both double-chest ids set bc.
        SaveObject.Get<KongStats>().bc = kongregate.Mtx.HasItem("t02_doublechest_flash") || kongregate.Mtx.HasItem("t05_doublechest");
        if (hadDoubleChest != SaveObject.Get<KongStats>().bc)
        {
            Master.caller.Call("UpdateHasDoubleChestStatus");
        }
        // The "everything" bundles count toward bg, na, sp and dc, but not toward bc.
        SaveObject.Get<KongStats>().bg = kongregate.Mtx.HasItem("t07_doublegolds_flash") || kongregate.Mtx.HasItem("t04_doublegolds_flash") || kongregate.Mtx.HasItem("t10_doublegolds") || kongregate.Mtx.HasItem("t05_doublegolds_flash") || kongregate.Mtx.HasItem("t30_everything") || kongregate.Mtx.HasItem("t15_everything_discounted");
        SaveObject.Get<KongStats>().na = kongregate.Mtx.HasItem("t03_noad_flash") || kongregate.Mtx.HasItem("t08_noad") || kongregate.Mtx.HasItem("t06_noad_flash") || kongregate.Mtx.HasItem("t04_noad_flash") || kongregate.Mtx.HasItem("t30_everything") || kongregate.Mtx.HasItem("t15_everything_discounted");

        // The old value is kept so SuperPinataStateChanged is sent only when sp actually changes.
        bool supersAvailable = (bool)SaveObject.Get<KongStats>().sp;
        SaveObject.Get<KongStats>().sp = kongregate.Mtx.HasItem("t02_superpinatas_flash") || kongregate.Mtx.HasItem("t06_superpinatas") || kongregate.Mtx.HasItem("t08_superpinatas_flash") || kongregate.Mtx.HasItem("t12_superpinatas") || kongregate.Mtx.HasItem("t06_superpinatas_flash") || kongregate.Mtx.HasItem("t30_everything") || kongregate.Mtx.HasItem("t15_everything_discounted");

        SaveObject.Get<KongStats>().dc = kongregate.Mtx.HasItem("t05_candycloner_flash") || kongregate.Mtx.HasItem("t10_candycloner") || kongregate.Mtx.HasItem("t30_everything") || kongregate.Mtx.HasItem("t15_everything_discounted");

        if (supersAvailable != (bool)SaveObject.Get<KongStats>().sp)
        {
            Master.caller.Call("SuperPinataStateChanged");
        }

        // Each owned flag passes its base product id to CheckFlashSale.
        if (SaveObject.Get<KongStats>().bc)
            FPI.inst.CheckFlashSale("t05_doublechest");
        if (SaveObject.Get<KongStats>().na)
            FPI.inst.CheckFlashSale("t08_noad");
        if (SaveObject.Get<KongStats>().bg)
            FPI.inst.CheckFlashSale("t10_doublegolds");
        if (SaveObject.Get<KongStats>().sp)
            FPI.inst.CheckFlashSale("t12_superpinatas");
        if (SaveObject.Get<KongStats>().dc)
            FPI.inst.CheckFlashSale("t10_candycloner");

        // progressCloud is updated before Save so the saved data carries the current progress.
        SaveObject.progressCloud = FPI.RealProgress();
        SaveObject.Save();

        Master.caller.Call("updateNewPurchase");

        // Called after saving; any item granted by UsePinata arrives later through OnPinataUse.
        UsePinata();
    }

    /// <summary>
    /// These four messages take a string argument that none of them reads.
    /// </summary>
    public void KongregateAdsAvailable(string param)
    {
        adsAvailable = true;
    }

    public void KongregateAdsUnavailable(string param)
    {
        adsAvailable = false;
    }

    /// <summary>
    /// Shows the focus-lost page, cancels the pending "noAdLa" action in the Play state and mutes
    /// the BGM while the ad runs.
    /// </summary>
    public void KongregateAdOpened(string param)
    {
        FPI.inst.ShowFocusLost();
        PuppetMaster.CancelWaitToDo("noAdLa", GameState.Play);
        AudioController.SetCategoryVolume("BGM", 0.0f);
    }

    public void KongregateAdCompleted(string param)
    {
        FPI.inst.afterAdCallback();
        AudioController.SetCategoryVolume("BGM", 1.0f);
    }

    /// <summary>
    /// Runs the failure callback only if one is set; the BGM is turned back up in both the
    /// completed and the abandoned case.
    /// </summary>
    public void KongregateAdAbandoned(string param)
    {
        if (FPI.inst.afterAdCallbackFailed != null)
            FPI.inst.afterAdCallbackFailed();
        AudioController.SetCategoryVolume("BGM", 1.0f);
    }

    public void OnUserChanged(bool uponRefresh)
    {
    }

    /// <summary>
    /// Waits 10 units through PuppetMaster.WaitToDo, then logs an "initialized" analytics event and
    /// submits the stat "initialized" with value 1.
    /// </summary>
    private void OnAPIReady()
    {
        PuppetMaster.WaitToDo(delegate
        {
            const string key = "initialized";
            AddEvent(key, new Dictionary<string, object> { { "value", 1 } });
            SubmitStat(key, 1);
        }, 10);
    }

    private void OnKongregateAPILoaded(string userInfoString)
    {
        isKongregate = true;
        // Expects at least three '|'-separated fields, with a whole number first; e.g. "123|x|abc"
        // gives userId 123 and token "abc", and the middle field is ignored.
        string[] paramList = userInfoString.Split(new string[] { "|" }, StringSplitOptions.None);
        userId = int.Parse(paramList[0]);
        gameAuthToken = paramList[2];
    }

    /// <summary>
    /// Records the focus state and does nothing else while no Kongregate API exists. On focus gain
    /// it hides the FocusLost page after a delay (only when the UI is ready), resumes the API and
    /// runs nextFocusCallback; on focus loss it pauses the API.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        focused = focusStatus;
        if (KongregateAPI.GetAPI() == null)
        {
            return;
        }
        if (focusStatus)
        {
            if (UI.ready)
            {
                PuppetMaster.WaitToDo(delegate
                {
                    UI.GetPage("FocusLost").Hide();
                }, 3);
            }
            KongregateAPI.GetAPI().OnResume();
            // The callback is cleared after it runs, so it fires on one focus gain only.
            if (nextFocusCallback != null)
            {
                nextFocusCallback();
                nextFocusCallback = null;
            }
        }
        else
        {
            KongregateAPI.GetAPI().OnPause();
        }
    }

    /// <summary>
    /// Passes the pause state on to IronSource.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }

    /// <summary>
    /// When a store controller exists, it first tries to recover an already-owned item of the same
    /// family instead of buying it again. Then expo mode grants the item locally, and any other
    /// case goes through the store.
    /// </summary>
    public void BuySomething(string toBuy)
    {
        if (m_StoreController != null)
        {
            // tryToRecuperate needs an underscore in toBuy.
            if (tryToRecuperate(toBuy))
            {
                return;
            }
        }

        // isDesktop is always false here, so only isExpoMode selects the local grant.
        bool isDesktop = false;
        if (isExpoMode || isDesktop)
        {
            bool hadDoubleChest = SaveObject.Get<KongStats>().bc;
            if (toBuy == "t02_doublechest_flash" || toBuy == "t05_doublechest")
            {
                SaveObject.Get<KongStats>().bc = true;
            }
            // Sends the double-chest update whenever bc was false before this call, whatever item
            // was bought.
            if (!hadDoubleChest)
            {
                Master.caller.Call("UpdateHasDoubleChestStatus");
            }
            if (toBuy == "t07_doublegolds_flash" || toBuy == "t10_doublegolds" || toBuy == "t05_doublegolds_flash" || toBuy == "t30_everything" || toBuy == "t15_everything_discounted")
            {
                SaveObject.Get<KongStats>().bg = true;
            }
            if (toBuy == "t06_noad_flash" || toBuy == "t08_noad" || toBuy == "t04_noad_flash" || toBuy == "t30_everything" || toBuy == "t15_everything_discounted")
            {
                SaveObject.Get<KongStats>().na = true;
            }
            if (toBuy == "t05_candycloner_flash" || toBuy == "t10_candycloner" || toBuy == "t30_everything" || toBuy == "t15_everything_discounted")
            {
                SaveObject.Get<KongStats>().dc = true;
                FPI.inst.GetCandyDoubler();
            }
            // The local grant repeats the flag rules of ProductBoughtAfterVerification, but this
            // list does not include the t04_doublegolds_flash or t03_noad_flash ids.
            bool hadSuperPinatas = (bool)SaveObject.Get<KongStats>().sp;
            if (toBuy == "t08_superpinatas_flash" || toBuy == "t12_superpinatas" || toBuy == "t06_superpinatas_flash" || toBuy == "t30_everything" || toBuy == "t15_everything_discounted")
            {
                SaveObject.Get<KongStats>().sp = true;
            }
            if (!hadSuperPinatas)
            {
                Master.caller.Call("SuperPinataStateChanged");
            }
            if (SaveObject.Get<KongStats>().bc)
                FPI.inst.CheckFlashSale("t05_doublechest");
            if (SaveObject.Get<KongStats>().na)
                FPI.inst.CheckFlashSale("t08_noad");
            if (SaveObject.Get<KongStats>().bg)
                FPI.inst.CheckFlashSale("t10_doublegolds");
            if (SaveObject.Get<KongStats>().sp)
                FPI.inst.CheckFlashSale("t12_superpinatas");
            if (SaveObject.Get<KongStats>().dc)
                FPI.inst.CheckFlashSale("t10_candycloner");

            // Consumable ids grant piñatas through OnPinataUse; non-consumable ids match no case
            // there and pass through.
            OnPinataUse(toBuy);
            Master.caller.Call("updateNewPurchase");
            SaveObject.progressCloud = FPI.RealProgress();
            SaveObject.Save();
        }
        else
        {
            this.BuyProductID(toBuy);
        }
    }

    /// <summary>
    /// Takes the text after the first underscore as the family, e.g. "t07_doublegolds_flash" gives
    /// "doublegolds". It scans the non-consumables from last to first and sends the first one that
    /// holds a receipt for restore verification, returning true. Because the match is a substring
    /// test, "everything" also matches "t15_everything_discounted".
    /// </summary>
    private bool tryToRecuperate(string toBuy)
    {
        string[] splitBuy = toBuy.Split(new char[] { '_' });
        string idToFind = splitBuy[1];
        int i = iapNonConsumableIDs.Length;
        while (i-- > 0)
        {
            string idInArray = iapNonConsumableIDs[i];
            if (idInArray.Contains(idToFind))
            {
                Product theProduct = m_StoreController.products.WithID(bid + idInArray);
                if (theProduct != null && theProduct.definition.type != ProductType.Consumable && theProduct.hasReceipt)
                {
                    VerifyRestoredProduct(theProduct);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Parses the receipt as nested JSON: the outer "Payload" string holds "json" and "signature",
    /// and "json" holds "orderId". An id that is already pending is skipped. Otherwise the id is
    /// marked as restored, queued and sent to Kongregate. Any parse or lookup exception is logged
    /// and the product is not queued.
    /// </summary>
    private void VerifyRestoredProduct(Product product)
    {
        try
        {
            Dictionary<string, object> dictReceipt = IronSourceJSON.Json.Deserialize(product.receipt) as Dictionary<string, object>;
            Dictionary<string, object> dictPayloadReceipt = IronSourceJSON.Json.Deserialize(dictReceipt["Payload"] as string) as Dictionary<string, object>;
            Dictionary<string, object> dictJsonReceipt = IronSourceJSON.Json.Deserialize(dictPayloadReceipt["json"] as string) as Dictionary<string, object>;
            // A receipt without orderId is keyed under an empty id, the same fallback
            // KongPurchaseProcess uses.
            string transactionId = dictJsonReceipt.ContainsKey("orderId") ? (dictJsonReceipt["orderId"] as string) : string.Empty;
            if (mPendingPurchases.ContainsKey(transactionId))
            {
                return;
            }
            mRestoredTransactions.Add(transactionId);
            mPendingPurchases[transactionId] = product;
            KongregateAPI.GetAPI().Mtx.VerifyGoogleReceipt(dictPayloadReceipt["json"] as string, dictPayloadReceipt["signature"] as string);
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Asks Kongregate for the user's item list; the result string is not read.
    /// </summary>
    private void OnKredPurchaseResult(string result)
    {
        KongregateAPI.GetAPI().Mtx.RequestUserItemList();
    }

    /// <summary>
    /// Builds and returns a new dictionary whose type is "double cash"; the purchaseFields field is
    /// left unchanged.
    /// </summary>
    private Dictionary<string, object> getPurchaseFields()
    {
        Dictionary<string, object> purchaseFields = new Dictionary<string, object>
        {
            { "type", "double cash" },
        };
        return purchaseFields;
    }

    /// <summary>
    /// Submit goes through KongregateAPI.GetAPI(), while SubmitStat below uses the static
    /// kongregate handle.
    /// </summary>
    internal void Submit(string name, long value)
    {
        KongregateAPI.GetAPI().Stats.Submit(name, value);
    }

    /// <summary>
    /// When video is available it logs an "ad_start" event, with reason 3 reported as "Retry" and
    /// any other reason as "Rewarded Video". Expo mode then runs the reward callback at once,
    /// otherwise IronSource shows the video. When no video is available, FPI.inst.NoAdAvailable
    /// runs instead.
    /// </summary>
    internal void ShowAd(int reason)
    {
        if (CheckIfVideoAvailable())
        {
            // Delegate equality compares both target and method, so only a callback set to
            // GetChestMoneyDoubleOnAd on the same FPI instance counts as the double-chest offer.
            if (FPI.inst.afterAdCallback != new Action(FPI.inst.GetChestMoneyDoubleOnAd))
            {
                AddEvent("ad_start", new Dictionary<string, object>
				{
					{"is_optional", true},
					{"ad_type", reason == 3 ? "Retry" : "Rewarded Video"},
					{"context_of_offer", "Pinata offer"}
				});
            }
            else
            {
                AddEvent("ad_start", new Dictionary<string, object>
				{
					{"is_optional", true},
					{"ad_type", reason == 3 ? "Retry" : "Rewarded Video"},
					{"context_of_offer", "Double chest offer"}
				});
            }
            if (isExpoMode)
                FPI.inst.afterAdCallback();
            else
                IronSource.Agent.showRewardedVideo();
        }
        else
        {
            FPI.inst.NoAdAvailable();
        }
    }

    /// <summary>
    /// Runs script in the hosting page through Application.ExternalEval. The script lists the
    /// user's Kongregate items and uses every item with remaining_uses above 0. Each successful use
    /// sends OnPinataUse back to this GameObject, found by its name, with the item's identifier.
    /// </summary>
    public void UsePinata()
    {
        // The inner function captures each item, so each use callback reports its own item rather
        // than the last one in the loop.
        Application.ExternalEval(@"kongregate.mtx.requestUserItemList( null ,function(result){
		if( result.success ){
			var i = result.data.length;
			while(i-- >0){
				var item = result.data[i];
				if(item.remaining_uses>0){
					(function(theItem){
					kongregate.mtx.useItemInstance(theItem.id, function(result){
						if(result.success){
							kongregateUnitySupport.getUnityObject().SendMessage('" + this.name + @"', 'OnPinataUse', theItem.identifier);
						}
					});
					})(item);
				}
			}
		}
	});");
    }

    /// <summary>
    /// Maps each piñata product to a grant and adds the same count to KongStats.pb; unknown ids,
    /// including every non-consumable, do nothing. Example: "t05_pinatas3" calls GetXPinatas(0, 6)
    /// and adds 6 to pb.
    /// </summary>
    public void OnPinataUse(string identifier)
    {
        switch (identifier)
        {
            case "t01_pinatas1_super_flash":
            case "t01_pinatas1_super":
            case "t01_pinatas1":
            case "t01_pinatas1_flash":
                // The first tier passes its single piñata as the first argument; every other tier
                // passes 0 first and its count second.
                FPI.inst.GetXPinatas(1, 0);
                KongStats ksSoftLevelCurr = SaveObject.Get<KongStats>();
                ksSoftLevelCurr.pb += 1;
                break;
            case "t03_pinatas2":
            case "t01_pinatas2_flash":
            case "t02_pinatas2_flash":
                FPI.inst.GetXPinatas(0, 3);
                KongStats ksSoftLevelCurr2 = SaveObject.Get<KongStats>();
                ksSoftLevelCurr2.pb += 3;
                break;
            case "t05_pinatas3":
            case "t02_pinatas3_flash":
            case "t04_pinatas3_flash":
            case "t03_pinatas3_flash":
                FPI.inst.GetXPinatas(0, 6);
                KongStats ksSoftLevelCurr3 = SaveObject.Get<KongStats>();
                ksSoftLevelCurr3.pb += 6;
                break;
            case "t07_pinatas4":
            case "t03_pinatas4_flash":
            case "t05_pinatas4_flash":
            case "t04_pinatas4_flash":
                FPI.inst.GetXPinatas(0, 10);
                KongStats ksSoftLevelCurr4 = SaveObject.Get<KongStats>();
                ksSoftLevelCurr4.pb += 10;
                break;
            case "t09_pinatas5":
            case "t06_pinatas5_flash":
            case "t05_pinatas5_flash":
                FPI.inst.GetXPinatas(0, 15);
                KongStats ksSoftLevelCurr5 = SaveObject.Get<KongStats>();
                ksSoftLevelCurr5.pb += 15;
                break;
        }
    }

    /// <summary>
    /// Logs an "economy_transactions" analytics event from the four values it is given.
    /// </summary>
    public void TrackEconomyTransactions(string type, string resources_summary, long soft_currency_change, string context_of_offer)
    {
        AddEvent("economy_transactions", new Dictionary<string, object>
		{
			{"type", type},
			{"resources_summary", resources_summary},
			{"soft_currency_change", soft_currency_change},
			{"context_of_offer", context_of_offer}
		});
    }

    /// <summary>
    /// Static, so it relies on both instance and kongregate having been set in Awake. Before each
    /// event it registers the common-properties callback again, built from instance's current
    /// values.
    /// </summary>
    public static void AddEvent(string eventName, Dictionary<string, object> dict)
    {
        KongregateAPI.GetAPI().Analytics.SetCommonPropsCallback(delegate
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("game_username", instance.username);
            dictionary.Add("doors_passed", instance.numDoorsPassed);
            dictionary.Add("max_distance", instance.maxDistance);
            dictionary.Add("soft_currency_balance", instance.currencyBalance);
            dictionary.Add("soft_currency_spent", instance.currencySpent);
            dictionary.Add("soft_currency_earned", instance.currencyEarn);
            dictionary.Add("soft_currency_2_balance", instance.currencyBalance2);
            dictionary.Add("soft_currency_2_spent", instance.currencySpent2);
            dictionary.Add("soft_currency_2_earned", instance.currencyEarn2);

            return dictionary;
        });
        kongregate.Analytics.AddEvent(eventName, dict);
    }

    internal void scrollToMe()
    {
    }

    internal void SubmitStat(string stat, long value)
    {
        kongregate.Stats.Submit(stat, value);
    }

    /// <summary>
    /// Takes the bid prefix off the store id. A recognized id goes to Kongregate verification and
    /// returns Pending, so Unity IAP keeps the purchase open until ConfirmPendingPurchase runs in
    /// OnReceiptVerificationComplete. An unknown id is reported as FAIL and completed at once.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string prodID = args.purchasedProduct.definition.id;
        prodID = prodID.Substring(prodID.LastIndexOf(".") + 1);
        if (System.Array.IndexOf(iapNonConsumableIDs, prodID) > -1 || System.Array.IndexOf(iapConsumableIDs, prodID) > -1)
        {
            KongPurchaseProcess(args);
            return PurchaseProcessingResult.Pending;
        }
        else
        {
            IAnalytics analytics = KongregateAPI.GetAPI().Analytics;
            analytics.FinishPurchase("FAIL", "Unrecognized product", new Dictionary<string, object>
			{
				{"type", "Gold Pack"}
			});
            return PurchaseProcessingResult.Complete;
        }
    }

    private void KongPurchaseProcess(PurchaseEventArgs args)
    {
        Dictionary<string, object> dictReceipt = IronSourceJSON.Json.Deserialize(args.purchasedProduct.receipt) as Dictionary<string, object>;
        Dictionary<string, object> dictPayloadReceipt = IronSourceJSON.Json.Deserialize(dictReceipt["Payload"] as string) as Dictionary<string, object>;
        Dictionary<string, object> dictJsonReceipt = IronSourceJSON.Json.Deserialize(dictPayloadReceipt["json"] as string) as Dictionary<string, object>;

        // If we have the real receipt, use its orderId; otherwise fall back to an empty key for
        // the verification status lookup.
        string transactionId = dictJsonReceipt.ContainsKey("orderId") ? (dictJsonReceipt["orderId"] as string) : string.Empty;
        // A second purchase with the same transaction id replaces the product already queued under
        // it.
        mPendingPurchases[transactionId] = args.purchasedProduct;

        string receiptJSON = dictPayloadReceipt["json"] as string;
        string signature = dictPayloadReceipt["signature"] as string;
        // Sends the receipt JSON and signature from the payload; the result comes back as a
        // receipt-verification event.
        KongregateAPI.GetAPI().Mtx.VerifyGoogleReceipt(receiptJSON, signature);
    }

    /// <summary>
    /// Asks Kongregate for the status of every queued transaction. Each one that is no longer
    /// "PROCESSING" is resolved: "VALID" grants the item, and non-restored purchases are also
    /// reported as sales; "INVALID" non-restored purchases are reported as RECEIPT_FAIL. Every
    /// resolved non-restored purchase is confirmed to the store, whatever its status.
    /// </summary>
    private void OnReceiptVerificationComplete()
    {
        // Unresolved entries are collected in a new dictionary so the one being enumerated is not
        // changed during the loop.
        Dictionary<string, Product> tempPendingPurchases = new Dictionary<string, Product>();
        foreach (string transactionId in mPendingPurchases.Keys)
        {
            string status = KongregateAPI.GetAPI().Mtx.ReceiptVerificationStatus(transactionId);
            if (status != "PROCESSING")
            {
                Product productInReceipt = mPendingPurchases[transactionId];

                string receipt = productInReceipt.receipt;
                Dictionary<string, object> dictReceipt = IronSourceJSON.Json.Deserialize(receipt) as Dictionary<string, object>;
                Dictionary<string, object> dictPayload = IronSourceJSON.Json.Deserialize(dictReceipt["Payload"] as string) as Dictionary<string, object>;
                string transactionReceiptJSON = dictPayload["json"] as string;
                string signature = dictPayload["signature"] as string;

                // Remove both tests and clears the restored mark in one step.
                bool restored = mRestoredTransactions.Remove(transactionId);

                if (status == "VALID")
                {
                    ProductBoughtAfterVerification(productInReceipt);
                    if (!restored)
                        KongregateAPI.GetAPI().Analytics.FinishPurchase("SUCCESS", transactionReceiptJSON, this.purchaseFields, signature);
                }
                else if (status == "INVALID" && !restored)
                {
                    KongregateAPI.GetAPI().Analytics.FinishPurchase("RECEIPT_FAIL", transactionReceiptJSON, this.purchaseFields);
                }

                if (!restored)
                    m_StoreController.ConfirmPendingPurchase(productInReceipt);
            }
            else
            {
                tempPendingPurchases[transactionId] = mPendingPurchases[transactionId];
            }
        }
        // Only transactions still being processed carry over to the next verification event.
        mPendingPurchases = tempPendingPurchases;
    }

    /// <summary>
    /// Sets ownership flags by exact ordinal comparison of the short product id, then grants any
    /// piñatas, refreshes the purchase UI and saves with the updated progress.
    /// </summary>
    private void ProductBoughtAfterVerification(Product purchasedProduct)
    {
        bool hadDoubleChest = SaveObject.Get<KongStats>().bc;
        string productId = purchasedProduct.definition.id;
        productId = productId.Substring(productId.LastIndexOf(".") + 1);
        if (string.Equals(productId, "t05_doublechest", System.StringComparison.Ordinal) || string.Equals(productId, "t02_doublechest_flash", System.StringComparison.Ordinal))
        {
            SaveObject.Get<KongStats>().bc = true;
        }
        // Sends the double-chest update whenever bc was false before this call, even if another
        // product was bought.
        if (!hadDoubleChest)
        {
            Master.caller.Call("UpdateHasDoubleChestStatus");
        }
        if (string.Equals(productId, "t10_doublegolds", System.StringComparison.Ordinal) || string.Equals(productId, "t04_doublegolds_flash", System.StringComparison.Ordinal) || string.Equals(productId, "t07_doublegolds_flash", System.StringComparison.Ordinal) || string.Equals(productId, "t05_doublegolds_flash", System.StringComparison.Ordinal) || string.Equals(productId, "t30_everything", System.StringComparison.Ordinal) || string.Equals(productId, "t15_everything_discounted", System.StringComparison.Ordinal))
        {
            SaveObject.Get<KongStats>().bg = true;
        }
        if (string.Equals(productId, "t08_noad", System.StringComparison.Ordinal) || string.Equals(productId, "t03_noad_flash", System.StringComparison.Ordinal) || string.Equals(productId, "t06_noad_flash", System.StringComparison.Ordinal) || string.Equals(productId, "t04_noad_flash", System.StringComparison.Ordinal) || string.Equals(productId, "t30_everything", System.StringComparison.Ordinal) || string.Equals(productId, "t15_everything_discounted", System.StringComparison.Ordinal))
        {
            SaveObject.Get<KongStats>().na = true;
        }
        if (string.Equals(productId, "t10_candycloner", System.StringComparison.Ordinal) || string.Equals(productId, "t05_candycloner_flash", System.StringComparison.Ordinal) || string.Equals(productId, "t30_everything", System.StringComparison.Ordinal) || string.Equals(productId, "t15_everything_discounted", System.StringComparison.Ordinal))
        {
            SaveObject.Get<KongStats>().dc = true;
            FPI.inst.GetCandyDoubler();
        }
        // The old sp value is taken before the update, so SuperPinataStateChanged is sent whenever
        // sp was false before this call.
        bool hadSuperPinatas = (bool)SaveObject.Get<KongStats>().sp;
        if (string.Equals(productId, "t06_superpinatas", System.StringComparison.Ordinal) || string.Equals(productId, "t02_superpinatas_flash", System.StringComparison.Ordinal) || string.Equals(productId, "t12_superpinatas", System.StringComparison.Ordinal) || string.Equals(productId, "t08_superpinatas_flash", System.StringComparison.Ordinal) || string.Equals(productId, "t06_superpinatas_flash", System.StringComparison.Ordinal) || string.Equals(productId, "t30_everything", System.StringComparison.Ordinal) || string.Equals(productId, "t15_everything_discounted", System.StringComparison.Ordinal))
        {
            SaveObject.Get<KongStats>().sp = true;
        }
        if (!hadSuperPinatas)
        {
            Master.caller.Call("SuperPinataStateChanged");
        }
        // Flash-sale checks are skipped when FPI.inst is null, but the grant and save below still
        // run.
        if (FPI.inst != null)
        {
            if (SaveObject.Get<KongStats>().bc)
                FPI.inst.CheckFlashSale("t05_doublechest");
            if (SaveObject.Get<KongStats>().na)
                FPI.inst.CheckFlashSale("t08_noad");
            if (SaveObject.Get<KongStats>().dc)
                FPI.inst.CheckFlashSale("t10_candycloner");
            if (SaveObject.Get<KongStats>().bg)
                FPI.inst.CheckFlashSale("t10_doublegolds");
            if (SaveObject.Get<KongStats>().sp)
                FPI.inst.CheckFlashSale("t12_superpinatas");
        }

        // Only consumable ids match a case in OnPinataUse.
        OnPinataUse(productId);
        Master.caller.Call("updateNewPurchase");
        SaveObject.progressCloud = FPI.RealProgress();
        SaveObject.Save();
    }

    /// <summary>
    /// Reports the failure with the product's transaction id and the failure reason.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        IAnalytics analytics = KongregateAPI.GetAPI().Analytics;
        analytics.FinishPurchase("FAIL", product.transactionID, new Dictionary<string, object>
		{
			{"fail_reason",failureReason.ToString()}
		});
    }

    /// <summary>
    /// Stores the store handles, clears the pending flag and runs any queued callback, such as the
    /// RestorePurchases retry. It then reads prices and tries to recover three families.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        IAPInitialized = true;
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        requestingIAP = false;
        if (OnInitializedCallback != null)
        {
            OnInitializedCallback();
            OnInitializedCallback = null;
        }
        GetGameInventoryMobile();
        // Each call covers a whole family, e.g. "t10_doublegolds" gives "doublegolds", which also
        // matches its flash variants, and "t30_everything" also matches the discounted bundle.
        tryToRecuperate("t10_doublegolds");
        tryToRecuperate("t10_candycloner");
        tryToRecuperate("t30_everything");
    }

    /// <summary>
    /// Only clears the pending flag, so a later InitializePurchasing call can try again; any queued
    /// OnInitializedCallback stays in place.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        requestingIAP = false;
    }

    /// <summary>
    /// Call it before BuyProductID so StartPurchase and FinishPurchase carry this context and type.
    /// </summary>
    public void SetStoreAnalytics(string context, string type)
    {
        purchaseFields["context_of_offer"] = context;
        purchaseFields["type"] = type;
    }

    /// <summary>
    /// Adds the bid prefix, then starts the purchase only if the store is ready and the product
    /// exists and can be bought. Every other outcome, including an exception, is reported to
    /// analytics as FAIL with a reason.
    /// </summary>
    private void BuyProductID(string productId)
    {
        productId = bid + productId;
        try
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    // Starts the Kongregate purchase record with the store-specific id and a
                    // quantity of 1 before the store flow begins.
                    KongregateAPI.GetAPI().Analytics.StartPurchase(product.definition.storeSpecificId, 1, this.purchaseFields);
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    KongregateAPI.GetAPI().Analytics.FinishPurchase("FAIL", "product not found or available", this.purchaseFields);
                }
            }
            else
            {
                KongregateAPI.GetAPI().Analytics.FinishPurchase("FAIL", "purchasing not initialized", this.purchaseFields);
            }
        }
        catch (System.Exception e)
        {
            KongregateAPI.GetAPI().Analytics.FinishPurchase("FAIL", e.Message, this.purchaseFields);
        }
    }

    /// <summary>
    /// If the store is not ready, it queues itself, starts initialization and returns.
    /// OnInitialized calls it again, and that second run reaches the restore below.
    /// </summary>
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // Replaces any callback queued earlier, and stays queued if initialization fails until
            // a later one succeeds.
            OnInitializedCallback = new Action(RestorePurchases);
            InitiatePurchasing();
            // ... report the fact ...
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Fetch the Apple store-specific subsystem.
        var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
        // Begin the asynchronous process of restoring purchases. Expect a confirmation response in
        // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
        apple.RestoreTransactions((result) =>
        {
        });
    }
}
