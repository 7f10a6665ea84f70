/*
 * Holds one gift record read from the Realtime Database and turns a snapshot into typed fields.
 * Update copies the entity, sender and date values, maps the state text 1 to Request, 2 to Sent
 * and anything else to None, and parses items only when that child exists.
 */
using System;
using Firebase.Database;
using Mimenia.SDK;
using Mimenia.SDK.Items;

namespace Mimenia.SDK.SocialPlatforms {
    /// <summary>
    /// Received Gift
    /// </summary>
    public class FriendGift {

        /// <summary>
        /// Идентификатор гифта
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Состояние запроса
        /// </summary>
        public RequestState State { get; set; }

        /// <summary>
        /// Идентификатор отправителя
        /// </summary>
        public string Sender { get; set; }

        /// <summary>
        /// Время отправки
        /// </summary>
        public long Date { get; set; }

        /// <summary>
        /// Update leaves this unchanged when the snapshot has no items child, so it may keep an
        /// earlier array or stay null.
        /// </summary>
        public Item[] Items {get;set;}


        /// <summary>
        /// A null snapshot leaves every field as it was. Otherwise Value is read directly on
        /// entity, sender, date and state, which assumes all four children are present.
        /// </summary>
        public void Update(DataSnapshot snp) {

            if (snp != null) {

                #region attributes

                Id = snp.Child("entity").Value.ToString();
                Sender = snp.Child("sender").Value.ToString();
                Date = Convert.ToInt64(snp.Child("date").Value);
                switch (snp.Child("state").Value.ToString()) {
                    case "1":
                        State = RequestState.Request;
                        break;
                    case "2":
                        State = RequestState.Sent;
                        break;
                    default:
                        State = RequestState.None;
                        break;
                }


                if (snp.HasChild("items") ) {
                    string lData = snp.Child("items").GetRawJsonValue();
                    LoadItems(lData);
                }

                #endregion
            }

        }

        /// <summary>
        /// Expects a JSON array of objects with i and c keys, where a missing i becomes -1 and a
        /// missing c becomes 0. An entry with only i set to 7 yields Item(7, 0), and the array is
        /// sized from the parsed count before it is filled.
        /// </summary>
        public void LoadItems(string pData) {
            JsonArray lData = JsonArray.FromJson(pData);
            Items = new Item[lData.Count];
            int lIndex = 0;
            foreach (JsonObject part in lData) {
                Items [lIndex] = new Item(part.Get<int>("i", -1), part.Get<int>("c", 0));
                lIndex++;
            }

        }
    }
}
