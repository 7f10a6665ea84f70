/*
 * Holds store and contact settings for each app bundle identifier and platform, and serves them
 * through static getters. The single instance is registered by deserialization or Awake, or found
 * in the scene on first access. On every call, each getter matches the running app's identifier
 * and the selected platform against bundleList, and returns an empty string or false when no entry
 * matches. AppLink picks the store link format by platform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Amazon;

namespace Mimenia.SDK.Config
{
    public class BundleManager : MonoBehaviour, ISerializationCallbackReceiver
    {
        [Serializable]
        public class BundleDataSpecs
        {
            public string bundle;
            public PlatformTypes platform;

            [Header("Store")]
            public string publicMarketKey;
            public string CloudMessageID;
            public string MarketAppID;

            [Tooltip("Ссылка на группу в FB")]
            public string ForumLink;

            [Tooltip("Почта поддержки")]
            public string Email;

            [Tooltip("Изображение для постинга на стену")]
            public string PostImage;

            [Tooltip("Ссылка на приложение в ФБ")]
            public string FBAppLink;
        }

        /// <summary>
        /// Falls back to ANDROID and logs an error when no BundleManager can be found.
        /// </summary>
        public static PlatformTypes platform
        {
            get
            {
                if (instance == null)
                {
                    Debug.LogError("Possible wrong platform");
                    return PlatformTypes.ANDROID;
                }
                return instance.currentPlatform;
            }
        }

        static BundleManager _instance;
        /// <summary>
        /// Searches the scene only while no instance is cached; after that, the cached one is
        /// returned.
        /// </summary>
        public static BundleManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (BundleManager)GameObject.FindObjectOfType(typeof(BundleManager));
                }
                return _instance;
            }

            private set { _instance = value; }
        }

        /// <summary>
        /// Recomputed on every read with a linear search, and null when no entry matches.
        /// </summary>
        static BundleDataSpecs currentBundle
        {
            get
            {
                return findBundle(CurrentBundle.identifier);
            }
        }

        /// <summary>
        /// Registers this object as soon as it is loaded, before Awake runs, without replacing an
        /// instance that is already set.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        public void OnBeforeSerialize() { }

        public PlatformTypes currentPlatform = PlatformTypes.ANDROID;

        public List<BundleDataSpecs> bundleList = new List<BundleDataSpecs>();

        /// <summary>
        /// Logs the platform, the bundle entry, and the identifier and version, so the active
        /// configuration shows in the log.
        /// </summary>
        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            Debug.Log(platform.ToString() + " - " + currentBundle.bundle + " (" + CurrentBundle.identifier + " " + CurrentBundle.version + ")");
        }

        /// <summary>
        /// Both the bundle name and the current platform must match, and the first matching entry
        /// wins, so any later duplicates are ignored.
        /// </summary>
        static BundleDataSpecs findBundle(string pName)
        {
            return instance.bundleList.Find(b => { return b.bundle == pName && b.platform == platform; });
        }

        public static bool isAmazon
        {
            get
            {
                BundleDataSpecs bd = currentBundle;
                return bd != null && bd.platform == PlatformTypes.AMAZON;
            }
        }

        public static string publicMarketKey
        {
            get
            {
                var bd = currentBundle;
                return bd == null ? string.Empty : bd.publicMarketKey;
            }
        }

        public static string ForumLink
        {
            get
            {
                var bd = currentBundle;
                return bd == null ? string.Empty : bd.ForumLink;
            }
        }

        public static string Email
        {
            get
            {
                var bd = currentBundle;
                return bd == null ? string.Empty : bd.Email;
            }
        }

        public static string PostImage
        {
            get
            {
                var bd = currentBundle;
                return bd == null ? string.Empty : bd.PostImage;
            }
        }

        public static string FBAppLink
        {
            get
            {
                var bd = currentBundle;
                return bd == null ? string.Empty : bd.FBAppLink;
            }
        }

        /// <summary>
        /// Checks instance first because findBundle reads instance.bundleList.
        /// </summary>
        public static bool isValidID(string bundleID)
        {
            return instance != null && findBundle(bundleID) != null;
        }

        /// <summary>
        /// Both links end in the app identifier; only the scheme and path differ, depending on
        /// whether the AMAZON entry is active.
        /// </summary>
        public static string AppLink()
        {
            if (BundleManager.isAmazon)
            {
                return "amzn://apps/android?p="+ CurrentBundle.identifier;
            }
            else
            {
                return "market://details?id="+CurrentBundle.identifier;
            }
        }
    }
}
