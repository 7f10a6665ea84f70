/*
 * Facebook Canvas store: Start registers this object as the shared store instance, Buy opens a
 * Canvas payment for a bundle, and the callback grants the bundle through PlayerItems. The request
 * id joins user id, bundle and game time with colons, and the callback splits it back to recover
 * the bundle.
 */
using UnityEngine;
using Mimenia.SDK.Items;
using Facebook.Unity;

namespace Mimenia.SDK.IAP
{
    public class IAPFBWrapper: IAPWrapper
    {
        static string url = "https://payments.example/web-hny/fb/purchase.php?item=";

        void Start() { Instance = this; }

        public override void Buy(string pBundle)
        {
            string goodID = AccessToken.CurrentAccessToken.UserId + ":" + pBundle + ":" + Time.time.ToString();
            string paramURL = url + pBundle;
            string requestId = goodID;

            FB.Canvas.Pay(paramURL, "purchaseitem", 1, null, null, requestId, null, null, HandleResult);
        }

        void HandleResult(IResult result)
        {
            if (result == null)
            {

                Debug.Log("Null Response");
                return;
            }

            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("FB result : " + result.Error);
                return;
            }

            string s = result.ResultDictionary["request_id"].ToString();
            // A request id like 42:gems:3.5 splits into exactly three parts, and the middle part
            // is the bundle. A bundle name that holds a colon gives more parts and falls into the
            // error log.
            string[] pars = s.Split(":"[0]);


            if (pars.Length == 3)
            {
                PlayerItems.purchase(pars[1]);
            }
            else
            {
                Debug.Log("values error ");
            }
        }

    }
}
