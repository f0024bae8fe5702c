/*
 * Drives the end-of-round results panel. Init stores the round's rewards, scores and opponent data
 * and fills the static texts. SetActive(true) then starts the ink-result animation, which counts
 * both ink percentages up and reveals the splat bonus and, for ink wins, the winner badges.
 * DoubleRewards hides its button and animates the shown reward counts up by the rewarded-ad
 * multiplier. Init must run before SetActive(true), because the animation reads the scores and win
 * flags that Init stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SplashRoyale
{
    public class EndGameUI : MonoBehaviour
    {
        public GameObject doubleRewardsButton;
        public GameObject doubleRewardsNotAvailableButton;
        public Text winnerByInkTxt;
        [Header("Player Block")]
        public Text myPlayerName;
        public Image myPlayerCountryFlag;
        public GameObject myPlayerWinnerBlock;
        public Text myPlayerInkPercentage;
        public Image myPlayerInkFiller;
        [Header("Opponent Block")]
        public Text opponentName;
        public Image opponentCountryFlag;
        public GameObject opponentWinnerBlock;
        public Text opponentInkPercentage;
        public Image opponentInkFiller;
        [Header("Soft Rewards")]
        public Text softAmountTxt;
        public GameObject softBonusAmountContainer;
        public Text softBonusAmountTxt;
        public Image splatBonusImage;
        [Header("Hard Rewards")]
        public GameObject hardContainer;
        public Text hardAmountTxt;
        [Header("Unlocked cards")]
        public GameObject unlockedCardsParent;
        public Transform unlockedCardsContainer;
        public ShopCardBar unlockedCardPrefab;

        [Header("Ink animation times")]
        public float animToCommonValueTime = 1.5f;
        public float animToFinalValueTime = 0.25f;

        private bool myPlayerWon;
        private bool wonByInkAmount;

        private int currentSoftRewardAmount;
        private int currentSoftRewardSplatBonus;
        private int currentHardRewardAmount;

        private float playerInkScoreThisRound;
        private float opponentInkScoreThisRound;

        /// <summary>
        /// Handle of the running ink animation, kept so SetActive can stop it; the routine sets it
        /// back to null when it finishes.
        /// </summary>
        private IEnumerator currentAnimateInkResultRoutine;

        public void SetActive(bool show)
        {
            gameObject.SetActive(show);

            // The animation runs on GameManager, so hiding this panel does not stop it. Stopping
            // it here also keeps a second SetActive(true) from running two animations on the same
            // texts.
            if(currentAnimateInkResultRoutine != null)
            {
                GameManager.Instance.StopCoroutine(currentAnimateInkResultRoutine);
            }

            if(show)
            {
                GameManager.Instance.StartCoroutine(currentAnimateInkResultRoutine = animateInkResultRoutine());
            }
        }

        public void Init(int _softRewardAmount, int _softSplatBonus, int _hardRewardAmount, List<CardInfo> unlockedCardsThisRound, bool _myPlayerWon, FakePlayerData _opponentDatas, float _playerInkScoreThisRound, float _opponentInkScoreThisRound, bool _wonByInkAmount)
        {
            myPlayerWon = _myPlayerWon;

            currentSoftRewardAmount = _softRewardAmount;
            currentSoftRewardSplatBonus = _softSplatBonus;
            currentHardRewardAmount = _hardRewardAmount;

            wonByInkAmount = _wonByInkAmount;

            playerInkScoreThisRound = _playerInkScoreThisRound;
            opponentInkScoreThisRound = _opponentInkScoreThisRound;

            // When there is a soft reward, exactly one of the two double-rewards buttons shows,
            // chosen by whether a rewarded ad is ready now; with a soft reward of 0 both stay
            // hidden.
            bool isRewardedAdReady = AdsManager.Instance.IsRewardedAdReady();
            doubleRewardsButton.SetActive(isRewardedAdReady && _softRewardAmount > 0);
            doubleRewardsNotAvailableButton.SetActive(!isRewardedAdReady && _softRewardAmount > 0);

            softAmountTxt.text = string.Format("<size=80>{0}</size>", _softRewardAmount);
            softBonusAmountTxt.text = "+" + currentSoftRewardSplatBonus;
            hardContainer.SetActive(_hardRewardAmount > 0);
            hardAmountTxt.text = string.Format("<size=80>{0}</size>", _hardRewardAmount);

            // For a win decided by ink amount, both winner badges stay hidden here and are
            // revealed only at the end of animateInkResultRoutine.
            myPlayerWinnerBlock.SetActive(wonByInkAmount ? false : myPlayerWon);
            opponentWinnerBlock.SetActive(wonByInkAmount ? false : !myPlayerWon);
            opponentName.text = _opponentDatas.pseudo;
            opponentCountryFlag.sprite = Resources.Load<Sprite>("CountryFlags/" + _opponentDatas.countryCode);
            winnerByInkTxt.gameObject.SetActive(wonByInkAmount);

            InitUnlockedCardsContainer(unlockedCardsThisRound);
        }

        /// <summary>
        /// Checks ad readiness again when the unavailable button is tapped, so the live button
        /// replaces it once an ad has loaded since Init.
        /// </summary>
        public void OnDoubleRewardsUnavailableClick()
        {
            bool isRewardedAdReady = AdsManager.Instance.IsRewardedAdReady();
            doubleRewardsButton.SetActive(isRewardedAdReady && currentSoftRewardAmount > 0);
            doubleRewardsNotAvailableButton.SetActive(!isRewardedAdReady && currentSoftRewardAmount > 0);
        }

        public void DoubleRewards()
        {
            // Hidden first so the button can't be tapped again while or after the counts animate;
            // the routine changes only the displayed texts.
            doubleRewardsButton.SetActive(false);
            GameLogicManager.Instance.StartCoroutine(DoubleRewardsRoutine());
        }

        private void InitUnlockedCardsContainer(List<CardInfo> unlockedCardsThisRound)
        {
            // Cards from a previous showing are cleared first; with a null or empty list the whole
            // unlocked-cards section is hidden.
            ClearUnlockedCardsContainer();
            if (unlockedCardsThisRound != null && unlockedCardsThisRound.Count > 0)
            {
                unlockedCardsParent.SetActive(true);
                foreach (var cardInfo in unlockedCardsThisRound)
                {
                    var newCard = Instantiate(unlockedCardPrefab, unlockedCardsContainer, false);
                    newCard.Init(cardInfo, 1, true);
                }
            }
            else
            {
                unlockedCardsParent.SetActive(false);
            }
        }

        private void ClearUnlockedCardsContainer()
        {
            // Destroy is deferred to the end of the frame, so removing children while iterating
            // the transform does not disturb the loop.
            foreach (Transform child in unlockedCardsContainer)
            {
                Destroy(child.gameObject);
            }
        }

        private IEnumerator DoubleRewardsRoutine()
        {
            float elapsedTime = 0;
            float timeToMove = 1;

            // Each amount is scaled by the shared multiplier and rounded: 120 with a multiplier of
            // 2 becomes 240, and 7 with 1.5 gives 10.5, which RoundToInt turns into 10 because
            // halves go to the even number.
            int newSoftRewardsAmount = Mathf.RoundToInt(currentSoftRewardAmount * GameManager.Instance.rewardedAdMultiplier);
            int newSoftRewardBonusAmount = Mathf.RoundToInt(currentSoftRewardSplatBonus * GameManager.Instance.rewardedAdMultiplier);
            int newHardRewardAmount = Mathf.RoundToInt(currentHardRewardAmount * GameManager.Instance.rewardedAdMultiplier);

            // Same condition the ink animation uses to show the splat bonus, so the bonus count is
            // animated only when that bonus is visible.
            bool showSoftBonusAmount = playerInkScoreThisRound >= opponentInkScoreThisRound || !RemoteSettingsManager.GetBool("IS_SPLAT_BONUS_ONLY_FOR_INK_WINNER");

            // Counts interpolate over one second of scaled time; the rich-text tags recolor the
            // figures while keeping the size-80 markup from Init.
            while (elapsedTime < timeToMove)
            {
                elapsedTime += Time.deltaTime;
                softAmountTxt.text = string.Format("<color=#EDCD38><size=80>{0}</size></color>", Mathf.RoundToInt(Mathf.Lerp(currentSoftRewardAmount, newSoftRewardsAmount, (elapsedTime / timeToMove))));
                hardAmountTxt.text = string.Format("<color=#19AAE4><size=80>{0}</size></color>", Mathf.RoundToInt(Mathf.Lerp(currentHardRewardAmount, newHardRewardAmount, (elapsedTime / timeToMove))));
                if(showSoftBonusAmount)
                {
                    softBonusAmountTxt.text = "+" + Mathf.RoundToInt(Mathf.Lerp(currentSoftRewardSplatBonus, newSoftRewardBonusAmount, (elapsedTime / timeToMove)));
                }
                yield return null;
            }

            // Writes the final scaled amounts after the loop so the display ends on exactly the
            // computed values.
            softAmountTxt.text = string.Format("<color=#EDCD38><size=80>{0}</size></color>", newSoftRewardsAmount);
            softBonusAmountTxt.text = "+" + newSoftRewardBonusAmount;
            hardAmountTxt.text = string.Format("<color=#19AAE4><size=80>{0}</size></color>", newHardRewardAmount);
        }

        private IEnumerator animateInkResultRoutine()
        {
            // Resets both bars and hides the splat bonus so each showing of the panel starts from
            // zero.
            myPlayerInkPercentage.text = "0%";
            opponentInkPercentage.text = "0%";
            myPlayerInkFiller.fillAmount = 0;
            opponentInkFiller.fillAmount = 0;
            softBonusAmountContainer.SetActive(false);

            // The local player is the bottom team and the opponent the top team; each bar takes
            // its player's splash color as RGB, with alpha at the Color default of 1.
            Vector4 playerColor = GameConstants.GetSplashColor(GameManager.Instance.GetPlayer(GameConstants.ENTITY_TEAM.BOTTOM_TEAM).SplashColor);
            Vector4 opponentColor = GameConstants.GetSplashColor(GameManager.Instance.GetPlayer(GameConstants.ENTITY_TEAM.TOP_TEAM).SplashColor);

            myPlayerInkFiller.color = new Color(playerColor.x, playerColor.y, playerColor.z);
            opponentInkFiller.color = new Color(opponentColor.x, opponentColor.y, opponentColor.z);
            splatBonusImage.color = new Color(playerColor.x, playerColor.y, playerColor.z);

            // Waits in real time, unaffected by Time.timeScale, before counting starts.
            yield return new WaitForSecondsRealtime(0.3f);

            float elapsedTime = 0;
            // Both bars first rise to 66% of the lower score: with 42 and 30 the shared target is
            // 30 × 0.66 = 19.8, so both read 20% before they split.
            float firstPartAnimTarget = playerInkScoreThisRound > opponentInkScoreThisRound ? opponentInkScoreThisRound : playerInkScoreThisRound;
            firstPartAnimTarget *= 0.66f;

            while (elapsedTime < animToCommonValueTime)
            {
                FGSoundManager.instance.Play("Bubble");
                elapsedTime += Time.deltaTime;
                float lerpValue = Mathf.Lerp(0, firstPartAnimTarget, (elapsedTime / animToCommonValueTime));
                myPlayerInkPercentage.text = lerpValue.ToString("F0") + "%";
                opponentInkPercentage.text = lerpValue.ToString("F0") + "%";
                // Scores are on a 0–100 scale while fillAmount runs from 0 to 1, hence the
                // division by 100.
                myPlayerInkFiller.fillAmount = (lerpValue / 100);
                opponentInkFiller.fillAmount = (lerpValue / 100);
                yield return null;
            }

            yield return new WaitForSecondsRealtime(1);

            elapsedTime = 0;

            // Second phase: each bar moves from the shared value to its own score, and Mathf.Lerp
            // clamps its ratio, so the last frame lands on the scores.
            while (elapsedTime < animToFinalValueTime)
            {
                FGSoundManager.instance.Play("Bubble");
                elapsedTime += Time.deltaTime;
                float playerLerpValue = Mathf.Lerp(firstPartAnimTarget, playerInkScoreThisRound, (elapsedTime / animToFinalValueTime));
                float opponentLerpValue = Mathf.Lerp(firstPartAnimTarget, opponentInkScoreThisRound, (elapsedTime / animToFinalValueTime));
                myPlayerInkPercentage.text = playerLerpValue.ToString("F0") + "%";
                opponentInkPercentage.text = opponentLerpValue.ToString("F0") + "%";
                myPlayerInkFiller.fillAmount = (playerLerpValue / 100);
                opponentInkFiller.fillAmount = (opponentLerpValue / 100);
                yield return null;
            }

            string floatPrecision = "F0";
            // When both scores round to the same whole number, one decimal is shown so they can be
            // told apart: 49.6 and 50.4 both round to 50 and display as 49.6% and 50.4%.
            if (Mathf.RoundToInt(playerInkScoreThisRound) == Mathf.RoundToInt(opponentInkScoreThisRound))
            {
                floatPrecision = "F1";
            }

            myPlayerInkPercentage.text = playerInkScoreThisRound.ToString(floatPrecision) + "%";
            opponentInkPercentage.text = opponentInkScoreThisRound.ToString(floatPrecision) + "%";
            myPlayerInkFiller.fillAmount = (playerInkScoreThisRound / 100);
            opponentInkFiller.fillAmount = (opponentInkScoreThisRound / 100);

            // The splat bonus and Tada sound appear when the player's ink is at least the
            // opponent's, or when the remote setting does not reserve the bonus for the ink
            // winner.
            if(playerInkScoreThisRound >= opponentInkScoreThisRound || !RemoteSettingsManager.GetBool("IS_SPLAT_BONUS_ONLY_FOR_INK_WINNER"))
            {
                FGSoundManager.instance.Play("Tada");
                softBonusAmountContainer.SetActive(true);
            }

            if (wonByInkAmount)
            {
                myPlayerWinnerBlock.SetActive(myPlayerWon);
                opponentWinnerBlock.SetActive(!myPlayerWon);
            }

            // Cleared at the end so a later SetActive does not stop a routine that has already
            // finished.
            currentAnimateInkResultRoutine = null;
        }
    }
}
