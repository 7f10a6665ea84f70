/*
 * Task entries plus per-category generation settings. The typed indexer reads entries as TaskData,
 * and the lookups filter them by category or by whether their reward list contains an item.
 * Category bytes map to QuestType names. CategorySettings groups the expression formulas for order
 * price, size, item counts, weights and rewards, and each formula has attributes naming and
 * describing its variables.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Mimenia.SDK.Quests;

public class TaskDatabase : Database
{
    /// <summary>
    /// Per-category formula sets. Nothing here enforces one entry per QuestType.
    /// </summary>
    public List<CategorySettings> Settings = new List<CategorySettings>();
    /// <summary>
    /// Hides the base indexer and casts with as, so an entry that is not TaskData comes back as
    /// null.
    /// </summary>
    public new TaskData this[int id]
            {
        get
        {
            return base[id] as TaskData;
        }
    }

    /// <summary>
    /// Assumes every entry is TaskData, because the cast result is dereferenced directly.
    /// </summary>
    public List<DatabaseEntry> GetByCategory(QuestType cat)
    {
        return entries.FindAll(e => (e as TaskData).Category == cat);
    }

    public List<DatabaseEntry> GetByCategory(params QuestType[] cat)
    {
        // Keeps entries whose category is among any of the given ones.
        return entries.FindAll(e => cat.Contains((e as TaskData).Category));
    }

    /// <summary>
    /// Linear scan that returns, in entry order, each task whose rewards include the item, or an
    /// empty list if none does. The foreach casts every entry to TaskData and throws on any other
    /// type.
    /// </summary>
    public List<TaskData> GetProducers(ItemData _item)
    {

        List<TaskData> producers = new List<TaskData>();

        foreach (TaskData te in entries)
        {
            if (te.RewardList.GetItems().Contains(_item))
            {
                producers.Add(te);
            }
        }

        return producers;
    }

    /// <summary>
    /// Shortcut to the task database held by DataManager.
    /// </summary>
    public static TaskDatabase instance
    {
        get
        {
            return DataManager.tasks;
        }
    }

    /// <summary>
    /// Casts the byte to QuestType and returns its name. A byte with no named member yields its
    /// number as text.
    /// </summary>
    public override string GetCategory(byte _index)
    {
        return ((QuestType)_index).ToString();
    }

    /// <summary>
    /// Currency reward: the item paid out and a formula over the current item's price P, level l,
    /// experience E and count C, plus the player level L. The default P * C with P 10 and C 3 gives
    /// 30.
    /// </summary>
    [Serializable]
    public class CurrencyReward
    {
        public ItemData Type;
        [ExpressionArgument("P", 10d, "Цена текущего товара")]
        [ExpressionArgument("l", 1d, "Уровень товара")]
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        [ExpressionArgument("E", 10d, "Опыт текущего товара")]
        [ExpressionArgument("C", 1d, "Количество текущих товаров")]
        public Expression PriceFormula = new Expression("P * C");
        public QuestRewardVisibility Visibility = QuestRewardVisibility.Normal;
        /// <summary>
        /// The parameterless form keeps the field defaults. The other form replaces the formula
        /// with the given text.
        /// </summary>
        public CurrencyReward() { }
        public CurrencyReward(ItemData _item, string _expression)
        {
            Type = _item;
            PriceFormula = new Expression(_expression);
        }
    }

    /// <summary>
    /// Formulas for one quest category. The attributes describe R as a random value fixed per
    /// order, and L as the player level.
    /// </summary>
    [Serializable]
    public class CategorySettings
    {
        public QuestType Category;
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        [ExpressionArgument("R", 1d, "Фиксированная для данного заказа случайная величина.")]
        public Expression TaskPrice = new Expression("50 + 25*(R*3+L^1.3)");
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        [ExpressionArgument("R", 1d, "Фиксированная для данного заказа случайная величина.")]
        public Expression TaskSize = new Expression("3 + 0.5*(L^0.5)");
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        [ExpressionArgument("R", 1d, "Фиксированная для данного заказа случайная величина.")]
        public Expression TaskPositionsMax = new Expression("4");
        [ExpressionArgument("PF", 100d, "Ориентировачная стоимость всего заказа")]
        [ExpressionArgument("S", 1d, "Место, занимаемое данным товаром в заказе")]
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        [ExpressionArgument("SF", 4d, "Общее количество места в заказе")]
        [ExpressionArgument("E", 10d, "Опыт текущего товара")]
        [ExpressionArgument("l", 1d, "Уровень товара")]
        [ExpressionArgument("R", 1d, "Фиксированная для данного заказа случайная величина.")]
        [ExpressionArgument("P", 10d, "Цена текущего товара")]
        public Expression TaskItemCount = new Expression("PF * S / (SF * P)");
        [ExpressionArgument("R", 1d, "Фиксированная для данного заказа случайная величина.")]
        [ExpressionArgument("E", 10d, "Опыт текущего товара")]
        [ExpressionArgument("S", 1d, "Место, занимаемое данным товаром в заказе")]
        [ExpressionArgument("l", 1d, "Уровень товара")]
        [ExpressionArgument("P", 10d, "Цена текущего товара")]
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        [Tooltip("Расчетная цена единицы товара. Нестандартные значения могут увеличить или уменьшить количество товаров в заказе в обход оптимизации цены.")]
        public Expression TaskPositionPrice = new Expression(string.Empty);
        [ExpressionArgument("C", 1d, "Количество данного товара на складе")]
        [Tooltip("Общая формула для расчета веса товара при выборе случаного из списка. Её задание может вызывать подтормаживания.")]
        [ExpressionArgument("W", 1d, "Вес товара")]
        [ExpressionArgument("l", 1d, "Уровень товара")]
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        [ExpressionArgument("A", 1d, "Количество активных запросов на данный товар")]
        public Expression TaskWeightFormula = new Expression(string.Empty);
        public List<CurrencyReward> CurrencyRewards = new List<CurrencyReward>();
        [ExpressionArgument("R", 1d, "Фиксированная для данного заказа случайная величина.")]
        [ExpressionArgument("P", 65d, "Общая цена заказа.")]
        [ExpressionArgument("PF", 75d, "Расчетная цена заказа.")]
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        public Expression ItemDropProbability = new Expression("0.25 + R*0.25");
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        [ExpressionArgument("R", 1d, "Фиксированная для данного заказа случайная величина.")]
        public Expression RewardSize = new Expression("2 + R * 2");
        [ExpressionArgument("R", 1d, "Фиксированная для данного заказа случайная величина.")]
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        public Expression RewardPositionsMax = new Expression("1");
        [ExpressionArgument("E", 10d, "Опыт текущего товара")]
        [ExpressionArgument("R", 1d, "Фиксированная для данного заказа случайная величина.")]
        [ExpressionArgument("P", 10d, "Цена текущего товара")]
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        [ExpressionArgument("l", 1d, "Уровень товара")]
        [ExpressionArgument("S", 1d, "Место, занимаемое данным товаром в заказе")]
        [ExpressionArgument("SF", 4d, "Общее количество места в заказе")]
        [ExpressionArgument("PF", 100d, "Ориентировачная стоимость всего заказа")]
        public Expression RewardItemCount = new Expression("1");
        [ExpressionArgument("E", 10d, "Опыт текущего товара")]
        [ExpressionArgument("R", 1d, "Фиксированная для данного заказа случайная величина.")]
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        [ExpressionArgument("S", 1d, "Место, занимаемое данным товаром в заказе")]
        [ExpressionArgument("P", 10d, "Цена текущего товара")]
        [Tooltip("Расчетная цена единицы товара. Нестандартные значения могут увеличить или уменьшить количество товаров в заказе в обход оптимизации цены.")]
        [ExpressionArgument("l", 1d, "Уровень товара")]
        public Expression RewardPositionPrice = new Expression(string.Empty);
        [ExpressionArgument("A", 1d, "Количество активных запросов на данный товар")]
        [ExpressionArgument("C", 1d, "Количество данного товара на складе")]
        [Tooltip("Общая формула для расчета веса товара при выборе случаного из списка. Её задание может вызывать подтормаживания.")]
        [ExpressionArgument("W", 1d, "Вес товара")]
        [ExpressionArgument("L", 1d, "Уровень игрока")]
        [ExpressionArgument("l", 1d, "Уровень товара")]
        public Expression RewardWeightFormula = new Expression(string.Empty);
    }
}
