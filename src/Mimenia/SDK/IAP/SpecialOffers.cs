/*
 * Picks and runs one timed special offer at a time for the current player. RefreshOffers takes the
 * first entry in offers that passes the payment range, level and cooldown rules, starts it and
 * queues its window. Update watches the static offertime, and either expiry or buying the offered
 * good calls StopOffer, which sets timeout to begin a cooldown. The static timeout and offertime
 * are saved under "offers" and read by the offer window, and they decide both whether an offer is
 * active and when the next one may start.
 */
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.IAP
{
	[System.Serializable]
	public class OfferType
	{
		public VirtualGood myGood
		{
			get
			{
				return BankBundles.getByTag(_tag);
			}
		}

		public VirtualGood baseGood
		{
			get
			{
				return BankBundles.getByTag(_baseTag);
			}
		}

		public string _tag;
		public string _baseTag;

		public int sale
		{
			get
			{
				// Percent saved against baseGood, rounded; both goods are looked up by tag on
				// every read.
				return Mathf.RoundToInt(100.0f - myGood._price / baseGood._price * 100.0f);
			}
		}

		public int LevelStart;

		public bool CheckPays;

		public int minPays;
		public int maxPays;

		/// <summary>
		/// offerTime is how long an offer runs and Cooldown is the wait after it ends; both are
		/// added to Clocks.time.
		/// </summary>
		public int offerTime = 3600;
		public long Cooldown = 43200;
	}

	public class SpecialOffers : MonoBehaviour
	{
		public List<OfferType> offers = new List<OfferType>();
		/// <summary>
		/// Set in Start, and the static ShowOffer and ReFreshUI read it, so they need a started
		/// instance.
		/// </summary>
		static SpecialOffers instance;

		OfferType Offer;

		float _tm = -1;
		void Start()
		{
			instance = this;

			Player.OnAfterLoaded += OnPlayerLoad;
			Player.OnLevelUp += LevelUp;

			PlayerItems.OnGlobalPurchased += OnGlobalPurchased;
			PlayerData.SerializationSubscribe("offers", Save, Load);

			ReFreshUI();
		}

		void OnDestroy()
		{
			Player.OnLevelUp -= LevelUp;
			Player.OnAfterLoaded -= OnPlayerLoad;

			PlayerItems.OnGlobalPurchased -= OnGlobalPurchased;
		}

		private void OnGlobalPurchased(VirtualGood pGood)
		{
			// Buying the offered good ends the offer early and starts its cooldown.
			if (active && pGood.Equals(Offer.myGood))
				StopOffer();
		}

		void OnPlayerLoad(Player pPlayer, bool arg2)
		{
			RefreshOffers(pPlayer.IsCurrent());
		}

		public void LevelUp(Player pPlayer)
		{
			RefreshOffers(pPlayer.IsCurrent());
		}

		public static void ShowOffer()
		{
			if (instance.active)
			{
				GUI.GUIManager.Instance.GetWindow<UISuperOfferInterface>().Show(instance.Offer);
			}
			else
			{
				ReFreshUI();
			}
		}

		void Update()
		{
			// _tm throttles the checks, to one every 0.5 s while an offer is set.
			if (_tm > 0)
			{
				_tm -= Time.deltaTime;
			}
			else if (Offer != null)
			{
				_tm = 0.5f;
				if (offertime < Clocks.time)
				{
					StopOffer();
				}
				else
				{
					UIMainInterface.MainInterface.UpdateOfferTime(offertime - Clocks.time);
				}
			}
			else if (timeout > 0)
			{
				_tm = 2f;
				RefreshOffers(Player.Current.IsCurrent());
			}
			else if (timeout > Clocks.time)
			{
				_tm = Clocks.time - timeout;
			}
			else
			{
				_tm = 1000;
			}
		}

		void StopOffer()
		{
			if (Offer != null)
			{
				offertime = -1;
				// The next offer may start only after Cooldown, for example 43200 past now.
				timeout = Clocks.time + Offer.Cooldown;

				Offer = null;
			}

			ReFreshUI();

			_tm = 0.5f;
		}

		void RefreshOffers(bool pIsOn)
		{
			// Selection runs only when the cooldown has passed, no offer is live and the player is
			// current; otherwise only the button is refreshed.
			if (timeout < Clocks.time && !active && pIsOn)
			{
				int totalPays = BankBundles.BuySum;
				int plevel = Player.Current.level;

				Offer = null;

				for (int i = 0; i < offers.Count; i++)
				{
					Offer = offers[i];

					if (Offer != null && Offer.CheckPays)
					{
						// Pay limits are inclusive: with minPays 1 and maxPays 5, a BuySum of 5
						// passes and 6 is skipped.
						if (totalPays < Offer.minPays)
						{
							Offer = null;
							continue;
						}

						if (totalPays > Offer.maxPays)
						{
							Offer = null;
							continue;
						}
					}

					if (Offer != null && Offer.LevelStart > plevel)
					{
						Offer = null;
						continue;

					}

					if (Offer != null && timeout > 0 && Offer.Cooldown + Clocks.time < timeout)
					{
						Offer = null;
						continue;

					}

					// The first entry that passes wins, so list order sets priority.
					if (Offer != null)
						break;
				}

				if (Offer != null)
				{
					if (!active)
						this.CallTimeout(() =>
						{
							GUI.GUIManager.Instance.CallInQueue(ShowOffer);
						}, 7);

					StartOffer(Offer);
				}
			}

			ReFreshUI();
			_tm = 0.5f;
		}

		void StartOffer(OfferType pOffer)
		{
			// An offertime still in the future is kept, so a loaded offer resumes its remaining
			// time instead of restarting.
			if (offertime < Clocks.time)
			{
				offertime = Clocks.time + pOffer.offerTime;
			}
			timeout = -1;

			ReFreshUI();
		}

		static void ReFreshUI()
		{
			UIMainInterface.MainInterface.RefreshOfferButton(instance.active && Player.Current.IsCurrent());
		}

		static public long timeout = -1, offertime = -1;

		bool active
		{
			get
			{
				if (Offer == null)
					return false;

				if (offertime < Clocks.time)
					return false;

				if (timeout > Clocks.time)
					return false;

				return true;
			}
		}


		JsonObject Save(Player pPlayer)
		{
			JsonObject _data = null;

			if (pPlayer.IsCurrent())
			{
				_data = new JsonObject();

				// Only positive times are written; Load turns missing keys back into -1.
				if (timeout > 0)
					_data.Add("to", timeout);
				if (offertime > 0)
					_data.Add("ot", offertime);
			}
			return _data;
		}

		void Load(Player pPlayer, JsonObject _data)
		{
			if (pPlayer.IsCurrent())
			{
				if (_data == null)
				{
					offertime = -1;
					timeout = -1;
				}
				else
				{
					if (_data.ContainsKey("ot"))
					{
						offertime = _data.Get("ot", 0L);
					}
					else
					{
						offertime = -1;
					}
					if (_data.ContainsKey("to"))
					{
						timeout = _data.Get("to", 0L);
					}
					else
					{
						timeout = -1;
					}
				}

				// After loading, selection runs as it does for a current player.
				RefreshOffers(true);
			}
		}
	}
}
