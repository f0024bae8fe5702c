using UnityEngine;
using UnityEngine.UI;
using SplashRoyale;

/// <summary>
/// A converter row: shows a hard to soft currency product and opens the converter when clicked
/// </summary>
public class DefaultHardToSoftProductBar : MonoBehaviour
{
    public GameObject promoFlag;
    public Text txtPriceInHard;
    public Text txtSoftAmount;
    public Image productImage;
    public Button convertButton;

    public HardToSoftProductInfo ProductInfo { get; protected set; }

    protected virtual void Awake()
    {
        if (convertButton != null)
        {
            convertButton.onClick.AddListener(OnClick);
        }
    }

    // The row keeps its product; the game's row (HardToSoftProductBar) shows it
    public virtual void Load(HardToSoftProductInfo productInfo)
    {
        ProductInfo = productInfo;
    }

    public void OnClick()
    {
        PopupPurchaseSoft.Show(
            TextManager.Tr("_POPUP_PURCHASE_SOFT_TITLE", "Buy coins"),
            TextManager.Tr("_POPUP_PURCHASE_SOFT_MESSAGE", "Convert {0} gems into {1} coins?", ProductInfo.hardCurrencyCost, ProductInfo.gainSoftCurrency),
            ProductInfo.hardCurrencyCost,
            ProductInfo.gainSoftCurrency,
            ProductInfo.imageIndex,
            ProductInfo.isPromotion);
    }
}
