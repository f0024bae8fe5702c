/*
 * Builds the store window's rows. On PURCHASE_READY, Load rebuilds the real-money rows, putting
 * "remove_ads" in its own container only when its prefab is set and ads are enabled, and every
 * other product in the main container. Hard-to-soft currency rows are built once in Awake from the
 * remote "HARD_TO_SOFT_PRODUCTS" list. The listener added in Awake is removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One offer exchanging hard currency for soft currency, read from remote JSON and passed to a
/// DefaultHardToSoftProductBar.
/// </summary>
[System.Serializable]
public class HardToSoftProductInfo {

    public bool isPromotion;
    public int hardCurrencyCost;
    public int gainSoftCurrency;
    public int imageIndex;
}

public class DefaultStoreWindow : MonoBehaviour {


    public DefaultStoreProductBar prefabProduct;
    public DefaultHardToSoftProductBar prefabHardToSoftProduct;
    public DefaultStoreProductBar prefabRemoveAdsProduct;

    [Header("Containers")]
    public Transform productContainer;
    public Transform hardToSoftProductContainer;
    public Transform otherProductContainer;

    [Header("Separators")]
    public GameObject otherProductSeparator;


	/// <summary>
	/// Kept so RefreshRealProductList can rebuild; null until the first Load.
	/// </summary>
	protected ICollection<StoreProductInfo> lastLoadedProducts;  

    void Awake()
    {
        Messenger.AddListener<ICollection<StoreProductInfo>>(Store.PURCHASE_READY, Load);
        LoadHardToSoftConversionProducts(RemoteSettingsManager.GetJSON("HARD_TO_SOFT_PRODUCTS"));
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<ICollection<StoreProductInfo>>(Store.PURCHASE_READY, Load);
    }

    public virtual void Load(ICollection<StoreProductInfo> products){

		
		lastLoadedProducts = products;

		// Old rows are destroyed by Unity at the end of the frame, so they are still children
		// while the new rows are added.
		ClearRealProductLists ();

		bool showAdProduct = false;
        
        
        foreach (StoreProductInfo product in products) {

            // When the prefab is missing or ads are disabled, this product gets no row anywhere.
            if (product.product.definition.id.Equals("remove_ads")) {
                
                if (prefabRemoveAdsProduct != null  && GameLogicManager.Instance.areAdsEnabled)
                {
                    showAdProduct = true;

                    DefaultStoreProductBar row = Instantiate (prefabRemoveAdsProduct, otherProductContainer, false);
                    row.Load (product);
                }
                
            }
            else
            {
                DefaultStoreProductBar row = Instantiate (prefabProduct, productContainer, false);
                row.Load (product);
                
            }
            
        }


        // The separator is shown only when a remove-ads row was created.
        if (otherProductSeparator != null) {
            otherProductSeparator.gameObject.SetActive (showAdProduct);
        }
    }

	/// <summary>
	/// Expects an earlier Load, since it passes lastLoadedProducts.
	/// </summary>
	public virtual void RefreshRealProductList(){
		Load (lastLoadedProducts);
	}

    /// <summary>
    /// An absent isPromo reads as false; a null list yields an empty list, which still clears the
    /// container.
    /// </summary>
    public virtual void LoadHardToSoftConversionProducts(JSONNode jsonProductList){

        List<HardToSoftProductInfo> productInfoList = new List<HardToSoftProductInfo>();

        if(jsonProductList != null)
        {
            foreach (JSONNode node in jsonProductList.AsArray)
            {
                HardToSoftProductInfo info = new HardToSoftProductInfo();
                info.hardCurrencyCost = node["hardCurrencyCost"].AsInt;
                info.gainSoftCurrency = node["gainSoftCurrency"].AsInt;
                info.isPromotion = node["isPromo"] != null && node["isPromo"].AsBool;
                info.imageIndex = node["imageIndex"].AsInt;

                productInfoList.Add(info);
            }
        }

        LoadHardToSoftConversionProducts(productInfoList);

    }

    public virtual void LoadHardToSoftConversionProducts(ICollection<HardToSoftProductInfo> products){

        // Existing rows are removed so a reload does not duplicate offers.
        foreach (Transform row in hardToSoftProductContainer) {
            Destroy (row.gameObject);
        }

        foreach (HardToSoftProductInfo product in products) {

            DefaultHardToSoftProductBar row = Instantiate (prefabHardToSoftProduct, hardToSoftProductContainer, false);
            row.Load (product);
        }



    }

	public virtual void ClearRealProductLists(){
		foreach (Transform row in productContainer) {
			Destroy (row.gameObject);
		}

		foreach (Transform row in otherProductContainer) {
			Destroy (row.gameObject);
		}
	}
}
