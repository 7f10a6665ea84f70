/*
 * Keeps an on-screen list of active-quest buttons for the current player in sync with player
 * loading, quest starts and window changes. Awake subscribes to static events on Player,
 * GUIManager and CBQuestManager, and OnDestroy removes the same handlers. The list is hidden when
 * a window that hides quests opens, and shown again once no such window remains and the active
 * player is current. On load it rebuilds the buttons from all current quests at one every 0.2
 * seconds. Quests begun without save data are marked new until RemoveFromNew is called.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIActiveQuest : MonoBehaviour
{
    [SerializeField] private GUIList questGuiList;
    /// <summary>
    /// Points to the most recently awakened instance.
    /// </summary>
    public static UIActiveQuest instance;

    private List<QuestData> _newsList = new List<QuestData>();

    void Awake()
    {
        instance = this;
        Player.OnBeforeLoad += Cleanup;
        Player.OnAfterLoaded += OnPlayerLoaded;
        Player.OnActiveChanged += OnPlayerChanged;
        GUIManager.OnWindowOpened += GUIManager_OnWindowOpened;
        GUIManager.OnWindowClosed += GUIManager_OnWindowClosed;
        CBQuestManager.OnQuestBegin += OnQuestBegin;
    }

    void OnDestroy()
    {
        Player.OnBeforeLoad -= Cleanup;
        Player.OnAfterLoaded -= OnPlayerLoaded;
        Player.OnActiveChanged -= OnPlayerChanged;
        GUIManager.OnWindowOpened -= GUIManager_OnWindowOpened;
        GUIManager.OnWindowClosed -= GUIManager_OnWindowClosed;
        CBQuestManager.OnQuestBegin -= OnQuestBegin;
    }

    /// <summary>
    /// Shows the list only if it is hidden, no window is still open, the closed window is not
    /// secondary and hides quests, and the active player is current; a null window skips the
    /// settings check.
    /// </summary>
    private void GUIManager_OnWindowClosed(WindowBase _window = null)
    {
        if (questGuiList.gameObject.activeSelf)
        {
            return;
        }
        if (GUIManager.Instance.AnyWindowsOpened(true, true))
        {
            return;
        }
        if (_window != null)
        {
            if (WindowSettingsHelper.IsSecondary(_window.Settings) || !WindowSettingsHelper.HideQuests(_window.Settings))
            {
                return;
            }
        }
        if (Player.Active.IsCurrent())
        {
            questGuiList.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Mirror of the close handler: hides a visible list when a non-secondary window that hides
    /// quests opens.
    /// </summary>
    private void GUIManager_OnWindowOpened(WindowBase _window = null)
    {
        if (!questGuiList.gameObject.activeSelf)
        {
            return;
        }
        if (!GUIManager.Instance.AnyWindowsOpened(true, false))
        {
            return;
        }
        if (_window != null)
        {
            if (WindowSettingsHelper.IsSecondary(_window.Settings) || !WindowSettingsHelper.HideQuests(_window.Settings))
            {
                return;
            }
        }
        questGuiList.gameObject.SetActive(false);
    }

    void OnPlayerChanged(Player player)
    {
        if (player.IsCurrent())
        {
            // Called with no window, so only the open-window and player checks decide visibility.
            GUIManager_OnWindowClosed();
        }
        else
        {
            GUIManager_OnWindowOpened();
        }
    }
    /// <summary>
    /// Disables every button before a player is loaded.
    /// </summary>
    private void Cleanup(Player _player, bool _isFirst)
    {
        for (int i = questGuiList.count - 1; i >= 0; i--)
        {
            ((UiActiveQuestButton)questGuiList[i]).DisableObject();
        }
    }

    private void OnPlayerLoaded(Player _player, bool _isFirstLoad)
    {
        if (_player.IsCurrent())
        {
            questGuiList.gameObject.SetActive(true);
            // New markers belong to the previous player, so they are dropped before the rebuild.
            _newsList.Clear();
            Reset();
        }
        else
        {
            questGuiList.gameObject.SetActive(false);
        }
    }
    private void OnQuestBegin(QuestActionsOrder _quest)
    {
        if (!Player.Active.IsCurrent())
        {
            return;
        }
        // A quest without save data has just started, so its button is flagged as new.
        if (!_quest.GotSavedata)
        {
            _newsList.Add(_quest.OwnerQuest);
        }
        AddToList(_quest);
    }
    private void AddToList(QuestActionsOrder _quest)
    {
        bool _new = _newsList.Contains(_quest.OwnerQuest);
        ((UiActiveQuestButton)questGuiList.GetItem(_elem => ((UiActiveQuestButton)_elem).QuestActionsOrder == null)).Init(_quest, _new);
    }
    void Reset()
    {
        for (int i = questGuiList.count - 1; i >= 0; i--)
        {
            ((UiActiveQuestButton)questGuiList[i]).DisableObject();
        }
        questGuiList.Clear();
        List<QuestActionsOrder> _quests = new List<QuestActionsOrder>();
        // Gathers the current quests from every quest list.
        foreach (CBQuestManager.QuestList _list in Player.Current.Quests.AllQuests)
        {
            _quests.AddRange(_list.GetCurrents());
        }
        // Cancels an earlier rebuild so it cannot keep adding buttons to the cleared list.
        StopAllCoroutines();
        StartCoroutine(ResetRoutine(_quests));
    }

    private IEnumerator ResetRoutine(List<QuestActionsOrder> _quests)
    {
        // Waits two frames before adding any button.
        yield return null;
        yield return null;

        var _waiter = new WaitForSeconds(0.2f);

        foreach (QuestActionsOrder _quest in _quests)
        {
            AddToList(_quest);
            yield return _waiter;
        }
    }

    public void RemoveFromNew(QuestData _order)
    {
        _newsList.Remove(_order);
    }
}
