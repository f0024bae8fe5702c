using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using GoogleMobileAds.Api;

public class AdsManager : MonoBehaviour
{
    public static AdsManager Instance { get; private set; }

	public bool Initialized { get; private set; }

	public AdsProvider videoProvider;
	public AdsProvider bannerProvider = AdsProvider.GoogleAdMob;
	[Header("Unity Ads")]
	public string gameIdAndroidUnityAds = string.Empty;
	public string gameIdIOSUnityAds = string.Empty;
	[Header("Unity Ads Ids found on https://operate.dashboard.unity3d.com/")]
	public string rewardedAdPlacementId = "rewardedVideo";
	public string skippableAdPlacementId = "video";
	public string bannerPlacementId = "horizontalBanner";
	[Tooltip("Width -1 = full width")]
	public Vector2 bannerSize;
	[Space(20)]
	[Header("Google AdMob")]
	public string gameIdAndroidAdMob = string.Empty;
	public string gameIdIOSAdMob = string.Empty;
	public AdPosition bannerPosition = AdPosition.Bottom;
	[Header("AdMob Ids found on https://apps.admob.com/")]
	public string bannerAndroidAdMobId = string.Empty;
	public string bannerIOSAdMobId = string.Empty;
	[Space(5)]
	public string skippableVideoAndroidAdMobId = string.Empty;
	public string skippableVideoIOSAdMobId = string.Empty;
	[Space(5)]
	public string rewardedVideoAndroidAdMobId = string.Empty;
	public string rewardedVideoIOSAdMobId = string.Empty;

	[Space(20)]
	[Header("Events Listeners")]
	public UnityEvent onRewardedAdFinished;
	public UnityEvent onRewardedAdClosed;
	public UnityEvent onSkippableAdClosed;
	public UnityEvent onNonRewardedAdDeactivated;

	[Space(20)]
	[Header("Games count between short, cancellable ads")]
	public bool showShortAdsWithGameCount;
	public float gamesCountBetweenShortAds = 3;
    long gameCountBeforeAd = 0;

    [Header("Time between short, cancellable ads")]
    public bool showShortAdsWithElapsedTime;
	public float timeBetweenShortAds = 15;

	float lastAdTime, startTime;
	IEnumerator loadBannerIEnumerator = null;
	bool isTestMode = false;

    #region AdMob Variables

    string bannerAdMobId = string.Empty;
    string skippableVideoAdMobId = string.Empty;
    string rewardedVideoAdMobId = string.Empty;

    BannerView adMobBannerView = null;
    InterstitialAd adMobSkippableVideo = null;
    RewardBasedVideoAd rewardBasedVideo = null;

    AdSize bannerAdMobSize;

    #endregion

    public void Awake () {
        Instance = this;
    }


    void OnDestroy () {
        if (adMobBannerView != null) {
			adMobBannerView.Destroy();
		}
		if (adMobSkippableVideo != null) {
			adMobSkippableVideo.Destroy();
		}
	}

    public void Init (bool testMode) {
        isTestMode = testMode;
        lastAdTime = Time.unscaledTime;
        startTime = Time.unscaledTime;

        float dpiBase = 160.0f;
        float baseResHeight = 1920.0f;
        float baseResWidth = 1080.0f;

        bannerSize.y /= (Screen.dpi / dpiBase);
        bannerSize.y *= (Screen.height / baseResHeight);

        if (bannerSize.x != AdSize.FullWidth) {
            bannerSize.x /= (Screen.dpi / dpiBase);
            bannerSize.x *= (Screen.width / baseResWidth);
        }

        bannerAdMobSize = new AdSize(Mathf.RoundToInt(bannerSize.x), Mathf.RoundToInt(bannerSize.y));

        StartCoroutine(InitAdvertisement());

        SetNonRewardedAdsEnabled(GameLogicManager.Instance.areAdsEnabled, true);
    }

    private IEnumerator InitAdvertisement () {
        Debug.Log(typeof(AdsManager).Name + " : InitAdvertisement");
        while (InternetChecker.HasInternetAccess == false)
        {
            Debug.LogWarning(typeof(AdsManager).Name + " : InitAdvertisement - Waiting for internet access");
            yield return new WaitForSecondsRealtime(InternetChecker.instance.timeToWaitBetweenPings * 2);
        }
        Debug.Log(typeof(AdsManager).Name + " : InitAdvertisement - Internet Access retrieved");

        // Initialize Unity ads
        if (Advertisement.isSupported)
        {
#if UNITY_IOS
            Advertisement.Initialize(gameIdIOSUnityAds, isTestMode);
#else
            Advertisement.Initialize(gameIdAndroidUnityAds, isTestMode);
#endif
        }
        else
        {
            Debug.LogError(typeof(AdsManager).Name + " : Unity ads Advertisement not supported !!!!!!");
        }

        // Initialize AdMob ads
#if UNITY_IOS
        MobileAds.Initialize(gameIdIOSAdMob);

        bannerAdMobId = bannerIOSAdMobId;
        skippableVideoAdMobId = skippableVideoIOSAdMobId;
        rewardedVideoAdMobId = rewardedVideoIOSAdMobId;
#else
        MobileAds.Initialize(gameIdAndroidAdMob);

        bannerAdMobId = bannerAndroidAdMobId;
        skippableVideoAdMobId = skippableVideoAndroidAdMobId;
        rewardedVideoAdMobId = rewardedVideoAndroidAdMobId;
#endif

		if (videoProvider == AdsProvider.GoogleAdMob) {
            InitAdMobRewardedVideo();
            RequestAdMobRewardedVideo();
            RequestAdMobSkippableVideo();
        }

		if (bannerProvider == AdsProvider.UnityAds) {
			while (Advertisement.isSupported && Advertisement.isInitialized == false) {
				yield return new WaitForSecondsRealtime(1);
			}

			Initialized = true;
			yield return new WaitForSecondsRealtime(4);
		} else {
			Initialized = true;
		}

        LoadAndShowBanner(1);
    }

    public void SetNonRewardedAdsEnabled (bool enable, bool isInit) {
        if (enable == false) {
            if (loadBannerIEnumerator != null) {
                StopCoroutine(loadBannerIEnumerator);
            }

            Advertisement.Banner.Hide(false);
            if (adMobBannerView != null) {
                adMobBannerView.Hide();
            }

			if (onNonRewardedAdDeactivated != null) {
				onNonRewardedAdDeactivated.Invoke();
			}
		} else {
			if (isInit == false) {
                LoadAndShowBanner(1);
            }
        }
    }

    /// <summary>
    /// Returns true if it manage to show a short cancellable video
    /// </summary>
    public bool CheckShowShortAd(bool incrementGameCount) {
		if (GameLogicManager.Instance.areAdsEnabled == false) {
			return false;
		}

        bool result = false;

        if (showShortAdsWithGameCount && incrementGameCount) {
            gameCountBeforeAd++;
            if (gameCountBeforeAd >= gamesCountBetweenShortAds) {
                Debug.LogError("CheckShowShortAd With game count : " + gameCountBeforeAd);
                result = ShowShortAd();
                gameCountBeforeAd = 0;
            }
        }

        if (result == false && showShortAdsWithElapsedTime && lastAdTime + timeBetweenShortAds < Time.unscaledTime) {
            Debug.LogError("CheckShowShortAd With time : " + lastAdTime);
            result = ShowShortAd();
            gameCountBeforeAd = 0;
        }

        return result;
    }

    /** Rewarded Ads **/
    public bool IsRewardedAdReady () {
        if (videoProvider == AdsProvider.UnityAds) {
            return Advertisement.IsReady(rewardedAdPlacementId);
        } else if (videoProvider == AdsProvider.GoogleAdMob) {
            return rewardBasedVideo != null && rewardBasedVideo.IsLoaded();
        }
        return false;
    }

    public void ShowRewardedAd () {
        if (videoProvider == AdsProvider.UnityAds) {
            ShowOptions options = new ShowOptions {
                resultCallback = OnRewardedUnityAdFinished
            };
            Advertisement.Show(rewardedAdPlacementId, options);
        } else if (videoProvider == AdsProvider.GoogleAdMob) {
            if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded()) {
                rewardBasedVideo.Show();
            } else {
                RequestAdMobRewardedVideo();
                Debug.LogError(typeof(AdsManager).Name + " : Reward based video ad is not ready yet");
            }
        }
    }

    /** Short cancellable Ads **/
    public bool ShowShortAd () {
		if (videoProvider == AdsProvider.UnityAds) {
			if (Advertisement.IsReady(skippableAdPlacementId)) {
				ShowOptions options = new ShowOptions(); 
				options.resultCallback = OnSkippableUnityAdFinished;
				Advertisement.Show(skippableAdPlacementId, options);
				return true;
			}
		} else if (videoProvider == AdsProvider.GoogleAdMob) {
			if (adMobSkippableVideo != null && adMobSkippableVideo.IsLoaded()) {
				adMobSkippableVideo.Show();
				return true;
			} else {
                RequestAdMobSkippableVideo();
			}
		}

		Debug.LogError(typeof(AdsManager).Name + " : Skippable video ad (interstitial) is not ready yet");
		return false;
	}

    private void LoadAndShowBanner (float timeToWait = 1) {
        if (loadBannerIEnumerator != null)
            StopCoroutine(loadBannerIEnumerator);

        if (GameLogicManager.Instance.areAdsEnabled) {
            StartCoroutine(loadBannerIEnumerator = LoadBannerRoutine(timeToWait));
        }
    }

    private IEnumerator LoadBannerRoutine (float timeToWait) {
        // We wait until the loading screen is not active anymore
        yield return new WaitForSecondsRealtime(timeToWait);
        if (GameLogicManager.Instance.loadingScreen != null) {
            while (GameLogicManager.Instance.loadingScreen.IsActive()) {
                yield return null; // We wait for another frame
            }
        }

        if (GameLogicManager.Instance.areAdsEnabled) {
            if (bannerProvider == AdsProvider.UnityAds) {
				BannerLoadOptions options = new BannerLoadOptions {
                    loadCallback = OnLoadUnityAdBannerSuccess,
                    errorCallback = OnLoadUnityAdBannerFail
                };
                Advertisement.Banner.Load(bannerPlacementId, options);
            } else if (bannerProvider == AdsProvider.GoogleAdMob) {
                RequestAdMobBannerView();
            }
        }

        loadBannerIEnumerator = null;
    }

    private void RewardedAdFinished (AdsProvider source) {
        if (onRewardedAdFinished != null) {
            onRewardedAdFinished.Invoke();
        }
    }

    private void RewardedAdClosed (AdsProvider source) {
        if (onRewardedAdClosed != null) {
            onRewardedAdClosed.Invoke();
        }
    }

    private void SkippableAdClosed (AdsProvider source) {
        if (onSkippableAdClosed != null) {
            onSkippableAdClosed.Invoke();
        }
    }

    #region UnityAds

    private void OnLoadUnityAdBannerSuccess () {
        Debug.Log(typeof(AdsManager).Name + " : OnLoadBannerSuccess");
        if (GameLogicManager.Instance.areAdsEnabled) {
            Advertisement.Banner.Show(bannerPlacementId);
        }
    }

    private void OnLoadUnityAdBannerFail (string message) {
        Debug.LogError(typeof(AdsManager).Name + " : OnLoadBannerFail reason : " + message);
        LoadAndShowBanner(2);
    }

    private void OnSkippableUnityAdFinished (ShowResult result) {
        if (result == ShowResult.Failed) {
            Debug.LogError(typeof(AdsManager).Name + "::OnSkippableUnityAdFinished The SkippableAd failed to be shown.");
        } else {
            lastAdTime = Time.unscaledTime;
            Debug.Log(typeof(AdsManager).Name + "::OnSkippableUnityAdFinished SkippableAd add shown successfully");
        }

        SkippableAdClosed(AdsProvider.UnityAds);
    }

    private void OnRewardedUnityAdFinished (ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                Debug.Log(typeof(AdsManager).Name + "::OnRewardedUnityAdFinished The RewardedAd was successfully shown.");
                RewardedAdFinished(AdsProvider.UnityAds);
                RewardedAdClosed(AdsProvider.UnityAds);
                break;
            case ShowResult.Skipped:
                Debug.Log(typeof(AdsManager).Name + "::OnRewardedUnityAdFinished The RewardedAd was skipped before reaching the end.");
                lastAdTime = Time.unscaledTime;
                RewardedAdClosed(AdsProvider.UnityAds);
                break;
            case ShowResult.Failed:
                Debug.LogError(typeof(AdsManager).Name + "::OnRewardedUnityAdFinished The RewardedAd failed to be shown.");
                RewardedAdClosed(AdsProvider.UnityAds);
                break;
        }
    }

    #endregion

    #region AdMob

    private void RequestAdMobBannerView () {
        if (adMobBannerView != null) {
            adMobBannerView.Destroy();
        }

        if (GameLogicManager.Instance.areAdsEnabled == false) {
            return;
        }

        if (isTestMode) {
            adMobBannerView = new BannerView("ca-app-pub-3940256099942544/6300978111", bannerAdMobSize, bannerPosition);
        } else {
            adMobBannerView = new BannerView(bannerAdMobId, bannerAdMobSize, bannerPosition);
        }

        adMobBannerView.OnAdLoaded += OnAdMobBannerAdLoaded;
        adMobBannerView.OnAdFailedToLoad += OnAdMobBannerAdFailedToLoad;

        adMobBannerView.LoadAd(CreateAdMobRequest());
    }

    private void RequestAdMobSkippableVideo () {
        if (adMobSkippableVideo != null) {
            adMobSkippableVideo.Destroy();
        }

        if (isTestMode) {
            adMobSkippableVideo = new InterstitialAd("ca-app-pub-3940256099942544/1033173712");
        } else {
            adMobSkippableVideo = new InterstitialAd(skippableVideoAdMobId);
        }

        adMobSkippableVideo.OnAdLoaded += OnAdMobInterstitialAdLoaded;
        adMobSkippableVideo.OnAdFailedToLoad += OnAdMobInterstitialFailedToLoad;
        adMobSkippableVideo.OnAdClosed += OnAdMobInterstitialAdClosed;

        adMobSkippableVideo.LoadAd(CreateAdMobRequest());
    }

    private void InitAdMobRewardedVideo () {
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded += OnAdMobRewardedAdLoaded;
        rewardBasedVideo.OnAdFailedToLoad += OnAdMobRewardedAdFailedToLoad;
        rewardBasedVideo.OnAdRewarded += OnAdMobRewardedAdShouldReward;
        rewardBasedVideo.OnAdClosed += OnAdMobRewardedAdClosed;
    }

    private void RequestAdMobRewardedVideo () {
        if (videoProvider == AdsProvider.GoogleAdMob) {
            if (isTestMode) {
                rewardBasedVideo.LoadAd(CreateAdMobRequest(), "ca-app-pub-3940256099942544/5224354917");
            } else {
                rewardBasedVideo.LoadAd(CreateAdMobRequest(), rewardedVideoAdMobId);
            }
        }
    }

    private AdRequest CreateAdMobRequest () {
        AdRequest.Builder requestBuilder = new AdRequest.Builder();
        return requestBuilder.Build();
    }

    #endregion

    #region Banner callback handlers

    public void OnAdMobBannerAdLoaded (object sender, EventArgs args) {
        Debug.Log(typeof(AdsManager).Name + " : OnAdMobBannerAdLoaded event received");
    }

    public void OnAdMobBannerAdFailedToLoad (object sender, AdFailedToLoadEventArgs args) {
        Debug.LogError(typeof(AdsManager).Name + " : OnAdMobBannerAdFailedToLoad event received with message: " + args.Message);
    }

    #endregion

    #region Interstitial callback handlers

    public void OnAdMobInterstitialAdLoaded (object sender, EventArgs args) {
        Debug.Log(typeof(AdsManager).Name + " : OnAdMobInterstitialAdLoaded event received");
    }

    public void OnAdMobInterstitialFailedToLoad (object sender, AdFailedToLoadEventArgs args) {
        Debug.LogError(typeof(AdsManager).Name + "::OnAdMobInterstitialFailedToLoad event received with message: " + args.Message);
    }

    public void OnAdMobInterstitialAdClosed (object sender, EventArgs args) {
        Debug.Log(typeof(AdsManager).Name + "::OnAdMobInterstitialAdClosed event received");
        lastAdTime = Time.unscaledTime;

		SkippableAdClosed(AdsProvider.GoogleAdMob);
        RequestAdMobSkippableVideo();
    }

    #endregion

    #region Interstitial callback handlers for rewarded ads

    public void OnAdMobRewardedAdLoaded (object sender, EventArgs args) {
        Debug.Log(typeof(AdsManager).Name + "::OnAdMobRewardedAdLoaded event received");
    }

    public void OnAdMobRewardedAdFailedToLoad (object sender, AdFailedToLoadEventArgs args) {
        Debug.LogError(typeof(AdsManager).Name + "::OnAdMobRewardedAdFailedToLoad event received with message: " + args.Message);
    }

    public void OnAdMobRewardedAdShouldReward (object sender, Reward reward) {
        RewardedAdFinished(AdsProvider.GoogleAdMob);
    }

    public void OnAdMobRewardedAdClosed (object sender, EventArgs args) {
        Debug.Log(typeof(AdsManager).Name + "::OnAdMobRewardedAdClosed event received");
        lastAdTime = Time.unscaledTime;

		RewardedAdClosed(AdsProvider.GoogleAdMob);
        RequestAdMobRewardedVideo();
    }

    #endregion
}
