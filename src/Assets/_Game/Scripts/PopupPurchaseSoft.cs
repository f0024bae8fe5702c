/*
 * A confirmation popup for converting hard currency into soft currency. The public Show copies the
 * template popup, and the private Show fills title, forced flag, amounts, callbacks and product
 * sprite before displaying it and setting the best-offer banner. SetAmount decides once whether
 * the player can afford the conversion. The confirm button then runs ConvertHardToSoft, which
 * moves both balances and closes the popup only when that check passed.
 */
using SplashRoyale;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupPurchaseSoft : PopupAlert
{
    public Text txtConvert;
    public Text txtInto;
    public Text txtAmount;
    public Text txtAmountRed;
    public Image softCurrencyImg;

    [Header("Banners")]
    public GameObject bestOffer;

    private bool canConvert;

    private int hardAmountToConvert;
    private int softAmountToReceive;

    public void SetConfirmCustomCallback(UnityEngine.Events.UnityAction confirmCallback)
    {
        // Clearing the listeners leaves ConvertHardToSoft as the confirm button's only handler;
        // the passed callback is only stored in the inherited field.
        confirmButton.onClick.RemoveAllListeners();
        this.confirmCallback = confirmCallback;
        confirmButton.onClick.AddListener(ConvertHardToSoft);
    }

    public void SetAmount(int _hardAmountToConvert, int _softAmountToReceive)
    {
        hardAmountToConvert = _hardAmountToConvert;
        softAmountToReceive = _softAmountToReceive;

        // Affordability is judged against the hard balance at this moment and is not read again on
        // click.
        canConvert = LocalDatabase.Instance.PlayerHardCurrency >= hardAmountToConvert;

        // Both texts get the same amount; the red one is shown instead when the player can't
        // afford it.
        txtAmountRed.text = txtAmount.text = hardAmountToConvert.ToString();
        if (!canConvert)
        {
            txtAmountRed.gameObject.SetActive(true);
            txtAmount.gameObject.SetActive(false);
        }
        else
        {
            txtAmount.gameObject.SetActive(true);
            txtAmountRed.gameObject.SetActive(false);
        }
        txtConvert.text = "Convert " + hardAmountToConvert;
        txtInto.text = "into " + softAmountToReceive;
    }

    private void ConvertHardToSoft()
    {
        // Without enough hard currency, a confirm tap does nothing and the popup stays open.
        if (!canConvert)
        {
            return;
        }

        // Soft is deposited before hard is withdrawn, and each change is displayed using the
        // balance read right after it, animated over one second.
        LocalDatabase.Instance.DepositSoftCurrency(softAmountToReceive);
        GameManager.Instance.DisplayCurrencyAmountChange(TYPE_CURRENCY.SOFT, LocalDatabase.Instance.PlayerSoftCurrency, 1.0f);
        LocalDatabase.Instance.WithdrawHardCurrency(hardAmountToConvert);
        GameManager.Instance.DisplayCurrencyAmountChange(TYPE_CURRENCY.HARD, LocalDatabase.Instance.PlayerHardCurrency, 1.0f);
        Close();
    }

    //-------------------------------------------------------
    /// <summary>
    /// Close with back button this popup
    /// </summary>
    public override void CloseWithBackButton()
    {
        Close(true, false);
    }

    //-------------------------------------------------------
    /// <summary>
    /// Create a confirm popup
    /// </summary>
    public static PopupPurchaseSoft Create()
    {
        // Instantiates a copy of the shared template and names it so it can be told apart in the
        // hierarchy.
        PopupPurchaseSoft popup = PopupPurchaseSoft.Instantiate(SplashPopupTemplateBehaviour.Instance.defaultPopupPurchaseSoft);
        popup.name = "PopupPurchaseSoft";
        return popup;
    }

    //-------------------------------------------------------
    /// <summary>
    /// Method to create and show confirm popup
    /// </summary>
    public static PopupPurchaseSoft Show(string title, string message, int _hardAmountToConvert, int _softAmountToReceive, int imageIndex, bool isBestOffer, UnityAction confirmCallback = null, UnityAction closeCallback = null, bool force = false)
    {
        PopupPurchaseSoft popup = Create();
        Show(popup, title, message, _hardAmountToConvert, _softAmountToReceive, imageIndex, isBestOffer, confirmCallback, closeCallback, force);
        return popup;
    }
    //-------------------------------------------------------
    private static void Show(PopupPurchaseSoft popup, string title, string message, int _hardAmountToConvert, int _softAmountToReceive, int imageIndex, bool isBestOffer, UnityAction confirmCallback, UnityAction closeCallback, bool force)
    {
        popup.SetTitle(title);
        popup.SetForced(force);
        popup.SetAmount(_hardAmountToConvert, _softAmountToReceive);
        popup.SetConfirmCustomCallback(confirmCallback);
        popup.SetCloseCallback(closeCallback);
        popup.softCurrencyImg.sprite = SpriteManager.Instance.GetSoftProductSpriteWithIndex(imageIndex);
        popup.Show();

        popup.bestOffer.SetActive(isBestOffer);
    }
}
