using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// A quest as the data gives it: texts, giver, when it becomes available, and its stages of steps.
	/// </summary>
	public class QuestData : DatabaseEntry
	{
		public string title;
		public string description;
		[Tooltip("Изображение персонажа, выдающего квест; по его имени выбирается модель")]
		public Sprite GiverImage;
		public int Level = 1;
		[Tooltip("Квест, который должен быть выполнен до этого")]
		public QuestData After;
		[Tooltip("Квест доступен только во время праздника")]
		public bool Festival;
		public List<Stage> Stages = new List<Stage>();

		[Serializable]
		public class Stage
		{
			public List<TutorialAction> Steps = new List<TutorialAction>();
			public List<Item> Rewards = new List<Item>();
		}

		public string Title { get { return Language.Get(title); } }
		public string Description { get { return Language.Get(description); } }
	}
}
