/*
 * Shows one quest in a window: its title and description, one row per objective across all stages,
 * the reward items and a 3D model of the quest giver. QuestsInterface.Show queues an open on
 * GUIManager, and LoadData then restarts a coroutine that fills the window over several frames.
 * After each pause the coroutine checks that the quest still has an active stage and closes the
 * window if it does not. Giver models are instantiated once per prefab name, kept in allMobs and
 * reused, and closing the window stops their animation and hides them all.
 */
using Mimenia.SDK;
using Mimenia.SDK.API;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// One objective row; it shows an icon, a description, progress as "current/max", and either a
/// check mark or a button that leads to the objective.
/// </summary>
public class QuestLine : GUIItem
{
    [SerializeField] private Image itemImage;
    [SerializeField] private Text itemProgress;
    [SerializeField] private Text itemDescription;
    [SerializeField] private Button infoButton;
    [SerializeField] private Image okImage;

    internal void Init(QuestActions.Objective obj)
    {
        itemImage.sprite = obj.Icon;
        // With no sprite the image is made fully transparent, so an Image without a sprite does
        // not draw a solid white rectangle.
        itemImage.color = (itemImage.sprite == null) ? new Color(0, 0, 0, 0) : Color.white;
        itemDescription.text = obj.Text;
        // Init can run again on the same row, so earlier listeners are removed first; otherwise a
        // click could also trigger a previous objective's Show.
        infoButton.onClick.RemoveAllListeners();
        if (obj.IsComplete)
        {
            // A completed objective always shows max over max, for example 5/5, whatever Progress
            // holds.
            itemProgress.text = obj.MaxProgress + "/" + obj.MaxProgress;
            okImage.enabled = true;
            infoButton.gameObject.SetActive(false);
        }
        else
        {
            itemProgress.text = obj.Progress + "/" + obj.MaxProgress;
            okImage.enabled = false;
            infoButton.gameObject.SetActive(true);
            infoButton.onClick.AddListener(() =>
            {
                GUIManager.Instance.CloseAllWindows(false);
                obj.Show();
            });
        }
    }
}

public class QuestsInterface : WindowBase
{
    /// <summary>
    /// Set by Show and used inside the queued callback to open and load the window.
    /// </summary>
    private static QuestsInterface _wnd;

    [SerializeField] Text titleText;
    [SerializeField] Text descriptionText;
    [SerializeField] GUIList rewardsItem;
    [SerializeField] GUIList questItem;
    [SerializeField] Button takeRewardButton;

    [SerializeField] Button closeButton;


    QuestActionsOrder _questActionsOrder;

    public GameObject mobParent;
    Coroutine animRoutine;

    /// <summary>
    /// Set by LoadData; the reward is claimed from the button only while this is true.
    /// </summary>
    private bool _isSkip = true;
    /// <summary>
    /// Recomputed on every load: true only if no objective in any stage is incomplete.
    /// </summary>
    private bool allDone = true;
    /// <summary>
    /// Cached giver instances, matched by name and reused across openings.
    /// </summary>
    private List<GameObject> allMobs = new List<GameObject>();

    public override void OnOpen()
    {
        // Paired with RemoveAllListeners in OnClose, so each open adds one close handler.
        closeButton.onClick.AddListener(() => this.Close(false));
        base.OnOpen();
    }
    public override void OnClose()
    {
        // Stops both the data-loading coroutine and any giver animation before the models are
        // hidden.
        StopAllCoroutines();
        HideMobsPrefabs();
        closeButton.onClick.RemoveAllListeners();
        takeRewardButton.onClick.RemoveAllListeners();
        base.OnClose();
    }
    /// <summary>
    /// Returns silently when there is no quest to show; opening and loading are both deferred until
    /// GUIManager runs the queued call.
    /// </summary>
    internal static void Show(QuestActionsOrder _questActionsOrder, bool isSkip = true)
    {
        if (_questActionsOrder == null || _questActionsOrder.OwnerQuest == null)
        {
            return;
        }
        _wnd = GUIManager.Instance.GetWindow<QuestsInterface>();
        GUIManager.Instance.CallInQueue(() =>
        {
            _wnd.Open();
            _wnd.LoadData(_questActionsOrder, isSkip);
        });
    }


    private IEnumerator IenumeratorLoad(QuestActionsOrder questActionsOrder)
    {
        if (questActionsOrder == null || questActionsOrder.Active == null)
        {
            Close(false);
            yield break;
        }
        this._questActionsOrder = questActionsOrder;
        QuestData questData = _questActionsOrder.OwnerQuest;
        titleText.text = questData.Title;
        descriptionText.text = questData.Description;
        // Waits one frame, then checks Active again because the quest can lose its active stage in
        // the meantime.
        yield return null;
        if (questActionsOrder.Active == null)
        {
            Close(false);
            yield break;
        }
        // Row index runs across all stages, so two objectives in stage one and three in stage two
        // fill rows 0 to 4.
        int i = 0;

        questItem.Clear();
        List<QuestActions> stages = _questActionsOrder.Acts;

        allDone = true;
        int skipPrice = 0;
        List<QuestActions.Objective> skipList = new List<QuestActions.Objective>();

        foreach (var stage in stages)
        {
            var objective = stage.GetObjectives();
            foreach (var obj in objective)
            {
                ((QuestLine)questItem.getElement(i++)).Init(obj);
                if (!obj.IsComplete)
                {
                    allDone = false;
                    skipList.Add(obj);
                    skipPrice += obj.ScalePrice(3);
                }
                // Fills one row per frame.
                yield return null;
            }
        }

        takeRewardButton.GetComponentInChildren<Text>().text = allDone ? Language.Get("take_reward") : "Ok";
        takeRewardButton.onClick.AddListener(() =>
        {
            this.Close(false);
            // Only when every objective is complete and skipping is allowed is the reward claimed;
            // otherwise the button just closes the window.
            if (_isSkip && allDone)
            {
                GetReward();
            }
        });
        yield return null;

        // Chooses the giver model by the name of GiverImage, or "Default" when there is none.
        var prefab = CharacterPrefabs.Instance.GetPrefab(questData.GiverImage != null ? questData.GiverImage.name : "Default");
        ShowMob(prefab);

        if (questActionsOrder.Active == null)
        {
            Close(false);
            yield break;
        }
        SetRewardItems(questActionsOrder.Active.GetReward());
    }

    private void LoadData(QuestActionsOrder questActionsOrder, bool isSkip)
    {
        StopAllCoroutines();
        _isSkip = isSkip;
        StartCoroutine(IenumeratorLoad(questActionsOrder));
    }

    private void SetRewardItems(IList<Item> items)
    {
        int i = 0;
        rewardsItem.Clear();
        // Each reward becomes an ItemPrefab row showing the item id and its count.
        foreach (var item in items)
        {
            ((ItemPrefab)rewardsItem.getElement(i++)).Init(item.id, item.Count.ToString());
        }
    }

    private void GetReward()
    {
        Player.Current.Quests.GetReward(_questActionsOrder, null);
    }

    public void ShowMob(GameObject entityCustomer)
    {
        mobParent.SetActive(true);
        ShowMobsPrefab(entityCustomer);
    }


    private void HideMobsPrefabs()
    {

        // Stops the animation loop whose handle StartClickerAnim stored in animRoutine.
        this.StopCoroutine(ref animRoutine);

        foreach (GameObject mob in allMobs)
        {
            mob.SetActive(false);
        }
    }

    /// <summary>
    /// Reuses a cached instance whose name matches the prefab; SetMobsPrefab names each copy after
    /// its prefab so this lookup finds it later.
    /// </summary>
    private void ShowMobsPrefab(GameObject prefab)
    {
        HideMobsPrefabs();
        foreach (GameObject mob in allMobs)
        {
            if (prefab.name == mob.name)
            {

                mob.gameObject.SetActive(true);
                StartClickerAnim(mob);
                return;
            }
        }
        SetMobsPrefab(prefab);
    }
    /// <summary>
    /// Turns a gameplay unit into a display-only model: appearance, billboard, yard, collider and
    /// clicker components are disabled and the whole hierarchy goes onto layer 5, Unity's built-in
    /// UI layer.
    /// </summary>
    private void SetMobsPrefab(GameObject prefab)
    {

        GameObject iCustomer = Instantiate(prefab);
        iCustomer.name = prefab.name;
        allMobs.Add(iCustomer);
        UnitAppearance ua = iCustomer.GetComponent<UnitAppearance>();
        if (ua != null)
        {
            ua.enabled = false;
        }



        Billboard bl = iCustomer.GetComponent<Billboard>();
        if (bl != null)
        {
            bl.enabled = false;
        }


        YardUnit yu = iCustomer.GetComponent<YardUnit>();
        if (yu != null)
        {
            yu.enabled = false;
        }

        BoxCollider bs = iCustomer.GetComponent<BoxCollider>();
        if (bs != null)
        {
            bs.enabled = false;
        }

        ClickerObject co = iCustomer.GetComponent<ClickerObject>();
        if (co != null)
        {
            co.enabled = false;
        }

        iCustomer.gameObject.layer = 5;
        Transform[] trans = iCustomer.GetComponentsInChildren<Transform>(true);
        iCustomer.layer = 5;
        foreach (Transform t in trans)
        {
            t.gameObject.layer = 5;
        }


        // The copy is inactive while it is reparented, centred, scaled up 100 times and unrotated,
        // and only then is it shown and animated.
        iCustomer.SetActive(false);
        iCustomer.transform.SetParent(mobParent.transform, false);
        iCustomer.transform.localPosition = Vector3.zero;
        iCustomer.transform.localScale = iCustomer.transform.localScale * 100;
        iCustomer.transform.rotation = Quaternion.identity;

        iCustomer.SetActive(true);
        StartClickerAnim(iCustomer);
    }
    private void StartClickerAnim(GameObject clicker)
    {
        // animRoutine is passed by ref so the loop's coroutine handle is kept and HideMobsPrefabs
        // can stop it.
        UnitAppearance.StartAnimationLoop(clicker.GetComponent<UnitAppearance>(), this, ref animRoutine);
    }

}
