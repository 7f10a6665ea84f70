/*
 * Shows an upgrade type's icon and its bonus as a percentage, taken from the type's upgrade
 * coefficient at either the current or the upcoming level.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.GUI;

public class UIUpgradeInterfaceItem : GUIItem {
	[Header("Update Info")]
	public Image Image;
	public Text Text;

	public virtual void Init(ComponentJobQueueData _job, ComponentJobQueue.UpgradeType _type, bool _showCurrentLevel = false) {
		
		int jobLevel = _job.Settings.GetUpgradeLevel(_type);
		int amount;
		
		if (!_showCurrentLevel) {

			int prevLevel = _job.Settings.GetUpgradeLevel();
			int nextLevel = _job.Settings.GetNextUpgradeLevel(prevLevel, _type);

			if (nextLevel < 0)
				nextLevel = jobLevel;

			bool isSingle = (jobLevel == prevLevel);
			bool isLast = (jobLevel == nextLevel);
            
			// The coefficient is a multiplier: e.g. 1.25 becomes +25%, and 1 becomes 0% with no
			// plus sign. The next level is used unless the type is ahead of the job level and
			// already at its last level.
			amount = Mathf.RoundToInt((_job.Settings.GetUpgradeKoef((isSingle || !isLast) ? nextLevel : jobLevel, _type) - 1) * 100);

		} else 
			amount = Mathf.RoundToInt((_job.Settings.GetUpgradeKoef(jobLevel, _type) - 1) * 100);

		Text.text = (amount > 0 ? "+" : string.Empty) + amount + "%";
		Image.sprite = _job.Owner.UpgradeIcons[(int)_type];
	}
}
