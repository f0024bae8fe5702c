/*
 * Displays a store product in a bank row and buys it when clicked. Awake wires the button to
 * OnClick, Load keeps the product and fills the row, and OnClick passes the kept product to
 * Store.Purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using SplashRoyale;

/// <summary>
/// A bank row: shows a store product and buys it when clicked
/// </summary>
public class DefaultStoreProductBar : MonoBehaviour
{
    public Text txtTitle;
    public Text txtPrice;
    public Text txtHardAmount;
    public GameObject promoFlag;
    public Image productImage;
    public Button buyButton;

    public StoreProductInfo ProductInfo { get; protected set; }

    protected virtual void Awake()
    {
        if (buyButton != null)
        {
            buyButton.onClick.AddListener(OnClick);
        }
    }

    /// <summary>
    /// This is virtual so a derived row can show more, and each null check lets a prefab leave that
    /// field unassigned.
    /// </summary>
    public virtual void Load(StoreProductInfo productInfo)
    {
        ProductInfo = productInfo;

        if (txtTitle != null)
        {
            txtTitle.text = productInfo.product.metadata.localizedTitle;
        }
        if (txtPrice != null)
        {
            txtPrice.text = productInfo.product.metadata.localizedPriceString;
        }
        if (txtHardAmount != null)
        {
            txtHardAmount.text = productInfo.gainHardCurrency.ToString();
        }
        if (promoFlag != null)
        {
            promoFlag.SetActive(productInfo.isPromotion);
        }
        if (productImage != null)
        {
            productImage.sprite = SpriteManager.Instance.GetHardProductSpriteWithIndex(productInfo.imageIndex);
        }
    }

    public void OnClick()
    {
        Store.Instance.Purchase(ProductInfo);
    }
}
