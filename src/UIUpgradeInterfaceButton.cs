/*
 * Extends an upgrade list item with a button that upgrades one type through a confirmation dialog.
 * Init compares the job's overall upgrade level with this type's level and its next level. From
 * that it chooses an active button, a greyed button showing the next level, or a completed icon.
 * Confirming calls TryUpgrade and queues the upgrade window to reopen. Cancelling reopens it
 * unless reopening of parent windows is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.GUI;

public class UIUpgradeInterfaceButton : UIUpgradeInterfaceItem {
	[Header("Button")]
	public GameObject UpdateCompleteIcon;
	public Button UpdateButton;
	public GameObject UpdateLevelPanel;
	public Text UpdateLevelText;

    private Image buttonImage;
    
    void Awake() {
        if (UpdateButton != null)
            buttonImage = UpdateButton.GetComponent<Image>();
    }
    
	public override void Init(ComponentJobQueueData _job, ComponentJobQueue.UpgradeType _type, bool _showCurrentLevel = false) {
        
		base.Init(_job, _type, _showCurrentLevel);
        
		int jobLevel = _job.Settings.GetUpgradeLevel();
        int lastLevel = _job.Settings.GetUpgradeLevel(_type);
        int nextLevel = _job.Settings.GetNextUpgradeLevel(jobLevel, _type);
        
        // A negative next level means there is no further level, so the type's current level
        // counts as its last.
        if (nextLevel < 0)
            nextLevel = lastLevel;
        
        // isSingle means this type is at the overall job level and can be upgraded now. The button
        // is hidden only when the type is ahead and at its last level; e.g. job level 2, type
        // level 3 and no next level shows the completed icon.
        bool isSingle = (lastLevel == jobLevel);
        bool isLast = (lastLevel == nextLevel);
        bool showButton = (isSingle || !isLast);
        
        // Cleared on every Init because the same item can be initialised again for another job or
        // type.
        UpdateButton.onClick.RemoveAllListeners();
        UpdateButton.gameObject.SetActive(showButton);
        
        if (showButton) {
            List<Item> price = _job.Settings.GetUpgradePrice();
            // Clickable only when the type is at the job level and a price exists; otherwise the
            // button stays visible but grayscale and ignores clicks.
            bool _raycastTarget = (isSingle && price != null);
            buttonImage.raycastTarget = _raycastTarget;
            buttonImage.material = _raycastTarget ? null : Materials.Get(MaterialType.Grayscale);
            
            if (_raycastTarget) {
                UpdateButton.onClick.AddListener(() => {
                    UIDialog.Show(
                        _job.Entity.EntityData.name.CapitalLocalize(),
                          ("upgrade_" + _type).Localize(),
                        price, new UIDialog.ButtonInfo[] {
                        new UIDialog.ButtonInfo(
                                "upgrade".Localize(),
                                  () => {
                                    TryUpdate(_job, _type);
                                    GUIManager.Instance.OpenWindowQueued<UIUpgradeInterface>(_job.Entity);
                                }, UIDialog.ButtonType.Blue),
                            new UIDialog.ButtonInfo(
                                "cancel".Localize(),
                                  () => {
                                    if (!GUIManager.DisableReopenParentWindow)
                                        GUIManager.Instance.OpenWindowQueued<UIUpgradeInterface>(_job.Entity);
                                }, UIDialog.ButtonType.Red, true)
                        }
                    );
                });
            }
        }
        
        UpdateLevelPanel.SetActive(showButton && !isSingle);
        UpdateLevelText.text = nextLevel.ToString();
        
        UpdateCompleteIcon.SetActive(!showButton);
	}
    
    private void TryUpdate(ComponentJobQueueData _job, ComponentJobQueue.UpgradeType _type) {
		_job.Settings.TryUpgrade(_type, _job.Entity.ViewGameObject);
	}
}
