/*
 * Sets up in-app purchase products from a remote JSON list, runs purchases and posts each receipt
 * to a server for validation before broadcasting the outcome. Init turns the "BANK_PRODUCTS" list
 * into product initializers, drops repeated ids, registers the rest with a ConfigurationBuilder
 * and starts UnityPurchasing. OnInitialized pairs each store Product with its initializer in
 * productInfos, replays any product id saved under "pendingPurchase" in PlayerPrefs, and
 * broadcasts PURCHASE_READY. Purchase shows a blocking popup, sets the static lock and asks the
 * controller. ProcessPurchase saves the pending id and starts valideReceipt, which resends the
 * POST on timeout, releases the lock and broadcasts success or error. Init has to run first,
 * because Purchase uses the controller that only OnInitialized sets.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using SimpleJSON;

/// <summary>
/// One product entry as read from the remote list: Id and Type are registered with the builder, and
/// the reward fields are copied into a StoreProductInfo once the store reports the product.
/// </summary>
[System.Serializable]
public class StoreProductInitalizer
{
    public string Id;
    public ProductType Type;
    public bool isPromotion;
    public bool removeAds;
    public int gainHardCurrency;
    public int gainSoftCurrency;
    public int imageIndex;
}

/// <summary>
/// Reward data paired with the live Product from the store controller; these are the values of
/// productInfos and the payloads of PURCHASE_READY and PURCHASE_PRODUCT_SUCCESS.
/// </summary>
[System.Serializable]
public class StoreProductInfo {

    public bool isPromotion;
    public bool removeAds;
    public int gainHardCurrency;
    public int gainSoftCurrency;
    public int imageIndex;

    public Product product;
}

public class Store : MonoBehaviour, IStoreListener {

	/// <summary>
	/// Messenger event names; PURCHASE_READY carries the product collection,
	/// PURCHASE_PRODUCT_SUCCESS the bought StoreProductInfo, and PURCHASE_COMPLETE the int "feez"
	/// from the server reply.
	/// </summary>
	public static string PURCHASE_START = "PURCHASE_START";
    public static string PURCHASE_COMPLETE = "PURCHASE_COMPLETE";
    public static string PURCHASE_ERROR = "PURCHASE_ERROR";
    public static string PURCHASE_READY = "PURCHASE_READY";
    public static string PURCHASE_PRODUCT_SUCCESS = "PURCHASE_PRODUCT_SUCCESS";

    [SerializeField]
    public bool loaded = false;
    [SerializeField]
    public bool purchaseReady = false;
    
    private IStoreController storeController;
    private IGooglePlayStoreExtensions googleStoreExtension;
    private IAppleExtensions appleStoreExtension;
    
    private int siteID;
    private int playerID;
    /// <summary>
    /// Set by Purchase and cleared by OnPurchaseFailed or by the end of valideReceipt; while it is
    /// set, Purchase returns at once, so only one purchase runs at a time.
    /// </summary>
    private static bool locked = false;

    private PopupBlockAlert popupPurchaseInProgress;
    
    /// <summary>
    /// Product whose reward is broadcast after validation; set by Purchase, or by ProcessPurchase
    /// for a purchase not started here, and cleared after validation or failure.
    /// </summary>
    private StoreProductInfo purchasingProduct;

    /// <summary>
    /// Keyed by product definition id and filled only in OnInitialized, so until then purchase(id)
    /// finds nothing and returns.
    /// </summary>
    private Dictionary<string, StoreProductInfo> productInfos = new Dictionary<string, StoreProductInfo>();

    [Header("Debug")]
    [SerializeField]
    private List<StoreProductInitalizer> allProducts;


    public static Store Instance { get; private set; }

    public virtual void Awake()
    {
        Instance = this;
    }

    //  Is store loaded
    public bool IsLoaded { get { return loaded; } }

    public void Init(int _siteID, int _playerID)
    {
        
        // Set before the store answers: IsLoaded only says Init was called, while purchaseReady
        // says products are available.
        loaded = true;
        siteID = _siteID;
        playerID = _playerID;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        List<StoreProductInitalizer> storeProductInitializers = new List<StoreProductInitalizer>();

        // A null list leaves no products, and the store is initialized with an empty builder.
        JSONNode productList = RemoteSettingsManager.GetJSON("BANK_PRODUCTS");

        if (productList != null)
        {
            foreach (JSONNode node in productList.AsArray)
            {
                StoreProductInitalizer productInitalizer = new StoreProductInitalizer();
                productInitalizer.gainHardCurrency = node["hard"].AsInt;
                productInitalizer.gainSoftCurrency = node["soft"].AsInt;
                // Absent isPromo or removeAds read as false and absent imageIndex as 0; hard and
                // soft go through AsInt directly.
                productInitalizer.isPromotion = node["isPromo"] != null && node["isPromo"].AsBool;
                productInitalizer.removeAds = node["removeAds"] != null && node["removeAds"].AsBool;
                productInitalizer.imageIndex = node["imageIndex"] != null ? node["imageIndex"].AsInt : 0;


                // Only the four listed spellings change the type, e.g. "subscription" gives
                // Subscription, while "Consumable" or any unknown word stays Consumable.
                ProductType productType = ProductType.Consumable;
                switch (node["type"].Value)
                {
                    case "non_consumable":
                    case "NonConsumable":
                        productType = ProductType.NonConsumable;
                        break;
                    case "Subscription":
                    case "subscription":
                        productType = ProductType.Subscription;
                        break;
                }

                productInitalizer.Type = productType;
                productInitalizer.Id = node["id"].Value;

                storeProductInitializers.Add(productInitalizer);
            }
        }

        // Check dublicated product in the list;
        List<string> doneProductId = new List<string>();
        // The first entry with each id wins: ids a, b, a give allProducts a, b, with the rewards
        // of the first a.
        this.allProducts = new List<StoreProductInitalizer>();
        foreach (StoreProductInitalizer product in storeProductInitializers)
        {
            if (!doneProductId.Contains(product.Id))
            {
                this.allProducts.Add(product);
                doneProductId.Add(product.Id);
            }
        }

        foreach (StoreProductInitalizer product in this.allProducts)
        {
            builder.AddProduct(product.Id, product.Type);
        }

       

        // Initialization completes later through OnInitialized or OnInitializeFailed on this
        // listener.
        UnityPurchasing.Initialize(this, builder);
    }


    //  Listener
    public void OnInitialized(IStoreController storeController, IExtensionProvider extensionProvider)
    {
        this.storeController = storeController;
        googleStoreExtension = extensionProvider.GetExtension<IGooglePlayStoreExtensions>();
        appleStoreExtension = extensionProvider.GetExtension<IAppleExtensions>();

        // A store product with no matching initializer keeps zero rewards and false flags.
        foreach (Product product in storeController.products.all)
        {
            StoreProductInfo storeProductInfo = new StoreProductInfo();
            storeProductInfo.product = product;
            

            foreach(StoreProductInitalizer productInit in this.allProducts)
            {
                if (productInit.Id.Equals(product.definition.id))
                {
                    storeProductInfo.gainHardCurrency = productInit.gainHardCurrency;
                    storeProductInfo.gainSoftCurrency = productInit.gainSoftCurrency;
                    storeProductInfo.isPromotion = productInit.isPromotion;
                    storeProductInfo.removeAds = productInit.removeAds;
                    storeProductInfo.imageIndex = productInit.imageIndex;

                    break;
                }
            }

            productInfos[storeProductInfo.product.definition.id] = storeProductInfo;
        }


        // The id written by ProcessPurchase stays in PlayerPrefs if validation never reached its
        // end; here it starts a new purchase of that product (ignored if the id is unknown), then
        // the key is removed.
        if (PlayerPrefs.HasKey("pendingPurchase"))
        {
            Debug.Log("pendingPurchase : " + PlayerPrefs.GetString("pendingPurchase"));
            this.purchase(PlayerPrefs.GetString("pendingPurchase"));
            PlayerPrefs.DeleteKey("pendingPurchase");
        }

        // Set only after productInfos is filled, so PURCHASE_READY listeners receive the complete
        // collection.
        purchaseReady = true;
		Messenger.Broadcast<ICollection<StoreProductInfo>>(PURCHASE_READY, productInfos.Values);

    }
    /// <summary>
    /// Failure leaves purchaseReady false and broadcasts nothing.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        
    }

    /// <summary>
    /// Called by Unity IAP for each purchase to finish; it returns Complete at once, while the
    /// server check continues in valideReceipt.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {

		Messenger.Broadcast(PURCHASE_START);   

		Debug.Log("ProcessPurchase");

        // An already set product is kept as is; the store's id is adopted only when nothing was
        // being bought here.
        if((purchasingProduct == null)  && productInfos.ContainsKey(e.purchasedProduct.definition.id) )
        {
            purchasingProduct = productInfos[e.purchasedProduct.definition.id];
        }

        Debug.Log("pendingPurchase " + e.purchasedProduct.definition.id);
        // Kept until valideReceipt gets a reply, so a restart before then lets OnInitialized
        // replay this product.
        PlayerPrefs.SetString("pendingPurchase", e.purchasedProduct.definition.id);


        Hashtable param = new Hashtable();
        param["product_sku"] = e.purchasedProduct.definition.id;
        param["transaction_id"] = e.purchasedProduct.transactionID;

        //  Prepare POST data
        WWWForm form = new WWWForm();
        form.AddField("receipt", e.purchasedProduct.receipt);
        form.AddField("reverse", 0);
        // "cout" carries the localized price as text; "jid" and "site" are the ids given to Init.
        form.AddField("cout", (string.Empty + e.purchasedProduct.metadata.localizedPrice));
        form.AddField("currency", e.purchasedProduct.metadata.isoCurrencyCode);
        form.AddField("jid", playerID);
        form.AddField("site", siteID);
        form.AddField("pays", string.Empty);

        string receiptUrl = "https://payments.example/mobile/unity/callback_google.php";

        StartCoroutine(valideReceipt(receiptUrl, form, e));

		return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Releases the lock and clears the product so a new Purchase can start; the popup is closed
    /// only if it still exists.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason p)
    {

        locked = false;

        purchasingProduct = null;

        Messenger.Broadcast(PURCHASE_ERROR);   

        if (popupPurchaseInProgress)
        {
            popupPurchaseInProgress.Close();
        }
    }

    /// <summary>
    /// Polls the POST each frame, giving each attempt 7 s of real time; a finished request with an
    /// error keeps looping until its time runs out and is then resent with the same form. After
    /// nine timeouts (about 63 s) the loop gives up: it closes the popup and unlocks, but
    /// broadcasts nothing and leaves purchasingProduct and the pending key in place.
    /// </summary>
    IEnumerator valideReceipt(string url, WWWForm form, PurchaseEventArgs e)
    {
        //  Post form
        WWW www = new WWW(url, form);

        float timemax = Time.realtimeSinceStartup + 7f;
        int counter = 0;

        while (!www.isDone || !String.IsNullOrEmpty(www.error))
        {
            //  Avortment
            if (counter > 8)
            {
                if (popupPurchaseInProgress)
                {
                    popupPurchaseInProgress.Close();
                }

                locked = false;
                yield break;
            }


            if (Time.realtimeSinceStartup > timemax)
            {

                Debug.Log("valideReceipt  - timemax : " + timemax);

                www = new WWW(url, form);
                timemax = Time.realtimeSinceStartup + 7f;
                counter++;
                yield return 0;
            }
            else
            {
                yield return 0;
            }

        }

        Debug.Log("On www return : " + www.text);



        // Reached only with a reply: the lock, popup and pending key are all cleared before the
        // reply is read.
        locked = false;
        float price = (float)e.purchasedProduct.metadata.localizedPrice;

        string receipt = string.Empty;
        string signature = string.Empty;

        bool success = false;

        if (popupPurchaseInProgress)
        {
            popupPurchaseInProgress.Close();
        }
        

        PlayerPrefs.DeleteKey("pendingPurchase");

        
        // A reply that is not JSON shows the cannot-contact popup; a "result" that is absent or
        // false shows the bank error with "error_code" put into {0}.
        var jsonResult = JSON.Parse(www.text);
        if (jsonResult == null)
        {

            PopupAlert popup = PopupAlert.Show(TextManager.Tr("_POPUP_ERROR_TILE", "An error occured"), TextManager.Tr("_POPUP_CANNOT_CONTACT_SERVER", "We cannot establish connection with our server, please contact the support or try again later"));
            popup.backgroundCanClose = false;

        }
        else
        {
            

            if (jsonResult["result"] != null && jsonResult["result"].AsBool)
            {
                receipt = (string)jsonResult["receipt"];
                signature = (string)jsonResult["signature"];
                success = true;
            }
            else
            {

                PopupAlert popup = PopupAlert.Show(TextManager.Tr("_POPUP_ERROR_TILE", "An error occured"), TextManager.Tr("_POPUP_ERROR_BANK", "An error occured, please contact the support or try again later. \n\nError code : {0}", jsonResult["error_code"].Value));
                popup.backgroundCanClose = false;

            }

            Debug.Log("On www return json ");

        }

        // On success the product reward is broadcast first, then RefreshPlayer broadcasts
        // PURCHASE_COMPLETE with the reply's "feez".
        if (success)
        { // Validation is successful, refresh information to users
			Messenger.Broadcast<StoreProductInfo>(PURCHASE_PRODUCT_SUCCESS, purchasingProduct);
            RefreshPlayer(jsonResult);
        }
        else
        {
            

			Messenger.Broadcast(PURCHASE_ERROR);    
        }

        purchasingProduct = null;   
    }

	public void RefreshPlayer(object resultObject){
		Debug.Log ("RefreshPlayer");
		OnDataReceived (resultObject);
	}

	/// <summary>
	/// Reads "feez" as an int from the reply object treated as a JSON object.
	/// </summary>
	private void OnDataReceived(object resultObject){
		SimpleJSON.JSONClass jsonClass = resultObject as SimpleJSON.JSONClass;
		int feez = jsonClass["feez"].AsInt;
		Debug.Log ("OnDataReceived, resultObject : " + (resultObject != null ? resultObject.ToString(): "null"));
		Messenger.Broadcast<int> (PURCHASE_COMPLETE, feez);
	}

    /// <summary>
    /// Looks up the product by id; an unknown id is ignored without any message.
    /// </summary>
    public void purchase(string purchasableId)
    {
        if (!productInfos.ContainsKey(purchasableId))
        {
            return;
        }
        StoreProductInfo productInfo = productInfos[purchasableId];
        this.Purchase(productInfo);
        
    }

    /// <summary>
    /// Needs the controller from OnInitialized. The outcome arrives later through ProcessPurchase
    /// or OnPurchaseFailed, which release the lock.
    /// </summary>
    public void Purchase(StoreProductInfo productInfo)
    {

        if (locked)
            return;


        Debug.Log("purchase : " + productInfo.product.definition.id);

        popupPurchaseInProgress = PopupBlockAlert.Show(TextManager.Tr("_PURCHASE_IN_PROGRESS_TITLE", "Pruchase in progress"), TextManager.Tr("_PURCHASE_IN_PROGRESS", "We process your purchase"), true);
        locked = true;
        purchasingProduct = productInfo;
        storeController.InitiatePurchase(productInfo.product.definition.id);
    }

}
