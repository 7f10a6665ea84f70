/*
 * Sets up one quest button with text keyed by FBType; while UISuperFriendly.QuestStage is below
 * FBType it shows the reward and passes FBType to onClick on a click, and otherwise it shows the
 * done flag and takes no clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISuperFriendlyButton : MonoBehaviour
{
	public Text buttonText;
	public Image doneFlag;
	public UnityEngine.UI.Button button;
	public int FBType;

	[SerializeField]
	GameObject reward;

	public void Init(System.Action<int> onClick)
	{
		buttonText.text = Language.Get("FB_QUEST_" + FBType.ToString());

		button.onClick.RemoveAllListeners();

		if (UISuperFriendly.QuestStage < FBType)
		{
			doneFlag.gameObject.SetActive(false);

			reward.SetActive(true);

			button.onClick.AddListener(
				() =>
				{
					onClick(FBType);
				}
			);
		}
		else
		{
			doneFlag.gameObject.SetActive(true);

			reward.SetActive(false);
		}
	}
}
