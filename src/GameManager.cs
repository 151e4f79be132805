using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.AI;
using TMPro;
using System.Linq;
using System.Text;
using System;
using UnityEngine.Video;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UTNotifications;

public class GameManager : MonoBehaviour {
    // Game Version
    public int buildNumber;
    // Singleton instance // //
    #region Singleton Variables
    public static GameManager instance {
        get;
        private set;
    }
    #endregion

    #region 
    [HeaderAttribute ("Camera Variables")]
    public Camera dressingRoomCam;
    public Camera mainCharacterCam;
    public Camera particleCam;
    public CameraFollow camFollowScriptRef;
    public Vector3 mainCharacterCamDefaultPos;
    public Transform mainCharacterSpawnPoint;
    public RawImage[] rawImages;
    public CanvasScaler[] canvases;
    public Camera[] cameras;
    RenderTexture[] rTs;
    #endregion

    #region
    [Header("Generic UI")]
    public Canvas genericCanvas;
    public RectTransform coinDestination;
    public RectTransform coinBGRT;
    public Transform notificationPocket;
    public GameObject transitionPanel;
    public GameObject countdownPanel;
    public GameObject rateUsPanel;
    public GameObject tutorialPanel;
    public GameObject newbiePanel;
    public GameObject whiteFlashPanel;
    public GameObject noAdsWarningPanel;
    public GameObject genericBlockerPanel;
    public GameObject quitGamePanel;
    public GameObject loadingPanel;
    public GameObject notificationPrefab;
    public Animator transitionAnim;
    public Animator tutorialAnim;
    public Animator newbieAnim;
    public Animator rateAnim;
    public Animator quitAnim;
    public VideoPlayer videoPlayer;
    public const string androidRateUrl = "https://play.google.com/store/apps/details?id=com.example.bumpercats";
    public string[] transitionAnimName;
    public string[] tutorialAnimName;
    public string[] newbieAnimName;
    public string[] rateAnimName;
    public string[] quitAnimName;

    #endregion

    #region
    [Header("Main Menu UI")]
    public Canvas mainMenuCanvas;
    public Sprite coinButtonSprite;
    public RectTransform expDestination;
    public RectTransform expBGRT;
    public InputField nameInputField;
    public Text mainMenuName;
    public Image nameInputFieldEmptyIcon;
    public Image mainMenuRankIcon;
    public Image mainMenuExpBar;
    public Image getCoinButtonImage;
    public Button mainMenuNoAdsIAPButton;
    public Button startButton;
    public Button getCoinButton;
    public Button adGrowthButton;
    public Text coinAmountText;
    public Text expAmountText;
    public Text rankNameText;
    public GameObject flyingRewardPrefab;
    public Transform flyingRewardPocket;
    public GameObject levelUpSequenceUIPanel;
    public Image levelUpSequenceCurrentLevelImage;
    public Text levelUpSequenceCurrentLevelName;
    #endregion

    #region
    [Header("Dressing Room")]
    public SpriteRenderer skyRenderer;
    public SpriteRenderer bgRenderer;
    public MeshRenderer cloudMR;
    public MeshRenderer waveMR;
    #endregion

    #region
    [Header("Match UI")]
    public Canvas matchCanvas;
    public GameObject killCountObj;
    public Text killCountText;
    public TextMeshProUGUI killFeedText;

    public GameObject saveCatWatchAdPanel;
    public Animator saveCatWatchAdPanelAnim;
    public Image saveCatTimerProgressBar;
    public string[] saveCatAnimName;
    public GameObject resultPanel;
    public GameObject resultPanelBlackBG;
    public GameObject victoryBG;
    public GameObject victoryFX;
    public GameObject winHeader;
    public TextMeshProUGUI loseHeader;
    public GameObject rankingBG;
    public Image rankingImage;
    public Text rankingText;
    public GameObject totalKilledBG;
    public Text totalKillText;
    public GameObject expGetBG;
    public Text expGetText;
    public Animator expGetTextAnim;
    public GameObject coinGetBG;
    public Text coinGetText;
    public Animator coinGetTextAnim;

    public GameObject doubleRewardContainer;
    public GameObject resultEndContainer;
    public Button doubleRewardButton;
    public Button resultNoAdsIAPButton;
    public Button quitMatchButton;

    public string[] expAndCoinTextAnimName;
    public AnimationClip[] expAndCoinAnimClip;

    public int intAdStartAfterMatch;
    public GameObject interstitialAdPanel;
    #endregion

    #region Match Variables
    [HeaderAttribute("Match Variables")]
    public int maxEnemyCount;
    [SerializeField] private float adGrowthSize;
    [SerializeField] private NavMeshSurface matchSurface;
    [SerializeField] private MovementAnalog controlRef;
    [SerializeField] Transform particlePocket;
    [SerializeField] Transform mapMidPoint;
    [SerializeField] int americaCount;
    [SerializeField] List<MapObject> mapsAvailable = new List<MapObject>();
    [SerializeField] List<string> enemyNames = new List<string>();
    [SerializeField] List<Color> catColor = new List<Color>();

    [SerializeField] List<Sprite> enemyFlag = new List<Sprite>();

    private BumperCat mainCharacterBumperCatRef;
    // Player Data Variables
    public static readonly char[] spliter_colon = { ':' },
                           spliter_coma = { ',' },
                           spliter_dot = { '.' },
                           spliter_stroke = { '|' },
                           splitter_percent = { '%' },
                           splitter_slash = { '/' },
                           splitter_double = { 'E' },
                           splitter_under = { '_' };

    private string currentName = "Player";
    private int coin;
    private int currentLevel;
    private int nextLevel;
    private float exp;
    private int totalGamesWon;
    private int totalElimCount;
    private int totalDaysPlayed;
    private string playTimeString;
    private DateTime playTime;
    private int matchPlayed;
    private int allAccess;
    private int noIntAds;
    private int rated;
    private int mapProgress;
    private int grandPrixCompletedCount;

    private bool newbieKnows;
    private bool matchStarted;
    private bool matchEnded;
    private bool growthAdWatched;
    private bool rematchAdWatched;
    private bool doubleRewardAdWatched;
    private bool onCountdown;
    private bool resultShown;
    private bool lastGameWon;
    private bool grandPrixCompleted;

    private int chosenMapIndex;
    private bool expandPool = true;
    private bool firstGameSinceLaunched = true;

    private List<FlyingRewards> flyingRewardPool = new List<FlyingRewards>();
    private List<GameObject> splashGOPool = new List<GameObject>();
    private List<Transform> inMatchSpawnPoint = new List<Transform>();

    private List<string> inMatchName = new List<string>();
    private List<Color> inMatchColor = new List<Color>();
    private List<Sprite> inMatchFlagSprite = new List<Sprite>();
    private List<BumperCat> inMatchBumperCat = new List<BumperCat>();
    private List<BumperCat> arrangedResultBumperCat = new List<BumperCat>();
    private GameObject splashPrefab;
    private static System.Random rnd;

    private int resultRank;
    private float maxSaveCatCountdown = 3.0f;
    private float saveCatCountdown;

    private int finalCoinReward;
    private float finalEXPReward;
    [SerializeField] int grandPrixReward;

    [SerializeField] int[] mapSequence;
    [SerializeField] MatchReward[] matchRewardRank;
    [SerializeField] Transform bulletPocket;
    [SerializeField] PlayerRank[] rankDb;
    [SerializeField] Color playerNameColorDefault;
    [SerializeField] Color playerNameColorChanged;
    [SerializeField] Sprite[] resultRankingSprite;
    [SerializeField] string[] resultRankingNameString;
    [SerializeField] Sprite[] rewardTypeSprite;
    [SerializeField] int[] matchPlayedToShowRateApp;

    private List<NotificationObject> notificationObjPool = new List<NotificationObject>();
    private List<NotificationObject> standByNotification = new List<NotificationObject>();

    #endregion
    #region
    private bool gameLoaded = false;
    private bool appPaused;
    private string currentScene;
    private string[] saveDataModel;

    public float androidFOV = 60;
    public float iOSFOV = 75;

    private DateTime lastAppFocusTime;
    private DateTime lastAppQuitTime;
    private TimeSpan timePassedWhenNotFocused;

    private float currentAspectRatio;

    public bool coinButtonAnimState = true;
    #endregion

    #region Awake
    void Awake()
    {
        if (null != instance)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }
    #endregion


    #region MonoBehaviour
    void Start(){
        Application.targetFrameRate = 60;
        

        StartCoroutine (LoadGameDataSequence ());
    }

    void Update(){
        if (Input.GetKeyUp (KeyCode.Escape) && !quitGamePanel.activeInHierarchy) {
            ToggleQuitGameUI (true);
        }

        ManageSaveCatCountdown ();
    }

    void OnApplicationPause(bool pause){
        appPaused = pause;
        if (gameLoaded && !appPaused) {
            Debug.Log ("UNPAUSED");
            DailyMissionManager.instance.UpdateMainMenuDailyUI ();
            Manager.Instance.Initialize (true, 0, false);
            Manager.Instance.SetBadge (0);
            Manager.Instance.HideAllNotifications ();
        }
        lastAppFocusTime = DateTime.UtcNow;
    }
    #endregion
    
    #region Start Management
    IEnumerator LoadGameDataSequence(){
        SetCurrentAspectRatio();
        AspectRatioHandling();

        loadingPanel.SetActive (true);

        PoolFlyingReward ();
        Manager.Instance.Initialize (true, 0, false);
        yield return new WaitForSeconds (.1f);
        LoadData ();
        CheckCurrentLevel ();

        CheckForDaysPlayed ();

        //New Manager
        CatManager.instance.Initialize ();
        ShopManager.instance.Initialize ();
        DailyMissionManager.instance.Initialize ();
        AudioManager.instance.Initialize ();
        PushNotificationManager.instance.Initialize ();
        yield return new WaitForSeconds (.1f);
        UpdateMainMenuBG ();
        RefreshUI ();
        UpdateNameUI ();
        yield return new WaitForSeconds (.5f);
        loadingPanel.SetActive (false);
        gameLoaded = true;
        SetCurrentScene ("MAINMENU");

        if (matchPlayed <= 0) {
            videoPlayer.Prepare ();
        }
    }
    public void LoadData(){
        saveDataModel = new string[14];
        string _loadedDataToString = PlayerPrefs.GetString ("player");
        if (_loadedDataToString == string.Empty) {
            Debug.Log ("PlayerPrefs for [player] not found.");
            return;
        }

        string[] _loaded = _loadedDataToString.Split (spliter_stroke, StringSplitOptions.None);
        Array.Resize (ref _loaded, saveDataModel.Length);
        for (int i = 0; i < _loaded.Length; i++) {
            currentName = _loaded [0];
            Int32.TryParse (_loaded [1], out coin);
            Int32.TryParse (_loaded [2], out currentLevel);
            float.TryParse (_loaded [3], out exp);

            Int32.TryParse (_loaded [4], out totalGamesWon);
            Int32.TryParse (_loaded [5], out totalElimCount);
            Int32.TryParse (_loaded [6], out totalDaysPlayed);
            playTimeString = _loaded [7];
            Int32.TryParse (_loaded [8], out allAccess);
            Int32.TryParse (_loaded [9], out noIntAds);
            Int32.TryParse (_loaded [10], out matchPlayed);
            Int32.TryParse (_loaded [11], out rated);
            Int32.TryParse (_loaded [12], out mapProgress);
            Int32.TryParse (_loaded [13], out grandPrixCompletedCount);
        }

        Manager.Instance.HideAllNotifications ();
        Manager.Instance.SetBadge(0);
    }
    public void SaveData(){
        string _flattenedDataString = currentName + 
                       "|" + coin.ToString () + 
                       "|" + currentLevel.ToString () +
                       "|" + exp.ToString () +

                       "|" + totalGamesWon.ToString () +
                       "|" + totalElimCount.ToString () +
                       "|" + totalDaysPlayed.ToString () +
                       "|" + playTimeString +
                       "|" + allAccess.ToString () +
                       "|" + noIntAds.ToString () +
                       "|" + matchPlayed.ToString () +
                       "|" + rated.ToString () +
                       "|" + mapProgress.ToString () +
                       "|" + grandPrixCompletedCount.ToString () +
                       "|";

        PlayerPrefs.SetString ("player", _flattenedDataString);
    }
    private void iOSClearNotification(){
    }
    #endregion

    #region Setup Management
    //no ads
    public int GetIntAds(){
        return noIntAds;
    }
    public void SetIntAds(int _index){
        noIntAds = _index;
        SaveData ();
    }

    //username
    public string GetName(){
        return currentName;
    }
    public void SetName(){
        if (nameInputField.text == string.Empty) {
            currentName = string.Empty;
            UpdateNameUI ();

        } else {
            currentName = nameInputField.text.Replace ("|", string.Empty);
            UpdateNameUI ();
            SaveData ();

        }
    }

    //currnt level
    public int GetCurrentLevel(){
        return currentLevel;
    }

    //totalGamesWon
    public int GetTotalGamesWon(){
        return totalGamesWon;
    }
    public void IncreaseTotalGamesWon(){
        totalGamesWon += 1;
    }

    //matchPlayed
    public int GetMatchPlayed(){
        return matchPlayed;
    }
    public void IncreaseMatchPlayed(){
        matchPlayed += 1;
    }

    //totalElimCount
    public int GetTotalElimCount(){
        return totalElimCount;
    }
    public void IncreaseElimCount(){
        totalElimCount += 1;
        SaveData ();
    }

    //daysPlayed
    public int GetDaysPlayed(){
        return totalDaysPlayed;
    }
    public void CheckForDaysPlayed(){
        if (!string.IsNullOrEmpty (playTimeString)) {
            playTime = DateTime.Parse (playTimeString);
        } else {
            totalDaysPlayed += 1;
            playTimeString = DateTime.UtcNow.AddDays (1).ToString();
            playTime = DateTime.Parse (playTimeString);
        }

        if (DateTime.UtcNow >= playTime) {
            totalDaysPlayed += 1;
            playTimeString = DateTime.UtcNow.AddDays (1).ToString ();
            playTime = DateTime.Parse (playTimeString);
        }
        SaveData ();
    }
    public int GetNextPlayTime(){
        int _secondLeft = (int)(playTime - DateTime.UtcNow).TotalSeconds;
        Debug.Log ("Seconds Left: "+ _secondLeft);
        return _secondLeft;
    }

    //IAP
    public void SetAllAccess(int _index){
        allAccess = _index;
        SaveData ();
    }
    public int GetAllAccess(){
        return allAccess;
    }

    //MapSequence
    public int[] GetMapSequence(){
        return mapSequence;
    }
    public void IncreaseMapProgress(){
        mapProgress++;
        if (mapProgress < 0) {
            mapProgress = 0;
        }

        if(mapProgress > mapSequence.Length - 1){
            mapProgress = 0;
            grandPrixCompleted = true;
            IncreaseGrandPrixCompletedCount ();
        }

        if (!grandPrixCompleted && grandPrixCompletedCount <= 0) {
            AddNotification (true, "New Map Unlocked!", mapsAvailable [mapSequence [mapProgress]].name, mapsAvailable[mapSequence[mapProgress]].notiSprite);        
        }
    }
    public int GetMapProgress(){
        return mapProgress;
    }

    public void IncreaseGrandPrixCompletedCount(){
        grandPrixCompletedCount++;
    }
    public int GetGrandPrixCompletedCount(){
        return grandPrixCompletedCount;
    }

    public void RefreshUI(){
        coinAmountText.text = coin.ToString ();
        var _currentExp = exp - GetRankExpReq (currentLevel);
        var _nextExp = GetRankExpReq (nextLevel) - GetRankExpReq (currentLevel);
        expAmountText.text = string.Format ("{0}/{1}", _currentExp, _nextExp);
        mainMenuExpBar.fillAmount = _currentExp / _nextExp;
        if (nextLevel >= rankDb.Length-1 && exp >= GetRankExpReq(nextLevel)) {
            expAmountText.text = string.Format ("{0}", "MAX");
            mainMenuExpBar.fillAmount = 1;
        }
        rankNameText.text = GetRankName (currentLevel);
    }
    public void UpdateNameUI(){
        mainMenuName.text = currentName;
        mainMenuName.gameObject.SetActive (true);
        nameInputFieldEmptyIcon.gameObject.SetActive (false);
        if (mainMenuName.text != string.Empty) {
            mainMenuName.gameObject.SetActive (true);
            nameInputFieldEmptyIcon.gameObject.SetActive (false);
        } else {
            mainMenuName.gameObject.SetActive (false);
            nameInputFieldEmptyIcon.gameObject.SetActive (true);
        }

        if (string.Compare (currentName, "Player") == 0) {
            mainMenuName.color = playerNameColorDefault;
        } else {
            mainMenuName.color = playerNameColorChanged;
        }
    }
    #endregion

    #region EarnRewards

    //For Coin
    public void EarnCoin(int _amount){
        StartCoroutine (EarnCoinCorou (_amount));
    }
    IEnumerator EarnCoinCorou(int _amount){
        AudioManager.instance.PlayCoinEndSFX ();
        var increasing =(float)_amount;
        var rateOfIncrecing = increasing * Time.deltaTime * 5;
        var originalCoin = (float)coin;
        while (increasing > 0) {
            increasing -= rateOfIncrecing;
            originalCoin += rateOfIncrecing;
            if (increasing < 0) {
                originalCoin += increasing;
                break;
            }

            coinAmountText.text = ((int)originalCoin).ToString();
            yield return null;
        }
        coin += _amount;
        RefreshUI ();
        SaveData ();
    }
    public void UseCoin(int _amount){
        coin -= _amount;
        RefreshUI ();
        SaveData();
    }
    public int GetCurrentCoin(){
        return coin;
    }

    //For EXP
    public void EarnExp(float _amount){
        StartCoroutine (EarnEXPCorou((int)_amount));
    }
    IEnumerator EarnEXPCorou(int _amount){
        var increasing = (float)_amount;
        var rateOfIncrecing = increasing * Time.deltaTime * 5;
        var originalExp = exp - GetRankExpReq (currentLevel);
        float nextExp = GetRankExpReq(nextLevel) - GetRankExpReq(currentLevel);
        while (increasing > 0) {
            increasing -= rateOfIncrecing;
            originalExp += rateOfIncrecing;

            if (increasing < 0) {
                originalExp += increasing;
                break;
            }

            expAmountText.text = string.Format("{0:F0}/{1}" ,originalExp, nextExp);
            yield return null;
        }
        exp += _amount;
        CheckCurrentLevel();
        RefreshUI ();
        SaveData ();
    }
    public float GetCurrentExp(){
        return exp;
    }
    public float GetRankExpReq(int _level){
        var _expReq = 0f;
        for (int i = 0; i < rankDb.Length; i++) {
            if (_level == i) {
                _expReq = rankDb [i].expReq;
                break;
            }
        }
        return _expReq;
    }
    public string GetRankName(int _level){
        var _name = string.Empty;
        for (int i = 0; i < rankDb.Length; i++) {
            if (_level == i) {
                _name = rankDb [i].name;
                break;
            }
        }
        return _name;
    }
    #endregion

    #region Match Management
    //Timer Core
    public void OnAdGrowthButton(){
        if (!AdsManager.instance.IsRewardedVideoReady()) {
            ToggleNoAdsWarning (true);
            return;
        }
        
        ToggleGenericBlocker (true);

        if (growthAdWatched) {
            Debug.Log ("CANT GROW ANYMORE!");
            ToggleGenericBlocker (false);
            return;
        }
        
        adGrowthButton.gameObject.SetActive (false);

        StartCoroutine (ProcessAdGrowth ());
    }
    IEnumerator ProcessAdGrowth(){
        mainCharacterBumperCatRef = CatManager.instance.GetMainMenuCat ();
        AdsManager.instance.ShowRewardedVideo();
        AnalyticsManager.instance.AdWatchedFor (3);
        yield return new WaitForSeconds (0.5f);
        growthAdWatched = true;
        AudioManager.instance.PlayGrowSFX ();
        mainCharacterBumperCatRef.UpdateBumperCatSize ();
        ToggleGenericBlocker (false);
    }
    public void ToggleGenericBlocker(bool _state){
        genericBlockerPanel.SetActive (_state);
    }
    public bool GetGrowthAdWatched(){
        return growthAdWatched;
    }
    public float GetAdGrowthSize(){
        return adGrowthSize;
    }

    public void OnStartButton(){
        StartCoroutine (SetupMatch ());
    }

    public void OnQuitMatchButton(){
        quitMatchButton.interactable = false;
        StartCoroutine (CleanUpMatch ());
    }

    public bool GetIsMatchStarted(){
        return matchStarted;
    }
    public bool GetIsMatchEnded(){
        return matchEnded;
    }

    #region Match Aid
    public BumperCat GetRandomPooledBumperCat(){
        int _randCat = rnd.Next (CatManager.instance.GetPoolOfBumperCat ().Count);

        BumperCat _target = CatManager.instance.GetPoolOfBumperCat () [_randCat];
        for (int i = 0; i < CatManager.instance.GetPoolOfBumperCat ().Count; i++) {
            if (_target == CatManager.instance.GetPoolOfBumperCat () [i] && !CatManager.instance.GetPoolOfBumperCat () [i].gameObject.activeInHierarchy) {
                return CatManager.instance.GetPoolOfBumperCat () [i];
            }
        }
        BumperCat _newEnemy = Instantiate (_target, CatManager.instance.GetBumperCatPocket());
        _newEnemy.gameObject.SetActive (false);
        _newEnemy.agent.enabled = false;
        CatManager.instance.GetPoolOfBumperCat ().Add (_newEnemy);
        return _newEnemy;
    }
    public BumperCat GetRandomPooledBumperCatByRarity(int _rarity){
        List<BumperCat> _availablePool = new List<BumperCat> ();
        for (int i = 0; i < CatManager.instance.GetPoolOfBumperCat ().Count; i++) {
            if (CatManager.instance.GetPoolOfBumperCat () [i].rarity == _rarity) {
                _availablePool.Add (CatManager.instance.GetPoolOfBumperCat () [i]);
            }
        }

        int _randCat = rnd.Next (_availablePool.Count);
        BumperCat _target = _availablePool [_randCat];
        if (!_target.gameObject.activeInHierarchy) {
            return _target;
        }

        BumperCat _newEnemy = Instantiate (_target, CatManager.instance.GetBumperCatPocket());
        _newEnemy.gameObject.SetActive (false);
        _newEnemy.agent.enabled = false;
        CatManager.instance.GetPoolOfBumperCat ().Add (_newEnemy);
        return _newEnemy;
    }
    public Transform GetBulletPocket(){
        return bulletPocket;
    }

    public int GetRemainingInMatchBumperCatCount(){
        int _remainingInMatchCount = 0;
        for (int i = 0; i < inMatchBumperCat.Count; i++) {
            if (!inMatchBumperCat [i].isEliminated) {
                _remainingInMatchCount++;
            }
        }
        return _remainingInMatchCount;
    }
    public BumperCat GetTargetForEnemyBumperCat(BumperCat _currentBumperCat){
        BumperCat _target = null;
        List<BumperCat> _availableTarget = new List<BumperCat> ();
        
        for (int i = 0; i < inMatchBumperCat.Count; i++) {
            if (inMatchBumperCat [i].isMainCharacter) {
                if (!inMatchBumperCat[i].isEliminated) {
                    _availableTarget.Add (inMatchBumperCat[i]);
                }
            } else if (inMatchBumperCat [i].isEnemy
                && inMatchBumperCat [i].playerNumber != _currentBumperCat.playerNumber
                && !inMatchBumperCat[i].GetHasLandingFailed()
                && !inMatchBumperCat[i].isEliminated) {

                if (_currentBumperCat.playerNumber == inMatchBumperCat [i].playerNumber) {
                    Debug.LogError (_currentBumperCat.playerNumber);
                }
                
                _availableTarget.Add (inMatchBumperCat [i]);
            }
        }

        if (_availableTarget.Count > 0) {
            rnd = rnd ?? new System.Random ();
            int _randTarget = rnd.Next (_availableTarget.Count);

            _target = _availableTarget [_randTarget];
            if (string.Compare (_target.playerName, _currentBumperCat.playerName) == 0) {
                Debug.LogError (_target.playerNumber);
            }

        }
        return _target;
    }
    public void GivePointToBumperCatWithNumber(int _number, int _point){
        for (int i = 0; i < inMatchBumperCat.Count; i++) {
            if (_number == inMatchBumperCat [i].playerNumber) {
                inMatchBumperCat [i].point += _point;
                inMatchBumperCat[i].kill += 1;

                inMatchBumperCat [i].UpdateBumperCatSize ();
                inMatchBumperCat [i].UpdateBumperCatCollisionPower ();
                inMatchBumperCat [i].UpdateBumperCatMass ();
                inMatchBumperCat [i].UpdateBumperCatSpeed ();

                if (_number == 0) {
                    killCountText.text = string.Format ("{0}", inMatchBumperCat [i].kill);
                    IncreaseElimCount ();

                    CatManager.instance.UpdateDummyCatProgress (BumperCat.UNLOCKTYPE.ELIM);
                    if (DailyMissionManager.instance.CheckTodayMissionType (DailyMissionManager.MISSIONTYPE.KILLCOUNT)) {
                        DailyMissionManager.instance.UpdateTodayMission (1);
                    }

                    AudioManager.instance.PlayGrowSFX ();
                }

                break;
            }
        }
    }
    public BumperCat FindLastHitPlayerWithNumber(int _number){
        BumperCat _player = null;
        for (int i = 0; i < inMatchBumperCat.Count; i++) {
            if (_number == inMatchBumperCat [i].playerNumber) {
                _player = inMatchBumperCat [i];
            }
        }
        return _player;
    }
    public void UpdateKillFeed(string _data){
        killFeedText.gameObject.SetActive (false);
        killFeedText.text = _data;
        killFeedText.gameObject.SetActive (true);
    }

    public void RefreshAllActiveInMatchEnemyTarget(){
        for (int i = 0; i < inMatchBumperCat.Count; i++) {
            if (inMatchBumperCat [i].isEnemy) {
                if (!inMatchBumperCat [i].isEliminated 
                    && inMatchBumperCat [i].agent.enabled) {
                    inMatchBumperCat [i].target = GetTargetForEnemyBumperCat (inMatchBumperCat [i]);
                }
            } else if (inMatchBumperCat [i].isMainCharacter) {
                if (!inMatchBumperCat [i].isEliminated 
                    && GetRemainingInMatchBumperCatCount () == 2) {
                    for (int j = 0; j < inMatchBumperCat.Count; j++) {
                        if (inMatchBumperCat [j].isEnemy && !inMatchBumperCat [j].isEliminated
                            && inMatchBumperCat [j].agent.enabled && inMatchBumperCat[j].point == inMatchBumperCat[i].point) {
                            inMatchBumperCat [i].collisionPower += 1;
                        }
                    }
                }
            }
        }
    }
    public void GetRandomIdleTargetForEnemyBumperCat(BumperCat _currentBumperCat){
        rnd = rnd ?? new System.Random ();
        int _randTarget = rnd.Next (inMatchSpawnPoint.Count);
        Transform _target = inMatchSpawnPoint [_randTarget];
        _currentBumperCat.SetIdleTarget (_target);

    }
    #endregion
    #region Splash and Particles
    private void PoolFlyingReward(){
        flyingRewardPool = new List<FlyingRewards> ();
        for (int i = 0; i < maxEnemyCount; i++) {
            GameObject _instantiatedFlyingReward = Instantiate (flyingRewardPrefab, flyingRewardPocket, false);
            _instantiatedFlyingReward.SetActive (false);
            flyingRewardPool.Add (_instantiatedFlyingReward.GetComponent<FlyingRewards>());
        }
    }
    public GameObject GetPooledFlyingReward(){
        for (int i = 0; i < flyingRewardPool.Count; i++) {
            if (!flyingRewardPool [i].gameObject.activeInHierarchy) {
                return flyingRewardPool [i].gameObject;
            }
        }

        if (expandPool) {
            GameObject _instantiatedFlyingReward = Instantiate (flyingRewardPrefab, flyingRewardPocket);
            _instantiatedFlyingReward.SetActive (false);
            flyingRewardPool.Add (_instantiatedFlyingReward.GetComponent<FlyingRewards>());
            return _instantiatedFlyingReward;
        }
        return null;
    }

    private void SetAndPoolMapParticle(){
        //NOTE: Use to Destroy and Activet Splash
        splashGOPool.Clear ();
        splashGOPool = new List<GameObject> ();
        foreach (Transform _trans in particlePocket) {
            Destroy (_trans.gameObject);
        }
        splashPrefab = mapsAvailable [chosenMapIndex].deathParticle;
        if (splashPrefab == null) {
            return;
        }
        for (int i = 0; i < maxEnemyCount; i++) {
            GameObject _splashPrefab = Instantiate (splashPrefab, particlePocket);
            _splashPrefab.SetActive (false);
            splashGOPool.Add (_splashPrefab);
        }
    }
    public GameObject GetPooledSplash(){
        if (splashPrefab == null) {
            return null;
        }
        for (int i = 0; i < splashGOPool.Count; i++) {
            if (!splashGOPool [i].activeInHierarchy) {
                return splashGOPool [i];
            }
        }

        if (expandPool) {
            GameObject _instantiatedSplash = Instantiate (splashPrefab, particlePocket);
            _instantiatedSplash.SetActive (false);
            splashGOPool.Add (_instantiatedSplash);
            return _instantiatedSplash;
        }
        return null;
    }
    public void SpawnSplashAtPos(Vector3 _pos){
        GameObject _splashParticleGO = GetPooledSplash ();
        if (_splashParticleGO == null) {
            return;
        }
        _splashParticleGO.transform.position = _pos;
        _splashParticleGO.SetActive (true);
    }
    #endregion

    #region End Match Management
    public void EndMatch(bool _win){
        
        if (matchEnded) {
            return;
        }
        matchEnded = true;
        StartCoroutine(_win || rematchAdWatched ? ShowResultUI(_win) : AttemptToSaveCatWithAds());

    }

    IEnumerator AttemptToSaveCatWithAds(){
        yield return new WaitForSeconds (1f);
        saveCatCountdown = maxSaveCatCountdown;

        saveCatTimerProgressBar.fillAmount = 1.0f;
        saveCatWatchAdPanel.SetActive (true);
        yield return new WaitForSeconds (.5f);
        onCountdown = true;

        while (onCountdown) {
            saveCatTimerProgressBar.fillAmount = saveCatCountdown / maxSaveCatCountdown;
            if(GetRemainingInMatchBumperCatCount() <= 1){
                onCountdown = false;
                break;
            }
            yield return null;
        }

        if (!rematchAdWatched && !resultShown) {
            StartCoroutine(CloseSaveCatWatchAdPanelCorou());
            StartCoroutine (ShowResultUI (false));
        }
    }
    public void ConfirmToSaveCatWithAds(){
        AdsManager.instance.ShowRewardedVideo();
        AnalyticsManager.instance.AdWatchedFor (1);
        rematchAdWatched = true;
        onCountdown = false;
        saveCatCountdown = 0;
        StartCoroutine (CloseSaveCatWatchAdPanelCorou());
        StartCoroutine (ResetupMatch ());
    }
    public void RejectToSaveCatWithAds(){        
        onCountdown = false;
        saveCatCountdown = 0;
        StartCoroutine (CloseSaveCatWatchAdPanelCorou());
    }
    IEnumerator CloseSaveCatWatchAdPanelCorou(){
        saveCatWatchAdPanelAnim.Play (saveCatAnimName [1]);
        yield return new WaitForSeconds (0.5f);
        saveCatWatchAdPanel.SetActive (false);
    }
    private void ManageSaveCatCountdown(){
        if (!onCountdown) {
            return;
        }

        saveCatCountdown -= Time.deltaTime;
        if (saveCatCountdown <= 0) {
            onCountdown = false;
        }
    }
    IEnumerator ResetupMatch(){
        matchEnded = false;
        ToggleAllInMatchBumperCat (false);
        inMatchSpawnPoint.Clear ();
        inMatchSpawnPoint = mapsAvailable [chosenMapIndex].availableSpawnPos.ToList ();
        inMatchSpawnPoint = ShuffleList (inMatchSpawnPoint);
        mainCharacterBumperCatRef.SetBumpersState (true);
        mainCharacterBumperCatRef.rigidbodyRef.velocity = Vector3.zero;
        mainCharacterBumperCatRef.rigidbodyRef.angularVelocity = Vector3.zero;

        yield return new WaitForSeconds (0.5f);
        mainCharacterCam.gameObject.SetActive (false);
        mainCharacterBumperCatRef.gameObject.transform.position = inMatchSpawnPoint [0].position;
        mainCharacterBumperCatRef.gameObject.transform.LookAt (mapMidPoint);
        mainCharacterBumperCatRef.SetEulerAngleY (mainCharacterBumperCatRef.gameObject.transform.localEulerAngles.y);

        mainCharacterBumperCatRef.isEliminated = false;
        mainCharacterBumperCatRef.SetLandingFailed(false);
        mainCharacterBumperCatRef.rigidbodyRef.useGravity = true;
        mainCharacterBumperCatRef.ToggleConstraints (true);
        mainCharacterBumperCatRef.gameObject.SetActive (true);
        inMatchSpawnPoint.RemoveAt (0);
        camFollowScriptRef.enabled = true;

        yield return new WaitForSeconds (0.1f);

        mainCharacterCam.gameObject.SetActive (true);
        int _currentIndexOfSpawnPoint = 0;
        for (int i = 0; i < inMatchBumperCat.Count; i++) {
            if (inMatchBumperCat [i].isEnemy) {
                if (!inMatchBumperCat [i].isEliminated) {
                    inMatchBumperCat [i].agent.enabled = true;
                    inMatchBumperCat [i].SetLandingFailed(false);
                    inMatchBumperCat [i].rigidbodyRef.velocity = Vector3.zero;
                    inMatchBumperCat [i].rigidbodyRef.angularVelocity = Vector3.zero;
                    inMatchBumperCat [i].rigidbodyRef.useGravity = true;
                    inMatchBumperCat [i].gameObject.SetActive (true);
                    inMatchBumperCat [i].gameObject.transform.position = inMatchSpawnPoint [_currentIndexOfSpawnPoint].position;
                    inMatchBumperCat [i].bumperCatAnim.Play (inMatchBumperCat [i].bumperCatAnimName [1]);
                    inMatchBumperCat [i].target = GetTargetForEnemyBumperCat (inMatchBumperCat [i]);
                    _currentIndexOfSpawnPoint += 1;
                }
            }
        }
    }
    IEnumerator ShowResultUI(bool _win){
        SetLastGameWon (_win);
        IronSource.Agent.loadInterstitial ();
        particleCam.gameObject.SetActive (true);
        EndMatchArrangeScoreboard ();
        resultShown = true;
        finalEXPReward = matchRewardRank [resultRank].expAmount;
        finalCoinReward = matchRewardRank [resultRank].coinAmount;
        rankingImage.sprite = resultRankingSprite [resultRank];
        rankingText.text = string.Format ("{0}{1}", (resultRank + 1), resultRankingNameString [resultRank]);
        totalKillText.text = mainCharacterBumperCatRef.kill.ToString ();
        expGetText.text = string.Format ("+{0}", finalEXPReward);
        coinGetText.text = string.Format ("+{0}", finalCoinReward);


        winHeader.SetActive (false);
        victoryBG.SetActive (false);
        victoryFX.SetActive (false);
        loseHeader.gameObject.SetActive (false);
        resultPanel.SetActive (true);

        if (_win) {
            winHeader.SetActive (true);
            victoryBG.SetActive (true);
            victoryFX.SetActive (true);
            AudioManager.instance.ChangeBgmWithFade (AudioManager.instance.noBGM, 1f);
            AudioManager.instance.PlayWinStinger ();
            IncreaseTotalGamesWon ();
            if (resultRank == 0) {
                yield return new WaitForSeconds (1);
                IncreaseMapProgress ();
                UpdateMainMenuBG ();
            }

            CatManager.instance.UpdateDummyCatProgress (BumperCat.UNLOCKTYPE.WIN);
            if (DailyMissionManager.instance.CheckTodayMissionType (DailyMissionManager.MISSIONTYPE.MATCHWIN)) {
                DailyMissionManager.instance.UpdateTodayMission (1);
            } else if (DailyMissionManager.instance.CheckTodayMissionType (DailyMissionManager.MISSIONTYPE.WINROW)) {
                DailyMissionManager.instance.UpdateTodayMission (1);
            }
            yield return new WaitForSeconds (2);

        } else {
            BumperCat _lastHitBy = FindLastHitPlayerWithNumber (mainCharacterBumperCatRef.GetLastHitByPlayerId ());
            if (killCountObj != null) {

                if (_lastHitBy != null) {
                    loseHeader.text = string.Format ("<color=red>{0}{1}</color>\n<color=blue>{2}</color>", "Bumped off by", "", _lastHitBy.playerName);
                } else {
                    loseHeader.text = "<color=red>Oopsy</color>";
                }
                
                AudioManager.instance.ChangeBgmWithFade (AudioManager.instance.noBGM, 1f);
                yield return new WaitForSeconds (1);
                
                loseHeader.gameObject.SetActive (true);
                AudioManager.instance.PlayLoseStinger ();
            }

            if (DailyMissionManager.instance.CheckTodayMissionType (DailyMissionManager.MISSIONTYPE.WINROW) && !DailyMissionManager.instance.GetIsTodayMissionCompleted()) {
                DailyMissionManager.instance.ResetTodayMissionProgress ();
            }
        }
        IncreaseMatchPlayed ();

        CatManager.instance.UpdateDummyCatProgress (BumperCat.UNLOCKTYPE.PLAY);
        if (DailyMissionManager.instance.CheckTodayMissionType (DailyMissionManager.MISSIONTYPE.KILLPERMATCH) && !DailyMissionManager.instance.GetIsTodayMissionCompleted()) {
            int _currentProgress = DailyMissionManager.instance.GetTodayMission ().currentProgress;
            int _maxProgress = DailyMissionManager.instance.GetTodayMission ().maxProgress;
            if (mainCharacterBumperCatRef.kill >= _maxProgress) {
                DailyMissionManager.instance.UpdateTodayMission (_maxProgress);
            } else if (mainCharacterBumperCatRef.kill > _currentProgress) {
                DailyMissionManager.instance.UpdateTodayMission (mainCharacterBumperCatRef.kill - _currentProgress);
                if (mainCharacterBumperCatRef.kill - _currentProgress >= _maxProgress) {
                    DailyMissionManager.instance.UpdateTodayMission (-_currentProgress);
                    DailyMissionManager.instance.UpdateTodayMission (_maxProgress);
                }
            }
        } else if (DailyMissionManager.instance.CheckTodayMissionType (DailyMissionManager.MISSIONTYPE.CATUSED) && DailyMissionManager.instance.UpdateCatUsed (mainCharacterBumperCatRef.id)) {
            DailyMissionManager.instance.UpdateTodayMission (1);
        }

        resultPanelBlackBG.SetActive (true);
        yield return new WaitForSeconds (.25f);
        StartCoroutine(ShowStandbyNotification ());
        rankingBG.SetActive (true);
        if(_win) AudioManager.instance.PlayUIPopSFX ();
        yield return new WaitForSeconds (.25f);
        totalKilledBG.SetActive (true);
        if(_win) AudioManager.instance.PlayUIPopSFX ();
        yield return new WaitForSeconds (.25f);
        expGetBG.gameObject.SetActive (true);
        coinGetBG.SetActive (true);
        if(_win) AudioManager.instance.PlayUIPopSFX ();
        if (doubleRewardAdWatched) {
            doubleRewardContainer.SetActive (false);
        } else {
            doubleRewardContainer.SetActive (true);
            if(_win) AudioManager.instance.PlayUIPopSFX ();
        }
        quitMatchButton.interactable = true;
        quitMatchButton.gameObject.SetActive (true);
        yield return new WaitForSeconds (.25f);
        resultEndContainer.SetActive (true);
        if(_win) AudioManager.instance.PlayUIPopSFX ();

        if (DailyMissionManager.instance.CheckTodayMissionType (DailyMissionManager.MISSIONTYPE.MATCHCOUNT)) {
            DailyMissionManager.instance.UpdateTodayMission (1);
        }
        yield break;
    }
    public void WatchAdDoubleReward(){
        StartCoroutine (DoubleRewardCorou ());
    }
    IEnumerator DoubleRewardCorou(){
        if(AdsManager.instance.IsRewardedVideoReady()){
            doubleRewardContainer.SetActive (false);
            AdsManager.instance.ShowRewardedVideo();
            AnalyticsManager.instance.AdWatchedFor (2);
            doubleRewardAdWatched = true;

            yield return new WaitForSeconds (.5f);
            AudioManager.instance.PlayDoubleRewardSFX();

            expGetTextAnim.Play (expAndCoinTextAnimName [1]);
            coinGetTextAnim.Play (expAndCoinTextAnimName [1]);
            yield return new WaitForSeconds (expAndCoinAnimClip [1].length * 0.5f);
            finalEXPReward = finalEXPReward + finalEXPReward;
            finalCoinReward = finalCoinReward + finalCoinReward;
            expGetText.text = string.Format ("+{0}", finalEXPReward);
            coinGetText.text = string.Format ("+{0}", finalCoinReward);
        }else{
            ToggleNoAdsWarning (true);
        }
        
        
    }
    public Sprite GetRankSprite(int _level){
        return rankDb [_level].rankSprite;
    }
    #endregion
    #region Misc
    public Camera GetGameCamera(){
        return mainCharacterCam;
    }
    public int GetAvailableMapCount(){
        return mapsAvailable.Count;
    }
    #endregion

    #region UI Extended Functions
    public void OnNameInputFieldChange(){
        mainMenuName.gameObject.SetActive (false);
        if (nameInputField.text == string.Empty) {
            nameInputFieldEmptyIcon.gameObject.SetActive (true);
        } else {
            nameInputFieldEmptyIcon.gameObject.SetActive (false);
        }
    }
    public void OnConfirmNameChange(string _name){
        currentName = _name.Replace ("|", string.Empty);
        SaveData ();
    }

    public void ChangeCoinButtonSprite(Sprite _sprite = null){
        getCoinButtonImage.sprite = _sprite;
        if (_sprite == null) {
            getCoinButtonImage.sprite = coinButtonSprite;
        }
    }

    public void ToggleCoinButtonAnim(bool _state){
        coinButtonAnimState = _state;
    }
    #endregion
    #endregion

    #region Match Core Function
    IEnumerator SetupMatch(){
        AudioManager.instance.ChangeBgmWithFade (AudioManager.instance.noBGM, 1f);
        SetCurrentScene("MATCH");
        matchStarted = false;
        matchEnded = false;
        rematchAdWatched = false;
        resultShown = false;
        doubleRewardAdWatched = false;


        getCoinButton.gameObject.SetActive (false);
        transitionPanel.SetActive (true);
        mainCharacterCam.gameObject.SetActive (true);
        yield return new WaitForSeconds (.5f);
        mainMenuCanvas.enabled = false;
        matchCanvas.enabled = true;

        onCountdown = false;
        saveCatCountdown = 0f;
        saveCatWatchAdPanel.SetActive (false);
        resultPanel.SetActive (false);
        resultPanelBlackBG.SetActive (false);

        rankingBG.SetActive (false);
        totalKilledBG.SetActive (false);
        expGetBG.gameObject.SetActive (false);
        coinGetBG.SetActive (false);
        doubleRewardContainer.SetActive (false);
        resultEndContainer.SetActive (false);
        resultNoAdsIAPButton.gameObject.SetActive (false);
        quitMatchButton.gameObject.SetActive (false);
        killCountText.text = "0";
        killCountObj.SetActive (true);
        killFeedText.gameObject.SetActive (false);

        // Select Map
        if (Cheat.instance != null && Cheat.instance.GetMapIndex () >= 0) {
            chosenMapIndex = Cheat.instance.GetMapIndex ();
        } else if (Cheat.instance != null && Cheat.instance.GetMapProgress () > 0) {
            mapProgress = Cheat.instance.GetMapProgress ();
            chosenMapIndex = mapSequence [mapProgress];
            Cheat.instance.ResetMapProgress ();
        } else {
            chosenMapIndex = mapSequence [mapProgress];
        }

        SetAndPoolMapParticle ();
        ActiveChosenMap (chosenMapIndex);

        yield return new WaitForSeconds (.25f);
        matchSurface.BuildNavMesh ();

        // Select Cat
        inMatchColor.Clear ();
        inMatchColor = catColor.ToList ();
        inMatchColor = ShuffleList (inMatchColor);

        inMatchFlagSprite.Clear ();
        inMatchFlagSprite = new List<Sprite> ();
        americaCount = 0;
        for (int i = 0; i < maxEnemyCount + 1; i++) {
            if (americaCount < 4) {
                inMatchFlagSprite.Add (enemyFlag [0]);
                americaCount += 1;
                continue;
            }
            inMatchFlagSprite.Add (enemyFlag[UnityEngine.Random.Range(0, enemyFlag.Count)]);
        }
    
        
        yield return new WaitForSeconds (.5f);
        CatManager.instance.ResetAllPooledEnemyStats ();
        mainCharacterBumperCatRef = CatManager.instance.GetMainMenuCat ();

        camFollowScriptRef.SetTarget (mainCharacterBumperCatRef);
        camFollowScriptRef.LerpMainCatCameraPos ();

        controlRef.SetBumperCat(mainCharacterBumperCatRef);
        controlRef.gameObject.SetActive (true);
        mainCharacterBumperCatRef.FactoryReset ();
        if (growthAdWatched) {
            mainCharacterBumperCatRef.UpdateBumperCatSize ();
            mainCharacterBumperCatRef.UpdateBumperCatCollisionPower ();
            mainCharacterBumperCatRef.UpdateBumperCatMass ();
            mainCharacterBumperCatRef.UpdateBumperCatSpeed ();
        }
        mainCharacterBumperCatRef.playerNumber = 0;
        mainCharacterBumperCatRef.floatingText.color = 
        mainCharacterBumperCatRef.currentColor = mainCharacterBumperCatRef.mainCharacterRing.color = inMatchColor[0];
        mainCharacterBumperCatRef.mainCharacterRing.gameObject.SetActive (true);
        mainCharacterBumperCatRef.gameObject.transform.position = inMatchSpawnPoint [0].position;
        mainCharacterBumperCatRef.gameObject.transform.LookAt (mapMidPoint);
        mainCharacterBumperCatRef.SetEulerAngleY (mainCharacterBumperCatRef.gameObject.transform.localEulerAngles.y);

        mainCharacterBumperCatRef.SetBumpersState (true);
        mainCharacterBumperCatRef.gameObject.SetActive (true);
        inMatchSpawnPoint.RemoveAt (0);
        camFollowScriptRef.enabled = true;
        rnd = new System.Random ();
        inMatchBumperCat.Clear ();
        inMatchBumperCat.Add (mainCharacterBumperCatRef);
        CatManager.instance.TogglePooledBumperCat (false);
        SpawnEnemyOnPoint ();
        yield return new WaitForSeconds (.75f);
        camFollowScriptRef.IntroLerpStandby ();
        transitionAnim.Play (transitionAnimName [1]);
        yield return new WaitForSeconds (.25f);
        if (matchPlayed == 0) {
            ToggleNewbiePanel (true);
            while (!newbieKnows) {
                yield return null;
            }
        }
        
        camFollowScriptRef.IntroLerp ();
        AudioManager.instance.PlayCamIntroStinger ();
        countdownPanel.SetActive (true);
        tutorialPanel.SetActive (true);
        tutorialAnim.Play (tutorialAnimName [0]);
        yield return new WaitForSeconds (3f);
        AudioManager.instance.ChangeBgmWithFade (AudioManager.instance.mapBGM [chosenMapIndex], 0.75f);
        yield return new WaitForSeconds (.8f);
        transitionPanel.SetActive (false);
        tutorialAnim.Play (tutorialAnimName [1]);
        matchStarted = true;

        ToggleAllInMatchBumperCat (true);
        StartCoroutine (MatchInProgressCountdown ());
        yield return new WaitForSeconds (.35f);
        countdownPanel.SetActive (false);
        tutorialPanel.SetActive (false);
        yield break;
    }
    IEnumerator CleanUpMatch(){
        if (!firstGameSinceLaunched && GetIntAds () <= 0 && GetMatchPlayed () > intAdStartAfterMatch && !doubleRewardAdWatched &&
            GetMatchPlayed() % 2 == 0) {
            yield return new WaitForSeconds (.5f);
            if (AdsManager.instance.IsInterstitalReady ()) {
                AdsManager.instance.ShowInterstitialAd ();
                AnalyticsManager.instance.AdWatchedFor (0);
            }
        }
        firstGameSinceLaunched = false;
        AudioManager.instance.ChangeBgmWithFade (AudioManager.instance.gameBGM, 1f);
        particleCam.gameObject.SetActive (false);
        victoryBG.SetActive (false);
        victoryFX.SetActive (false);
        interstitialAdPanel.SetActive (false);
        matchStarted = false;
        matchEnded = true;
        rematchAdWatched = false;
        doubleRewardAdWatched = false;
        growthAdWatched = false;
        ToggleAllInMatchBumperCat (false);
        mainCharacterCam.gameObject.SetActive (false);
        if (GetMatchPlayed () > 0) {
            adGrowthButton.gameObject.SetActive (true);
        }
        yield return new WaitForSeconds (.1f);
        mainMenuCanvas.enabled = true;
        matchCanvas.enabled = false;
        getCoinButton.gameObject.SetActive (true);
        getCoinButton.interactable = true;
        ChangeCoinButtonSprite ();
        camFollowScriptRef.enabled = false;
        controlRef.gameObject.SetActive (false);
        mainCharacterBumperCatRef.SetEulerAngleY (mainCharacterSpawnPoint.localEulerAngles.y);
        mainCharacterCam.transform.position = mainCharacterCamDefaultPos;
        mainCharacterBumperCatRef.gameObject.transform.position = mainCharacterSpawnPoint.position;
        mainCharacterBumperCatRef.gameObject.transform.rotation = mainCharacterSpawnPoint.rotation;
        mainCharacterBumperCatRef.FactoryReset ();
        yield return new WaitForSeconds (.1f);
        mainCharacterBumperCatRef.gameObject.SetActive (true);
        
        ToggleGenericBlocker (true);
        yield return new WaitForSeconds (.4f);

        if (resultRank < 2) {
            UnityEngine.Random.Range (2, 6);
        }
        
        SpawnRewardUi (0, 3, () => { }, () => { });
        SpawnRewardUi (1, 3, () => { }, GiveOutReward);
        if (grandPrixCompleted) {
            GiveOutGrandPrixReward ();
        }
        AdsManager.instance.FinishShowInterstitialAd ();
        SetCurrentScene ("MAINMENU");
        yield break;
    }
    #endregion

    #region Modular

    IEnumerator MatchInProgressCountdown(){
        while(matchStarted){
            if (GetRemainingInMatchBumperCatCount () <= 1) {
                EndMatch(true);
            }
            yield return new WaitForSeconds (1);
        }
        yield break;
    }

    private void AssignDeathNumberToAliveCat(){
        for (int i = 0; i < inMatchBumperCat.Count; i++) {
            if (!inMatchBumperCat [i].isEliminated) {
                inMatchBumperCat [i].deathOrder = maxEnemyCount;
            }
        }
    }
    private void EndMatchArrangeScoreboard(){
        AssignDeathNumberToAliveCat ();

        //* Showing and Acheiving Victory
        arrangedResultBumperCat.Clear();
        arrangedResultBumperCat = inMatchBumperCat.OrderByDescending(_cat => _cat.deathOrder).ToList();
        for (int i = 0; i < arrangedResultBumperCat.Count; i++) {
            if (arrangedResultBumperCat [i] == mainCharacterBumperCatRef) {
                if (arrangedResultBumperCat [i].isMainCharacter) {
                    resultRank = i;
                    break;
                }
            }
        }
    }

    public void SpawnRewardUi(int _rewardType, int _amount, System.Action _ReachedTarget, System.Action _AllReachedTarget = null) {

        switch(_rewardType) {
            case 0:
                AudioManager.instance.PlayCoinSpawnSFX();
                break;
            case 1:
                break;
            default:
                break;
        }


        for (int i = 0; i < _amount; i++) {
            FlyingRewards _indicator = GetPooledFlyingReward().GetComponent<FlyingRewards>();
            var _randX = UnityEngine.Random.Range(-1f, 1f);
            var _randY = UnityEngine.Random.Range(-1f, 1f);
            Vector2 _from = Vector2.zero;
            switch(_rewardType) {
                case 0:
                    _from = SwitchToRectTransform(coinBGRT, coinDestination);
                    _indicator.Initialize(_from, new Vector2(_randX, _randY), 0.75f, rewardTypeSprite[0], _ReachedTarget, 0);
                    break;
                case 1:
                    _from = SwitchToRectTransform(expBGRT, expDestination);
                    _indicator.Initialize(_from, new Vector2(_randX, _randY), 0.75f, rewardTypeSprite[1], _ReachedTarget, 1);
                    break;
                default:
                    break;
            }
        }

        if (_AllReachedTarget != null) {
            StartCoroutine(DelayedAction(0.75f, _AllReachedTarget));
        }
    }

    IEnumerator DelayedAction(float _delay, System.Action _Action) {
        yield return new WaitForSeconds(_delay);
        _Action();
    }

    public Vector2 SwitchToRectTransform(RectTransform from, RectTransform to) {
        Vector2 localPointFrom = new Vector2(from.rect.width * from.pivot.x + from.rect.xMin, from.rect.height * from.pivot.y + from.rect.yMin);
        Vector2 screenP = RectTransformUtility.WorldToScreenPoint(null, from.position);
        screenP += localPointFrom;

        Vector2 localPointTo;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(to, screenP, null, out localPointTo);

        Vector2 _pivot = new Vector2(to.rect.width * to.pivot.x + to.rect.xMin, to.rect.height * to.pivot.y + to.rect.yMin);
        Vector2 _targetPos = to.anchoredPosition + localPointTo - _pivot;
        return (_targetPos);
    }

    private void GiveOutReward(){
        EarnCoin (finalCoinReward);
        EarnExp (finalEXPReward);
        finalEXPReward = 0;
        finalCoinReward = 0;
        CheckForDaysPlayed ();
        RefreshUI ();
        SaveData ();
    }

    private void CheckCurrentLevel(){
        var _tempLevel = currentLevel;
        for (int i = 0; i < rankDb.Length; i++) {
            if (exp < rankDb [i].expReq) {
                if (i == 0) {
                    currentLevel = i;
                    break;
                }
                currentLevel = i-1;
                break;
            }
            currentLevel = i;
        }

        if (currentLevel > _tempLevel) {
            StartCoroutine (LevelUpSequence ());
        } else {
            ToggleGenericBlocker (false);
            if (gameLoaded && CanShowRateApp ()) {
                ToggleRateUsUi (true);
            }
        }
        mainMenuRankIcon.sprite = rankDb [currentLevel].rankSprite;
        nextLevel = currentLevel + 1;
        if (nextLevel >= rankDb.Length-1) {
            nextLevel = rankDb.Length - 1;
        }

    }
    IEnumerator LevelUpSequence(){
        levelUpSequenceCurrentLevelImage.sprite = rankDb [currentLevel].rankSprite;
        levelUpSequenceCurrentLevelName.text = rankDb [currentLevel].name;
        yield return new WaitForSeconds(.5f);
        ToggleGenericBlocker (false);
        ShowLevelUpSequenceUI ();
    }
    public void ShowLevelUpSequenceUI(){
        AudioManager.instance.ChangeBgmWithFade (AudioManager.instance.noBGM, 1f);
        AudioManager.instance.PlayRankUpSFX ();
        levelUpSequenceUIPanel.SetActive (true);
        SetCurrentScene ("LEVEL");
        CatManager.instance.UpdateDummyCatProgress (BumperCat.UNLOCKTYPE.RANK);
    }
    public void CloseLevelUpSequenceUI(){
        AudioManager.instance.ChangeBgmWithFade (AudioManager.instance.gameBGM, 0.5f);
        levelUpSequenceUIPanel.SetActive (false);
        SetCurrentScene ("MAINMENU");
        if (rated == 0) {
            //* This part will check on the total play count to determine when the app rate thingy appear
            ToggleRateUsUi (CanShowRateApp ());
        }
    }
    public void AddNotification(bool unlockCat, string entryDesc, string entryProg , Sprite _entrySprite = null){

        GameObject _notiObj = GetPooledNotificationObject ();
        if (_notiObj != null) {
            NotificationObject _notiScript = _notiObj.GetComponent<NotificationObject> ();
            _notiScript.notiText.text = string.Format ("{0}\n<color=green>{1}</color>", entryDesc, entryProg);
            if(_entrySprite != null){
                _notiScript.notiImage.sprite = _entrySprite;
            }
            if (unlockCat) {
                _notiObj.SetActive (true);
                AudioManager.instance.PlayNotiSFX ();
            } else {
                standByNotification.Add (_notiScript);
            }            
        }
        SaveData ();
    }
    private void NotificationObjectPooling(){
        notificationObjPool = new List<NotificationObject> ();
        for (int i = 0; i < 1; i++) {
            GameObject _instantiatedNotification = Instantiate (notificationPrefab, notificationPocket, false);
            _instantiatedNotification.SetActive (false);
            notificationObjPool.Add (_instantiatedNotification.GetComponent<NotificationObject>());
        }
    }
    private GameObject GetPooledNotificationObject(){
        for (int i = 0; i < notificationObjPool.Count; i++) {
            if (!notificationObjPool [i].gameObject.activeInHierarchy && !standByNotification.Contains (notificationObjPool [i])) {
                return notificationObjPool [i].gameObject;
            }
        }

        if (expandPool) {
            GameObject _instantiatedNotification = Instantiate (notificationPrefab, notificationPocket);
            _instantiatedNotification.SetActive (false);
            notificationObjPool.Add (_instantiatedNotification.GetComponent<NotificationObject>());
            return _instantiatedNotification;
        }
        return null;
    }
    public IEnumerator ShowStandbyNotification(){
        while (standByNotification.Count > 0) {
            standByNotification [0].gameObject.SetActive (true);
            AudioManager.instance.PlayNotiSFX ();
            yield return new WaitForSeconds (2.5f);
            standByNotification.RemoveAt (0);
        }
    }
    public void ToggleRateUsUi(bool _state){
        if (_state) {
            AudioManager.instance.PlayRateSFX ();
            rateUsPanel.SetActive (true);
            SetCurrentScene ("RATE");
        } else {
            StartCoroutine (CloseRateUsCorou ());
        }
    }
    IEnumerator CloseRateUsCorou(){
        rateAnim.Play (rateAnimName [1]);
        yield return new WaitForSeconds (.25f);
        rateUsPanel.SetActive (false);
        SetCurrentScene ("MAINMENU");
    }
    public void ConfirmRate(){
        Application.OpenURL (androidRateUrl);
        rated = 1;
        SaveData ();
        ToggleRateUsUi (false);
    }
    public bool CanShowRateApp(bool _override = false){
        bool _canShow = false;
        if (rated > 0) {
            return false;
        }
        if (_override) {
            return _override;
        }
        if (GetMatchPlayed () >= matchPlayedToShowRateApp [matchPlayedToShowRateApp.Length-1]) {
            rated = 1;
        }
        for (int i = 0; i < matchPlayedToShowRateApp.Length; i++) {
            if (GetMatchPlayed () == matchPlayedToShowRateApp [i]) {
                _canShow = true;
                break;
            }
        }
        return _canShow;
    }
    public void ToggleNewbiePanel(bool _state){
        if (_state) {
            newbiePanel.SetActive (true);
        } else {
            StartCoroutine (CloseNewbiePanelCorou ());
        }
    }
    IEnumerator CloseNewbiePanelCorou(){
        newbieAnim.Play (newbieAnimName [1]);
        yield return new WaitForSeconds (0.5f);
        newbieKnows = true;
        newbiePanel.SetActive (false);
    }
    public void ToggleNoAdsWarning(bool _state){
        noAdsWarningPanel.SetActive (_state);
    }

    public void SetCurrentScene(string _sceneName){
        currentScene = _sceneName;
    }
    public void ToggleQuitGameUI(bool _state){
        if (_state) {
            switch (currentScene) {
                case "MAINMENU":
                    quitGamePanel.SetActive(_state);
                    break;
                case "SETTINGS":
                    AudioManager.instance.ToggleAudioUI (false);
                    break;
                case "SKINSHOP":
                    ShopManager.instance.OnCloseShopMenuButton();
                    break;
                case "COINSHOP":
                    ShopManager.instance.CloseSelectedShopMenu (1);
                    break;
                case "RATE":
                    ToggleRateUsUi (false);
                    break;
                case "LEVEL":
                    CloseLevelUpSequenceUI ();
                    break;
                default:
                    break;
            }

        } else {
            StartCoroutine (CloseQuitGameUICorou ());
        }
    }
    public void ConfirmQuitGame(){
        Manager.Instance.Initialize (true, 0, false);
        Manager.Instance.SetBadge (0);
        Manager.Instance.HideAllNotifications ();
        ToggleQuitGameUI (false);
#if UNITY_ANDROID
        new AndroidJavaClass ("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject> ("currentActivity").Call<bool> ("moveTaskToBack", true);
#endif
    }
    IEnumerator CloseQuitGameUICorou(){
        quitAnim.Play (quitAnimName [1]);
        yield return new WaitForSeconds (0.5f);
        quitGamePanel.SetActive (false);
    }
    public void SetLastGameWon(bool _state){
        lastGameWon = _state;
    }
    public bool GetLastGameWon(){
        return lastGameWon;
    }

    public void GiveOutGrandPrixReward(){
        grandPrixCompleted = false;
        SpawnRewardUi (0, 3, () => { }, ()=>{ EarnCoin(grandPrixReward); });
    }
    public void UpdateMainMenuBG(){
        for (int i = 0; i < mapsAvailable.Count; i++) {
            mapsAvailable [i].platform.SetActive (false);
        }
        var _currentMap = mapsAvailable [mapSequence [mapProgress]];
            _currentMap.platform.SetActive (true);
            skyRenderer.sprite = _currentMap.skySprite;
            bgRenderer.sprite = _currentMap.bgSprite;
            cloudMR.material = _currentMap.cloudMat;
            waveMR.material = _currentMap.waveMat;
    }
    #endregion

    #region Utility Function

    private List<E> ShuffleList<E>(List<E> inputList){
        List<E> _randomList = new List<E>();
        System.Random random = new System.Random();

        while (inputList.Count > 0){
            int randomIndex = random.Next(0, inputList.Count); //Choose a random object in the list
            _randomList.Add(inputList[randomIndex]); //add it to the new, random list
            inputList.RemoveAt(randomIndex); //remove to avoid duplicates
        }
        return _randomList; //return the new random list
    }
    private void ActiveChosenMap(int _index){
        for (int i = 0; i < mapsAvailable.Count; i++) {
            if (i != _index) {
                mapsAvailable [i].mapModel.SetActive (false);
            } else {
                mapsAvailable [i].mapModel.SetActive (true);
                inMatchSpawnPoint.Clear ();
                inMatchSpawnPoint = mapsAvailable [i].availableSpawnPos.ToList ();
                inMatchSpawnPoint = ShuffleList (inMatchSpawnPoint);
            }
        }
    }

    private void SpawnEnemyOnPoint(){
        inMatchName.Clear ();
        inMatchName = new List<string> (enemyNames);
        inMatchName = ShuffleList (inMatchName);

        List<Transform> _spawnPoints = new List<Transform> (inMatchSpawnPoint);

        int _currentPlayer = 0;

        int _specialAmount = rankDb [currentLevel].specialAmount;
        bool _hasSpecialCat = false;
        if (_specialAmount > 0) {
            _hasSpecialCat = true;
        }

        for (int i = 0; i < maxEnemyCount; i++) {
            BumperCat _spawnedDummy;
            if (_hasSpecialCat) {
                if (_specialAmount > 0) {
                    _spawnedDummy = GetRandomPooledBumperCatByRarity(1);
                    _specialAmount -= 1;
                } else {
                    _spawnedDummy = GetRandomPooledBumperCatByRarity(0);
                }
            } else {
                _spawnedDummy = GetRandomPooledBumperCat ();
            }
            int _currentRandTransPos = rnd.Next (_spawnPoints.Count);
            Transform _selectedSpawnPoint = _spawnPoints [_currentRandTransPos];
            _spawnPoints.RemoveAt (_currentRandTransPos);

            _spawnedDummy.gameObject.transform.position = _selectedSpawnPoint.position;
            _spawnedDummy.gameObject.transform.LookAt (mapMidPoint);
            _spawnedDummy.SetIdleTarget (_selectedSpawnPoint);

            _spawnedDummy.isMainCharacter = false;
            _spawnedDummy.isEnemy = true;

            _spawnedDummy.FactoryReset ();
            
            
            _currentPlayer += 1;
            _spawnedDummy.playerNumber = _currentPlayer;

            _spawnedDummy.floatingImage.sprite = inMatchFlagSprite [_spawnedDummy.playerNumber];
            _spawnedDummy.playerName = inMatchName [_spawnedDummy.playerNumber];
            _spawnedDummy.currentColor = inMatchColor[_spawnedDummy.playerNumber];
            _spawnedDummy.floatingText.text = _spawnedDummy.playerName;
            _spawnedDummy.floatingText.color = _spawnedDummy.currentColor;
            _spawnedDummy.floatingUI.SetActive (true);
            _spawnedDummy.SetBumpersState (true);
            _spawnedDummy.gameObject.SetActive (true);
            _spawnedDummy.SetLandingFailed(false);
            _spawnedDummy.UpdateLayoutGroup ();

            inMatchBumperCat.Add (_spawnedDummy);
        }
    }

    //* Function to Toggle All Remaining Cat
    private void ToggleAllInMatchBumperCat(bool _state){
        for (int i = 0; i < inMatchBumperCat.Count; i++) {
            if(inMatchBumperCat[i].isEnemy){
                inMatchBumperCat [i].agent.enabled = _state;
            }
            inMatchBumperCat[i].SetLandingFailed(!_state);
            inMatchBumperCat [i].rigidbodyRef.useGravity = _state;
            inMatchBumperCat [i].gameObject.SetActive (_state);
            if (_state) {
                if (inMatchBumperCat[i].isEnemy) {
                    inMatchBumperCat[i].target = GetTargetForEnemyBumperCat(inMatchBumperCat [i]);
                }

                inMatchBumperCat[i].bumperCatAnim.Play(inMatchBumperCat[i].bumperCatAnimName [1]);
            }
        }
    }



    #region Map Handling
    private void SetCurrentAspectRatio(){
        if (mainCharacterCam != null) {
            currentAspectRatio = mainCharacterCam.aspect;
        }
    }
    private float GetCurrentAspectRatio(){
        return currentAspectRatio;
    }
    private void AspectRatioHandling(){
        Array.Resize<RenderTexture>(ref rTs, cameras.Length);
        for (int i = 0; i < cameras.Length; i++){
            if (cameras[i].targetTexture != null){
                cameras[i].targetTexture.Release();
            }

            rTs[i] = new RenderTexture(Screen.width, Screen.height, 24);
            rawImages[i].texture = cameras[i].targetTexture = rTs[i];
        }
        if (currentAspectRatio >= 0.625f){
            for (int i = 0; i < canvases.Length; i++){
                canvases[i].matchWidthOrHeight = 1;
            }
        }
    }
    #endregion

    #endregion
}

[Serializable]
public class PlayerRank
{
    public string name;
    public float expReq;
    public Sprite rankSprite;
    public int specialAmount;
}
[Serializable]
public class MatchReward{
    public int coinAmount;
    public float expAmount;
    public int specialCatAmount;
}
[Serializable]
public class MapObject{
    public string name;
    public GameObject mapModel;
    public GameObject platform;
    public GameObject deathParticle;
    public Transform[] availableSpawnPos;
    public List<string> primaryCatNames;
    public Sprite notiSprite;
    public Sprite skySprite;
    public Sprite bgSprite;
    public Material cloudMat;
    public Material waveMat;
}
