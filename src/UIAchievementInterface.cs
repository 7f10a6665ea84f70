/*
 * Shows the achievement list in a pooled scroll panel. The window builds one Info per achievement,
 * sorts them and hands them to the pool. The pool assigns an Info to a recycled AchievementLine
 * through Data and calls OnShow, which renders the title, description, rewards, progress and
 * medals. Claiming a reward re-renders the line, calls back into the window to rebuild the whole
 * list, and closes the window once nothing completed is left unclaimed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;

public class AchievementLine : GUIItem, IPooledScrollPanelItem {
    [SerializeField]
    private GameObject ActivePanel;
    [SerializeField]
    private Text achievementTitle;
    [SerializeField]
    private Text achievementDescription;
    [SerializeField]
    private Button takeRewardButton;
    [SerializeField]
    private UIValueSlider progressSlider;
    [SerializeField]
    private ItemPrefab rewardGemItem;
    [SerializeField]
    private ItemPrefab rewardExpItem;
    [SerializeField]
    private Text scoreCount;
    [SerializeField]
    private GameObject tick;
    /// <summary>
    /// Three medal slots; medalsSprite[0..2] are the earned sprites per level and medalsSprite[3]
    /// is the unearned placeholder.
    /// </summary>
    [SerializeField]
    private Image[] medals = new Image[3];
    [SerializeField]
    private Sprite[] medalsSprite = new Sprite[4];
    
    public Vector3 myPos;
    private Achievement myAchieve;
    private System.Action checkDone;

    public void Init(Achievement achieve, System.Action checkDone) {
        myPos = transform.position;
        this.checkDone = checkDone;
        myAchieve = achieve;
        achievementTitle.text = achieve.name.Localize();
        
        // string.Format throws when the localized text's placeholders don't fit, and the
        // unformatted text is shown instead.
        try {
            achievementDescription.text = string.Format(Language.Get(achieve.name + "_info"), achieve.maxProgress);
        } catch {
            achievementDescription.text = Language.Get(achieve.name + "_info");
        }
        
        int progress = achieve.progress;
        int maxProgress = achieve.maxProgress;

        tick.SetActive(false);
        if (achieve.RewardDone) {
            rewardGemItem.transform.parent.gameObject.SetActive(false);
            progressSlider.gameObject.SetActive(false);
            tick.SetActive(true);
            takeRewardButton.gameObject.SetActive(false);
        } else {
            rewardGemItem.transform.parent.gameObject.SetActive(true);

            // Both rewards come from the current level's entry; the experience amount is wrapped
            // in an Item built from the player's experience data, so both displays use the same
            // Init.
            Item itemGem = myAchieve.levels[achieve.level].reward;
            Item itemExp = new Item(Player.Current.Items.Experience.Data,
                myAchieve.levels[achieve.level].ExpReward);

            rewardGemItem.Init(itemGem.id, itemGem.Count.ToString());
            rewardExpItem.Init(itemExp.id, itemExp.Count.ToString());
            // A finished achievement shows the claim button only when the active player is the
            // current one; otherwise it shows a full bar, e.g. 5/5.
            if (progress >= maxProgress) {
                if (Player.Active.IsCurrent()) {
                    progressSlider.gameObject.SetActive(false);
                    takeRewardButton.gameObject.SetActive(true);
                } else {
                    takeRewardButton.gameObject.SetActive(false);
                    scoreCount.text = maxProgress + "/" + maxProgress;
                    progressSlider.SetWithoutAnimation(maxProgress, maxProgress);
                    progressSlider.gameObject.SetActive(true);
                }
            } else {
                scoreCount.text = progress + "/" + maxProgress;
                progressSlider.SetWithoutAnimation(progress, maxProgress);

                progressSlider.gameObject.SetActive(true);
                takeRewardButton.gameObject.SetActive(false);
            }
        }

        foreach (var medal in medals) {
            medal.sprite = medalsSprite[3];
        }
        // The earned medal count is the current level, or all levels once every reward is taken;
        // e.g. level 2 of 3 colours medals 0 and 1. This requires at most three levels, matching
        // the medal slots.
        for (int i = 0; i < (achieve.RewardDone ? achieve.levels.Count : achieve.level); ++i) {
            medals[i].sprite = medalsSprite[i];
        }
    }

    void TakeRewards() {
        myAchieve.GetReward();
        // The line is re-rendered first so it shows the new level before the window rebuilds the
        // list.
        Init(myAchieve, checkDone);
        checkDone.Invoke();
        if (AchievementManager.Instance.Achivements.Find(x => x.done && !x.RewardDone) == null)
            WindowBase.Close<UIAchievementInterface>();
    }
    
    void OnEnable() {
        takeRewardButton.onClick.AddListener(TakeRewards);
    }

    void OnDisable() {
        takeRewardButton.onClick.RemoveAllListeners();
    }

    public class Info {
        public Achievement Achievement;
        public System.Action CheckDone;
        public Info() { }
        public Info(Achievement _achievement, System.Action _checkDone) {
            Achievement = _achievement;
            CheckDone = _checkDone;
        }
    }
    
    private Info data = null;

    /// <summary>
    /// Set by the pooled panel; the cast throws for any value other than an Info or null.
    /// </summary>
    public object Data {
        get { return data; }
        set { data = (Info)value; }
    }

    public void OnShow() {
        if (data == null)
            return;
        
        Init(data.Achievement, data.CheckDone);
    }

    public void OnHide() {}

    GameObject IPooledScrollPanelItem.gameObject {
        get {
            return gameObject;
        }
    }

    Transform IPooledScrollPanelItem.transform { 
        get {
            return transform;
        }
    }
}

public class UIAchievementInterface : WindowBase {

    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Text doneCount;
    [SerializeField]
    private PooledScrollPanel achievementsPool;

    private static UIAchievementInterface instance;

    private List<Achievement> achievmentsList { get { return AchievementManager.Instance.Achivements; } }

    private List<AchievementLine.Info> sortedList;
    
    private void ShowAll() {
        isLoading = true;
        StopAllCoroutines();
        StartCoroutine(LoadItemCoroutine());
    }

    IEnumerator LoadItemCoroutine() {
        doneCount.text = string.Empty;
        
        int done = 0;
        int total= 0;
        // done counts earned levels and total counts all levels; e.g. one achievement at level 1
        // of 3 plus one with all 3 rewards taken gives 4/6.
        sortedList = new List<AchievementLine.Info>(achievmentsList.Count);
        foreach (var a in achievmentsList) {
            // Each line's callback is ShowAll, so claiming any reward reloads and re-sorts the
            // whole list.
            sortedList.Add(new AchievementLine.Info(a, ShowAll));
            done += a.RewardDone ? a.levels.Count : a.level;
            total += a.levels.Count;
        }
        
        sortedList.Sort((_l, _r) => Achievement.compare(_l.Achievement, _r.Achievement));

        achievementsPool.Set(sortedList);
        
        doneCount.text = done + "/" + total;
        
        // isLoading stays true for one frame after the pool is filled, then LoadAll clears it.
        yield return null;
        StopAllCoroutines();
        LoadAll();
    }

    private void LoadAll() {
        isLoading = false;
    }

    void CloseWindow() {
        Close(false);
    }

    protected override void Awake() {
        instance = this;
        base.Awake();
    }

    public override void OnOpen()
    {
        instance.gameObject.SetActive(true);
        instance.ShowAll();
        closeButton.onClick.AddListener(CloseWindow);
    }

    public override void OnClose()
    {
        closeButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Opening is refused below the unlock level, and floating text shows that level instead.
    /// </summary>
    protected override bool TryOpen() {
        if (Player.Current.level >= AchievementManager.Instance.AppearLevel)
            return true;

        SoaringText.instance.Init(AchievementManager.Instance.AppearLevel, 1f);
        return false;
    }
}
