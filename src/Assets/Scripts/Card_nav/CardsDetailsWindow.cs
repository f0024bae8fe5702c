/*
 * Fills the card detail panel for one ShopCardBar. It reads the card's saved level (default 1) and
 * takes the current and next level data from EntityManager. It then shows stats that depend on the
 * card's first entity prefab, and sets the upgrade or unlock button with its price and an
 * affordability colour. UpgradeOrUnlockCard checks the currency and spends it through
 * LocalDatabase. It then refreshes this panel, the selected bar and, after an unlock, the lists of
 * CardShopWindow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SplashRoyale
{
    public class CardsDetailsWindow : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the newest instance.
        /// </summary>
        public static CardsDetailsWindow Instance;
        public GameObject cardDetailsContent;

        public Text cardCostTxt;
        public Text cardNameText;
        public Text cardLevelText;
        public Image cardIcon;

        [Header("Upgrade button")]
        public Button upgradeButton;
        public GameObject maxLevelGo;
        public Text upgradeText;
        public Text currencyCost;
        public Image currencyIcon;

        [Header("Card stats")]
        public Text attackValueTxt;
        public Text lifeValueTxt;
        public Text attackRangeTxt;
        public Text speedValueTxt;
        public Text unitsCountTxt;
        public Text unitsTargetTxt;
        public Text attackSpeedValueTxt;
        public Text splatSizeTxt;
        public Text isAlwaysShootingTxt;

        public ShopCardBar ShopCardBar { get; private set; }
        public CardLevelInfo CardLevelInfo { get; private set; }
        public CardLevelInfo CardNextLevelInfo { get; private set; }
        public int Level { get; private set; }
        public bool IsUnlocked { get; private set; }

        void Awake()
        {
            // Destroys the earlier component, not its GameObject, before this one takes the static
            // slot.
            if (Instance != null)
            {
                Destroy(Instance);
            }
            Instance = this;
        }


        public void ShowCardDetails(ShopCardBar _shopCardBar)
        {
            cardDetailsContent.SetActive(true);
            this.ShopCardBar = _shopCardBar;

            // Defaults to 1 for cards with no saved level, the same default CardShopWindow uses.
            Level = 1;
            IsUnlocked = LocalDatabase.Instance.IsCardUnlocked(this.ShopCardBar.CardInfo.Id);

            if (LocalDatabase.Instance.CardLevels.ContainsKey(this.ShopCardBar.CardInfo.Id))
            {
                Level = LocalDatabase.Instance.CardLevels[this.ShopCardBar.CardInfo.Id];
            }
            // Level info is zero-based: level 1 reads index 0, and the next level reads index
            // Level.
            CardLevelInfo = EntityManager.Instance.GetLevelInfo(Level - 1);
            // CardNextLevelInfo is null at or above maxLevel. InitStats and UpgradeOrUnlockCard
            // both test for that null.
            if (this.ShopCardBar.CardInfo.maxLevel <= Level)
            {
                CardNextLevelInfo = null;
            }
            else
            {
                CardNextLevelInfo = EntityManager.Instance.GetLevelInfo(Level);
            }

            // Runs after Level, IsUnlocked and both level infos are set, since InitStats reads all
            // of them.
            InitStats();

            if (this.ShopCardBar.CardInfo.maxLevel > Level)
            {
                maxLevelGo.gameObject.SetActive(false);
                upgradeButton.gameObject.SetActive(true);

                // Unlocked cards show the next level's price in soft currency, and locked cards
                // show the hard unlock price.
                if (IsUnlocked)
                {
                    currencyIcon.sprite = SpriteManager.Instance.softCurrency;
                    currencyCost.text = CardNextLevelInfo.Cost.ToString();
                    upgradeText.text = "Upgrade for";

                    // Text is white with a currency colour when the player can pay, and red when
                    // not.
                    if (LocalDatabase.Instance.CheckSoftCurrency(CardNextLevelInfo.Cost))
                    {
                        upgradeText.color = GameLogicManager.Instance.palette.White;
                        currencyCost.color = GameLogicManager.Instance.palette.Yellow;
                    }
                    else
                    {
                        upgradeText.color = GameLogicManager.Instance.palette.Red;
                        currencyCost.color = GameLogicManager.Instance.palette.Red;
                    }
                }
                else
                {
                    currencyIcon.sprite = SpriteManager.Instance.hardCurrency;
                    currencyCost.text = this.ShopCardBar.CardInfo.hardPriceToUnlock.ToString();
                    upgradeText.text = "Unlock for";

                    if (LocalDatabase.Instance.CheckHardCurrency(this.ShopCardBar.CardInfo.hardPriceToUnlock))
                    {
                        upgradeText.color = GameLogicManager.Instance.palette.White;
                        currencyCost.color = GameLogicManager.Instance.palette.Blue;
                    }
                    else
                    {
                        upgradeText.color = GameLogicManager.Instance.palette.Red;
                        currencyCost.color = GameLogicManager.Instance.palette.Red;
                    }
                }
            }
            else
            {
                // At max level the upgrade button is replaced by the max-level marker.
                maxLevelGo.gameObject.SetActive(true);
                upgradeButton.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Automatically exclude fields that are not usefull for current card type
        /// </summary>
        public void InitStats()
        {
            cardNameText.text = this.ShopCardBar.CardInfo.Name;
            cardIcon.sprite = this.ShopCardBar.CardInfo.Icon;
            cardCostTxt.text = this.ShopCardBar.CardInfo.Cost.ToString();
            cardLevelText.text = "Level " + Level;

            // The stats come from the first entity in EntitiesPattern, which must hold at least
            // one entry.
            if (this.ShopCardBar.CardInfo.EntitiesPattern[0].entityPrefab is Unit)
            {
                Unit unit = this.ShopCardBar.CardInfo.EntitiesPattern[0].entityPrefab as Unit;

                #region PROGRESSION

                string dmgAdditive = string.Empty;
                string lifeAdditive = string.Empty;
                // The green bonus is shown only for unlocked cards that have a next level. For
                // example, BaseDamage 100 with multipliers 1.0 and 1.1 shows "100+10", with float
                // formatting.
                if (CardNextLevelInfo != null && IsUnlocked)
                {
                    dmgAdditive = "<color=green>+" + ((unit.BaseDamage * CardNextLevelInfo.DamageMultiplier) - (unit.BaseDamage * CardLevelInfo.DamageMultiplier)) + "</color>";
                    lifeAdditive = "<color=green>+" + ((unit.MaxHealth * CardNextLevelInfo.HealthMultiplier) - (unit.MaxHealth * CardLevelInfo.HealthMultiplier)) + "</color>";
                }

                attackValueTxt.text = (unit.BaseDamage * CardLevelInfo.DamageMultiplier) + dmgAdditive;
                // Range, speed and splash are scaled by 10, 100 and 10 for display.
                attackRangeTxt.text = (unit.Range * 10).ToString();
                lifeValueTxt.text = (unit.MaxHealth * CardLevelInfo.HealthMultiplier) + lifeAdditive;

                // Units with no NavMeshAgent cannot move, so a text is shown instead of a speed.
                if (unit.NavMeshAgent != null)
                {
                    speedValueTxt.text = (unit.NavMeshAgent.speed * 100).ToString();
                }
                else
                {
                    speedValueTxt.text = "Stay in position";
                }

                // The unit count is the number of entries in EntitiesPattern.
                unitsCountTxt.text = "x" + ShopCardBar.CardInfo.EntitiesPattern.Count;
                unitsTargetTxt.text = GetTargetText(unit.Attackable);

                splatSizeTxt.text = (unit.SplashScale * 10).ToString();

                lifeValueTxt.transform.parent.gameObject.SetActive(true);
                speedValueTxt.transform.parent.gameObject.SetActive(true);
                unitsCountTxt.transform.parent.gameObject.SetActive(true);
                attackRangeTxt.transform.parent.gameObject.SetActive(true);

                // These texts are filled in, but their rows are then hidden.
                attackSpeedValueTxt.text = unit.FireCoolDown.ToString();
                isAlwaysShootingTxt.text = unit.autoFireFrequency > 0 ? "Yes" : "No";
                attackSpeedValueTxt.transform.parent.gameObject.SetActive(false);
                isAlwaysShootingTxt.transform.parent.gameObject.SetActive(false);

                #endregion PROGRESSION
            }
            else
            {
                // Prefabs that are not Units hide every row specific to units. Attack, splash and
                // target keep their last text unless the prefab is a Catapult.
                lifeValueTxt.transform.parent.gameObject.SetActive(false);
                speedValueTxt.transform.parent.gameObject.SetActive(false);
                unitsCountTxt.transform.parent.gameObject.SetActive(false);
                attackRangeTxt.transform.parent.gameObject.SetActive(false);

                attackSpeedValueTxt.transform.parent.gameObject.SetActive(false);
                isAlwaysShootingTxt.transform.parent.gameObject.SetActive(false);

                if (this.ShopCardBar.CardInfo.EntitiesPattern[0].entityPrefab is Catapult)
                {
                    Catapult catapult = this.ShopCardBar.CardInfo.EntitiesPattern[0].entityPrefab as Catapult;

                    // Unlike the Unit branch, the catapult's damage bonus is shown whenever a next
                    // level exists, even if the card is locked.
                    string dmgAdditive = CardNextLevelInfo != null ? "<color=green>+" + ((catapult.Damage * CardNextLevelInfo.DamageMultiplier) - (catapult.Damage * CardLevelInfo.DamageMultiplier)) + "</color>" : string.Empty;
                    attackValueTxt.text = (catapult.Damage * CardLevelInfo.DamageMultiplier) + dmgAdditive;
                    splatSizeTxt.text = (catapult.Range * 10).ToString();
                    unitsTargetTxt.text = "Ground & Air";
                }
            }
        }

        private string GetTargetText(GameConstants.UNIT_ATTACKABLE attackable)
        {
            switch (attackable)
            {
                case GameConstants.UNIT_ATTACKABLE.ALL:
                    return "Ground & Air";
                case GameConstants.UNIT_ATTACKABLE.FLYING:
                    return "Air";
                case GameConstants.UNIT_ATTACKABLE.GROUND:
                    return "Ground";
                // Any value not matched falls back to "Ground".
                default:
                    return "Ground";
            }
        }

        /// <summary>
        /// Close card detail window
        /// </summary>
        public void Close()
        {
            cardDetailsContent.SetActive(false);
        }

        /// <summary>
        /// Method called when we have to handle Upgrade or unlock of the card bound to this detail
        /// </summary>
        public void UpgradeOrUnlockCard()
        {


            // The IsUnlocked value set by the last ShowCardDetails decides whether this is an
            // upgrade or an unlock.
            if (IsUnlocked)
            {
                // Nothing happens at max level.
                if (ShopCardBar.CardInfo.maxLevel <= Level || CardNextLevelInfo == null)
                {
                    return;
                }

                // If the player cannot pay, the bank menu opens instead and this panel closes.
                if (!LocalDatabase.Instance.CheckSoftCurrency(CardNextLevelInfo.Cost))
                {
                    MainMenuManager.Instance.ActivateMenu(MainMenuManager.BANK);  
                    Close();
                    return;
                }     

                LocalDatabase.Instance.UpgradeCard(ShopCardBar.CardInfo.Id);
                // CardNextLevelInfo still holds the data read before UpgradeCard, so the charge
                // equals the price that was shown.
                LocalDatabase.Instance.WithdrawSoftCurrency(CardNextLevelInfo.Cost);
                GameManager.Instance.DisplayCurrencyAmountChange(TYPE_CURRENCY.SOFT, LocalDatabase.Instance.PlayerSoftCurrency, 1f);

                // The bar is rebuilt with the new saved level, and the selected overlay is
                // refreshed from it.
                ShopCardBar.Init(ShopCardBar.CardInfo, LocalDatabase.Instance.CardLevels[ShopCardBar.CardInfo.Id], true, false);
                CardShopWindow.Instance.selectedCardAboveAll.Init(ShopCardBar, true, true);

                // Rerunning ShowCardDetails reads the new level and the next price.
                ShowCardDetails(ShopCardBar);
            }
            else //Unlock case
            {
                // The hard-currency path works like the soft one: the bank opens when the player
                // cannot pay.
                if(!LocalDatabase.Instance.CheckHardCurrency(this.ShopCardBar.CardInfo.hardPriceToUnlock))
                {
                    MainMenuManager.Instance.ActivateMenu(MainMenuManager.BANK);
                    Close();
                    return;
                }    

                LocalDatabase.Instance.UnlockCard(ShopCardBar.CardInfo.Id);
                LocalDatabase.Instance.WithdrawHardCurrency(this.ShopCardBar.CardInfo.hardPriceToUnlock);
                GameManager.Instance.DisplayCurrencyAmountChange(TYPE_CURRENCY.HARD, LocalDatabase.Instance.PlayerHardCurrency, 1f);

                CardShopWindow.Instance.selectedCardAboveAll.gameObject.SetActive(false);
                // Unlocking moves the card from the locked list to the unlocked one, so the lists
                // are rebuilt and the overlay is hidden first.
                CardShopWindow.Instance.ReloadContent();

                Close();
            }
        }
    }
}
