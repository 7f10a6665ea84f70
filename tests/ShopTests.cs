using System;
using System.Linq;
using Facebook.Unity;
using Mimenia.SDK;
using Mimenia.SDK.Config;
using Mimenia.SDK.GUI;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Items;
using Mimenia.SDK.Networking;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static TestScene;

public class ShopTests
{
	/// <summary>
	/// Resolved on every access, so each use sees the bank window that GUIManager holds at that
	/// moment.
	/// </summary>
	static UIBank Bank { get { return GUIManager.Instance.GetWindow<UIBank>(); } }

	static Player Start(string path = null)
	{
		Player p = Load(path);
		FacebookStandIn.SignIn("u1", "t1", "{\"id\":\"u1\"}");
		return p;
	}

	static bool Selected(string tab)
	{
		return Child<Transform>(Child<TabItem>(Bank, tab), "selectedMark").gameObject.activeSelf;
	}

	// Price, amount and badge of each shown bank bundle.
	static string[] Rows()
	{
		// An empty badge still leaves its separating space, so a bundle without a badge reads as
		// "0.99 $ 100 ".
		return Bank.GetComponentsInChildren<BankItem>().Select(b => Child<Text>(b, "priceText").text + " " + Child<Text>(b, "countText").text + " " + Child<Text>(b, "_badgeText").text).ToArray();
	}

	static void AddExp(Player p, int exp)
	{
		p.Items.AddItem(PlayerItems.ExperienceId, exp, null, StatisticTag.BUY, ProcessMethod.NoCheck, DisplayType.Normal);
	}

	[Fact]
	public void J35_BankOpensOnTabWithItsBundles()
	{
		Player p = Start();
		UIBank.ShowGem(StatisticTag.BUY);
		Scene.Frames(5);
		Assert.True(Bank.IsOpened && Selected("gemTabButton") && !Selected("coinTabButton"));
		Assert.Equal(new[] { "0.99 $ 100 ", "3.99 $ 500 BEST!" }, Rows());
		Assert.False(Child<Image>(Bank.GetComponentInChildren<BankItem>(), "bedgeImage").enabled);
		UIBank.ShowCoin(StatisticTag.BUY);
		Scene.Frames(5);
		Assert.True(Selected("coinTabButton") && !Selected("gemTabButton"));
		Assert.Equal(new[] { "0.99 $ 1100 HIT!" }, Rows());
		FacebookStandIn.Pays = true;
		Bank.GetComponentInChildren<BankItem>().OnClick();
		// The 1100-coin bundle on top of 500 starting coins gives 1600.
		Assert.Equal(1600, p.Items.Coins.Count);
	}

	[Fact]
	public void J14_PurchaseUnpaidGivesNothingPaidCredits()
	{
		Player p = Start();
		VirtualGood bought = null;
		Action<VirtualGood> onBought = g => bought = g;
		PlayerItems.OnGlobalPurchased += onBought;
		UIBank.ShowGem(StatisticTag.BUY);
		Scene.Frames(5);
		BankItem gems100 = Bank.GetComponentInChildren<BankItem>();
		int sum = BankBundles.BuySum;
		gems100.OnClick();
		Assert.Contains("Error: FB result : payment not made", Debug.Logs);
		Assert.True(p.Items.Gems.Count == 20 && BankBundles.BuySum == sum && bought == null);
		FacebookStandIn.Pays = true;
		gems100.OnClick();
		// Unsubscribed before asserting, so a failing assert cannot leave the static handler
		// attached for later tests.
		PlayerItems.OnGlobalPurchased -= onBought;
		// A paid click adds 100 gems (20 to 120) and raises BuySum by exactly one.
		Assert.True(p.Items.Gems.Count == 120 && BankBundles.BuySum == sum + 1 && bought._tag == "gems_100");
		// A scene without a store: nothing is bought.
		UnityEngine.Object.DestroyImmediate(((IAPFBWrapper)UnityEngine.Object.FindObjectOfType(typeof(IAPFBWrapper))).gameObject);
		gems100.OnClick();
		Assert.Contains("Error: Store not initialized ", Debug.Logs);
		Assert.Equal(120, p.Items.Gems.Count);
	}

	[Fact]
	public void J18_OfferStartsOnLevelShowsAndEndsOnPurchase()
	{
		Player p = Start();
		GameObject button = UIMainInterface.MainInterface.offerButton.gameObject;
		UISuperOfferInterface w = GUIManager.Instance.GetWindow<UISuperOfferInterface>();
		AddExp(p, 1);
		// At level 2, after the first point of experience, neither the offer button nor the offer
		// window appears.
		Scene.Frames(80);
		Assert.Equal(2, p.level);
		Assert.False(button.activeSelf || w.IsOpened);
		AddExp(p, 19);
		// The offer lasts 3600 s, and 600 of them pass here, so the timer should read 50:00 (3000
		// s). The ranges leave a few seconds for frame time.
		Clocks.Offset += 600;
		Scene.Frames(80);
		Assert.True(button.activeSelf && w.IsOpened);
		Assert.Matches("^(50:00|49:5.)$", UIMainInterface.MainInterface.offerTimeText.text);
		Assert.InRange(w.GetComponentInChildren<UITimeSlider>().Value, 2995, 3000);
		// Going from 2.99 to 1.99 shows as -33%, and the offer grants 300 gems.
		Assert.Equal("2.99 $ 1.99 $ -33% 300", string.Join(" ", new[] { "oldPrice", "newPrice", "salePercent", "saleValueText" }.Select(n => Child<Text>(w, n).text)));
		FacebookStandIn.Pays = true;
		Child<Button>(w, "buyNowButton").onClick.Invoke();
		Scene.Frames(5);
		Assert.False(w.IsOpened || button.activeSelf);
		Assert.Equal(320, p.Items.Gems.Count);
		// Buying ends the offer and starts a 43200 s cooldown. Gems go from 20 to 320.
		Assert.InRange(SpecialOffers.timeout - Clocks.time, 43195, 43200);
		// After a restart (statics lost) and the cooldown the paying players' offer starts.
		p.Save();
		// BuySum is cleared by hand, so after the restart the offer length comes from saved data
		// only.
		BankBundles.BuySum = 0;
		Clocks.Offset += 43201;
		Start(Application.persistentDataPath);
		// This offer runs 7200 s, twice the 3600 s of the first one.
		Assert.InRange(SpecialOffers.offertime - Clocks.time, 7195, 7200);
	}

	[Fact]
	public void SpecialOfferIsSavedExpiresAndComesBackAfterCooldown()
	{
		Player p = Start();
		AddExp(p, 20);
		long end = SpecialOffers.offertime;
		p.Save();
		Clocks.Offset += 100;
		p = Start(Application.persistentDataPath);
		GameObject button = UIMainInterface.MainInterface.offerButton.gameObject;
		Assert.True(p.level == 3 && button.activeSelf && SpecialOffers.offertime == end);
		// One second past the 3600 s offer, so it has expired and the button hides.
		Clocks.Offset += 3601;
		Scene.Frames(30);
		Assert.False(button.activeSelf);
		p.Save();
		Start(Application.persistentDataPath);
		button = UIMainInterface.MainInterface.offerButton.gameObject;
		// The 43200 s cooldown counts from expiry. The lower bound allows for the frames that ran
		// since then.
		Assert.InRange(SpecialOffers.timeout - Clocks.time, 43190, 43200);
		Assert.False(button.activeSelf);
		// One second past the cooldown, so a new 3600 s offer starts.
		Clocks.Offset += 43201;
		Scene.Frames(30);
		Assert.True(button.activeSelf);
		Assert.InRange(SpecialOffers.offertime - Clocks.time, 3595, 3600);
	}

	[Fact]
	public void J17_BundleSettingsAndStoreLink()
	{
		Start();
		Assert.Contains("ANDROID - com.example.citygame (com.example.citygame 1.0.0)", Debug.Logs);
		Assert.True(BundleManager.platform == PlatformTypes.ANDROID && !BundleManager.isAmazon);
		Assert.Equal("support@game.example https://apps.facebook.com/citygame", BundleManager.Email + " " + BundleManager.FBAppLink);
		Assert.Equal("market://details?id=com.example.citygame", BundleManager.AppLink());
		Assert.True(BundleManager.isValidID("com.example.citygame") && !BundleManager.isValidID("com.example.other"));
		BundleManager.instance.currentPlatform = PlatformTypes.AMAZON;
		Assert.True(BundleManager.isAmazon);
		Assert.Equal("amazon@game.example", BundleManager.Email);
		Assert.Equal("amzn://apps/android?p=com.example.citygame", BundleManager.AppLink());
		// No settings for the running bundle: empty links, not Amazon.
		BundleManager.instance.bundleList.Clear();
		Assert.True(BundleManager.Email == "" && !BundleManager.isAmazon && !BundleManager.isValidID("com.example.citygame"));
	}

	[Fact]
	public void J02_BannerShowsFileAndRoutesClick()
	{
		Start();
		var banner = (BannerButton)UnityEngine.Object.FindObjectOfType(typeof(BannerButton));
		LoadedFile file = new LoadedFile(new Texture2D(4, 4));
		file.Params[FileParam.DESCR] = "Gems -50%";
		file.Params[FileParam.ACTION] = "gems";
		banner.init(file);
		Assert.Same(file.asTexture, banner.img.texture);
		Assert.Equal("Gems -50%", banner.text.text);
		// The banner's "gems" action opens the bank on the gem tab.
		banner.OnPointerClick(new PointerEventData());
		Assert.True(Bank.IsOpened && Selected("gemTabButton"));
	}
}
