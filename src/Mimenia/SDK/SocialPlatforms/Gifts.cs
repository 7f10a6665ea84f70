/*
 * Declares a static Gifts.Init method whose body is empty, so calling it changes nothing.
 */
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;

namespace Mimenia.SDK.SocialPlatforms {
    public static class Gifts {
        public static void Init() {
        }
    }
}
