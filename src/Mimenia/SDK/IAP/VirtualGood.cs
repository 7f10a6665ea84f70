/*
 * Serializable store good. It holds a fixed price and currency, a price string loaded from the
 * store that overrides them, an amount formula evaluated at the current player level, a tag
 * qualified by the current bundle identifier, and a sticker icon name.
 */
using UnityEngine;
using System;
using Mimenia.SDK.IAP;

namespace Mimenia.SDK.IAP
{
    [System.Serializable]
    public class VirtualGood
    {
        private string loadedPrice = string.Empty;

        public float _price;
        private string _currency = string.Empty;
        public string _tag;
        public string page;
        public bankPromoIcons showBanner;

        [Id(typeof(ItemDatabase))]
        public int id;

        [System.NonSerialized]
        public bool canPurchase = true;
        
        public string price
        {
            get
            {
                // An empty loaded price falls back to the fixed one, so _price 4.99 with no
                // currency set reads "4.99 $".
                if (string.IsNullOrEmpty(loadedPrice))
                    return string.Format("{0} {1}", _price, currency);

                return loadedPrice;
            }
            set
            {
                loadedPrice = value;
            }
        }

        public string currency
        {
            get
            {
                return string.IsNullOrEmpty(_currency) ? "$" : _currency;
            }
            set
            {
                _currency = value;
            }
        }

        public Expression amountExpression = new Expression("1");

        public int amount
        {
            get
            {
                // Binds L to the current player's level and truncates the result toward zero, so
                // 2.9 becomes 2.
                return (int)amountExpression.Evaluate(new Expression.Arg("L", Player.Current.level));
            }
        }

        public string tag
        {
            get
            {
                // With _tag "gems", the tag becomes "gems." followed by the bundle identifier.
                return _tag + "." + CurrentBundle.identifier;
            }
        }

        public string icon
        {
            get
            {
                switch (showBanner)
                {
                    case bankPromoIcons.BEST: return "stiker_best";
                    case bankPromoIcons.HIT: return "stiker_hit";
                    case bankPromoIcons.HOT: return "stiker_hot";
                    case bankPromoIcons.NEW: return "stiker_new";
                    // Any banner value without a case gets an empty icon name.
                    default: return string.Empty;
                }
            }
        }

    }
}
