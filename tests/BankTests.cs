/*
 * Drives the bank screen of the booted scene with simulated input and checks its product rows,
 * paid and failed purchases, and hard-to-soft conversion. Each test boots, opens the bank through
 * its tab, then reads the rows the bank built. Rows keeps only the children of a container that
 * carry the requested component, in sibling order. Purchases are driven by clicks, by Messenger
 * broadcasts of store messages, or by direct calls on the store. Results are read back from the
 * database, the currency texts and the popup stack.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class BankTests : SceneTest
{
    [Fact]
    public void G14_Bank()
    {
        Boot();
        int errors = 0;
        // Counting every PURCHASE_ERROR broadcast lets the test tell the two failed purchases
        // below apart.
        Messenger.AddListener(Store.PURCHASE_ERROR, () => errors++);
        OpenBank();
        // Rows returns the rows in child order, so the expected arrays below compare position by
        // position.
        DefaultStoreProductBar[] packs = Rows<DefaultStoreProductBar>(Scene.Bank.productContainer);
        Assert.Equal(new[] { "hard_pack_1", "hard_pack_2", "hard_pack_3" }, packs.Select(r => r.txtTitle.text));
        Assert.Equal(new[] { "50", "120", "300" }, packs.Select(r => r.txtHardAmount.text));
        Assert.Equal(new[] { false, false, true }, packs.Select(r => r.promoFlag.activeSelf));
        // Assert.Single both checks that exactly one other-product row exists and returns it.
        DefaultStoreProductBar removeAds = Assert.Single(Rows<DefaultStoreProductBar>(Scene.Bank.otherProductContainer));
        Assert.Equal("remove_ads", removeAds.txtTitle.text);
        // The separator shows while the other-product container has a row; the next test checks it
        // hides once that row is gone.
        Assert.True(Scene.Bank.otherProductSeparator.activeSelf);

        // Unpaid: the in-progress popup closes, the error is told, and the next purchase goes to the store again
        Host.Click(packs[0].buyButton.gameObject);
        // One frame lets the click reach the store and its answer come back.
        Host.Step();
        Assert.Equal(1, errors);
        Assert.Null(Scene.Popups.GetTopPopup());
        Host.Click(packs[1].buyButton.gameObject);
        Host.Step();
        Assert.Equal(2, errors);
        // Neither failed purchase touched the starting 5 hard currency.
        Assert.Equal(5, Scene.Database.PlayerHardCurrency);

        // A completed purchase: the store refreshes the player with the validated amount
        Scene.Store.RefreshPlayer(JSON.Parse("{\"result\":true,\"feez\":50}"));
        Host.Run(1.1f);
        // The starting 5 plus the 50 in the refreshed JSON gives 55, in the database and on
        // screen.
        Assert.Equal(55, Scene.Database.PlayerHardCurrency);
        Assert.Equal("55", Scene.HardText.text);

        // The success message is broadcast with the row's own product info, without going through
        // the store.
        Messenger.Broadcast<StoreProductInfo>(Store.PURCHASE_PRODUCT_SUCCESS, removeAds.ProductInfo);
        Assert.False(Scene.GameLogic.areAdsEnabled);
        // Both calls are evaluated when the first returns false, so a repeated request must be
        // refused too.
        Assert.False(Scene.Ads.CheckShowShortAd(true) || Scene.Ads.CheckShowShortAd(true));
        Assert.Empty(Errors);
    }

    [Fact]
    public void A_paid_remove_ads_waits_for_its_receipt_check_then_unlocks_and_its_receipt_turns_ads_off_and_hides_its_row()
    {
        Boot();
        OpenBank();
        DefaultStoreProductBar removeAds = Rows<DefaultStoreProductBar>(Scene.Bank.otherProductContainer)[0];
        // From here on, purchases are answered as paid, so the purchase waits on its receipt
        // check.
        FakeStore.AnswerPaidForTests(true);
        Host.Click(removeAds.buyButton.gameObject);
        Host.Step();
        Assert.IsType<PopupBlockAlert>(Scene.Popups.GetTopPopup());

        // The receipt server cannot be reached: the check is abandoned, nothing is given, purchases unlock
        Host.Run(65);
        Assert.Null(Scene.Popups.GetTopPopup());
        Assert.True(Scene.GameLogic.areAdsEnabled);
        // The listener is added only now, so it counts this click alone; no frame is stepped
        // because the error comes during the click.
        int errors = 0;
        Messenger.AddListener(Store.PURCHASE_ERROR, () => errors++);
        Host.Click(removeAds.buyButton.gameObject);
        Assert.Equal(1, errors);

        // The store ready again (as at the next start) with the bought product's receipt
        List<StoreProductInfo> products = Rows<DefaultStoreProductBar>(Scene.Bank.productContainer).Append(removeAds).Select(r => r.ProductInfo).ToList();
        Messenger.Broadcast<ICollection<StoreProductInfo>>(Store.PURCHASE_READY, products);
        Host.Step();
        Assert.False(Scene.GameLogic.areAdsEnabled);
        // The bought remove_ads row is removed and the separator hidden, while the three packs
        // stay.
        Assert.Empty(Rows<DefaultStoreProductBar>(Scene.Bank.otherProductContainer));
        Assert.False(Scene.Bank.otherProductSeparator.activeSelf);
        Assert.Equal(3, Rows<DefaultStoreProductBar>(Scene.Bank.productContainer).Length);
    }

    [Fact]
    public void A_bank_product_listed_twice_in_the_remote_settings_is_added_once()
    {
        // This edits the shared remote settings in place: slot 1 gets a copy of slot 0, and the
        // finally puts the original back even if Boot throws.
        JSONArray bank = RemoteSettingsManager.GetJSON("BANK_PRODUCTS").AsArray;
        JSONNode second = bank[1];
        bank[1] = bank[0];
        try { Boot(); } finally { bank[1] = second; }
        OpenBank();
        // hard_pack_2 is gone because its slot held the copy, and the duplicate hard_pack_1
        // appears once.
        Assert.Equal(new[] { "hard_pack_1", "hard_pack_3" }, Rows<DefaultStoreProductBar>(Scene.Bank.productContainer).Select(r => r.txtTitle.text));
        // The store's product list, shown in the inspector, which the store's builder was given
        var listed = (List<StoreProductInitalizer>)typeof(Store).GetField("allProducts", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Scene.Store);
        Assert.Equal(new[] { "hard_pack_1", "hard_pack_3", "remove_ads" }, listed.Select(p => p.Id));
    }

    [Fact]
    public void G15_Hard_to_soft_conversion()
    {
        Boot();
        OpenBank();
        HardToSoftProductBar[] rows = Rows<HardToSoftProductBar>(Scene.Bank.hardToSoftProductContainer);
        Assert.Equal(new[] { "10", "45", "80" }, rows.Select(r => r.txtPriceInHard.text));
        Assert.Equal(new[] { "100", "500", "1000" }, rows.Select(r => r.txtSoftAmount.text));

        // 5 hard for 10: refused, the cost shown in red, the popup stays
        PopupPurchaseSoft popup = OpenConverter(rows[0]);
        // With 5 hard against a price of 10, the red cost is shown in place of the normal one.
        Assert.True(popup.txtAmountRed.gameObject.activeSelf);
        Assert.False(popup.txtAmount.gameObject.activeSelf);
        Host.Click(popup.confirmButton.gameObject);
        Host.Step();
        Assert.Same(popup, Scene.Popups.GetTopPopup());
        Assert.Equal(new[] { 100, 5 }, new[] { Scene.Database.PlayerSoftCurrency, Scene.Database.PlayerHardCurrency });
        Host.Click(popup.closeButton.gameObject);
        Host.Step();

        // 5 + 20 = 25 hard, enough for the 10-hard row.
        Scene.Database.DepositHardCurrency(20);
        popup = OpenConverter(rows[0]);
        Assert.Equal(new[] { "Convert 10", "into 100" }, new[] { popup.txtConvert.text, popup.txtInto.text });
        Assert.True(popup.txtAmount.gameObject.activeSelf);
        Host.Click(popup.confirmButton.gameObject);
        Host.Run(1.1f);
        Assert.Null(Scene.Popups.GetTopPopup());
        // 100 + 100 = 200 soft and 25 - 10 = 15 hard.
        Assert.Equal(new[] { 200, 15 }, new[] { Scene.Database.PlayerSoftCurrency, Scene.Database.PlayerHardCurrency });
        Assert.Equal(new[] { "200", "15" }, new[] { Scene.SoftText.text, Scene.HardText.text });
        Assert.Empty(Errors);
    }

    /// <summary>
    /// Clicks the row's convert button, steps one frame, and fails the test unless the top popup is
    /// a PopupPurchaseSoft, which it returns.
    /// </summary>
    PopupPurchaseSoft OpenConverter(HardToSoftProductBar row)
    {
        Host.Click(row.convertButton.gameObject);
        Host.Step();
        return Assert.IsType<PopupPurchaseSoft>(Scene.Popups.GetTopPopup());
    }

    void OpenBank()
    {
        // The tab is pressed with a pointer-down rather than a click, and one frame is stepped
        // before the containers are read.
        Host.PointerDown(Scene.BankTab.gameObject);
        Host.Step();
    }

    static T[] Rows<T>(Transform container) where T : Component
    {
        // Children lacking T are dropped, so separators or other children do not shift the
        // indices.
        return Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i).GetComponent<T>()).Where(r => r != null).ToArray();
    }
}
