/*
 * Shows the upgrade options of an entity with a job queue, and reopens the parent window
 * afterwards when one was given. Open checks that upgrades are allowed, then fills in the name,
 * description, level and one list item per offered upgrade type. The two-argument Open subscribes
 * to this window's close event. After a short delay, the handler reopens the parent window with
 * the entity, but only if no other window is open and reopening isn't disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.GUI;

public class UIUpgradeInterface : WindowBase {

    [Tooltip("Имя сущности")]
    public Text Name;
    [Tooltip("Описание улучшений")]
    public Text Description;
    [Tooltip("Текущий уровень улучшений")]
    public Text UpdateLevel;
    [Tooltip("Список имеющихся улучшений")]
    public GUIList UpdateList;

    private EntityBase targetEntity;
    private WindowBase targetWindow;

    public bool Open(EntityBase _entity, WindowBase _window) {
        if (Open(_entity)) {
            if (_window != null) {
                targetWindow = _window;
                targetEntity = _entity;
                // Removing before adding keeps at most one subscription when Open is called
                // repeatedly.
                OnThisClosed -= WindowClosed;
                OnThisClosed += WindowClosed;
            }

            return true;
        }

        return false;
    }

    private void WindowClosed() {
        // The delay lets a window opened by the same action register before the open-window check
        // runs.
        GUIManager.Instance.CallTimeout(WindowClosedCheck, 0.05f);
    }

    private void WindowClosedCheck() {
        if (GUIManager.Instance.AnyWindowsOpened(true, false))
            return;

        if (GUIManager.DisableReopenParentWindow) {
            OnThisClosed -= WindowClosed;
            return;
        }
        
        if (targetWindow != null) {
            targetWindow.Open(targetEntity);
            targetWindow = null;
            targetEntity = null;
        }

        OnThisClosed -= WindowClosed;
    }

    public override bool Open(EntityBase _entity) {
        ComponentJobQueueData job = _entity != null ? _entity.GetData<ComponentJobQueueData>() : null;

        if (job != null && job.Settings.AllowUpgrades && Open()) {
            Init(job);
            return true;
        }
        return false;
    }

    public void Init(ComponentJobQueueData _data) {
        EntityData entity = _data.Entity.EntityData;

        Name.text = entity.name.CapitalLocalize();

        List<Item> upgradePrice = _data.Settings.GetUpgradePrice();
        Description.text = Language.Get(upgradePrice != null ? "upgrade_desc" : "upgrade_max", entity.Category.ToString().Localize());
        // The shown level is one-based: zero upgrades done displays 1.
        UpdateLevel.text = (_data.Settings.GetUpgradesDone() + 1).ToString();

        UpdateList.Clear(0);
        for (int i = 0; i < _data.Settings.UpgradeSettings.Length; ++i) {
            // Each index is an UpgradeType value; a zero entry means that type is not offered and
            // gets no item.
            if (_data.Settings.UpgradeSettings[i] == 0)
                continue;
            
            ComponentJobQueue.UpgradeType type = (ComponentJobQueue.UpgradeType)i;
            UIUpgradeInterfaceItem item = UpdateList.GetItem<UIUpgradeInterfaceItem>();
            item.Init(_data, type);
        }
    }
}
