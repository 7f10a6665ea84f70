/*
 * Connects the game to Firebase. After the Facebook friends list loads, it signs in to Firebase
 * Auth with the Facebook access token. It then opens the Realtime Database, creates or refreshes
 * the player's record under users/<FaceBookID>, reloads friend records and listens for changes to
 * them. Awake hooks up push notification and invite handlers, and the messaging token is written
 * into the user record whenever it differs from the stored one. Static helpers write likes and
 * gift records to the same tree, and most of them do nothing until PlayerCreated is true.
 */
using System;
using System.Collections.Generic;
using Firebase;
using Firebase.Auth;
using UnityEngine;
using Facebook.Unity;
using Firebase.Invites;
using Firebase.Messaging;
using Firebase.Unity.Editor;
using Mimenia.SDK.Items;
using Firebase.RemoteConfig;
using UnityEngine.Analytics;
using Mimenia.SDK.SocialPlatforms;
using Mimenia.SDK.Tools;

namespace Mimenia.SDK.SocialPlatforms {
    public class FBAuth : MonoBehaviour {

        /// <summary>
        /// Stays null until InitializeFirebase runs after dependencies are confirmed; the user
        /// property and OnDestroy check for that.
        /// </summary>
        private FirebaseAuth auth;
        /// <summary>
        /// Last user recorded by AuthStateChanged; the user property prefers it over
        /// auth.CurrentUser.
        /// </summary>
        private FirebaseUser _user;

        public static FBAuth instance;

        /// <summary>
        /// Overwritten in Start by CheckDependencies and read only there, to choose between direct
        /// initialization and the asynchronous fix path.
        /// </summary>
        private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
        /// <summary>
        /// Written to the icon field only when non-empty; CreateUser and UpdateToken skip it
        /// otherwise.
        /// </summary>
        private string photoURL;

        /// <summary>
        /// Raised by DataBaseInit through the Execute extension right after the root reference is
        /// obtained.
        /// </summary>
        public static event System.Action OnDatabaseConnected;
        /// <summary>
        /// Static so the static like and gift helpers can reach it; null until DataBaseInit
        /// succeeds, and PlayerCreated reports false while it is null.
        /// </summary>
        private static Firebase.Database.DatabaseReference reference;
        /// <summary>
        /// Stops SubscribeUpdates from wiring the listeners a second time; UnsuscribeUpdates clears
        /// it.
        /// </summary>
        private bool subscribed;

        #region Initialize

        /// <summary>
        /// Latest non-empty messaging token; an empty token from TokenReceived never overwrites it.
        /// Being static, it outlives this component.
        /// </summary>
        private static string token;

        /// <summary>
        /// Registers messaging and invite handlers and hooks OnFriendsLoaded, which later starts
        /// the Facebook sign-in; Firebase Auth itself is set up in Start.
        /// </summary>
        void Awake() {
            instance = this;
            StartNotifications();
            StartDynamicLinks();

            SocialManager.OnFriendsLoaded += OnFriendsLoaded;
        }

        /// <summary>
        /// When dependencies are missing, FixDependenciesAsync runs and InitializeFirebase is
        /// called from its continuation only if a second check reports Available; otherwise an
        /// error is logged and auth stays null. The try catches only exceptions thrown
        /// synchronously, not ones raised inside the continuation.
        /// </summary>
        void Start() {

            try {
                dependencyStatus = FirebaseApp.CheckDependencies ();
                if (dependencyStatus != DependencyStatus.Available) {
                    FirebaseApp.FixDependenciesAsync ().ContinueWith (task => {
                        dependencyStatus = FirebaseApp.CheckDependencies();
                        if (dependencyStatus == DependencyStatus.Available) {
                            InitializeFirebase ();
                        } else {
                            Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                        }
                    });
                } else {
                    InitializeFirebase ();
                }
            } catch (Exception pError) {
                Debug.LogError ("error while initialize firebase " + pError.Message);
            }
        }

        void InitializeFirebase() {
            auth = FirebaseAuth.DefaultInstance;
            // Removing before adding keeps a repeated call from attaching AuthStateChanged twice.
            auth.StateChanged -= AuthStateChanged;
            auth.StateChanged += AuthStateChanged;
        }

		/// <summary>
		/// Detaches the handlers this component added to static events, which would otherwise keep
		/// referencing this instance after it is destroyed.
		/// </summary>
		void OnDestroy(){
            SocialManager.OnFriendsLoaded -= OnFriendsLoaded;
            FirebaseMessaging.TokenReceived -= OnTokenReceived;
            FirebaseMessaging.MessageReceived -= OnMessageReceived;
            FirebaseInvites.InviteReceived -= OnInviteReceived;
            FirebaseInvites.InviteNotReceived -= OnInviteNotReceived;
            FirebaseInvites.ErrorReceived -= OnErrorReceived;
            // auth stays null when dependencies never resolve.
            if (auth != null) auth.StateChanged -= AuthStateChanged;
            auth = null;
		}
        #endregion

        #region Authorization

        /// <summary>
        /// Skips sign-in once PlayerCreated already holds. If there is no current Facebook access
        /// token, or auth is still null, the resulting exception lands in the catch and is only
        /// logged. A canceled or faulted sign-in task logs and stops, and a successful one calls
        /// Prepare to build the database state.
        /// </summary>
        void LoginWithFB() {
            if(PlayerCreated) {
                return;
            }

            try {
                Credential credential =
                    FacebookAuthProvider.GetCredential(AccessToken.CurrentAccessToken.TokenString);
                auth.SignInWithCredentialAsync(credential).ContinueWith(
                    task => {
                    if(task.IsCanceled) {
                        Debug.LogError("SignInWithCredentialAsync was canceled.");
                        return;
                    }
                    if(task.IsFaulted) {
                        Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);
                        return;
                    }

                    Prepare();                       
                });
            }
            catch {
                Debug.LogError("Firebase not supported");
            }
        }

        /// <summary>
        /// Unsubscribes itself first, so sign-in is attempted at most once per instance. When
        /// Player.Active is not the current player it returns without signing in, and no later
        /// friends load will retry.
        /// </summary>
        void OnFriendsLoaded(List<SocialManager.SocialData> pFriends) {
            SocialManager.OnFriendsLoaded -= OnFriendsLoaded;

            if(!Player.Active.IsCurrent()) {
                return;
            }
            LoginWithFB();
        }

        #endregion

        #region Dynamic Links

        void StartDynamicLinks() {
            try {
                FirebaseInvites.InviteReceived -= OnInviteReceived; // remove anchor to prevent doubling
                FirebaseInvites.InviteNotReceived -= OnInviteNotReceived;  // remove anchor to prevent doubling
                FirebaseInvites.ErrorReceived -= OnErrorReceived;  // remove anchor to prevent doubling

                FirebaseInvites.InviteReceived += OnInviteReceived;
                FirebaseInvites.InviteNotReceived += OnInviteNotReceived;
                FirebaseInvites.ErrorReceived += OnErrorReceived;
            } catch (Exception pError) {
                Debug.LogError("Dynamic link initialization error " + pError.Message);
            }
        }

        /// <summary>
        /// A non-empty invitation id is converted and its deep link URI is stored as the ref_source
        /// analytics user property. Any exception from these calls is caught and discarded without
        /// logging.
        /// </summary>
        void OnInviteReceived(object sender, InviteReceivedEventArgs e) {

            try {
                if(e.InvitationId != string.Empty) {
                    FirebaseInvites.ConvertInvitationAsync(e.InvitationId).ContinueWith(
                      HandleConversionResult);

                    Firebase.Analytics.FirebaseAnalytics.SetUserProperty(
                      "ref_source",
                      e.DeepLink.AbsoluteUri);

                }
                if(e.DeepLink != null && !string.IsNullOrEmpty(e.DeepLink.AbsoluteUri)) {
                }
            } catch (Exception) {

            }
        }

        private void HandleConversionResult(System.Threading.Tasks.Task pAction) {
        }

        void OnInviteNotReceived(object sender, EventArgs e) {
        }

        void OnErrorReceived(object sender, InviteErrorReceivedEventArgs e) {
        }

        #endregion

        #region PushNotifications


        /// <summary>
        /// Subscribes to the global topic and attaches the token and message handlers, which
        /// OnDestroy detaches again.
        /// </summary>
        public void StartNotifications() {

            try {
                FirebaseMessaging.TokenReceived += OnTokenReceived;
                FirebaseMessaging.MessageReceived += OnMessageReceived;
                FirebaseMessaging.Subscribe("/topics/global");

            } catch (Exception pError) {
                Debug.LogError("Invites initialization error " + pError.Message);
            }
        }

        /// <summary>
        /// Keeps the previous token when the new one is empty, then calls UpdateToken. That call
        /// writes the token only once the database reference exists and the player has a
        /// FaceBookID.
        /// </summary>
        public void OnTokenReceived(object sender, TokenReceivedEventArgs pToken) {

            if(!string.IsNullOrEmpty(pToken.Token)) {
                token = pToken.Token;
            }
            UpdateToken();
        }

        public void OnMessageReceived(object sender, MessageReceivedEventArgs e) {

            // Message text is shown only when a SoaringText instance exists and the message has a
            // notification part.
            if(SoaringText.instance != null && e.Message.Notification != null) {
                SoaringText.instance.Init(e.Message.Notification.Body);
			}
        }

        #endregion

        #region UserActions

        /// <summary>
        /// Post тэг для профиля с пошаренным постом
        /// </summary>
        public static string GetPostTag(SocialManager.SocialData player) {
            // For a player whose FaceBookID is 123 this yields post_123; the string overload below
            // builds the same key from a bare id.
            return "post_" + player.FaceBookID;
        }

        public static string GetPostTag(string faceBookId) {
            return "post_" + faceBookId;
        }

        /// <summary>
        /// Reads SocialManager.player, so it needs that player to be set.
        /// </summary>
        public static string GetPostTag() {
            return GetPostTag(SocialManager.player);
        }

        /// <summary>
        /// Like keys follow the post pattern: id 123 gives like_123. SetLike stores them under
        /// users/&lt;liked user&gt;/likes and GetLike looks them up there.
        /// </summary>
        public static string GetLikeTag(string faceBookId) {
            return "like_" + faceBookId;
        }

        /// <summary>
        /// Falls back to auth.CurrentUser when AuthStateChanged has not yet stored a user, and
        /// returns null when auth was never initialized.
        /// </summary>
        protected Firebase.Auth.FirebaseUser user {
            get {
                if(_user != null) {
                    return _user;
                }

                if(auth == null) {
                    return null;
                }

                return auth.CurrentUser;
            }
        }

        #endregion
    
        #region Default methods
        /// <summary>
        /// Acts only when the current user differs from the cached one, and then records the new
        /// user, which is null after a sign-out. The observable effect is updating _user.
        /// </summary>
        void AuthStateChanged(object sender, System.EventArgs eventArgs)
        {
            if(auth.CurrentUser != _user) {
                   
                bool signedIn = _user != auth.CurrentUser &&  auth.CurrentUser != null;
                if(!signedIn && _user != null) {

                }
                _user = auth.CurrentUser;
                if(signedIn) {

                }
            }
        }

        /// <summary>
        /// Order matters. DataBaseInit sets the static reference that PlayerCreated and every later
        /// step need, and CreateCurrentUser sets FireBaseID, which UpdateFriends and
        /// SubscribeUpdates then require through PlayerCreated. UpdateToken runs last and itself
        /// rebuilds the record if the stored node has no id field.
        /// </summary>
        void Prepare() {
            DataBaseInit();
            CreateCurrentUser();
            UpdateFriends();
            SubscribeUpdates();
            UpdateToken();
		}

        /// <summary>
        /// Returns early when there is no social player, no Firebase user or no user id. A player
        /// without a FireBaseID gets the Firebase uid and the current level and a new record, while
        /// one that already has it only has its level uploaded. UpdateToken clears FireBaseID to
        /// force the first branch.
        /// </summary>
        void CreateCurrentUser() {

            if(SocialManager.player == null) {
                return;
            }

            if(user == null) {
                return;
            }

            if(string.IsNullOrEmpty(user.UserId)) {
                return;
            }

            if(string.IsNullOrEmpty(SocialManager.player.FireBaseID)) {
                SocialManager.player.FireBaseID = user.UserId;
                SocialManager.player.level = Player.Current.level;
                CreateUser(SocialManager.player);
            } else {
                UpLoadPlayerLevel(Player.Current);
            }
        }

        #endregion


        /// <summary>
        /// OnDatabaseConnected fires inside the try, so an exception from a listener is logged as a
        /// database initialization error. The null check sits outside the try, so it also reports a
        /// reference that was never obtained because of an exception above.
        /// </summary>
        void DataBaseInit() {
            try {
                FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://game-database.example/");
                reference = Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference;
                OnDatabaseConnected.Execute();

            } catch (Exception pError) {
                Debug.LogError("FireBase DB initialization error " + pError.Message);
            }

            if (reference == null) {
                Debug.LogError("FireBase DB initialization error reference null!");
            }
        }

        /// <summary>
        /// Overwrites the whole users/&lt;FaceBookID&gt; node with the serialized player, plus the
        /// cached token and photo when present. The write is not awaited, so only exceptions thrown
        /// while building the request reach the catch.
        /// </summary>
        void CreateUser(SocialManager.SocialData pData) {

            try {
                
                JsonObject lData = pData.Serialize();
                if(!string.IsNullOrEmpty(token)) {
                    lData.Add("tokens", token);
                }

                if(!string.IsNullOrEmpty(photoURL)) {
                    lData.Add("icon", photoURL);
                 }

                reference.Child("users/" + pData.FaceBookID).SetRawJsonValueAsync(lData.ToJson());

            } catch (Exception pError) {
                Debug.LogError("FireBase User Create Error " + pError.Message);
            }
        }

        public static bool HelpTutorialPlaying { get; set; }

        /// <summary>
        /// True only when no help tutorial is playing, a social player exists with a FireBaseID,
        /// and the database reference is set. While HelpTutorialPlaying is true, guarded writes
        /// such as SetLike or SetGiftRequest behave as if no player exists, and SetGiftRequest
        /// queues offline instead.
        /// </summary>
        public static bool PlayerCreated { 
            get {

				if(HelpTutorialPlaying)
				{
					return false;
				}


                if(SocialManager.player == null) {
                    return false;
                }

                if(string.IsNullOrEmpty(SocialManager.player.FireBaseID)) {
                    return false;
                }

                if(reference == null) {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Called by CreateCurrentUser and, after SubscribeUpdates, by Player.OnLevelUp.
        /// UpdateToken runs before the IsCurrent check, so a level-up of another player still
        /// refreshes the token. Only a changed level of the current player is written: a cached 4
        /// and a new 5 writes 5 to users/&lt;FaceBookID&gt;/level.
        /// </summary>
        void UpLoadPlayerLevel(Player pPlayer) {

            if(!PlayerCreated) {
                return;
            }
            UpdateToken();

            if(!pPlayer.IsCurrent()) {
                return;
            }

            try {

                if(SocialManager.player.level != pPlayer.level) {
                    SocialManager.player.level = pPlayer.level;
                    reference.Child("users/" + SocialManager.player.FaceBookID+"/level").SetValueAsync(pPlayer.level);
                }

            } catch (Exception pError) {
                Debug.LogError ("Firebase Error while send player level " + pError.Message);
            }
        }

        /// <summary>
        /// instance is set in Awake, so this needs an FBAuth that has already woken.
        /// </summary>
        public static void UpdateTokens() {
            instance.UpdateToken();
        }

        /// <summary>
        /// Does nothing without a database reference, a FaceBookID or a cached token. Otherwise it
        /// reads the user's node, and a missing id child causes FireBaseID to be cleared and
        /// CreateCurrentUser to rebuild the record. The token and icon are written only when they
        /// differ from the stored values, so an unchanged token costs one read and no write.
        /// </summary>
        void UpdateToken() {
            if(reference == null) {
                return;
            }
            if(string.IsNullOrEmpty(SocialManager.player.FaceBookID)) {
                return;
            }
            if(!string.IsNullOrEmpty(token)) {
                try {
                    reference.Child("users/" + SocialManager.player.FaceBookID).GetValueAsync().ContinueWith(task => {

                        Firebase.Database.DataSnapshot snapshot = task.Result;
                        if(!snapshot.Child("id").Exists) {
                            SocialManager.player.FireBaseID = null;
                            CreateCurrentUser();
                            return;
                        }

                        if(!snapshot.Child("tokens").Exists || !token.Equals(snapshot.Child("tokens").Value.ToString())) {

                            reference.Child("users/" + SocialManager.player.FaceBookID + "/tokens").SetValueAsync(token);

                        }


                        if(!string.IsNullOrEmpty(photoURL) && !photoURL.Equals(snapshot.Child("icon").Value.ToString())) {
                            reference.Child("users/" + SocialManager.player.FaceBookID + "/icon").SetValueAsync(photoURL);
                        }
                    });

                } catch (Exception pError) {
                    Debug.LogError("Error while update Firebase token"+ pError.Message);
                }
            } else {
            }
        }

        /// <summary>
        /// Returns false only when PlayerCreated is false, and true at once when already
        /// subscribed. Each friend's node and the player's own node get changed, added and removed
        /// listeners, and each listener is removed before it is added so a repeated call never
        /// doubles it. Level-ups also start uploading through UpLoadPlayerLevel.
        /// </summary>
        public bool SubscribeUpdates() {

            if(!PlayerCreated) {
                return false;
            }
            if(subscribed) {
                return true;
            }

            subscribed = true;

            Player.OnLevelUp -= UpLoadPlayerLevel;
            Player.OnLevelUp += UpLoadPlayerLevel;

            try {
                foreach(SocialManager.SocialData lFriend in SocialManager.friends) {
                    if(lFriend != null && !string.IsNullOrEmpty(lFriend.FaceBookID)) {

                        reference.Child ("users/" + lFriend.FaceBookID).ChildChanged -= lFriend.FriendChanges;
                        reference.Child ("users/" + lFriend.FaceBookID).ChildChanged += lFriend.FriendChanges;


                        reference.Child ("users/" + lFriend.FaceBookID).ChildAdded -= lFriend.FriendAdded;
                        reference.Child ("users/" + lFriend.FaceBookID).ChildAdded += lFriend.FriendAdded;


                        reference.Child ("users/" + lFriend.FaceBookID).ChildRemoved -= lFriend.FriendRemoved;
                        reference.Child ("users/" + lFriend.FaceBookID).ChildRemoved += lFriend.FriendRemoved;

                    }
                }

				reference.Child("users/" + SocialManager.id).ChildChanged -= SocialManager.player.FriendChanges;
				reference.Child("users/" + SocialManager.id).ChildRemoved -= SocialManager.player.FriendRemoved;
				reference.Child("users/" + SocialManager.id).ChildAdded -= SocialManager.player.FriendAdded;

				reference.Child("users/" + SocialManager.id).ChildChanged += SocialManager.player.FriendChanges;
                reference.Child("users/" + SocialManager.id).ChildRemoved += SocialManager.player.FriendRemoved;
				reference.Child("users/" + SocialManager.id).ChildAdded += SocialManager.player.FriendAdded; 

            } catch (Exception pError) {
                Debug.LogError("Firebase Error while subscribe updates " + pError.Message);
            }
            return true;
        }

        /// <summary>
        /// Reverses SubscribeUpdates and clears subscribed, so the next SubscribeUpdates wires the
        /// listeners again. There is no PlayerCreated check here, and exceptions from the removals
        /// are logged.
        /// </summary>
        public void UnsuscribeUpdates() {

            subscribed = false;

            Player.OnLevelUp -= UpLoadPlayerLevel;

            try {

                foreach(SocialManager.SocialData lFriend in SocialManager.friends) {
                    if(lFriend != null && !string.IsNullOrEmpty(lFriend.FaceBookID)) {
                        reference.Child("users/" + lFriend.FaceBookID).ChildChanged -= lFriend.FriendChanges;
                        reference.Child("users/" + lFriend.FaceBookID).ChildAdded -= lFriend.FriendAdded;
                        reference.Child("users/" + lFriend.FaceBookID).ChildRemoved -= lFriend.FriendRemoved;
                    }
                }

                reference.Child("users/" + SocialManager.id).ChildChanged-= SocialManager.player.FriendChanges;
                reference.Child("users/" + SocialManager.id).ChildRemoved-= SocialManager.player.FriendRemoved;
                reference.Child("users/" + SocialManager.id).ChildAdded -= SocialManager.player.FriendAdded;

            } catch (Exception pError) {
                Debug.LogError("Firebase Error while subscribe updates " + pError.Message);
            }



        }

        /// <summary>
        /// Starts one asynchronous reload per friend without waiting; each result arrives
        /// separately through ReloadData.
        /// </summary>
        void UpdateFriends() {

            if(!PlayerCreated) {
                return;
            }

            foreach(SocialManager.SocialData lFriend in SocialManager.friends) {
                ReloadData(lFriend); 
            }
        }

        /// <summary>
        /// Reads users/&lt;FaceBookID&gt;, hands the snapshot to pData.FriendLoaded, then passes
        /// the same object to onLoaded. There is no PlayerCreated guard, and a null reference
        /// throws on Child and is logged.
        /// </summary>
        public static void ReloadData(SocialManager.SocialData pData, System.Action<SocialManager.SocialData> onLoaded = null) {
            try {

                reference.Child("users/" + pData.FaceBookID).GetValueAsync().ContinueWith(task => {
                    pData.FriendLoaded(task.Result);
                    if(onLoaded != null) {
                        onLoaded.Execute<SocialManager.SocialData>(pData);
                    }
                });
            } catch ( Exception pError) {
                Debug.LogError("Firebase reload error " + pError.Message);
            }
        }


        #region Likes
        /// <summary>
        /// Records the like locally on the active friend first, then writes + under
        /// users/&lt;Active user&gt;/likes/like_&lt;Current user&gt;, the key that GetLike checks.
        /// </summary>
        public static void SetLike() {

            if(!PlayerCreated) {
                return;
            }

            try {

                SocialManager.ActiveFriend.AddLike(SocialManager.player.FaceBookID);
                reference.Child(
                    "users/" + Player.Active.UserId + "/likes/" + GetLikeTag(Player.Current.UserId)).SetValueAsync("+");

            } catch (Exception pError) {
                Debug.LogError("Firebase Error while save gift " + pError.Message);
            }
        }

        /// <summary>
        /// Passes whether like_&lt;sourceId&gt; exists in the active player's likes node. When
        /// PlayerCreated is false it returns without ever calling onLoaded.
        /// </summary>
        public static void GetLike(string sourceId, System.Action<bool> onLoaded = null) {

            if(!PlayerCreated) {
                return;
            }

            try {

                reference.Child("users/" + Player.Active.UserId + "/likes").GetValueAsync().ContinueWith(task =>
                {
                    var snapshot = task.Result;
                    onLoaded.Execute(snapshot.HasChild(GetLikeTag(sourceId)));
                });

            } catch (Exception pError) {
                Debug.LogError("Firebase Error while save like " + pError.Message);
            }
        }


        #endregion

		#region Gifts

        /// <summary>
        /// Without a created player, the entity id is queued in
        /// FireBaseSettings.Instance.OfflineRequests instead. Otherwise it writes date, items,
        /// entity, state Request as a byte and an empty sender under the player's own
        /// gifts/&lt;entity&gt; node, the shape that FriendGift.Update reads back.
        /// </summary>
        public static void SetGiftRequest(string pEntityID, JsonArray pSerializedItems) {

            if(!PlayerCreated) {
                FireBaseSettings.Instance.OfflineRequests.Add(pEntityID);
                return;
            }

            JsonObject lAttribute = new JsonObject();
            lAttribute.Add("date", Clocks.UnixTime);
            lAttribute.Add("items", pSerializedItems);
            lAttribute.Add("entity", pEntityID);
            lAttribute.Add("state", (byte)RequestState.Request);
            lAttribute.Add("sender", string.Empty);
			try {

				reference.Child ("users/" + SocialManager.player.FaceBookID + "/gifts/" + pEntityID).SetRawJsonValueAsync(lAttribute.ToString());

			} catch (Exception pError) {
				Debug.LogError ("Firebase Error while save gift " + pError.Message);
			}
		}

		/// <summary>
		/// Deletes the player's own gifts/&lt;entity&gt; node. Before the player is created it does
		/// nothing, and it never touches a queued offline request.
		/// </summary>
		public static void ClearRequest(string pEntityID) {

            if(!PlayerCreated) {
                return;
            }

			try {
				reference.Child ("users/" + SocialManager.player.FaceBookID + "/gifts/" + pEntityID).RemoveValueAsync ();
			} catch (Exception pError) {
				Debug.LogError ("Firebase Error while delete gift " + pError.Message);
			}
		}

        /// <summary>
        /// Writes a gift record into the friend's gifts/&lt;entity&gt; node with this player as
        /// sender and state Request. A second write then sets the state to Sent, and only after
        /// that is onApplied called. The method has no PlayerCreated guard.
        /// </summary>
        public static void ApplyGift(string pFriendID, string pEntityID, System.Action onApplied = null) {
            try {

                JsonObject lAttribute = new JsonObject();
                lAttribute.Set("date", Clocks.UnixTime);
                lAttribute.Set("sender", SocialManager.id);
                lAttribute.Set("entity", pEntityID);
                lAttribute.Set("state", (int)RequestState.Request);
                reference.Child("users/" + pFriendID + "/gifts/" + pEntityID).SetRawJsonValueAsync(lAttribute.ToJson()).ContinueWith(
                    task =>
                 {
                     reference.Child("users/" + pFriendID + "/gifts/" + pEntityID + "/state").SetValueAsync((int)RequestState.Sent).ContinueWith(
                    task2 =>
                    {
                        if(onApplied != null) {
                            onApplied.Execute();
                        }
                    }
                 );});
            } catch (Exception pError) {
                Debug.LogError("Firebase Error while send gift " + pError.Message);
            }
        }


		#endregion
	}
}
