// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad network; an ad is ready once
// initialized, shows and finishes at once (on the next frame), and a banner loads at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public class BannerLoadOptions
    {
        public Action loadCallback { get; set; }
        public Action<string> errorCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        /// <summary>
        /// Any placement id is ready once initialized here, unlike Unity Ads, which answers per
        /// placement as ads load.
        /// </summary>
        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = isInitialized ? ShowResult.Finished : ShowResult.Failed;
            if (options != null && options.resultCallback != null)
            {
                // The ad ends on the next frame
                Host.NextFrame(() => options.resultCallback(result));
            }
        }

        public static class Banner
        {
            public static bool isLoaded { get; private set; }

            public static void Load(string placementId, BannerLoadOptions options)
            {
                isLoaded = isInitialized;
                if (options == null)
                {
                    return;
                }
                if (isLoaded && options.loadCallback != null)
                {
                    options.loadCallback();
                }
                else if (!isLoaded && options.errorCallback != null)
                {
                    options.errorCallback("Advertisement not initialized");
                }
            }

            /// <summary>
            /// Shows nothing here, unlike Unity Ads, which displays the loaded banner.
            /// </summary>
            public static void Show(string placementId)
            {
            }

            public static void Hide(bool destroy = false)
            {
                if (destroy)
                {
                    isLoaded = false;
                }
            }
        }
    }
}
