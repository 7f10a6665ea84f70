/*
 * Holds the game's social state: the player's Facebook profile, a static friend list that includes
 * a built-in bot record, and cached round-cornered profile pictures. Awake sets the picture folder
 * and hooks player loading. A first load starts Facebook init, whose completion fetches the
 * profile when already logged in, and each profile fetch then requests the friend list, which Load
 * merges into friends by id. Friend records also update themselves from database child events,
 * tracking gifts, likes and level and raising one shared change event. Serialize and Deserialize
 * save and restore the friends and the player record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mimenia.SDK;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.Config;
using Mimenia.SDK.Plugins;
using JetBrains.Annotations;
using UnityEngine;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using Facebook.Unity;
using Firebase.Database;

namespace Mimenia.SDK.SocialPlatforms
{
	[PlayerStoredMainOnly]
	public class SocialManager : PlayerStored
	{
		#region CorePart

		private static SocialManager _instance;

		public const string NameShort = "sm";
		public const string NameFull = "SocialManager";

		/// <summary>
		/// Prefers the user id of the current Facebook access token. Without one, it reports the
		/// gap through WebGLGateway and falls back to the saved player record's FaceBookID, or an
		/// empty string when no player record exists.
		/// </summary>
		public static string id
		{
			get
			{
				if (AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.UserId != null)
				{
					return AccessToken.CurrentAccessToken.UserId;
				}
				WebGLGateway.SendMsg("Empty AT", "MimeniaEvt");
				if (player == null) return string.Empty;
				return player.FaceBookID;
			}
		}

		/// <summary>
		/// Resolved lazily from the current Player's game object and cached in _instance.
		/// </summary>
		public static SocialManager instance
		{
			get
			{
				if (_instance != null)
				{
					return _instance;
				}
				_instance = Player.Current.GetComponent<SocialManager>();
				return _instance;
			}
		}

		public override string GetNameShort()
		{
			return NameShort;
		}

		public override string GetNameFull()
		{
			return NameFull;
		}

		#endregion Static stuff

		/// <summary>
		/// One social profile, either the player's or a friend's, with its gift requests, likes and
		/// loaded photo. Parse and Serialize round-trip the same keys, and the database handlers
		/// keep the record current.
		/// </summary>
		public class SocialData
		{
			public Coroutine photoLoadingRoutine;
			public Texture2D photoLoaded;		

			private List<FriendGift> gifts = new List<FriendGift>();
			public List<string> likes = new List<string>();

			public string FaceBookID;
			public string FireBaseID;
			public string name;
			public string photo;

			public int level;	
			public string gender;
			public string bdate;
			public SocialData() { }

			#region Events

			/// <summary>
			/// Shared by all records: listeners get the record (null from ForceRefreshGifts), the
			/// changed key and the kind of change.
			/// </summary>
			public static event Action<SocialData, string, ChangeState> OnGlobalFriendUpdated;

			#endregion Events
			private int _reqCount = 0;

			public int reqCount
			{
				get
				{
					return _reqCount;
				}
				set
				{
					_reqCount = value;
				}
			}

			public bool isBot
			{
				get
				{
					// The bot record made by AddBot is recognised only by this fixed id.
					return "James".Equals(FaceBookID);
				}
			}

			public bool CurrentPlayer => Equals(player);

			public SaveStatus Status
			{
				get
				{
					// Only a level above 1 counts as Available.
					if (level > 1)
					{
						return SaveStatus.Available;
					}
					return SaveStatus.Unknown;
				}
			}

			public enum SaveStatus
			{
				Unknown,
				WaitingForResponse,
				Unavailable,
				Available
			}
			/// <summary>
			/// Stops a running photo load and frees the loaded texture. The owner passed in must be
			/// the MonoBehaviour whose StartCoroutine created the routine.
			/// </summary>
			public void Destroy(MonoBehaviour _owner)
			{
				if (photoLoadingRoutine != null)
				{
					_owner.StopCoroutine(photoLoadingRoutine);
					photoLoadingRoutine = null;
				}
				if (photoLoaded != null) UnityEngine.Object.DestroyImmediate(photoLoaded);
			}

			/// <summary>
			/// Reads the id from "id", a quoted "\"id" key or "uid", in that order. Fields whose
			/// keys are absent keep their current values, so a re-parse updates the record in
			/// place.
			/// </summary>
			public void Parse(JsonObject data)
			{
				if (data.ContainsKey("id"))
				{
					FaceBookID = data["id"].ToString();
				}
				else if (data.ContainsKey("\"id"))
				{
					FaceBookID = data["\"id"].ToString();
				}
				else if (data.ContainsKey("uid"))
				{
					FaceBookID = data["uid"].ToString();
				}
				if (data.ContainsKey("name") || data.ContainsKey("first_name"))
				{
					if (data.ContainsKey("name"))
					{
						name = data["name"].ToString().Trim();
					}
					else
					{
						name = data["first_name"].ToString().Trim();
					}
					if (name.Contains("u0"))
					{
						name = name.Replace(@"\", string.Empty);
						name = name.Replace(" ", "u0020");
						name = name.Replace("u0", @"\u0");
						name = UnicodeToCharacter(name);
					}
				}
				if (data.ContainsKey("level") && data["level"] != null)
				{
					level = int.Parse(data["level"].ToString());
				}
				if (data.ContainsKey("birthday"))
				{
					bdate = data["birthday"].ToString();
				}
				if (data.ContainsKey("gender"))
				{
					gender = data["gender"].ToString();
				}
				if (data.ContainsKey("bid"))
				{
					FireBaseID = data["bid"].ToString();
				}
				// A cached photo of this record's FaceBookID.
				var photoPath = string.Format("{0}/{1}.png", basePath, FaceBookID);
				if (File.Exists(photoPath)) photo = photoPath;
			}

			/// <summary>
			/// Writes only the keys Parse reads back. Level 0 and empty optional strings are left
			/// out, while id and name are always written.
			/// </summary>
			public JsonObject Serialize()
			{
				JsonObject vR = new JsonObject();

				vR.Add("id", FaceBookID);
				if (!string.IsNullOrEmpty(FireBaseID)) vR.Add("bid", FireBaseID);
				vR.Add("name", name);

				if (!string.IsNullOrEmpty(gender)) vR.Add("gender", gender);
				if (!string.IsNullOrEmpty(bdate)) vR.Add("birthday", bdate);
				if (level > 0) vR.Add("level", level);
				return vR;
			}

			private void OnUpdate(string pKeyName, ChangeState pState)
			{
				OnGlobalFriendUpdated.Execute(this, pKeyName, pState);
			}

			public void AddLike(string pKey)
			{
				if (!likes.Contains(pKey)) likes.Add(pKey);
				OnGlobalFriendUpdated.Execute(this, "likes", ChangeState.Change);
			}

			/// <summary>
			/// Each database child handler passes a non-error snapshot to UpdateData, tagged with
			/// its change kind; a null argument or snapshot is ignored.
			/// </summary>
			public void FriendAdded(object sender, ChildChangedEventArgs args)
			{
				DataSnapshot vSnapshot = null;
				if (args != null && args.Snapshot != null) vSnapshot = args.Snapshot;
				if (vSnapshot != null && args.DatabaseError == null)
				{
					UpdateData(sender, vSnapshot, ChangeState.Add);
				}

			}

			public void FriendRemoved(object sender, ChildChangedEventArgs args)
			{
				DataSnapshot vSnapshot = null;
				if (args != null && args.Snapshot != null) vSnapshot = args.Snapshot;
				if (vSnapshot != null && args.DatabaseError == null)
				{
					UpdateData(sender, vSnapshot, ChangeState.Remove);
				}
			}
			public void FriendChanges(object sender, ChildChangedEventArgs args)
			{
				DataSnapshot vSnapshot = null;
				if (args != null && args.Snapshot != null) vSnapshot = args.Snapshot;
				if (vSnapshot != null && args.DatabaseError == null)
				{
					UpdateData(sender, vSnapshot, ChangeState.Change);
				}
			}

			public void FriendLoaded(DataSnapshot pSnapshot)
			{
				if (pSnapshot != null)
				{
					UpdateData(null, pSnapshot, ChangeState.Loaded);
				}
			}
			/// <summary>
			/// A snapshot keyed by this record's FaceBookID is the whole profile, so only its
			/// children that have children of their own are handled recursively. Any other key is a
			/// single field dispatched below.
			/// </summary>
			private void UpdateData(object sender, DataSnapshot pSnapshot, ChangeState pChangeState)
			{
				if (FaceBookID.Equals(pSnapshot.Key))
				{
					foreach (DataSnapshot vSnapshot1 in pSnapshot.Children)
					{
						if (vSnapshot1 != null && vSnapshot1.HasChildren) UpdateData(null, vSnapshot1, pChangeState);
					}
				}
				else
				{
					switch (pSnapshot.Key)
					{
						case "level":
							// TryParse leaves level at 0 when the value isn't an integer.
							int.TryParse(pSnapshot.Value.ToString(), out level);
							OnUpdate(pSnapshot.Key, pChangeState);
							break;
						case "gifts":
							// On a change, gifts missing from the snapshot are dropped first. A
							// remove deletes the listed gifts without creating them, while other
							// kinds create missing gifts and update them.
							if (pChangeState == ChangeState.Change) gifts.RemoveAll(g => !pSnapshot.HasChild(g.Id));
							foreach (DataSnapshot vSnapshot1 in pSnapshot.Children)
							{
								FriendGift vGift = FindGift(vSnapshot1.Key, pChangeState != ChangeState.Remove);
								if (vGift != null)
								{
									if (pChangeState == ChangeState.Remove)
									{
										gifts.Remove(vGift);
									}
									else
									{
										vGift.Update(vSnapshot1);
									}
								}
							}
							// reqCount is recounted from scratch as the number of gifts still in
							// the Request state.
							reqCount = 0;
							foreach (FriendGift vGift in gifts)
							{
								if (vGift.State == RequestState.Request)
								{
									reqCount++;
								}
							}
							OnUpdate(pSnapshot.Key, pChangeState);
							break;
						// These keys are accepted but change nothing here.
						case "icon":
						case "id":
						case "tokens":
						case "gender":
						case "bid":
						case "name":
							break;
						case "likes":

							foreach (DataSnapshot vSnapshot1 in pSnapshot.Children)
							{
								var vLikeKey = vSnapshot1.Key;
								if (!likes.Contains(vLikeKey)) likes.Add(vLikeKey);
							}
							OnUpdate(pSnapshot.Key, pChangeState);
							break;
						default:
							break;
					}
				}

			}
			/// <summary>
			/// Matches by Id. With pCreate, a missing gift is created and appended, so a second
			/// call with the same key returns that same object.
			/// </summary>
			public FriendGift FindGift(string pKey, bool pCreate = false)
			{
				var vGift = gifts.Find(f => f.Id.Equals(pKey));
				if (vGift == null && pCreate)
				{
					vGift = new FriendGift();
					vGift.Id = pKey;
					gifts.Add(vGift);
					return vGift;
				}
				return vGift;
			}

			public FriendGift FindGift(Predicate<FriendGift> _condition)
			{
				return gifts.Find(_condition);
			}

			public List<FriendGift> FindGifts(Predicate<FriendGift> _condition)
			{
				return gifts.FindAll(_condition);
			}

			public void RemoveGift(string pKey)
			{
				FriendGift vGift = gifts.Find(f => f.Id.Equals(pKey));
				if (vGift != null)
				{
					gifts.Remove(vGift);
					OnGlobalFriendUpdated.Execute(this, "gifts", ChangeState.Remove);
				}
			}

			public void ClearGiftList()
			{
				gifts.Clear();
			}

			/// <summary>
			/// Moves every pending request to Sent and raises a single local change, but only if at
			/// least one gift moved.
			/// </summary>
			public void RecieveGifts()
			{
				var vChange = false;
				foreach (FriendGift vGift in gifts)
				{
					if (vGift.State == RequestState.Request)
					{
						vGift.State = RequestState.Sent;
						vChange = true;
					}
				}
				if (vChange)
				{
					OnGlobalFriendUpdated.Execute(this, "gifts", ChangeState.LocalChange);
				}
			}

			public static void ForceRefreshGifts()
			{
				OnGlobalFriendUpdated.Execute(null, "gifts", ChangeState.LocalChange);
			}
		}


		/// <summary>
		/// Set only when a first load starts Facebook init, so OnFBInitComplete fetches the profile
		/// just in that case.
		/// </summary>
		private static bool _FirstLoad = false;


		public static string basePath;
		public static SocialData james;
		public static SocialData player;
		/// <summary>
		/// Static and readonly, so the list object lives for the whole session. Deserialize clears
		/// and refills it, and Load merges into it by FaceBookID.
		/// </summary>
		public static readonly List<SocialData> friends = new List<SocialData>();
		public enum FriendSelectionType
		{
		    /// <summary>
		    /// Default - show all friend to invite.
		    /// </summary>
		    ALL,

		    /// <summary>
		    /// Only list app users - users that already have your app.
		    /// </summary>
		    PLAYERS,

		    /// <summary>
		    /// Only list non-app users - users that do not have your app.
		    /// </summary>
		    NON_PLAYERS
		}

		/// <summary>
		/// Indexed by FriendSelectionType, so PLAYERS gives "app_users" and NON_PLAYERS gives
		/// "app_non_users". The ALL entry is never read, because ALL adds no filter.
		/// </summary>
		private static string[] FriendFilterTypes = { "None (default)", "app_users", "app_non_users" };

		public SocialManager() { }


		#region Public events

		public static event Action<bool> OnLogin;
		public static event Action<List<SocialData>> OnFriendsLoaded;
		#endregion

		/// <summary>
		/// Returns the player's own record when the active Player is current; otherwise the friend
		/// whose FaceBookID equals the active Player's UserId, or null.
		/// </summary>
		public static SocialData ActiveFriend
		{
			get
			{
				if (Player.Active.IsCurrent()) return player;
				return friends.Find(f => f.FaceBookID.Equals(Player.Active.UserId));
			}
		}

		public static bool facebookLoggedIn
		{
			get
			{
				return FB.IsLoggedIn;
			}
		}

		/// <summary>
		/// The picture folder sits under persistentDataPath with backslashes removed. It must be
		/// set before Parse or LoadIcon builds photo paths.
		/// </summary>
		private void Awake()
		{
			basePath = string.Format("{0}/{1}", Application.persistentDataPath, "FBTextures");
			basePath = basePath.Replace(@"\", string.Empty).Trim();
			Player.OnAfterLoaded += OnAfterLoaded;
		}

		/// <summary>
		/// Every load refreshes friends; only a first load starts Facebook init.
		/// </summary>
		private void OnAfterLoaded(Player pPlayer, bool pFirstLoad)
		{
			if (pFirstLoad)
			{
				_FirstLoad = pFirstLoad;
				Init();
			}
			GetFriends();
		}

		public static void Init()
		{
			FB.Init(OnFBInitComplete);
		}

		public override JsonObject Serialize()
		{
			JsonObject vResult = new JsonObject();
			JsonArray vArray = new JsonArray();
			foreach (SocialData vFriend in friends)
			{
				vArray.Add(vFriend.Serialize());
			}
			vResult.Add("friends", vArray);
			if (player != null) vResult["pl"] = player.Serialize();
			return vResult;
		}

		private void OnDestroy()
		{
			foreach (SocialData vSD in friends)
			{
				vSD.Destroy(this);
			}
		}

		/// <summary>
		/// Runs only for the current player. Existing records release their photo work before the
		/// list is cleared, then saved friends are loaded without raising OnFriendsLoaded, and the
		/// player record is rebuilt when present.
		/// </summary>
		public override void Deserialize([CanBeNull] JsonObject _data)
		{
			if (!Player.IsCurrent()) return;

			OnDestroy();
			friends.Clear();
			
			var vDataFriends = JSONHelper.Get<JsonArray>(_data, "friends", null);
			if (vDataFriends != null)
			{
				Load(vDataFriends, true);
			}
			var vDataPlayer = JSONHelper.Get<JsonObject>(_data, "pl", null);
			if (vDataPlayer != null)
			{
				player = new SocialData();
				player.Parse(vDataPlayer);
			}
		}

		/// <summary>
		/// Clears _FirstLoad after any init, so later inits don't fetch the profile.
		/// </summary>
		private static void OnFBInitComplete()
		{
			if (facebookLoggedIn && _FirstLoad)
			{
				GetMyInfo();
			}
			_FirstLoad = false;

		}

		/// <summary>
		/// Saves the player before the login dialog. On success, the caller's callback runs before
		/// OnLogin(true) and the profile fetch; an error or a cancelled login raises
		/// OnLogin(false).
		/// </summary>
		public static void FacebookLogin(InitDelegate callback = null)
		{
			Player.Current.Save();
			List<string> vPermissions = new List<string>();
			vPermissions.Add("public_profile");
			vPermissions.Add("user_friends");
			FB.LogInWithReadPermissions(vPermissions, result =>
			{
				if (result.Error != null)
				{
					Debug.LogError(result.Error);
					OnLogin.Execute(false);
				}
				else if (FB.IsLoggedIn)
				{
					if (callback != null) callback.Invoke();
					OnFBLogin();
				}
				else
				{
					OnLogin.Execute(false);
				}
			});
		}

		private static void OnFBLogin()
		{
			OnLogin.Execute(true);
			GetMyInfo();
		}

		/// <summary>
		/// Errors and empty responses are dropped silently. Otherwise the player record is created
		/// if needed, parsed and saved, its gender and birthday go to banner routing and
		/// statistics, and the friend list is fetched.
		/// </summary>
		private static void GetMyInfo()
		{
			FB.API("/me?fields=id,birthday,name,gender", HttpMethod.GET, result =>
			{
				if (!string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(result.RawResult)) return;
				JsonObject vDataUser = JsonObject.FromJson(result.RawResult);
				if (player == null)
				{
					player = new SocialData();
				}
				player.Parse(vDataUser);
				Player.Current.Save();
				if (!string.IsNullOrEmpty(player.gender))
				{
					BannerRouter.BannerRouter.SetEvent(RouterEvent.SEX, player.gender);
					Statistics.SetGender(player.gender);
				}
				if (!string.IsNullOrEmpty(player.bdate))
				{
					BannerRouter.BannerRouter.SetEvent(RouterEvent.BDATE, player.bdate);
					Statistics.SetBDate(player.bdate);
				}
				GetFriends();
			});
		}

		/// <summary>
		/// When logged in, it requests up to 500 friends and merges the "data" array into friends,
		/// logging out on an error. When logged out, it only makes sure the bot record exists.
		/// </summary>
		private static void GetFriends()
		{
			if (facebookLoggedIn)
			{
				FB.API("/me/friends?limit=500&fields=installed,id,birthday,name,email,gender", HttpMethod.GET, result =>
				{
					if (!string.IsNullOrEmpty(result.Error))
					{
						Debug.LogError("FB Friends error: " + result.Error);
						FacebookLogout();
						return;
					}
					JsonObject vFriends = JsonObject.FromJson(result.RawResult);

					if (vFriends.ContainsKey("data"))
					{
						Load((JsonArray)vFriends["data"], false);
					}
				});

			}
			else
			{
				AddBot();
			}
		}

		public static void FriendSelector(string _title, string _message, int _max = -1, FriendSelectionType _selectionType = FriendSelectionType.NON_PLAYERS)
		{
			// A _max of zero or less passes no recipient limit.
			int? _maxRecipients = _max > 0 ? (int?)_max : null;
			List<object> _filters = new List<object>();
			if (_selectionType != FriendSelectionType.ALL)
			{
				_filters.Add(FriendFilterTypes[(int)_selectionType]);
			}
			FB.AppRequest(_message, null, _filters.Count > 0 ? _filters : null
				, null, _maxRecipients, "{}", _title, null);
		}

		public static void AppRequest()
		{
			// Without a login it opens the login flow and sends nothing; with one it saves the
			// player and opens a request dialog.
			if (facebookLoggedIn)
			{
				Player.Current.Save();
				FB.AppRequest("Please Help!", null, null, null, null, string.Empty, string.Empty, null);
			}
			else FacebookLogin();

		}

		public static void FacebookLogout()
		{
			FB.LogOut();
		}

		public static void FacebookPostLevelUp(int level)
		{
			if (!FB.IsLoggedIn)
			{
				return;
			}
			Player.Current.Save();
			FB.ShareLink(new Uri(BundleManager.ForumLink), string.Format(Language.Get("lvl_up_post_title"), level), Language.Get("lvl_up_post"), new Uri(BundleManager.PostImage), ShareResultCall);
		}

		/// <summary>
		/// True while a retry is pending; the next result that doesn't start a retry clears it.
		/// </summary>
		static bool shareRetried;

		static void ShareResultCall(IResult results)
		{
			if (!string.IsNullOrEmpty(results.Error) && !shareRetried)
			{
				// A failed share asks for publish permissions and retries once with the player's
				// current level; a retry that fails again is not repeated.
				shareRetried = true;
				FB.LogInWithPublishPermissions(null, result =>
				{
					if (!string.IsNullOrEmpty(result.RawResult))
					{
						FacebookPostLevelUp(Player.Current.level);
					}
				});
			}
			else shareRetried = false;
		}


		public static string UnicodeToCharacter(string inStr)
		{
			var revStr = inStr;
			if (Regex.Match(inStr, ".*\\\\u.*").Success)
			{
				Regex regex = new Regex(@"\\[uU]([0-9A-Fa-f]{4})");
				revStr = regex.Replace(revStr,
					match =>
						((char)int.Parse(match.Value.Substring(2), NumberStyles.HexNumber)).ToString()
						);

			}
			return revStr;
		}

		/// <summary>
		/// Merges entries into friends by id: a known id re-parses its record in place, keeping
		/// gifts, likes and photo, while a new id adds a record. The bot is ensured afterwards, and
		/// OnFriendsLoaded fires only for non-save loads.
		/// </summary>
		public static void Load(JsonArray data, bool fromSave)
		{
			if (data == null)
				return;

			foreach (JsonObject vDataItr in data)
			{
				if (vDataItr == null)
					continue;
				string id;

				if (vDataItr.ContainsKey("id"))
				{
					id = vDataItr["id"].ToString();
				}
				else if (vDataItr.ContainsKey("\"id"))
				{
					id = vDataItr["\"id"].ToString();
				}
				else if (vDataItr.ContainsKey("uid"))
				{
					id = vDataItr["uid"].ToString();
				}
				else
				{
					id = data.ToString();
				}

				if (id != string.Empty)
				{
					SocialData sData = friends.Find(sd => sd.FaceBookID.Equals(id));

					if (sData == null)
					{
						sData = new SocialData();

						sData.Parse(vDataItr);
						friends.Add(sData);
					}
					else
					{
						sData.Parse(vDataItr);
					}
				}
			}
			AddBot();
			if (!fromSave)
				OnFriendsLoaded.Execute(friends);
		}

		/// <summary>
		/// Finds the bot by its fixed id, or creates it at index 0 so it leads a list that had no
		/// bot.
		/// </summary>
		private static void AddBot()
		{
			james = friends.Find(f => f.FaceBookID.Equals("James"));
			if (james == null)
			{
				james = new SocialData();
				james.FaceBookID = "James";
				james.gender = "male";
				james.name = "Max Rowan";
				james.level = 25;
				james.photo = string.Empty;
				friends.Insert(0, james);
			}
		}

		//Проц для загрузки фото.
		public delegate void PhotoEventHandler(Texture2D photo);
		public delegate void EventHandler();

		/// <summary>
		/// Starts at most one load per record; a call made while a load runs is ignored, and its
		/// onLoaded is never called.
		/// </summary>
		public void LoadIcon(SocialData socialData, PhotoEventHandler onLoaded)
		{
			if (socialData.photoLoadingRoutine == null)
			{
				socialData.photoLoadingRoutine = StartCoroutine(LoadIconRoutine(socialData, onLoaded));
			}
		}

		/// <summary>
		/// The opening yield hands control back to StartCoroutine, so LoadIcon stores the handle
		/// before any path here clears it; otherwise an already loaded texture would leave a stale
		/// handle that blocks later loads. A loaded texture is returned directly, a cached file is
		/// reused, and otherwise the picture is downloaded first.
		/// </summary>
		private IEnumerator LoadIconRoutine(SocialData socialData, PhotoEventHandler onLoaded)
		{
			
			//Ждем результата
			yield return null;
			if (socialData.photoLoaded != null)
			{
				socialData.photoLoadingRoutine = null;
				if (onLoaded != null) onLoaded(socialData.photoLoaded);
				yield break;
			}
			var vName = string.Format("{0}/{1}.png", basePath, socialData.FaceBookID);
			if (File.Exists(vName))
			{
				socialData.photo = vName;
			}
			else
			{
				yield return StartCoroutine(
					DownloadPicture(
					string.Format("https://graph.facebook.com/{0}/picture?access_token={1}"
					, socialData.FaceBookID
					, AccessToken.CurrentAccessToken == null ? null : AccessToken.CurrentAccessToken.TokenString)
					, socialData)
				);
				//Пик загружен
			}

			// If the download failed and no file exists, the routine ends and a later LoadIcon
			// tries again.
			if (File.Exists(socialData.photo))
			{
				// LoadImage replaces the 50x50 size with the image's own. The yields spread
				// decoding, masking and upload across frames.
				Texture2D texture = new Texture2D(50, 50, TextureFormat.RGBA32, false, true);
				var imageBytes = File.ReadAllBytes(socialData.photo);
				texture.LoadImage(imageBytes);
				yield return null;

				var colors = texture.GetPixels();
				yield return null;

				ApplyMask(colors, texture.width, texture.height, 12f);
				yield return null;

				texture.SetPixels(colors);
				yield return null;

				texture.Apply(false);
				yield return null;

				socialData.photoLoaded = texture;
				socialData.photoLoadingRoutine = null;
				if (onLoaded != null) onLoaded(texture);
				yield break;
			}
			socialData.photoLoadingRoutine = null;
		}

		static Vector2 Abs(Vector2 _vector)
		{
			return new Vector2(Mathf.Abs(_vector.x), Mathf.Abs(_vector.y));
		}

		/// <summary>
		/// Gives the distance of p beyond a box of half-size b with corners rounded by r, divided
		/// by r: 0 well inside, reaching 1 at the rounded outline.
		/// </summary>
		static float RoundRect(Vector2 p, Vector2 b, float r)
		{
			return Vector3.Max(Abs(p) - b + Vector2.one * r, Vector3.zero).magnitude / r;
		}

		/// <summary>
		/// Fades the edges of a row-major image into rounded corners. For a 50x50 image and radius
		/// 12, pixel 0 sits at (-24.5,-24.5) and RoundRect gives about 1.47, clamped to 1, so the
		/// mask is 0 and alpha becomes 0. A centre pixel gives 0, so its mask is 1 and it is left
		/// unchanged.
		/// </summary>
		public static void ApplyMask(Color[] _colors, int _width, int _height, float _radius)
		{
			float halfWidth = _width * 0.5f;
			float halfHeight = _height * 0.5f;

			Vector2 boxMeasureHalf = new Vector2(halfWidth - 1, halfHeight - 1);

			for (int i = 0; i < _colors.Length; i++)
			{
				Vector2 position = new Vector2((i % _width) - halfWidth + 0.5f, (i / _width) - halfHeight + 0.5f);
				float mask = 1f - Mathf.Clamp01(RoundRect(position, boxMeasureHalf, _radius));
				if (mask < 1f)
				{
					// Only pixels with a mask below 1 are touched, and their alpha is scaled by
					// the mask times _radius.
					_colors[i].a *= mask * _radius;
				}
			}
		}

		#region Photos

		/// <summary>
		/// Waits briefly, then downloads the picture. On success it writes the picture as a PNG
		/// under basePath, creating the folder if needed, and points sd.photo at it; any write
		/// failure is swallowed, leaving sd.photo as it was.
		/// </summary>
		static IEnumerator DownloadPicture(string url, SocialData sd)
		{
			yield return new WaitForSeconds(0.1f);
			WWW www = new WWW(url);
			yield return www;
			if (www != null && www.texture != null)
			{
				try
				{

					var filename = string.Format("{0}/{1}.png", basePath, sd.FaceBookID);
					if (!Directory.Exists(basePath))
					{
						Directory.CreateDirectory(basePath);
					}
					var newPic = www.texture;
					File.WriteAllBytes(filename, newPic.EncodeToPNG());
					sd.photo = filename;
				}
				catch
				{
				}
			}
			yield return new WaitForSeconds(0.1f);
		}

		#endregion

	}
}
