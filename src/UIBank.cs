/*
 * Shows purchasable bundles in a window with coin and gem tabs. Each tab's Show method filters the
 * bundle list by page name, hides both item lists and shows the chosen one. It then starts a
 * coroutine that fills one BankItem per bundle, spread over the window's animation time. A
 * BankItem keeps its bundle and buys it when clicked. The static Show helpers store a statistic
 * tag, open the window and simulate a tab click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Mimenia.SDK;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Entities.Components;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Locomotion;
using Mimenia.SDK.Visual;

public class BankItem : GUIItem {
	[SerializeField] private Image typeImage;
	[SerializeField] private Image itemImage;
    [SerializeField] private Image bedgeImage;
	[SerializeField] private Text countText;
	[SerializeField] private Text priceText;
    [SerializeField] private Text _badgeText;
	
    private int id;
    private VirtualGood good;
    
	public void Init(int id, VirtualGood _good, Sprite typeSprite, Sprite itemSprite, Sprite badge, string badgeText,
		string price, int amount) {
        this.good = _good;
		typeImage.sprite = typeSprite;
		itemImage.sprite = itemSprite;
		// The badge image is hidden when no badge sprite is given.
		bedgeImage.enabled = badge!=null;
		bedgeImage.sprite = badge;
	    _badgeText.text = badgeText;
		priceText.text = price;
		countText.text = amount.ToString();
	}
	
    public void OnClick() {
        Bank.Buy(good);
    }
}

public class UIBank : WindowBase {
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private TabItem coinTabButton;
    [SerializeField]
    private TabItem gemTabButton;
    [SerializeField]
    private GUIList gemsItems;
    [SerializeField]
    private GUIList coinsItems;
    [SerializeField]
    private Sprite[] typeSprite;
    [SerializeField]
	private Text titleText;
    [SerializeField]
    private Sprite[] coinImageSprites;
    [SerializeField]
    private Sprite[] gemImageSprites;
    [SerializeField]
    private Sprite[] badges;

    private const string coinLocaleKey = "buy_coin";
    private const string gemLocaleKey = "buy_gem";
    private const string goodsLocaleKey = "buy_goods";

    public static StatisticTag statisticTag;

	private void LoadItems(string page, GUIList items, Sprite[] sprites) {
		List<VirtualGood> bundles = BankBundles.list.FindAll(vg => vg.page.Equals(page));
				
		// Stops a fill still running from the previous tab so two coroutines don't write into the
		// lists at once.
		StopAllCoroutines();

		gemsItems.gameObject.SetActive(false);
        coinsItems.gameObject.SetActive(false);
		items.gameObject.SetActive(true);
				
		StartCoroutine(LoadItemCoroutine(bundles, items, sprites));
	}

	private IEnumerator LoadItemCoroutine(List<VirtualGood> bundles, GUIList items, Sprite[] sprites) {
	    // The type sprite index comes from the first bundle's item id: 0 for coins, 1 for gems, 2
	    // otherwise, and 0 for an empty page.
	    int page = ((bundles.Count == 0) ? 0 : ((bundles[0].id == Player.Current.Items.Coins.id) ? 0 : ((bundles[0].id == Player.Current.Items.Gems.id) ? 1 : 2)));
	    
	    for (int  i = 0; i < bundles.Count; i++) {
	        BankItem bi = (BankItem)items.getElement(i);
            bi.transform.localPosition = bi.transform.localPosition;
            
            // sprites is indexed by bundle position and badges by banner value, so each array
            // needs an entry for every index used.
            Sprite itemSprite = sprites[i];
            // The badge text is the banner name followed by an exclamation mark, or null when the
            // banner is None.
            bi.Init(i, bundles[i], typeSprite[page], itemSprite, badges[(int)bundles[i].showBanner], (bundles[i].showBanner == bankPromoIcons.None ? null : bundles[i].showBanner + "!"), bundles[i].price, bundles[i].amount);
            
			// Items appear one by one; e.g. with an AnimationTime of 0.5 and 5 bundles, each waits
			// 0.1 seconds.
			yield return new WaitForSeconds(AnimationTime / bundles.Count);
		}

		StopAllCoroutines();
	}
    
	public void ShowCoinItems(int catNo) {
		LoadItems("coins", coinsItems, coinImageSprites);
		titleText.text = Language.Get(coinLocaleKey);

		FillTabs(catNo);
	}
	
	public void ShowGemItems(int catNo) {
		LoadItems("gems", gemsItems, gemImageSprites);
		titleText.text = Language.Get(gemLocaleKey);

		FillTabs(catNo);
	}

    protected override void Awake() {
        instance = this;
        base.Awake();
    }

    public override void OnOpen() {
        closeButton.onClick.AddListener(() => {
            Close();
        });
        
        // The gem tab is only marked selected here and no list is loaded; ShowGem and ShowCoin
        // load content by clicking a tab.
        FillTabs(1);
    }

    private void FillTabs(int catNo) {
        coinTabButton.Init(typeSprite[0], "coin", coinTabButton.tabImage.sprite, catNo == 0, 0, ShowCoinItems);
        gemTabButton.Init(typeSprite[1], "gem", gemTabButton.tabImage.sprite, catNo == 1, 1, ShowGemItems);
    }

    public override void OnClose() {
        closeButton.onClick.RemoveAllListeners();
    }

  public static UIBank instance = null; 

  public static void ShowGem(StatisticTag pStatisticTag) {
    statisticTag = pStatisticTag;
    
    UIBank window = GUIManager.Instance.GetWindow<UIBank>();
    window.Open();
    window.gemTabButton.OnClick();
  }
  
  public static void ShowCoin(StatisticTag pStatisticTag) {
    statisticTag = pStatisticTag;

    UIBank window = GUIManager.Instance.GetWindow<UIBank>();
    window.Open();
    window.coinTabButton.OnClick();
  }
}
