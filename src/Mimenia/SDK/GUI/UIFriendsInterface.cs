/*
 * Builds the friends bar from SocialManager.friends into a GUIList of FriendsIcon rows. The bar is
 * rebuilt on open, and again whenever SocialManager raises OnFriendsLoaded while the window is
 * open. Each icon shows a friend's name and level. It takes the bot's picture from this window's
 * serialized texture, or loads the friend's photo on demand. A click calls Players.LoadFriend with
 * the friend's FaceBookID.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.SocialPlatforms;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// The friends bar: one icon per friend of SocialManager.friends, the bot James first.
	/// </summary>
	public class UIFriendsInterface : WindowBase
	{
		[SerializeField]
		private Texture2D jamesTexture;
		[SerializeField]
		private GUIList friendsList;

		/// <summary>
		/// The bot friend's picture.
		/// </summary>
		public static Texture2D JamesTexture
		{
			get
			{
				// Null when GUIManager's Awake has not run yet or it holds no such window.
				UIFriendsInterface window = GUIManager.Instance != null ? GUIManager.Instance.GetWindow<UIFriendsInterface>() : null;
				return window != null ? window.jamesTexture : null;
			}
		}

		public override void OnOpen()
		{
			Refresh();
			SocialManager.OnFriendsLoaded += OnFriendsLoaded;
		}

		public override void OnClose()
		{
			SocialManager.OnFriendsLoaded -= OnFriendsLoaded;
		}

		void OnDestroy()
		{
			// Unsubscribing on destroy as well keeps SocialManager's static event from calling
			// into a destroyed window.
			SocialManager.OnFriendsLoaded -= OnFriendsLoaded;
		}

		private void OnFriendsLoaded(System.Collections.Generic.List<SocialManager.SocialData> _friends)
		{
			Refresh();
		}

		private void Refresh()
		{
			friendsList.Clear();
			for (int i = 0; i < SocialManager.friends.Count; i++)
				((FriendsIcon)friendsList.getElement(i)).Init(SocialManager.friends[i]);
		}

		public FriendsIcon GetFriend(string _id)
		{
			// A count mismatch means the rows are stale, so they are rebuilt before the search; no
			// match returns null.
			if (friendsList.count != SocialManager.friends.Count)
				Refresh();
			for (int i = 0; i < friendsList.count; i++)
			{
				FriendsIcon icon = (FriendsIcon)friendsList[i];
				if (icon.Data.FaceBookID == _id)
					return icon;
			}
			return null;
		}

		public void ScrollToBegin()
		{
			friendsList.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// A friend's photo, name and level; a click visits the friend's city.
	/// </summary>
	public class FriendsIcon : GUIItem
	{
		[SerializeField]
		private RawImage photo;
		[SerializeField]
		private Text nameText;
		[SerializeField]
		private Text levelText;
		[SerializeField]
		private Button button;

		public SocialManager.SocialData Data { get; private set; }

		public void Init(SocialManager.SocialData _data)
		{
			Data = _data;
			nameText.text = _data.name;
			levelText.text = _data.level.ToString();
			photo.texture = _data.isBot ? UIFriendsInterface.JamesTexture : _data.photoLoaded;
			if (!_data.isBot && _data.photoLoaded == null)
				SocialManager.instance.LoadIcon(_data, OnPhoto);
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(OnClick);
		}

		private void OnPhoto(Texture2D _photo)
		{
			// The photo can arrive after this icon is destroyed; Unity's overloaded comparison
			// then makes this null, and the texture is left alone.
			if (this != null)
				photo.texture = _photo;
		}

		public void OnClick()
		{
			Players.LoadFriend(Data.FaceBookID);
		}
	}
}
