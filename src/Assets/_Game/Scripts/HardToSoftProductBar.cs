/*
 * Fills a hard-to-soft shop entry from its product info: promo flag if assigned, hard price, soft
 * amount and the sprite picked by image index.
 */
using SplashRoyale;

public class HardToSoftProductBar : DefaultHardToSoftProductBar
{
    public override void Load(HardToSoftProductInfo productInfo)
    {
        ProductInfo = productInfo;

        if(promoFlag != null)
        {
            promoFlag.SetActive(productInfo.isPromotion);
        }
        txtPriceInHard.text = productInfo.hardCurrencyCost.ToString();
        txtSoftAmount.text = productInfo.gainSoftCurrency.ToString();
        productImage.sprite = SpriteManager.Instance.GetSoftProductSpriteWithIndex(ProductInfo.imageIndex);
    }
}
