/*
 * Builds the screens under one canvas, the UI prefabs under the prefabs root and a separate popup
 * canvas, then joins the finished parts to the GameManager, the loading screen and the ads events.
 * BuildUi makes the prefabs first, because the end-game screen, the collection and the bank take
 * them as templates. It then calls BuildGameUi and BuildMainMenu, which read Game, Game.map and
 * the arena size, so the world has to be built before them. Join reads fields from both halves and
 * from Ads, so it comes after both. Layout attaches a ChildLayout, which places each box's active
 * children in centred rows.
 */
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using inferno;
using SplashRoyale;

// The screens (screen points: 1080 x 1920, origin bottom left), the UI prefabs, the popups, and the joins.
public sealed partial class SplashScene
{
    void BuildUi()
    {
        Transform root = prefabs.transform;
        // The prefabs are made before the canvas because CardBarPrefab and the three product bar
        // prefabs are handed to the end-game screen, the collection and the bank below.
        CardPrefab = Fill(Ui<Card>("Card", root, 0, 0, 200, 260));
        CardBarPrefab = CardBar(Ui<ShopCardBar>("CardBar", root, 0, 0, 180, 240));
        ProductBarPrefab = Fill(Ui<DefaultStoreProductBar>("ProductBar", root, 0, 0, 900, 150));
        RemoveAdsBarPrefab = Fill(Ui<DefaultStoreProductBar>("RemoveAdsBar", root, 0, 0, 900, 150));
        HardToSoftBarPrefab = Fill(Ui<HardToSoftProductBar>("HardToSoftBar", root, 0, 0, 280, 300));

        // Every screen below is given canvas as its parent argument, so the canvas object comes
        // first; its raycaster is also stored on Game.
        GameObject canvasObject = Root("Canvas", true);
        canvasObject.AddComponent<Canvas>();
        Game.canvasGraphicRaycaster = canvasObject.AddComponent<GraphicRaycaster>();
        canvas = canvasObject.transform;

        BuildGameUi();
        BuildMainMenu();

        EndGame = Ui<EndGameUI>("EndGameUI", canvas, 540, 960, 1080, 1920);
        EndGame.gameObject.SetActive(false);
        EndGame.unlockedCardPrefab = CardBarPrefab;
        // Four columns of 200-wide cells with a row height of 0, so ChildLayout gives all unlocked
        // cards the same y. For example, two cards land at x -100 and 100.
        EndGame.unlockedCardsContainer = Layout(Ui("UnlockedCards", EndGame.transform, 540, 700, 900, 260), 4, 200, 0);
        Fill(EndGame);
        // The two double-rewards buttons are read from EndGame's own fields after Fill(EndGame),
        // while the restart button is given by name under EndGame.
        DoubleRewardsButton = Press(EndGame.doubleRewardsButton, Game.ShowAdsToDoubleEndGameRewards);
        DoubleRewardsUnavailableButton = Press(EndGame.doubleRewardsNotAvailableButton, EndGame.OnDoubleRewardsUnavailableClick);
        RestartButton = Press("RestartButton", EndGame.transform, Game.RestartGameButton);

        // The three counters share one Currencies box, and Join later reaches that box through
        // SoftText's parent.
        Transform currencies = Ui("Currencies", canvas, 540, 1860, 1080, 100);
        SoftText = Label("SoftAmount", currencies, "0");
        HardText = Label("HardAmount", currencies, "0");
        VictoriesText = Label("Victories", currencies, "0");

        Logger = Fill(Ui<LoggerWindow>("LoggerWindow", canvas, 540, 1700, 1000, 300));

        LoadingScreen = Fill(Ui<LoadingScreen>("LoadingScreen", canvas, 540, 960, 1080, 1920));
        LoadingScreen.loadingSteps = 4;
    }

    void BuildGameUi()
    {
        // GameUI starts inactive, and Join hands it to Game as gameUI.
        GameUi = Ui("GameUI", canvas, 540, 960, 1080, 1920).gameObject;
        GameUi.SetActive(false);
        Transform ui = GameUi.transform;

        // Drops land on the arena's screen box (not on the hand below it)
        Vector2 min = ScreenPoint(-ArenaWidth / 2, -ArenaLength / 2), max = ScreenPoint(ArenaWidth / 2, ArenaLength / 2);
        ArenaReceiver = Ui<DragAndDropReceiver>("ArenaReceiver", ui, (min.x + max.x) / 2, (min.y + max.y) / 2, max.x - min.x, max.y - min.y);
        Game.UnitCanvasContainer = Ui("UnitCanvases", ui, 540, 960, 1080, 1920);
        // The blocked zone spans the arena box's full width and its upper half: its centre,
        // (3·max.y + min.y)/4, lies midway between the box centre and its top, and its height is
        // half the box. For example, min.y 200 and max.y 1800 give a centre of 1400 and a height
        // of 800, covering 1000 to 1800.
        Game.BlockedZone = Ui("BlockedZone", ui, (min.x + max.x) / 2, (3 * max.y + min.y) / 4, max.x - min.x, (max.y - min.y) / 2);
        // The grid and the game manager are given the same object, so both read one zone.
        Grid.BlockedZone = Game.BlockedZone;

        // One row of HAND_SIZE columns 220 apart with a row height of 0. With four columns,
        // ChildLayout gives index i the x value (i - 1.5)·220, so the cards sit at -330, -110, 110
        // and 330.
        Player.HandParent = Layout(Ui("Hand", ui, 600, 170, 900, 260), GameConstants.HAND_SIZE, 220, 0);
        Player.NextCardImage = Ui<Image>("NextCard", ui, 70, 170, 100, 130);
        Player.NextCardCost = Label("NextCardCost", Player.NextCardImage.transform, "");
        Player.ResourceText = Ui<Text>("Resources", ui, 60, 20, 100, 40);
        // One image per resource up to RESOURCE_MAX, with the x argument stepping by 90 from 150
        // (150, 240, 330 and so on). They are appended to Player.ResourceImages in that order.
        for (int i = 0; i < GameConstants.RESOURCE_MAX; i++)
        {
            Player.ResourceImages.Add(Ui<Image>("Resource" + i, ui, 150 + i * 90, 20, 86, 30));
        }

        Timer = Ui<Timer>("Timer", ui, 960, 1800, 200, 60);
        Timer.Display = Label("Display", Timer.transform, "");
        // OpponentName and OpponentFlag go through Set with the member named as a string, so
        // renaming that member on GameManager is not caught at compile time.
        Set(Game, "OpponentName", Ui<Text>("OpponentName", ui, 540, 1900, 400, 40));
        Set(Game, "OpponentFlag", Ui<Image>("OpponentFlag", ui, 300, 1900, 60, 40));
        Game.TutoHand = Ui("TutoHand", ui, 600, 400).gameObject;
        Game.refillSpeedAcceleratedFeedback = Ui("RefillSpeedAccelerated", ui, 540, 60, 300, 40).gameObject;
        Game.AlertMessage = Fill(Ui<AlertMessage>("AlertMessage", ui, 540, 960, 600, 80));
        Game.AlertMessage.gameObject.SetActive(false);
    }

    void BuildMainMenu()
    {
        RectTransform menu = Ui("MainMenu", canvas, 540, 960, 1080, 1920);
        // MainMenuManager sits on the menu root and receives its tabs, panels and the map at the
        // end of this method.
        MainMenu = menu.gameObject.AddComponent<MainMenuManager>();

        // Collection: the deck, the unlocked and the locked cards, the selected card above all, the card details
        CollectionPanel = Ui("CollectionPanel", menu, 540, 1000, 1080, 1600).gameObject;
        // The collection starts inactive, unlike the fight and bank panels made below.
        CollectionPanel.SetActive(false);
        CardShop = CollectionPanel.AddComponent<CardShopWindow>();
        CardShop.prefabCardBar = CardBarPrefab;
        CardShop.scrollRect = Ui<ScrollRect>("Scroll", CollectionPanel.transform, 540, 1000, 1080, 1500);
        CardShop.scrollRect.horizontal = false;
        CardShop.scrollRect.viewport = Ui("Viewport", CardShop.scrollRect.transform, 540, 1000, 1080, 1500);
        // Content (2200 high) is taller than the viewport (1500), which leaves the vertical scroll
        // its room.
        Transform content = CardShop.scrollRect.content = Ui("Content", CardShop.scrollRect.viewport, 540, 900, 1080, 2200);
        // The deck, unlocked and locked boxes each get four columns of 200 by 260 cells. For
        // example, six cards in one box make rows = 2: the first row of four at x -300, -100, 100,
        // 300 and y 130, and the second row, holding two, at x -100 and 100 and y -130.
        CardShop.cardsInDeckContainer = Layout(Ui("CardsInDeck", content, 540, 1600, 880, 520), 4, 200, 260);
        CardShop.cardUnlockedSeparator = Ui<CanvasGroup>("UnlockedSeparator", content, 540, 1260, 1000, 40);
        CardShop.unlockedCardContainer = Ui<CanvasGroup>("UnlockedCards", content, 540, 1080, 880, 260);
        // The unlocked and locked fields hold CanvasGroups, so Layout is called on their
        // transforms separately instead of being chained into the assignment.
        Layout(CardShop.unlockedCardContainer.transform, 4, 200, 260);
        CardShop.cardLockedSeparator = Ui<CanvasGroup>("LockedSeparator", content, 540, 780, 1000, 40);
        CardShop.cardLockedContainer = Ui<CanvasGroup>("LockedCards", content, 540, 600, 880, 260);
        Layout(CardShop.cardLockedContainer.transform, 4, 200, 260);
        // The catcher covers the whole panel, starts inactive and is joined by Press to
        // UnselectCurrentSelectedCard.
        CardShop.raycastCatcherWhenShowingDeck = Ui("RaycastCatcher", CollectionPanel.transform, 540, 1000, 1080, 1600).gameObject;
        CardShop.raycastCatcherWhenShowingDeck.SetActive(false);
        Press(CardShop.raycastCatcherWhenShowingDeck, CardShop.UnselectCurrentSelectedCard);
        CardShop.chooseACardToReplaceText = Ui<CanvasGroup>("ChooseACardToReplace", CollectionPanel.transform, 540, 1300, 800, 60);
        CardShop.chooseACardToReplaceText.gameObject.SetActive(false);
        CardShop.useCardInDeckPosition = Ui("UseCardInDeckPosition", CollectionPanel.transform, 540, 1350, 180, 240);
        // The selected and the moving card are two separate objects made by SelectedCard, each
        // under the collection panel and inactive; only the selected one is joined to a click
        // handler here.
        CardShop.selectedCardAboveAll = SelectedCard("SelectedCard");
        Press(CardShop.selectedCardAboveAll.gameObject, CardShop.selectedCardAboveAll.OnClick);
        CardShop.movingCardAboveAll = SelectedCard("MovingCard");

        CardDetails = Ui<CardsDetailsWindow>("CardDetails", CollectionPanel.transform, 540, 1000, 1000, 1400);
        // The details content is its own object, kept in cardDetailsContent and inactive from the
        // start; the stat rows and the close button are created under it.
        Transform details = (CardDetails.cardDetailsContent = Ui("Content", CardDetails.transform, 540, 1000, 1000, 1400).gameObject).transform;
        CardDetails.cardDetailsContent.SetActive(false);
        // Each named stat field of CardDetails is set, by field name, to a Label inside its own
        // row; every row is given the same position argument.
        foreach (string stat in new[] { "attackValueTxt", "lifeValueTxt", "attackRangeTxt", "speedValueTxt", "unitsCountTxt", "unitsTargetTxt", "attackSpeedValueTxt", "splatSizeTxt", "isAlwaysShootingTxt" })
        {
            Set(CardDetails, stat, Label(stat, Ui(stat + "Row", details, 540, 1000, 800, 60), ""));   // rows shown per card type
        }
        // Fill gets details as a second argument, and the upgrade button is read from CardDetails
        // only after this call.
        Fill(CardDetails, details);
        Press(CardDetails.upgradeButton.gameObject, CardDetails.UpgradeOrUnlockCard);
        CardDetailsCloseButton = Press("CloseButton", details, CardDetails.Close);

        // Fight: the fight button and the hard currency left to win
        FightPanel = Ui("FightPanel", menu, 540, 1000, 1080, 1600).gameObject;
        FightButton = Press("FightButton", FightPanel.transform, Game.StartGame);
        HardLeftToWin = Ui<HardLeftToWin>("HardLeftToWin", FightPanel.transform, 540, 500, 600, 120);
        // The timer is filled before its parent HardLeftToWin. Its onTimerReached event gets a
        // persistent listener, the kind stored with the event, that calls ComputeRefilledHard.
        HardLeftToWin.timer = Fill(Ui<FGTimer>("Timer", HardLeftToWin.transform, 540, 460, 300, 50));
        Fill(HardLeftToWin);
        UnityEventTools.AddPersistentListener(HardLeftToWin.timer.onTimerReached, HardLeftToWin.ComputeRefilledHard);

        // Bank: awake at load (its Awake listens for the store's products), hidden by the tab toggle group
        BankPanel = Ui("BankPanel", menu, 540, 1000, 1080, 1600).gameObject;
        Bank = BankPanel.AddComponent<DefaultStoreWindow>();
        Bank.prefabProduct = ProductBarPrefab;
        Bank.prefabRemoveAdsProduct = RemoveAdsBarPrefab;
        Bank.prefabHardToSoftProduct = HardToSoftBarPrefab;
        // Products and other products stack in one column 160 apart, so three products land at y
        // 160, 0 and -160. Hard-to-soft products sit in one row of three columns 300 apart, at x
        // -300, 0 and 300.
        Bank.productContainer = Layout(Ui("Products", BankPanel.transform, 540, 1500, 900, 500), 1, 0, 160);
        Bank.hardToSoftProductContainer = Layout(Ui("HardToSoftProducts", BankPanel.transform, 540, 900, 900, 300), 3, 300, 0);
        Bank.otherProductSeparator = Ui("OtherProductsSeparator", BankPanel.transform, 540, 650, 1000, 40).gameObject;
        Bank.otherProductContainer = Layout(Ui("OtherProducts", BankPanel.transform, 540, 500, 900, 160), 1, 0, 160);

        // The down bar's tabs (last: its toggle group shows the fight panel once the panels have awoken)
        RectTransform downBar = Ui("DownBar", menu, 540, 80, 1080, 160);
        // The toggle group sits on the bar, and the tab x values 180, 540 and 900 are the centres
        // of the bar's three 360-point thirds.
        downBar.gameObject.AddComponent<CustomToggleGroup>();
        CollectionTab = Tab("CollectionTab", downBar, 180);
        FightTab = Tab("FightTab", downBar, 540);
        BankTab = Tab("BankTab", downBar, 900);
        MainMenu.downBarTransform = downBar;
        // panelsButton and panelsContent are parallel: the tab at index i goes with the panel at
        // index i, so both arrays must keep the same collection, fight, bank order.
        MainMenu.panelsButton = new[] { CollectionTab, FightTab, BankTab };
        MainMenu.panelsContent = new[] { CollectionPanel, FightPanel, BankPanel };
        // Game.map is created in BuildArena, so this line needs the world built first.
        MainMenu.inGame_GameObjectsContainer = Game.map;
    }

    static CustomButton Tab(string name, Transform bar, float x)
    {
        // The tab's label text is its own object name.
        CustomButton tab = Ui<CustomButton>(name, bar, x, 80, 340, 150);
        Label("Label", tab.transform, name);
        return tab;
    }

    ShopCardBar CardBar(ShopCardBar bar)
    {
        // The press is joined after Fill, to the bar's own OnClick; CardBarPrefab is made through
        // this method.
        Fill(bar);
        Press(bar.gameObject, bar.OnClick);
        return bar;
    }

    ShopCardBarSelected SelectedCard(string name)
    {
        // GetComponent returns null when the object carries no TransformFollower, so
        // transformFollower is set only if one is already on it. Both buttons are read from the
        // card after Fill.
        ShopCardBarSelected card = Ui<ShopCardBarSelected>(name, CollectionPanel.transform, 540, 1000, 180, 240);
        card.gameObject.SetActive(false);
        card.transformFollower = card.GetComponent<TransformFollower>();
        Fill(card);
        Press(card.buttonUse, card.OnUseButtonClick);
        Press(card.buttonUpgradeOrUnlock.gameObject, card.OnDetailsOrUpgradeButtonClick);
        return card;
    }

    static Transform Layout(Transform box, int columns, float width, float height)
    {
        // Returns the box it was given so calls can chain into assignments. Columns and cell feed
        // ChildLayout.Arrange, which runs again on enable and whenever the box's children change.
        ChildLayout layout = box.gameObject.AddComponent<ChildLayout>();
        layout.columns = columns;
        layout.cell = new Vector2(width, height);
        return box;
    }

    void BuildPopups()
    {
        // Popups get their own canvas, apart from the screens. Three template behaviours on it
        // each hold one set of popup prefabs: the basic set, the connection set and the soft
        // purchase popup.
        GameObject popups = Root("PopupCanvas", true);
        popups.AddComponent<Canvas>();
        popups.AddComponent<GraphicRaycaster>();
        Popups = popups.AddComponent<PopupManager>();
        Popups.canvas = popups.transform;
        PopupBackground = Ui<Image>("PopupBackground", popups.transform, 540, 960, 1080, 1920).gameObject;
        Popups.background = PopupBackground.AddComponent<PopupBackground>();
        // The background is handed to PopupManager first and then hidden.
        PopupBackground.SetActive(false);

        BasicTemplate = ScriptableObject.CreateInstance<BasicPopupTemplate>();
        BasicTemplate.defaultPopupConfirm = Popup<PopupConfirm>("PopupConfirm");
        BasicTemplate.defaultAlert = Popup<PopupAlert>("PopupAlert");
        BasicTemplate.defaultBlockAlert = Popup<PopupBlockAlert>("PopupBlockAlert");
        // The multi-choice, enum and multi-text popups are made with fill false, and Fill is
        // called on each only after its extra children exist.
        PopupMultiChoices choices = BasicTemplate.defaultMultiChoices = Popup<PopupMultiChoices>("PopupMultiChoices", false);
        choices.buttonToDuplicate = Ui<Button>("ButtonToDuplicate", choices.transform, 540, 900, 300, 80);
        Label("Label", choices.buttonToDuplicate.transform, "");
        // The button to duplicate stays inactive and is kept only as the source for copies.
        choices.buttonToDuplicate.gameObject.SetActive(false);
        Fill(choices);
        PopupEnum enumPopup = BasicTemplate.defaultEnum = Popup<PopupEnum>("PopupEnum", false);
        enumPopup.enumValuesContainer = (RectTransform)Layout(Ui("EnumValues", enumPopup.transform, 540, 960, 600, 500), 1, 0, 90);
        // The enum value object sits under an inactive Templates object, so it is not active in
        // the hierarchy while it serves as prefabEnumValue. It also points back at its popup.
        GameObject templates = Go("Templates", enumPopup.transform);
        templates.SetActive(false);
        PopupEnumValue enumValue = Ui<PopupEnumValue>("PopupEnumValue", templates.transform, 540, 960, 500, 80);
        enumValue.popupEnum = enumPopup;
        enumValue.enumValueButtonTitleText = Label("Title", enumValue.transform, "");
        Press(enumValue.gameObject, enumValue.OnEnumValueClick);
        enumPopup.prefabEnumValue = enumValue;
        Fill(enumPopup);
        BasicTemplate.defaultAlertInputText = Popup<PopupAlertInputText>("PopupAlertInputText");
        PopupAlertMultiText multiText = BasicTemplate.defaultAlertMultiText = Popup<PopupAlertMultiText>("PopupAlertMultiText", false);
        multiText.textToDuplicate = Ui<Text>("TextToDuplicate", multiText.transform, 540, 960, 800, 60);
        multiText.textToDuplicate.gameObject.SetActive(false);
        Fill(multiText);
        popups.AddComponent<BasicPopupTemplateBehaviour>().defaultTemplate = BasicTemplate;

        ConnectionTemplate = ScriptableObject.CreateInstance<ConnectionPopupTemplate>();
        ConnectionTemplate.defaultPopupConnect = Popup<PopupConnect>("PopupConnect");
        ConnectionTemplate.defaultPopupCodeGenerated = Popup<PopupCodeGenerated>("PopupCodeGenerated");
        ConnectionTemplate.defaultPopupConfirmChangeAccount = Popup<PopupConfirmChangeAccount>("PopupConfirmChangeAccount");
        PopupEnterCode enterCode = ConnectionTemplate.defaultPopupEnterCode = Popup<PopupEnterCode>("PopupEnterCode");
        Press(enterCode.inputField.gameObject, enterCode.ShowKeyboard);   // a tap on the field opens the keyboard
        ConnectionTemplate.defaultPopupDeleteAccount = Popup<PopupConfirmDeleteAccount>("PopupConfirmDeleteAccount");
        popups.AddComponent<ConnectionPopupTemplateBehaviour>().defaultTemplate = ConnectionTemplate;

        PurchaseSoftPrefab = Popup<PopupPurchaseSoft>("PopupPurchaseSoft");
        // The soft purchase popup is kept both on the scene and on SplashPopupTemplateBehaviour.
        popups.AddComponent<SplashPopupTemplateBehaviour>().defaultPopupPurchaseSoft = PurchaseSoftPrefab;
    }

    // A popup prefab: a dark background under it; the background closes it unless it blocks.
    T Popup<T>(string name, bool fill = true) where T : Popup
    {
        // Popup prefabs are made under the prefabs root, not under the popup canvas.
        T popup = Ui<T>(name, prefabs.transform, 540, 960, 900, 800);
        popup.backgroundColor = new Color(0, 0, 0, 0.6f);
        // The is test also matches types deriving from PopupBlockAlert, so those cannot be closed
        // by the background either; every other popup can.
        popup.backgroundCanClose = !(popup is PopupBlockAlert);
        return fill ? Fill(popup) : popup;
    }

    // The references between the parts of the scene, and the events a scene wires.
    void Join()
    {
        // Join only copies references and adds listeners, so every field it reads must already
        // exist: the loading screen, the screens, the timer, HardLeftToWin, the map and Ads.
        GameLogic.loadingScreen = LoadingScreen;
        Game.CardPrefab = CardPrefab;
        Game.mainMenuUI = MainMenu.gameObject;
        Game.gameUI = GameUi;
        Game.endGameUI = EndGame;
        // The currency box is reached through SoftText's parent rather than a stored field, so
        // SoftText has to stay a direct child of it.
        Game.playerCurrenciesContainer = SoftText.transform.parent.gameObject;
        Game.playerSoftAmountTxt = SoftText;
        Game.playerHardAmountTxt = HardText;
        Game.playerScore = VictoriesText;
        Game.Canvas = canvas;
        Game.Timer = Timer;
        Game.hardLeftToWinScript = HardLeftToWin;

        // The three ads events get persistent listeners on Game, added through UnityEventTools
        // rather than AddListener.
        UnityEventTools.AddPersistentListener(Ads.onRewardedAdFinished, Game.OnRewardedAdShouldReward);
        UnityEventTools.AddPersistentListener(Ads.onRewardedAdClosed, Game.OnRewardedAdClose);
        UnityEventTools.AddPersistentListener(Ads.onSkippableAdClosed, Game.OnSkippableAdClosed);
    }
}
