/*
 * Connects the game to the Facebook SDK. It initializes the SDK, logs in with read permissions,
 * builds a leaderboard from the friends list and app scores, posts and shares the high score,
 * downloads avatars and sends app invites in batches. InitNLogin starts the chain: SDK init, or a
 * one-second CheckFbInit wait, leads to LoginCallback. On success LoginCallback calls
 * SetFacebookRelatedData, which requests the profile (OnGetMe) and loads the leaderboard.
 * ParseData caches every parsed entry by id in facebookEntriesStorage, so friend rows, score rows
 * and the profile share the same FacebookEntry objects. The cancelled, inProcess and trying flags
 * block re-entry or make callbacks return early, and LogoutFB clears the shared entry state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

namespace TELSALIA
{
	public class FBManager : MonoBehaviour
	{
		/// <summary>
		/// Static and filled in Awake from Resources, so it can be read without going through an
		/// FBManager instance.
		/// </summary>
		public static GameObject friendInMultSection;

		/// <summary>
		/// Becomes true in PostOnlyIfPermitted, so PostScore calls after a successful permission
		/// grant post directly instead of asking again.
		/// </summary>
		public bool FBLoggedInPublish { get; private set; }
		/// <summary>
		/// Set only by OnGetMe; ParseData compares ids against it, so rows parsed before the
		/// profile arrives compare against null and are not flagged as the player.
		/// </summary>
		private string myId;
		public Texture2D defaultFace;
		public FacebookEntry myEntry;
		[HideInInspector]
		public int highScoreFacebook;
		public Action FBLoginCallback;
		public Action FBLogoffCallback;

		public bool cancelled;

		/// <summary>
		/// Keyed by Facebook user id; ParseData returns the same instance for a known id, which is
		/// what lets the Contains checks in the callbacks skip duplicates. Cleared on logout.
		/// </summary>
		public Dictionary<string, FacebookEntry> facebookEntriesStorage = new Dictionary<string, FacebookEntry>();
		/// <summary>
		/// Both request strings cap results at 100 and no further pages are requested.
		/// </summary>
		string getScoreAPIString    = "app/scores?fields=score&limit=100";
		string loadInvitableFriendsString = "me/invitable_friends?limit=100";
		List<string> readPermission = new List<string> (){ "public_profile", "user_friends" };
		List<string> publishPermission = new List<string> (){ "publish_actions" };

		public List<FacebookEntry> facebookEntries;
		bool inProcess;
		/// <summary>
		/// Set once the player's own score has been read, so ShareScoreOverFacebook stops
		/// re-fetching even when that score is 0.
		/// </summary>
		bool scoreFetched;
		public static FBManager instance;

		void Awake()
		{
			FacebookEntry.defaultFace = this.defaultFace;
			friendInMultSection = Resources.Load("ui/facebookFace") as GameObject;
		}

		// Use this for initialization
		void Start()
		{
			// Assigned in Start, so other scripts' Awake methods cannot rely on instance yet.
			instance = this;
		}

		private void SetInfoText(string msg)
		{
		}


		#region UI
		private void HideMsg()
		{
		}

		private void SetButtonsListners()
		{
		}
		#endregion

		#region Post on Wall
		public void PostScore()
		{
			// The first call only asks for publish permission; the post happens from the grant
			// callback.
			if (FBLoggedInPublish == false)
				GetPublishPermission();
			else
				PostOnlyIfPermitted();
		}

		public void GetPublishPermission()
		{
			FB.LogInWithPublishPermissions(this.publishPermission, result =>
			{
				// Checks the current access token rather than the result, so the permission counts
				// whether it was granted now or earlier.
				var isGranted = AccessToken.CurrentAccessToken.Permissions.Contains(this.publishPermission[0]);
				if (isGranted)
				{
					if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
					{
						this.PostOnlyIfPermitted();
					}
				}
				else
					SetInfoText("no Publish Permission!");
			});
		}

		void PostOnlyIfPermitted()
		{
			FBLoggedInPublish = true;
			var query = new Dictionary<string, string>() { {"score", highScoreFacebook.ToString()} };
			FB.API("/me/scores", HttpMethod.POST, r =>
			{
				if (r.Cancelled == false || r.Error != null)
				{
					SetInfoText("Score Posted Successfully!");
				}
				else
				{
					SetInfoText("Error Occured!");
				}
			}
                , query);
		}
		#endregion  //Post on Wall

						/// <summary>
						/// Reads the score from the first item of the response's data array, then
						/// calls ShareScoreOverFacebook again, which now gets past its guard
						/// because scoreFetched is set. An empty array throws at dict[0], and the
						/// exception text goes to SetInfoText.
						/// </summary>
						void GetFBScoreOfCurrentUser()
						{
							FB.API("me/scores?fields=score", HttpMethod.GET, result =>
								{
									if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
									{
										try
										{
											var deserializer = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
											var dict        = deserializer["data"] as List<object>;
											highScoreFacebook   = int.Parse(Convert.ToString(((Dictionary<string, object>)dict[0])["score"]));
											print(highScoreFacebook);
											scoreFetched = true;
											ShareScoreOverFacebook();
										}
										catch (Exception e)
										{
											SetInfoText(e.ToString());
										}
									}
								}
                , null);
						}

						#region Load Leaderboard
						int numtries = 0;
						bool trying = false;
						/// <summary>
						/// Issues two chained Graph requests: the scores request starts only after
						/// the friends response has been handled. Does nothing when not logged in,
						/// and then the callback is never invoked. The trying flag makes a second
						/// call return early while the friends request is outstanding.
						/// </summary>
						public void LoadLeaderboard(Action<List<FacebookEntry>> callback = null)
						{
							if ( trying )
								return;
							cancelled = false;
							if (FB.IsLoggedIn)
							{
								trying = true;
								numtries = 0;
								FB.API("/me/friends?limit=100", HttpMethod.GET, result =>
								{
									this.CallBackLoadAllFriends(result);

									FB.API(getScoreAPIString, HttpMethod.GET, result2 =>
									{
										this.CallBackLoadLeaderboard(result2, callback);
									}, null);
								}, null);
							}
						}

						private void CallBackLoadAllFriends(IGraphResult result)
						{
							// Cleared before the cancel checks, so even a cancelled response
							// releases the trying guard.
							trying = false;
							if (result.Cancelled)
								return;
							if (cancelled)
								return;

							UI.GetPage("pop_loadingFacebook").Hide(false, false);

							if (facebookEntries == null)
								facebookEntries = new List<FacebookEntry>();

							if (string.IsNullOrEmpty(result.Error))
							{
								var deserializer = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
								var listData = deserializer["data"] as List<object>;

								for (int i = 0; i < listData.Count; i++)
								{
									FacebookEntry entry = ParseData((Dictionary<string, object>)listData[i]);
									// ParseData hands back the cached instance for a known id, so
									// a friend seen in an earlier load is found here and not added
									// twice.
									if (!facebookEntries.Contains(entry))
										facebookEntries.Add(entry);
								}
							}
							else
							{
								UI.GetPage("pop_loadingFacebook").Hide(false, false);
								// numtries is shared with CallBackLoadLeaderboard and reset by
								// LoadLeaderboard; on the fifth consecutive failure ++numtries
								// reaches 5 and the no-ad popup is shown instead of retrying.
								if (++numtries < 5)
								{
									trying = true;
									FB.API(this.getScoreAPIString, HttpMethod.GET, result2 =>
									{
										CallBackLoadAllFriends(result2);
									}, null);
								}
								else
									UI.GetPage("pop_noAdavailable").Show(false, false);
							}
						}

						private void CallBackLoadLeaderboard(IGraphResult result, Action<List<FacebookEntry>> callback)
						{
							if (result.Cancelled)
								return;
							if (cancelled)
								return;
								
							UI.GetPage("pop_loadingFacebook").Hide(false, false);

							if (facebookEntries == null)
								facebookEntries = new List<FacebookEntry>();

							if (string.IsNullOrEmpty(result.Error))
							{
								var deserializer    = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
								var listData        = deserializer["data"] as List<object>;

								for (int i = 0; i < listData.Count; i++)
								{
									// Rank is the 1-based position in the scores response, so
									// index 0 becomes rank 1.
									FacebookEntry entry = ParseData((Dictionary<string, object>)listData[i], i+1);
									if (!facebookEntries.Contains(entry))
										facebookEntries.Add(entry);
								}
								// The callback gets the whole accumulated list, including friends
								// with no score row, and only on the success path.
								if ( callback != null && !cancelled )
								callback(facebookEntries);
							}
							else
							{
								UI.GetPage("pop_loadingFacebook").Hide(false, false);
								if (++numtries < 5)
								{
									FB.API(getScoreAPIString, HttpMethod.GET, result2 =>
									{
										this.CallBackLoadLeaderboard(result2, callback);
									}, null);
								}
								else
								{
									// Reset here so the next failure sequence starts counting from
									// zero.
									numtries = 0;
									UI.GetPage("pop_noAdavailable").Show(false, false);
								}
							}
						}

						/// <summary>
						/// Accepts two row shapes: score rows with a nested user object, and flat
						/// friend rows with name and id. A missing score key falls back to "0". A
						/// missing or non-dictionary user value throws inside the try, and the
						/// catch then reads the flat keys.
						/// </summary>
						FacebookEntry ParseData(Dictionary<string, object> data, int rank = -1)
						{
							string score;
							try { score = Convert.ToString(data["score"]);	}
							catch { score = "0";	}

							string name, id;
							try
							{
								var user = data["user"] as Dictionary<string, object>;
								name = Convert.ToString(user["name"]);
								id = Convert.ToString(user["id"]);
							}
							catch
							{
								name = Convert.ToString(data["name"]);
								id = Convert.ToString(data["id"]);
							}

							FacebookEntry entry;
							if ( !facebookEntriesStorage.TryGetValue(id, out entry))
							{
								entry = new FacebookEntry(name, score, id);
								facebookEntriesStorage.Add(id, entry);
							}
							else
							if ( score != "0" )
							{
								entry.name = name;
								entry.SetScore(score);
							}
							// The default rank of -1 leaves any earlier rank unchanged.
							if ( rank > -1 )
							entry.rank = rank;
							entry.isMe = id == myId;
							if ( entry.isMe )
								SaveObject.Get<Progress>().bestDistanceTA = Mathf.Max(SaveObject.Get<Progress>().bestDistanceTA, entry.scoreInt * 100);
							return entry;
						}

						/// <summary>
						/// Works in three stages: a cached texture calls back at once, a known URL
						/// downloads directly, and otherwise the picture URL is fetched first. A
						/// Graph error is logged and the callback never runs.
						/// </summary>
						public void LoadFriendsAvatar(FacebookEntry entry, Action callback)
						{
							if (entry.face != null)
							{
								if ( callback != null )
									callback();
								return;
							}
							if ( string.IsNullOrEmpty(entry.faceURL) )
							{
								FB.API(Util.GetPictureURL(entry.id, 76, 76), HttpMethod.GET, result =>
								{
									if (result.Error != null)
									{
										Debug.LogError(result.Error);
										return;
									}
									entry.faceURL = Util.DeserializePictureURLString(result.RawResult);
									this.StartCoroutine(LoadPicRoutine(entry, callback));
								}, null);
							}else
							this.StartCoroutine(LoadPicRoutine(entry, callback));
						}

						void CreateListItemLeaderboard(string id, string fName, string fScore = "", int rank = 0)
						{
						}
						#endregion

						IEnumerator LoadPicRoutine(FacebookEntry entry, Action callback)
						{
							// The callback is invoked here without a null check, so callers that
							// reach a download must pass one.
							var www = new WWW(entry.faceURL);
							yield return www;
							if (www.texture == null)
							{
								// A null texture starts a fresh download of the same URL, with no
								// limit on attempts.
								this.StartCoroutine(LoadPicRoutine(entry, callback));
								yield break;
							}
							entry.face = www.texture;
							callback();
						}

						#region IMP
						/// <summary>
						/// The inProcess guard ignores repeat calls until SetFBItems clears it.
						/// When SDK initialization fails, InitCallback clears the flag and calls
						/// this method again.
						/// </summary>
						public void InitNLogin()
						{
							if (!inProcess)
							{
								UI.GetPage("pop_connectFacebook").Hide(false, false);
								UI.GetPage("pop_loadingFacebook").Show(false, false);
								cancelled = false;
								inProcess = true;
								if (!FB.IsInitialized)
									FB.Init(InitCallback, this.onHideUnity, null);
								else
								{
									FB.ActivateApp();
									if (FB.IsLoggedIn)
									{
										SetInfoText("Already Logged In.");
										SetFacebookRelatedData();
									}
									else
										WaitForSecAndCheck();
								}
							}
						}

						void InitCallback()
						{
							if (FB.IsInitialized)
								WaitForSecAndCheck();
							else
							{
								SetInfoText("Failed to Initialize the Facebook SDK");
								SetFBItems(false);
								InitNLogin();
							}
						}

						/// <summary>
						/// Pauses game time while the SDK hides the game and restores normal speed
						/// when it is shown again.
						/// </summary>
						void onHideUnity(bool isGameShown)
						{
							if (!isGameShown)
							{
								Time.timeScale = 0;
							}
							else
							{
								Time.timeScale = 1;
							}
						}

						/// <summary>
						/// Called with null from WaitForSecAndCheck and CheckFbInit, so it relies
						/// only on FB.IsLoggedIn and never reads result.
						/// </summary>
						void LoginCallback(ILoginResult result)
						{
							if (FB.IsLoggedIn)
							{
								// The login gift is granted only while alreadyLoggedInFacebook is
								// false, and that flag is set right after, so it is given once per
								// save.
								if ( !SaveObject.Get<Progress>().alreadyLoggedInFacebook)
								{
									//  --  full pinata buy as gift for initial login
									FPI.inst.BeginPinataBought(true);
									UI.GetPage("sc_settings").Hide(false, false);
								}
								SaveObject.Get<Progress>().alreadyLoggedInFacebook = true;
								SaveObject.Get<KongStats>().LoggedInFacebook = true;

								SetInfoText("Logged In Successfully!");
								SetFacebookRelatedData();
							}
							else
							{
								UI.GetPage("pop_loadingFacebook").Hide(false, false);

								UI.GetPage("pop_noAdavailable").Show(false, false);
								SaveObject.Get<KongStats>().LoggedInFacebook = false;
								SetInfoText("User cancelled login");
								SetFBItems(false);
							}
						}

						void SetFBItems(bool isLoggedIn)
						{
							inProcess = false;
						}

						/// <summary>
						/// The profile request and the leaderboard load run side by side, so
						/// leaderboard rows can be parsed before myId is known. OnGetMe then flags
						/// the player's entry itself.
						/// </summary>
						void SetFacebookRelatedData()
						{
							SetFBItems(true);
							if (!cancelled)
							{
								FB.API("/me?fields=id,name", HttpMethod.GET, OnGetMe);

								LoadLeaderboard();
								if (FBLoginCallback != null)
									FBLoginCallback();
							}
						}

						void OnGetMe(IGraphResult result)
						{
							if (facebookEntries == null)
								facebookEntries = new List<FacebookEntry>();
							if (myEntry != null)
							{
								// Unflags the previous entry so at most one cached entry stays
								// marked as the player.
								myEntry.isMe = false;
								myEntry = null;
							}

							if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
							{
								var dictEntry = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
								// Wraps the profile under "user" so ParseData takes the nested
								// branch. Having no score key, it yields "0", which keeps any
								// score already cached for that id.
								var entry = ParseData(new Dictionary<string, object>() { { "user", dictEntry } });
								myEntry = entry;
								myId = entry.id;
								entry.isMe = true;
								SaveObject.Get<Progress>().bestDistanceTA = Mathf.Max(SaveObject.Get<Progress>().bestDistanceTA, entry.scoreInt * 100);
								Master.caller.Call("updateLeaderboard");
							}
							

						}

						void WaitForSecAndCheck()
						{
							if (FB.IsLoggedIn)
							{
								SetInfoText("Already Logged In.");
								LoginCallback(null);
							}
							else
								this.StartCoroutine(CheckFbInit());
						}

						IEnumerator CheckFbInit()
						{
							// Gives a pending login a second to complete before prompting for read
							// permissions.
							yield return new WaitForSeconds(1);
							if (FB.IsLoggedIn)
								LoginCallback(null);
							else
							{
								FB.ActivateApp();
								FB.LogInWithReadPermissions(this.readPermission, LoginCallback);
							}
						}

						public void LogoutFB()
						{
							SaveObject.Get<KongStats>().LoggedInFacebook = false;
							FB.LogOut();
							SetFBItems(false);
							ReloadLeaderboard();
							ReloadInvite();
							// The logoff callback runs while facebookEntries still holds the old
							// list; the entries and the cache are cleared only after it.
							if (FBLogoffCallback != null)
								FBLogoffCallback();
							facebookEntries = null;
							myEntry = null;
							facebookEntriesStorage.Clear();
							Master.caller.Call("updateLeaderboard");
						}

						#endregion          //IMP

						#region Reload content
						void ReloadLeaderboard()
						{
						}

						void ReloadInvite()
						{
						}
						#endregion      //Reload content

						#region Invite and Share
						public void ShareScoreOverFacebook()
						{
							// A zero score that has not been fetched yet triggers the fetch, which
							// calls back into this method once it succeeds.
							if (highScoreFacebook == 0 && !scoreFetched)
							{
								GetFBScoreOfCurrentUser();
								return;
							}

							string msg;
							msg = highScoreFacebook > 0 ? "This is a Superb Owesome Game! Check this Out. My High Score is " + highScoreFacebook : "This is a Superb Owesome Game! Check this Out.";

							if (FB.IsLoggedIn)
								FB.ShareLink(Constants.fbShareURI, "Amazing Example", msg, Constants.fbSharePicURI, PostOnFBCallback);
						}


						private void PostOnFBCallback(IShareResult result)
						{
							if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
								SetInfoText("Story Posted Successfully!");
							else
								SetInfoText("Error Occured!");
						}


						private void LoadInvitableFriends()
						{
							ReloadInvite();
							FB.API(loadInvitableFriendsString, HttpMethod.GET, CallBackLoadInvitableFriends);
						}


						private void CallBackLoadInvitableFriends(IGraphResult result)
						{
							// The response is parsed without an error check, so the body must
							// contain a data array.
							var deserializer    = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
							var listData        = deserializer["data"] as List<object>;

							for (int i = 0; i < listData.Count; i++)
							{
								string fbId     = Convert.ToString(((Dictionary<string, object>)listData[i])["id"]);
								string fbName   = Convert.ToString(((Dictionary<string, object>)listData[i])["name"]);
								var    dictPic  = ((Dictionary<string, object>)listData[i])["picture"] as Dictionary<string, object>;
								string picUrl   = Util.DeserializePictureURLObject(dictPic);
								CreateListItemInvite(fbId, fbName, picUrl);
								// The loop index goes with each download so the callback can match
								// the texture to its row.
								this.StartCoroutine(LoadFPicRoutine(picUrl, PicCallBackInvitable, i));
							}
						}

						private void CreateListItemInvite(string id, string fName, string url = "")
						{
						}
						#endregion      //Invite & Share

						#region Toggle
						void PicCallBackInvitable(Texture2D texture, int index)
						{
						}

						public void TglSelectAllClickHandler()
						{
						}

						public void ChangeToggleState(ToggleState state)
						{
						}
						#endregion  //Toggle

						#region Load Picture
						delegate void LoadPictureCallback(Texture2D texture, int index);
						IEnumerator LoadFPicRoutine(string url, LoadPictureCallback Callback, int index)
						{
							WWW www = new WWW(url);
							yield return www;
							// The texture is passed on as downloaded, with no null check.
							Callback(www.texture, index);
						}
						#endregion      //Load Picture
						
						void SendInvites()
						{
						}

						/// <summary>
						/// Sends at most 50 ids per dialog, removes them from the list, and
						/// recurses from the request callback while dialogCount stays above zero.
						/// With 120 ids and dialogCount 3, the batches are 50, 50 and 20. With
						/// dialogCount 2, the last 20 stay in the list.
						/// </summary>
						void CallInvites(List<string> lstToSend, int dialogCount)
						{
							if ( dialogCount <= 0 )
								return;
							string[] toSend;
							if (lstToSend.Count >= 50)
								toSend = new string[50];
							else
								toSend = new string[lstToSend.Count];

							for (int i = 0; i < toSend.Length; i++)
							{
								try
								{
									if (lstToSend[i] != null)
										toSend[i] = lstToSend[i];
								}
								catch (Exception e)
								{
									Debug.Log(e.Message);
								}
							}

							// Removing the sent ids shrinks the shared list, so the recursive call
							// starts at the next unsent id.
							lstToSend.RemoveRange(0, toSend.Length);

							FB.AppRequest("Let's Play this Great Fun Game!", toSend, null, null, null, string.Empty, "Amazing Example", (IAppRequestResult requestResult) =>
							{
								if (--dialogCount > 0)
									CallInvites(lstToSend, dialogCount);
							});
						}
					}
}
