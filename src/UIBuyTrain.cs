/*
 * Confirms buying a train: Open takes only an EntityTrain and passes its price to UINeedItem under
 * the BUY tag, and OK unlocks the train and closes.
 */
using Mimenia.SDK.Tools;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Items;

public class UIBuyTrain : UINeedItem
{
	[SerializeField]
	private Text title;

	[SerializeField]
	private Text question;

	EntityTrain entityTrain;
	string tittleTag = "buy_train";
	string questionTag = "buy_train_question";

	public override void OnOpen()
	{
		base.OnOpen();
		title.text = tittleTag.Localize();
		question.text = questionTag.Localize();
	}

	public override void OkButtonClick()
	{
		entityTrain.Unlock();
		Close();
	}

	public override bool Open(Mimenia.SDK.Entities.EntityBase _entity)
	{
		entityTrain = _entity as EntityTrain;
		// Any other entity returns false before items are set or the base window opens.
		if (entityTrain == null) return false;

		SetItems(ItemLight.AsItems(entityTrain.Price), StatisticTag.BUY, _entity.ViewGameObject);

		return base.Open(_entity);
	}
}
