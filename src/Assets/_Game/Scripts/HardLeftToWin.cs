/*
 * Tracks a capped pool of hard currency that can still be won, which refills by a fixed amount per
 * elapsed period and is kept in the save snapshot. Load restores the count and refill timestamp.
 * Start waits for GameManager, reads the cap, refill amount and period from remote settings, and
 * applies refills owed since the last save. Spending lowers the pool, and each change ends in
 * RefreshCounter, which updates the countdown and the count text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SplashRoyale
{
    public class HardLeftToWin : MonoBehaviour, IGameSaveDataHolder
    {
        public FGTimer timer;
        public Text moreInText;
        public Text hardLeftToWinText;

        double lastRefreshTimestamp = 0;
        int currentHardLeftToWin = 0;
        int maxHardLeftToWin = 0;
        int hardRefillValue = 0;
        int hardRefillTime = 0;

        private IEnumerator Start()
        {
            while (!GameManager.Instance.Initialized)
            {
                yield return null;
            }

            maxHardLeftToWin = RemoteSettingsManager.GetInt("MAX_HARD_LEFT_TO_WIN");
            hardRefillValue = RemoteSettingsManager.GetInt("HARD_LEFT_TO_WIN_REFILL_VALUE");
            hardRefillTime = RemoteSettingsManager.GetInt("HARD_LEFT_TO_WIN_REFILL_TIME");

            ComputeRefilledHard();
        }

        public void Save(GameSnapshotBase snapshot)
        {
            (snapshot as GameSnapshot).HardLeftToWin = currentHardLeftToWin;
            (snapshot as GameSnapshot).HardLeftToWinLastRefreshTime = lastRefreshTimestamp;
        }

        public void Load(GameSnapshotBase snapshot)
        {
            currentHardLeftToWin = (snapshot as GameSnapshot).HardLeftToWin;
            lastRefreshTimestamp = (snapshot as GameSnapshot).HardLeftToWinLastRefreshTime;

            // A count and timestamp that are both zero are treated as a save without this data, so
            // the pool starts full and the refill clock starts now.
            if (currentHardLeftToWin == 0 && lastRefreshTimestamp == 0)
            {
                currentHardLeftToWin = RemoteSettingsManager.GetInt("MAX_HARD_LEFT_TO_WIN");
                lastRefreshTimestamp = TimeUtils.GetTimeStamp();
            }
        }

        public void ConsumeHardLeftToWinAmount(int amount)
        {
            // Refills are measured from lastRefreshTimestamp, so restarting it when spending from
            // a full pool means time spent full earns no refill.
            if (currentHardLeftToWin == maxHardLeftToWin)
            {
                lastRefreshTimestamp = TimeUtils.GetTimeStamp();
            }

            // The amount is capped at what is left, so the pool never goes negative.
            amount = Mathf.Min(currentHardLeftToWin, amount);
            currentHardLeftToWin -= amount;
            GameSaveManager.Instance.Save();

            RefreshCounter();
        }

        public int GetHardLeftToWin_RandomAmount()
        {
            // Unity's integer Random.Range excludes its upper bound, so the result is at least the
            // MIN setting and below the MAX setting, then capped at what is left.
            int result = Random.Range(RemoteSettingsManager.GetInt("MIN_RANDOM_HARD_TO_WIN"), RemoteSettingsManager.GetInt("MAX_RANDOM_HARD_TO_WIN"));
            result = Mathf.Min(currentHardLeftToWin, result);

            return result;
        }

        public void ComputeRefilledHard()
        {
            double timeSinceLastRefresh = TimeUtils.GetTimeStamp() - lastRefreshTimestamp;
            // Counts whole refill periods since the last refresh: with a 3600-second period, 8000
            // seconds elapsed gives 2 refills.
            int refillCount = (int)timeSinceLastRefresh / hardRefillTime;

            if (refillCount > 0)
            {
                currentHardLeftToWin += refillCount * hardRefillValue;
                currentHardLeftToWin = Mathf.Clamp(currentHardLeftToWin, 0, maxHardLeftToWin);
                // The timestamp advances by whole periods only and keeps the partial one: 8000 %
                // 3600 = 800, so the next refill is due 2800 seconds from now.
                lastRefreshTimestamp = TimeUtils.GetTimeStamp() - timeSinceLastRefresh % hardRefillTime;
                GameSaveManager.Instance.Save();
            }

            RefreshCounter();
        }

        private void RefreshCounter()
        {
            if (currentHardLeftToWin < maxHardLeftToWin)
            {
                if (lastRefreshTimestamp > 0)
                {
                    double currentTimeDifference = TimeUtils.GetTimeStamp() - lastRefreshTimestamp;
                    float newTimerValue = (float)(hardRefillTime - currentTimeDifference);
                    
                    timer.InitTimer(newTimerValue, 0);
                    // When one refill is smaller than the cap the text names the amount, such as
                    // "+5 in"; otherwise a single refill fills the pool.
                    if (hardRefillValue < maxHardLeftToWin)
                    {
                        moreInText.text = "+" + hardRefillValue + " in";
                    }
                    else
                    {
                        moreInText.text = "refill in";
                    }
                    moreInText.gameObject.SetActive(true);
                }
            }
            else
            {
                moreInText.gameObject.SetActive(false);
            }
            hardLeftToWinText.text = currentHardLeftToWin + "/" + maxHardLeftToWin + " to win";
        }
    }
}
