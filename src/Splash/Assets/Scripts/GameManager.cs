/*
 * Runs the match loop of the scene as a singleton. Start waits in turn for the logic manager,
 * social login, local database and save system, loads any save, fills the currency and score
 * texts, then shows the main menu. StartGame resets the timer, alert counters and resources and
 * sets IsGameRunning, which gates resource income in Update, the area handlers and AddUnit. A
 * match ends when a unit enters an end area, whose team wins, or when the Timer runs out, where
 * the ink percentages reported by the splat manager pick the winner. OnEndGameRoutine stores the
 * round's rewards in fields that RestartGame later pays out, scaled by the rewarded-ad multiplier
 * if an ad was watched.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using GooglePlayGames.BasicApi;
using GooglePlayGames;


namespace SplashRoyale
{
    class GameManager : MonoBehaviour, IGameSaveDataHolder
    {
        /// <summary>
        /// Set by the first Awake to run; any later instance logs an error and removes its own
        /// component.
        /// </summary>
        public static GameManager Instance;

        /// <summary>
        /// Resources given per second while a match runs; Update doubles it once the timer shows
        /// fewer than 30 seconds.
        /// </summary>
        public float ResourceSpeed;

        [Header("Prefabs")]
        public Card CardPrefab;

        [Header("References")]
        public SplatManager splatManager;
        public PlayerHuman Player;
        public Player Opponent;
        public GameObject victoryFlag;
        public GameObject cup;
        public HardLeftToWin hardLeftToWinScript;
        public GraphicRaycaster canvasGraphicRaycaster;
        public EventSystem eventSystem;
        public GameObject TutoHand;
        public PlayableDirector IntroTimeline;
        /// <summary>
        /// Multiplies the opponent's share of each frame's gain, so 1.5 gives the opponent 50% more
        /// than the player.
        /// </summary>
        public float aiRefillTime;

        [SerializeField] public bool CanDrag;
        [SerializeField, HideInInspector] public bool IsDraggingCard;

        [Header("Container")]
        public Transform EntitiesParent;
        public Transform InkBallsContainer;

        [Header("UI")]
        public Transform Canvas;
        public Transform UnitCanvasContainer;
        public GameObject refillSpeedAcceleratedFeedback;
        public AlertMessage AlertMessage;
        public Timer Timer;

        [Header("Menus")]
        public GameObject mainMenuUI;
        public GameObject gameUI;
        public EndGameUI endGameUI;

        [Header("Currencies")]
        public GameObject playerCurrenciesContainer;
        public Text playerSoftAmountTxt;
        public Text playerHardAmountTxt;

        [Header("Score")]
        public Text playerScore;

        [SerializeField] Text OpponentName;
        [SerializeField] Image OpponentFlag;
        /// <summary>
        /// Persisted through Save and Load; StartGame increments the count and stamps the UTC time
        /// just before it requests a save.
        /// </summary>
        public int GamesCount { get; set; }
        public DateTime LastGameTime { get; set; }

        /// <summary>
        /// Update copies this flag to BlockedZone's active state every frame, so changing the field
        /// is enough to show or hide the zone.
        /// </summary>
        public bool BlockedZoneDisplayed;
        public RectTransform BlockedZone;

        [Header("Areas")]
        [SerializeField] Area topArea;
        [SerializeField] Area bottomArea;
        public GameObject topDestination;
        public GameObject bottomDestination;

        [Header("AlertAreas")]
        [SerializeField] AlertArea topAlertArea;
        [SerializeField] AlertArea bottomAlertArea;

        [Header("Prototype variables")]
        public GameObject map;

        /// <summary>
        /// Only reset to zero in Start; nothing here reads it.
        /// </summary>
        int EntitiesCount;

        #region Properties
        public Area TopArea
        {
            get { return topArea; }
        }
        public Area BottomArea
        {
            get { return bottomArea; }
        }
        public AlertArea TopAlertArea
        {
            get { return topAlertArea; }
        }
        public AlertArea BottomAlertArea
        {
            get { return bottomAlertArea; }
        }
        /// <summary>
        /// Read once in Start from remote settings; RestartGame multiplies the round's soft and
        /// hard rewards by it after a rewarded ad, so 2 doubles both.
        /// </summary>
        public float rewardedAdMultiplier { get; private set; }
        /// <summary>
        /// Turns true only after every loading stage in Start has finished.
        /// </summary>
        public bool Initialized { get; private set; }
        /// <summary>
        /// True from the end of StartGame until OnEndGame; while false, income stops and area
        /// events and unit spawns are ignored.
        /// </summary>
        public bool IsGameRunning { get; private set; }
        /// <summary>
        /// Cached in Awake, where its starting pose is also stored so OnEndGameRoutine can undo the
        /// end-of-match camera move.
        /// </summary>
        public Camera MainCamera { get; private set; }
        #endregion

        #region UnityMethods
        /// <summary>
        /// Lists, camera pose and the purchase listener are set up only by the instance that
        /// becomes Instance; bought hard currency arrives through OnHardPurchaseComplete.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;

                Units = new List<Unit>();
                InkBalls = new List<InkBall>();
                MainCamera = Camera.main;
				initialCameraPosition = MainCamera.transform.position;
				initialCameraRotation = MainCamera.transform.rotation;

                Messenger.AddListener<int>(Store.PURCHASE_COMPLETE, OnHardPurchaseComplete);
            }
            else
            {
                Debug.LogError("GameManager already exists.");
                // DestroyImmediate on this removes only this component, leaving its GameObject in
                // the scene.
                DestroyImmediate(this);
            }
            IsGameRunning = false;
            
        }

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, so each subsystem is started and then
        /// polled once per frame until its Initializing flag clears, and the loading bar advances
        /// one step after each stage.
        /// </summary>
        public IEnumerator Start()
        {
            Initialized = false;
            Application.targetFrameRate = 60;
            lerpCamera = false;
            unitWin = null;
            // Handlers are attached before any waiting, so they are in place before a match can
            // start; each ignores events until IsGameRunning is true.
            TopArea.OnAreaEnterEvent += OnAreaEnter;
            BottomArea.OnAreaEnterEvent += OnAreaEnter;
            TopAlertArea.OnAlertAreaEnterEvent += OnAlertAreaEnter;
            BottomAlertArea.OnAlertAreaEnterEvent += OnAlertAreaEnter;
            TopAlertArea.OnAlertAreaExitEvent += OnAlertAreaExit;
            BottomAlertArea.OnAlertAreaExitEvent += OnAlertAreaExit;
 
            while (!GameLogicManager.Instance.Initialized)
            {
                yield return null;
            }

            // When the timer finishes, OnGameOver ends the match with the winner left to the ink
            // count.
            Timer.Subscribe(OnGameOver);

            EntitiesCount = 0;
            // Each pre-placed unit tagged "Unit" takes an entity ID and joins Units;
            // CleanUnitsAndInkBalls right after destroys them and empties both lists, so the first
            // match starts with no units while nextEntityID has already moved past them.
            GameObject[] units = GameObject.FindGameObjectsWithTag("Unit");
            for (int i = 0; i < units.Length; i++)
            {
                Unit unit = units[i].GetComponent<Unit>();
                unit.InstanceId = ++nextEntityID;
                Units.Add(unit);
            }

            CleanUnitsAndInkBalls();

            InitGooglePlayGames();

            GameLogicManager.Instance.loadingScreen.IncrementCurrentProgression();
            SocialManager.Instance.Initialize();
            while(SocialManager.Instance.Initializing)
            {
                yield return null;
            }
            GameLogicManager.Instance.loadingScreen.IncrementCurrentProgression();

            LocalDatabase.Instance.Initialize();
            while (LocalDatabase.Instance.Initializing)
            {
                yield return null;
            }
            GameLogicManager.Instance.loadingScreen.IncrementCurrentProgression();

			GameSaveManager.Instance.Initialize(targetFileName: "splash_royale_save", typeof(GameSnapshot));
			while (GameSaveManager.Instance.Initializing)
			{
				yield return null;
			}

            Debug.Log(LogHeader + " Checking available saves");
			GameLogicManager.Instance.loadingScreen.IncrementCurrentProgression();

			// The load callback clears the flag on success and failure alike, so a failed load
			// does not stall startup.
			if (GameSaveManager.Instance.ContainSave())
            {
                Debug.Log(LogHeader + " GameSaveManager have a save, trying to load it");
                bool loadingSave = true;
                GameSnapshot loadTarget = new GameSnapshot();
                GameSaveManager.Instance.Load(loadTarget, (success) => { loadingSave = false; });
                while (loadingSave)
                {
                    yield return null;
                }
            }

            GameLogicManager.Instance.loadingScreen.FillUpProgressBar(1f);

            // Passing true writes the stored amounts straight into the texts;
            // DisplayCurrencyAmountChangeRoutine later parses these texts back as numbers, so they
            // must stay numeric.
            SetCurrencyAmount(TYPE_CURRENCY.SOFT, LocalDatabase.Instance.PlayerSoftCurrency, true);
            SetCurrencyAmount(TYPE_CURRENCY.HARD, LocalDatabase.Instance.PlayerHardCurrency, true);
            playerScore.text = LocalDatabase.Instance.PlayerVictories.ToString();

            // OnSplashScoreComplete turns pixel counts into the percentages used for a timeout
            // winner and the splat bonus.
            splatManager.Subscribe(OnSplashScoreComplete);

            LocalDatabase.Instance.CheckUnlockedCards();
            LocalDatabase.Instance.CheckDeckValidity();

            rewardedAdMultiplier = RemoteSettingsManager.GetFloat("REWARDED_AD_MULTIPLIER");

            Initialized = true;

            // The menu and intro timeline appear only after this 1.5 second unscaled pause
            // following the full progress bar.
            yield return new WaitForUnscaledSeconds(1.5f);
            GameLogicManager.Instance.loadingScreen.gameObject.SetActive(false);
            ShowMenu(MenuUIs.MainMenu);
            IntroTimeline.Play();
        }

        /// <summary>
        /// Builds a Play Games client configuration with saved games enabled, registers it, turns
        /// on the platform's debug logging and activates it as the active social platform.
        /// </summary>
        void InitGooglePlayGames()
        {
            Debug.Log("Initializating GooglePlayGames");
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
                .Build();
            PlayGamesPlatform.InitializeInstance(config);
            // recommended for debugging:
            PlayGamesPlatform.DebugLogEnabled = true;
            // Activate the Google Play Games platform
            PlayGamesPlatform.Activate();
        }

        public void Update()
        {
            // The end-of-match camera move runs only while lerpCamera is set and the winning
            // entity still exists; Unity's null check stops it once that entity is destroyed.
            if (lerpCamera)
            {
                if(unitWin)
                {
					// Each frame the rotation moves deltaTime of the way toward facing the winner
					// and the position deltaTime/10 toward it; at 60 fps that is about 1/60 and
					// 1/600 of the remaining gap, so the camera turns fast and drifts slowly.
					Quaternion rotation = Quaternion.LookRotation(unitWin.transform.position - MainCamera.transform.position, MainCamera.transform.TransformDirection(Vector3.up));
					MainCamera.transform.rotation = Quaternion.Lerp(MainCamera.transform.rotation, rotation, Time.deltaTime);
					MainCamera.transform.position = Vector3.Lerp(MainCamera.transform.position, unitWin.transform.position, Time.deltaTime / 10);
				}
            }
            if (IsGameRunning)
            {
                float resourceSpeed = ResourceSpeed;
                // Example: ResourceSpeed 0.5 with 20 seconds left becomes 1 per second; a 0.016 s
                // frame gives the player 0.016 and, with aiRefillTime 1.5, the opponent 0.024. The
                // feedback object is only switched on here and StartGame hides it again.
                if (Timer.Seconds < 30)
                {
                    refillSpeedAcceleratedFeedback.SetActive(true);
                    resourceSpeed *= 2;
                }
                float resourceGain = resourceSpeed * Time.deltaTime;
                Player.AddResources(resourceGain);
                if (Opponent != null)
                {
                    Opponent.AddResources(resourceGain * aiRefillTime);
                }
            }

            BlockedZone.gameObject.SetActive(BlockedZoneDisplayed);
        }

        #endregion

        #region Logic
        /// <summary>
        /// The tutorial hand shows only before the first victory. IsGameRunning is set last, so
        /// spawns and area events are rejected until resources, deck and opponent are ready.
        /// </summary>
        public void StartGame()
        {
            if (LocalDatabase.Instance.PlayerVictories == 0)
                TutoHand.SetActive(true);
            else
                TutoHand.SetActive(false);
            refillSpeedAcceleratedFeedback.SetActive(false);
            lerpCamera = false;
            cup.SetActive(false);
            unitWin = null;
            Timer.Seconds = RemoteSettingsManager.GetFloat("GAME_TIMER");
            Timer.Pause = false;
            // Alert counters are zeroed because exit events are ignored while no match runs, so
            // units still inside at the last match's end would otherwise stay counted.
            topAlertArea.unitNumber = 0;
            bottomAlertArea.unitNumber = 0;

            ShowMenu(MenuUIs.GameMenu);

            if (OpponentName != null)
            {
                // Only done when an opponent name text is assigned; the random profile's pseudo is
                // shown, its flag sprite is loaded from Resources by country code, and the same
                // data is later handed to the end screen.
                fakeOpponentData = FakePlayerDatasManager.GetRandomOpponent();
				OpponentName.text = fakeOpponentData.pseudo;

                OpponentFlag.sprite = Resources.Load<Sprite>("CountryFlags/" + fakeOpponentData.countryCode);
            }

            // Both sides open every match with 3 resources.
            Opponent.SetResources(3);
            Player.SetResources(3);
            
            Player.Deck.DrawCardsInHandAndDeck();
            MatchMaker.Instance.OnStartGame();

            GamesCount++;
            LastGameTime = DateTime.UtcNow;
            GameSaveManager.Instance.Save();
            IsGameRunning = true;
        }

        /// <summary>
        /// Save and Load copy only the games count and last game time; any snapshot that is not a
        /// GameSnapshot makes the cast throw InvalidCastException.
        /// </summary>
        public void Save(GameSnapshotBase snapshot)
        {
            GameSnapshot theSnapshot = (GameSnapshot)snapshot;

            theSnapshot.GamesCount = this.GamesCount;
            theSnapshot.LastGameTime = this.LastGameTime;
        }
        public void Load(GameSnapshotBase snapshot)
        {
            GameSnapshot theSnapshot = (GameSnapshot)snapshot;

            this.GamesCount = theSnapshot.GamesCount;
            this.LastGameTime = theSnapshot.LastGameTime;
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so the objects remain this frame while
        /// both lists are emptied at once.
        /// </summary>
        void CleanUnitsAndInkBalls()
        {
            for (int i = Units.Count - 1; i >= 0; i--)
            {
                Destroy(Units[i].gameObject);
            }
            Units.Clear();

            for (int i = InkBalls.Count - 1; i >= 0; i--)
            {
                Destroy(InkBalls[i].gameObject);
            }
            InkBalls.Clear();
        }

        public void CleanSplats()
        {
            splatManager.ClearField();
            splatManager.ClearSplatArray();
        }

        /// <summary>
        /// The area's own team is not used: the entering entity's team wins, so any entity reaching
        /// an end area during a match ends it in that team's favour.
        /// </summary>
        void OnAreaEnter(GameConstants.ENTITY_TEAM areaTeam, Entity enteredEntity)
        {
            if (!IsGameRunning)
                return;

            GameConstants.ENTITY_TEAM winTeam = GameConstants.ENTITY_TEAM.BOTTOM_TEAM;
            if (enteredEntity.Team.Equals(GameConstants.ENTITY_TEAM.BOTTOM_TEAM))
            {
                winTeam = GameConstants.ENTITY_TEAM.BOTTOM_TEAM;
            }
            else
            {
                winTeam = GameConstants.ENTITY_TEAM.TOP_TEAM;
            }
            OnEndGame(winTeam, enteredEntity);
        }
        /// <summary>
        /// Counters are kept across teams: a top-team unit entering raises bottomAlertArea's count
        /// and any other team raises topAlertArea's; the exit handler lowers the same counter, and
        /// both require the entity to carry a Unit component.
        /// </summary>
        void OnAlertAreaEnter(GameConstants.ENTITY_TEAM areaTeam, Entity enteredEntity)
        {
            if (!IsGameRunning)
                return;

            Unit unit = enteredEntity.GetComponent<Unit>();
            unit.isInAlertZone = true;
            if (enteredEntity.Team.Equals(GameConstants.ENTITY_TEAM.TOP_TEAM))
            {
                bottomAlertArea.unitNumber++;
            }
            else
            {
                topAlertArea.unitNumber++;
            }
        }
        void OnAlertAreaExit(GameConstants.ENTITY_TEAM areaTeam, Entity exitedEntity)
        {
            if (!IsGameRunning)
                return;

            Unit unit = exitedEntity.GetComponent<Unit>();
            unit.isInAlertZone = false;
            if (exitedEntity.Team.Equals(GameConstants.ENTITY_TEAM.TOP_TEAM))
            {
                bottomAlertArea.unitNumber--;
            }
            else
            {
                topAlertArea.unitNumber--;
            }
        }

        /// <summary>
        /// unitWin and lerpCamera drive the camera move in Update; the initial pose is restored in
        /// OnEndGameRoutine.
        /// </summary>
        Entity unitWin;
        bool lerpCamera;
        private Vector3 initialCameraPosition;
        private Quaternion initialCameraRotation;
        /// <summary>
        /// Income and the timer stop first so later area events are ignored. With a winning entity,
        /// the camera targets it and a flag is parented to it, while the cup and delayed victory
        /// sound appear only for the bottom team. A null entity, as from the timer, skips these
        /// visuals; the end screen follows after 3 seconds.
        /// </summary>
        void OnEndGame(GameConstants.ENTITY_TEAM winner, Entity winEntity)
        {
            IsGameRunning = false;
            Timer.Pause = true;
            FGSoundManager.instance.StopAllAudio();
            if(winEntity)
            {
                lerpCamera = true;
                if (winner == GameConstants.ENTITY_TEAM.BOTTOM_TEAM)
                {
                    StartCoroutine(PlayEndSound());
                    cup.SetActive(true);
                }

                unitWin = winEntity;

                GameObject flag = Instantiate(victoryFlag);
                flag.SetActive(true);
                flag.transform.SetParent(winEntity.transform);
                flag.transform.position = winEntity.transform.position;
            }
            else
            {
                unitWin = null;
            }
            StartCoroutine(OnEndGameRoutine(winner, 3f));
        }

        /// <summary>
        /// Plays the victory sound 0.3 seconds of real time after OnEndGame has stopped all audio.
        /// </summary>
        IEnumerator PlayEndSound()
        {
            yield return new WaitForSecondsRealtime(0.3f);
            FGSoundManager.instance.Play("Victory");
        }

        IEnumerator OnEndGameRoutine(GameConstants.ENTITY_TEAM winner, float timeToWaitBeforeShowEndGame)
        {
            // Waits for the splat manager's score update; the percentages read below are the ones
            // last written by OnSplashScoreComplete.
            yield return splatManager.UpdateScores();
            topAlertArea.unitNumber = 0;
            bottomAlertArea.unitNumber = 0;

            bool wonByInkAmount = false;
            if(winner == GameConstants.ENTITY_TEAM.TO_DETERMINE)
            {
                Debug.Log("Determining winner with paint amount, BOTTOM team score: " + bottomTeamScoreThisRound.ToString("F2") + "% | TOP team score: " + topTeamScoreThisRound.ToString("F2") + "%");
                // Ties go to the bottom team: 50.00% against 50.00% gives BOTTOM_TEAM.
                winner = bottomTeamScoreThisRound >= topTeamScoreThisRound ? GameConstants.ENTITY_TEAM.BOTTOM_TEAM : GameConstants.ENTITY_TEAM.TOP_TEAM;
                wonByInkAmount = true;
            }

            if(wonByInkAmount)
            {
                if (winner == GameConstants.ENTITY_TEAM.BOTTOM_TEAM)
                {
                    FGSoundManager.instance.PlayMusic("Victory");
                } 
            }

            // Every unit receives the final winner, including one decided by ink.
            for (int i = Units.Count - 1; i >= 0; i--)
            {
                Units[i].OnEndGame(winner);
            }

            // Rewards treat the bottom team as the player's side; a win records the victory and
            // returns the cards it unlocked for the end screen, a loss passes null.
            bool playerWon = winner == GameConstants.ENTITY_TEAM.BOTTOM_TEAM;
            List<CardInfo> unlockedCardsThisRound = null;
            if(playerWon)
            {
                unlockedCardsThisRound = LocalDatabase.Instance.IncrementPlayerVictory();

                playerScore.text = LocalDatabase.Instance.PlayerVictories.ToString();

                SocialManager.Instance.ReportPlayerScore(LocalDatabase.Instance.PlayerVictories);

                endGame_SoftRewardThisRound = RemoteSettingsManager.GetInt("END_GAME_REWARD_WINNER");
                endGame_HardRewardThisRound = hardLeftToWinScript.GetHardLeftToWin_RandomAmount();
            }
            else
            {
                endGame_SoftRewardThisRound = RemoteSettingsManager.GetInt("END_GAME_REWARD_LOOSER");
                endGame_HardRewardThisRound = 0;
            }

            // The bonus is given when bottom ink is at least top ink or when the remote flag is
            // false. Example: min 10, max 50 gives a range of 40, and 75% bottom ink adds
            // round(0.75 × 40) = 30 for a bonus of 40; 0% gives the min, 100% the max.
            bool shouldSplatBonusBeGiven = (bottomTeamScoreThisRound >= topTeamScoreThisRound || !RemoteSettingsManager.GetBool("IS_SPLAT_BONUS_ONLY_FOR_INK_WINNER"));
            if (shouldSplatBonusBeGiven)
            {
                int minSoftRewardSplatBonus = RemoteSettingsManager.GetInt("MIN_SOFT_REWARD_SPLAT_BONUS");
                int maxSoftRewardSplatBonus = RemoteSettingsManager.GetInt("MAX_SOFT_REWARD_SPLAT_BONUS");
                int rewardRange = maxSoftRewardSplatBonus - minSoftRewardSplatBonus;
                endGameSoftSplatBonus = minSoftRewardSplatBonus + Mathf.RoundToInt(bottomTeamScoreThisRound / 100 * rewardRange);
            }
            else
            {
                endGameSoftSplatBonus = 0;
            }
            // The end screen only shows these amounts; they are paid out in RestartGame.
            endGameUI.Init(endGame_SoftRewardThisRound, endGameSoftSplatBonus, endGame_HardRewardThisRound, unlockedCardsThisRound, playerWon, fakeOpponentData, bottomTeamScoreThisRound, topTeamScoreThisRound, wonByInkAmount);

            // Real-time wait, then the camera returns to its starting pose and the lerp stops
            // before the end menu opens.
            yield return new WaitForSecondsRealtime(timeToWaitBeforeShowEndGame);
			MainCamera.transform.position = initialCameraPosition;
			MainCamera.transform.rotation = initialCameraRotation;
			lerpCamera = false;

            ShowMenu(MenuUIs.EndGameMenu);
        }

        /// <summary>
        /// The timer's value is ignored; passing TO_DETERMINE and no entity makes the ink count
        /// decide.
        /// </summary>
        void OnGameOver(float initialValue)
        {
            OnEndGame(GameConstants.ENTITY_TEAM.TO_DETERMINE, null); 
        }

        /// <summary>
        /// Pixel counts become shares of their sum: 300 and 100 give 75% and 25%. When both are
        /// zero they become 1 and 1, giving 50% each instead of dividing by zero.
        /// </summary>
        void OnSplashScoreComplete(int totalPixels, int bottomTeamScore, int topTeamScore)
        {
            if(bottomTeamScore == 0 && topTeamScore == 0)
            {
                bottomTeamScore = topTeamScore = 1;
            }
            int totalScore = (bottomTeamScore + topTeamScore);
            bottomTeamScoreThisRound = (bottomTeamScore / (float)totalScore) * 100;
            topTeamScoreThisRound = (topTeamScore / (float)totalScore) * 100;
        }

        #region EndGameAds
        /// <summary>
        /// Currencies are hidden while the ad plays; OnRewardedAdShouldReward sets the flag that
        /// makes RestartGame apply the multiplier and RestartGameButton skip the skippable ad.
        /// </summary>
        public void ShowAdsToDoubleEndGameRewards()
        {
            AdsManager.Instance.ShowRewardedAd();
            playerCurrenciesContainer.SetActive(false);
        }

        public void OnRewardedAdShouldReward()
        {
            hasWatchedRewardedAdThisRound = true;
            endGameUI.DoubleRewards();
        }
        public void OnRewardedAdClose()
        {
            //The current mechanic is the following: as long as one rewarded ad is watched, you wont see the skippable ad played on "RestartGame()" 
            playerCurrenciesContainer.SetActive(true); //if ad watched fully or not. If we want to chain a skippable ad and a rewarded one, this logic should be changed. 
        }

        public void OnSkippableAdClosed()
        {
            RestartGame();
        }
        #endregion

        /// <summary>
        /// When a skippable ad is shown, the restart is deferred to OnSkippableAdClosed and
        /// currencies stay hidden until then.
        /// </summary>
        public void RestartGameButton()
        {
            bool shouldShowSkippableAd = false;
            if (!hasWatchedRewardedAdThisRound)
            {
                shouldShowSkippableAd = AdsManager.Instance.CheckShowShortAd(true);
            }

            if (!shouldShowSkippableAd)
            {
                RestartGame();
            }
            else
            {
                playerCurrenciesContainer.SetActive(false);
            }
        }

        /// <summary>
        /// Pays out the round. Example: soft 100 plus splat bonus 40 is 140; after a rewarded ad
        /// with multiplier 2 it becomes 280 and a hard reward of 5 becomes 10.
        /// </summary>
        void RestartGame()
        {
            playerCurrenciesContainer.SetActive(true);
            ShowMenu(MenuUIs.MainMenu);
            IntroTimeline.Play();
            CleanSplats();
            CleanUnitsAndInkBalls();

            int softToWinTotal = endGame_SoftRewardThisRound + endGameSoftSplatBonus;
            if (hasWatchedRewardedAdThisRound)
            {
                softToWinTotal = Mathf.RoundToInt(softToWinTotal * rewardedAdMultiplier);
                endGame_HardRewardThisRound = Mathf.RoundToInt(endGame_HardRewardThisRound * rewardedAdMultiplier);
            }
            // The hard amount, after any multiplier, is taken from the remaining hard pool tracked
            // by hardLeftToWinScript.
            hardLeftToWinScript.ConsumeHardLeftToWinAmount(endGame_HardRewardThisRound);

            LocalDatabase.Instance.DepositSoftCurrency(softToWinTotal);
            DisplayCurrencyAmountChange(TYPE_CURRENCY.SOFT, LocalDatabase.Instance.PlayerSoftCurrency);
            // Soft currency is always deposited and animated; hard only when the amount is above
            // zero.
            if (endGame_HardRewardThisRound > 0)
            {
                LocalDatabase.Instance.DepositHardCurrency(endGame_HardRewardThisRound);
                DisplayCurrencyAmountChange(TYPE_CURRENCY.HARD, LocalDatabase.Instance.PlayerHardCurrency);
            }

            // Cleared so the next round starts without the ad bonus.
            hasWatchedRewardedAdThisRound = false;
        }

        /// <summary>
        /// Each assigned menu object is active only for its own menu, currencies show on the main
        /// and end menus, and unassigned references are skipped.
        /// </summary>
        void ShowMenu(MenuUIs menu)
        {
            if (mainMenuUI)
                mainMenuUI.SetActive(menu == MenuUIs.MainMenu);
            if (gameUI)
                gameUI.SetActive(menu == MenuUIs.GameMenu);
            if (endGameUI)
                endGameUI.SetActive(menu == MenuUIs.EndGameMenu);
            if (playerCurrenciesContainer)
                playerCurrenciesContainer.SetActive(menu == MenuUIs.MainMenu || menu == MenuUIs.EndGameMenu);
        }

        /// <summary>
        /// Negative amounts are clamped to 0; calling with changeTextDisplayed false and
        /// stopDisplayCurrencyChangeRoutine true only ends a running animation.
        /// </summary>
        public void SetCurrencyAmount(TYPE_CURRENCY type, long newAmount, bool changeTextDisplayed, bool stopDisplayCurrencyChangeRoutine = false)
        {
            newAmount = Math.Max(0, newAmount);
            if (type.Equals(TYPE_CURRENCY.SOFT))
            {
                if (changeTextDisplayed)
                    playerSoftAmountTxt.text = newAmount.ToString();
                if (stopDisplayCurrencyChangeRoutine)
                    StopDisplayCurrencyAmountChangeRoutine(TYPE_CURRENCY.SOFT);
            }
            else if (type.Equals(TYPE_CURRENCY.HARD))
            {
                if (changeTextDisplayed)
                    playerHardAmountTxt.text = newAmount.ToString();
                if (stopDisplayCurrencyChangeRoutine)
                    StopDisplayCurrencyAmountChangeRoutine(TYPE_CURRENCY.HARD);
            }
        }

        IEnumerator currentDisplaySoftAmountChangeRoutine = null;
        IEnumerator currentDisplayHardAmountChangeRoutine = null;
        /// <summary>
        /// Stops the running animation for that currency and resets its text to size 40 in white;
        /// nothing happens when none is running.
        /// </summary>
        public void StopDisplayCurrencyAmountChangeRoutine(TYPE_CURRENCY type)
        {
            if (type.Equals(TYPE_CURRENCY.SOFT) && currentDisplaySoftAmountChangeRoutine != null)
            {
                StopCoroutine(currentDisplaySoftAmountChangeRoutine);
                currentDisplaySoftAmountChangeRoutine = null;

                playerSoftAmountTxt.fontSize = 40;
                playerSoftAmountTxt.color = Color.white;
            }
            else if (type.Equals(TYPE_CURRENCY.HARD) && currentDisplayHardAmountChangeRoutine != null)
            {
                StopCoroutine(currentDisplayHardAmountChangeRoutine);
                currentDisplayHardAmountChangeRoutine = null;

                playerHardAmountTxt.fontSize = 40;
                playerHardAmountTxt.color = Color.white;
            }
        }
        /// <summary>
        /// At most one animation per currency runs: a new call stops the old one, and the new one
        /// starts from whatever the text shows now, which mid-animation is an intermediate value.
        /// </summary>
        public void DisplayCurrencyAmountChange(TYPE_CURRENCY type, long newAmount, float animationTime = 1)
        {
            newAmount = Math.Max(0, newAmount);
            if (type.Equals(TYPE_CURRENCY.SOFT))
            {
                if (currentDisplaySoftAmountChangeRoutine != null)
                {
                    StopCoroutine(currentDisplaySoftAmountChangeRoutine);
                    currentDisplaySoftAmountChangeRoutine = null;
                }
                StartCoroutine(currentDisplaySoftAmountChangeRoutine = DisplayCurrencyAmountChangeRoutine(playerSoftAmountTxt, type, newAmount, animationTime));
            }
            else if (type.Equals(TYPE_CURRENCY.HARD))
            {
                if (currentDisplayHardAmountChangeRoutine != null)
                {
                    StopCoroutine(currentDisplayHardAmountChangeRoutine);
                    currentDisplayHardAmountChangeRoutine = null;
                }
                StartCoroutine(currentDisplayHardAmountChangeRoutine = DisplayCurrencyAmountChangeRoutine(playerHardAmountTxt, type, newAmount, animationTime));
            }
        }
        /// <summary>
        /// Three phases over animationTime: font grows from 60 to 80 in 0.1 s, the number counts to
        /// the target, then the font shrinks back in 0.1 s. With 1 s the count takes 0.8 s; with
        /// 0.2 s or less the count phase is skipped and the text jumps to the target. The text
        /// turns red when decreasing, green otherwise, then the palette white.
        /// </summary>
        IEnumerator DisplayCurrencyAmountChangeRoutine(Text targetText, TYPE_CURRENCY type, long newAmount, float animationTime = 1)
        {
            long currentAmount = long.Parse(targetText.text);
            int beginningFontSize = 60;
            int endFontSize = 80;
            float textEasingTime = 0.1f;
            float amountChangingAnimationTime = animationTime - (textEasingTime * 2);
            Color colorBeforeAnim = GameLogicManager.Instance.palette.White;
            if (newAmount < currentAmount)
            {
                targetText.color = GameLogicManager.Instance.palette.Red;
            }
            else
            {
                targetText.color = GameLogicManager.Instance.palette.FlashyGreen;
            }

            //Text easing
            float time = 0;
            while (time < textEasingTime)
            {
                targetText.fontSize = Mathf.RoundToInt(Mathf.Lerp(beginningFontSize, endFontSize, time / textEasingTime));
                time += Time.deltaTime;
                yield return null;
            }
            targetText.fontSize = endFontSize;

            //Amount changing
            time = 0;
            while (time < amountChangingAnimationTime)
            {
                // Lerp works in float and the result is rounded to int for display.
                int newDisplayedAmount = Mathf.RoundToInt(Mathf.Lerp(currentAmount, newAmount, time / amountChangingAnimationTime));
                targetText.text = newDisplayedAmount.ToString();
                time += Time.deltaTime;
                yield return null;
            }
            targetText.text = newAmount.ToString();

            //ReversedTexteasing
            time = 0;
            while (time < textEasingTime)
            {
                targetText.fontSize = Mathf.RoundToInt(Mathf.Lerp(endFontSize, beginningFontSize, time / textEasingTime));
                time += Time.deltaTime;
                yield return null;
            }
            targetText.fontSize = beginningFontSize;
            targetText.color = colorBeforeAnim;

            // Clearing its own handle on finishing keeps later calls from stopping a routine that
            // already ended.
            if (type.Equals(TYPE_CURRENCY.SOFT))
            {
                currentDisplaySoftAmountChangeRoutine = null;
            }
            else if (type.Equals(TYPE_CURRENCY.HARD))
            {
                currentDisplayHardAmountChangeRoutine = null;
            }
        }

        /// <summary>
        /// Only positive purchase amounts are deposited and animated.
        /// </summary>
        private void OnHardPurchaseComplete(int amountPurchased)
        {
            if(amountPurchased > 0)
            {
                LocalDatabase.Instance.DepositHardCurrency(amountPurchased);
                DisplayCurrencyAmountChange(TYPE_CURRENCY.HARD, LocalDatabase.Instance.PlayerHardCurrency);
            }
        }
        #endregion

        #region Units
        List<Unit> Units;
        public List<Unit> GetUnits()
        {
            return Units;
        }
        /// <summary>
        /// Instantiates every entity in the card's pattern under EntitiesParent with the team and
        /// its card level. Units are placed at their pattern offset plus the drop point flattened
        /// to y = 0; spells are summoned at the raw position. Returns the last entity, or null when
        /// no match runs or the pattern is empty.
        /// </summary>
        public Entity AddUnit(GameConstants.ENTITY_TEAM team, CardInfo cardToSpawn, Vector3 position)
        {
            if (!IsGameRunning)
                return null;

            Entity entityAdded = null;

            foreach (EntityInfo entity in cardToSpawn.EntitiesPattern)
            {
                Entity entityInstance = Instantiate(entity.entityPrefab, EntitiesParent);
                entityInstance.Team = team;
                entityInstance.SetLevel(GetCardLevelWithTeam(team, cardToSpawn));

                if (entityInstance is Unit)
                {
                    Unit unitInstance = (Unit)entityInstance;

                    // Example: offset (1,0,2) and drop point (5,3,5) give (6,0,7) for the bottom
                    // team.
                    Vector3 onXZPlanePosition = new Vector3(position.x, 0, position.z);
                    Vector3 spawnPosition = entity.spawnPosition + onXZPlanePosition;
                    if (team == GameConstants.ENTITY_TEAM.TOP_TEAM)
                    {
                        // For the top team the result of Utils.rotateXZPosition with angle
                        // Mathf.PI around the flattened drop point replaces the spawn position.
                        spawnPosition = Utils.rotateXZPosition(spawnPosition, Mathf.PI, onXZPlanePosition);
                    }
                    unitInstance.transform.position = spawnPosition;
                    // Warp moves the agent's navigation position; setting the transform alone
                    // would leave the agent at its instantiation point.
                    if (unitInstance.NavMeshAgent)
                    {
                        unitInstance.NavMeshAgent.Warp(spawnPosition);
                    }
                    // Only units get an ID and a place in Units; spells are not tracked here.
                    entityInstance.InstanceId = ++nextEntityID;
                    Units.Add(unitInstance);
                }
                else if (entityInstance is Spell)
                {
                    Spell spellInstance = (Spell)entityInstance;
                    spellInstance.Summon(position);
                }

                entityAdded = entityInstance;
            }

            return entityAdded;
        }
        /// <summary>
        /// Top-team levels come from the AI player's table by card id; bottom-team cards use the
        /// local database level, or 1 when the card has none.
        /// </summary>
        private int GetCardLevelWithTeam(GameConstants.ENTITY_TEAM team, CardInfo cardInfo)
        {
            if (team != GameConstants.ENTITY_TEAM.BOTTOM_TEAM)
            {
                PlayerAi ai = GetPlayer(GameConstants.ENTITY_TEAM.TOP_TEAM) as PlayerAi;
                return ai.CardLevels[cardInfo.Id];
            }
            else
            {
                if (LocalDatabase.Instance.CardLevels.ContainsKey(cardInfo.Id))
                    return LocalDatabase.Instance.CardLevels[cardInfo.Id];
            }
            return 1;
        }
        #endregion

        #region InkBalls
        List<InkBall> InkBalls;
        public List<InkBall> GetInkBalls()
        {
            return InkBalls;
        }
        /// <summary>
        /// Launches an ink ball at a target unit. Its color is the team's splash color with alpha
        /// 1; it starts at the shooter's ShootOrigin when set, else at the shooter. Unlike AddUnit,
        /// it does not check IsGameRunning.
        /// </summary>
        public void AddInkBall(InkBall inkBallPrefab, GameConstants.ENTITY_TEAM team, Unit shooter, Unit target)
        {
            InkBall inkBall = Instantiate(inkBallPrefab, InkBallsContainer, false);

            Vector4 currentSplashColor = GameConstants.GetSplashColor(Instance.GetPlayer(team).SplashColor);
            Color inkBallMaterialColor = new Color(currentSplashColor.x, currentSplashColor.y, currentSplashColor.z);
            inkBall.GetComponent<Renderer>().material.color = inkBallMaterialColor;

			if (shooter.ShootOrigin!=null)
			{
				inkBall.transform.position = shooter.ShootOrigin.position;
			}
			else
			{
				inkBall.transform.position = shooter.transform.position;
			}

			inkBall.Target = target;
            inkBall.Shooter = shooter;
            InkBalls.Add(inkBall);
        }
        /// <summary>
        /// Same as the overload above, but the ball flies to a fixed position instead of a unit.
        /// </summary>
        public void AddInkBall(InkBall inkBallPrefab, GameConstants.ENTITY_TEAM team, Unit shooter, Vector3 position)
        {
            InkBall inkBall = Instantiate(inkBallPrefab, InkBallsContainer, false);

            Vector4 currentSplashColor = GameConstants.GetSplashColor(Instance.GetPlayer(team).SplashColor);
            Color inkBallMaterialColor = new Color(currentSplashColor.x, currentSplashColor.y, currentSplashColor.z);
            inkBall.GetComponent<Renderer>().material.color = inkBallMaterialColor;

			if (shooter.ShootOrigin!=null)
			{
				inkBall.transform.position = shooter.ShootOrigin.position;
			}
			else
			{
				inkBall.transform.position = shooter.transform.position;
			}
			inkBall.targetPosition = position;
            inkBall.Shooter = shooter;
            InkBalls.Add(inkBall);
        }
        #endregion

        #region Teams
        /// <summary>
        /// Each team heads to the opposite side's destination; any other team value returns null.
        /// </summary>
        public Transform GetObjective(GameConstants.ENTITY_TEAM pTeam)
        {
            switch (pTeam)
            {
                case GameConstants.ENTITY_TEAM.BOTTOM_TEAM:
                    return topDestination.transform;

                case GameConstants.ENTITY_TEAM.TOP_TEAM:
                    return bottomDestination.transform;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Any team that is not the human player's, including TO_DETERMINE, returns the opponent.
        /// </summary>
        public Player GetPlayer(GameConstants.ENTITY_TEAM team)
        {
            return Player.Team == team ? Player : Opponent;
        }
        #endregion

        /// <summary>
        /// Pre-incremented before use, so the first ID handed out is one past its starting value.
        /// </summary>
        int nextEntityID;

        bool hasWatchedRewardedAdThisRound;

        /// <summary>
        /// Set in OnEndGameRoutine and read in RestartGame, which pays them out at the end of the
        /// round.
        /// </summary>
        [Header("EndGame soft reward")]
        int endGame_SoftRewardThisRound;
        int endGame_HardRewardThisRound;
        int endGameSoftSplatBonus;
		/// <summary>
		/// Ink shares in percent from OnSplashScoreComplete; the two add up to 100.
		/// </summary>
		float bottomTeamScoreThisRound;
		float topTeamScoreThisRound;
		FakePlayerData fakeOpponentData;

        /// <summary>
        /// Prefix for the loading log lines, built from LocalDatabase's type name.
        /// </summary>
        private string LogHeader { get { return "[<color=#cc00ff>" + typeof(LocalDatabase).Name + "</color>] "; } }
    }
}
