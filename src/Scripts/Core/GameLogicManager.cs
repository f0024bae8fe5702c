/*
 * Runs the game's start-up as a coroutine and turns non-rewarded ads off once a remove-ads product
 * is owned or bought. Awake publishes the instance and subscribes to the store's ready and
 * purchase-success messages, and OnDestroy unsubscribes them. Start shows the loading screen,
 * loads texts, waits for them up to a timeout, then initializes the store and the ads and only
 * then sets Initialized.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * The game's start: starts the loading screen, the texts, the store and the ads,
 * turns ads off when a remove-ads product was bought, then tells everyone it is initialized.
 */
public class GameLogicManager : MonoBehaviour
{
    public static GameLogicManager Instance { get; private set; }

    [Header("Assets")]
    public ConfigSite config;
    public Palette palette;

    [Header("References")]
    public LoadingScreen loadingScreen;

    [Header("Player")]
    public int playerId;
    [Tooltip("Texts language (name or code); empty = the game master language")]
    public string playerLang;

    [Header("Ads")]
    public bool areAdsEnabled = true;
    public bool adsTestMode = true;

    [Header("Texts")]
    public float textsLoadingTimeout = 10f;

    public bool Initialized { get; private set; }

    private string LogHeader { get { return "[<color=#cc00ff>" + GetType().Name + "</color>] "; } }

    void Awake()
    {
        Instance = this;
        // These subscriptions are made in Awake, so the listeners exist before Start initializes
        // the store.
        Messenger.AddListener<ICollection<StoreProductInfo>>(Store.PURCHASE_READY, OnPurchaseReady);
        Messenger.AddListener<StoreProductInfo>(Store.PURCHASE_PRODUCT_SUCCESS, OnPurchaseProductSuccess);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<ICollection<StoreProductInfo>>(Store.PURCHASE_READY, OnPurchaseReady);
        Messenger.RemoveListener<StoreProductInfo>(Store.PURCHASE_PRODUCT_SUCCESS, OnPurchaseProductSuccess);
    }

    IEnumerator Start()
    {
        Initialized = false;
        loadingScreen.Init();

        Debug.Log(LogHeader + "Loading texts in " + GetPlayerLang());
        TextManager.LoadText(false, GetPlayerLang(), config.url_root, playerId);
        // The wait uses real time, so time scale does not affect it, and after the timeout
        // start-up goes on even if texts are still being retrieved.
        float timeout = Time.realtimeSinceStartup + textsLoadingTimeout;
        while (TextManager.IsRetrieving() && Time.realtimeSinceStartup < timeout)
        {
            yield return null;
        }

        Debug.Log(LogHeader + "Initializing the store and the ads");
        Store.Instance.Init(config.banque_site_id, playerId);
        AdsManager.Instance.Init(adsTestMode);

        Initialized = true;
    }

    public string GetPlayerLang()
    {
        return string.IsNullOrEmpty(playerLang) ? config.GetGameMasterLanguage().Code : TextManager.Language.GetLanguageByName(playerLang).Code;
    }

    void OnPurchaseReady(ICollection<StoreProductInfo> products)
    {
        foreach (StoreProductInfo info in products)
        {
            // Only products that carry a receipt count here, so a remove-ads product that is
            // already owned turns ads off as soon as the store is ready.
            if (info.removeAds && info.product.hasReceipt)
            {
                DisableAds();
            }
        }
    }

    void OnPurchaseProductSuccess(StoreProductInfo info)
    {
        if (info != null && info.removeAds)
        {
            DisableAds();
        }
    }

    void DisableAds()
    {
        Debug.Log(LogHeader + "Ads removed by a purchase");
        areAdsEnabled = false;
        AdsManager.Instance.SetNonRewardedAdsEnabled(false, false);
    }
}
