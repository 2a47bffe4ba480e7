/*
 * Wraps Google Mobile Ads and Google Play Games behind one singleton: banner, interstitial,
 * rewarded-video and native-express ads per platform, plus sign-in, leaderboard, achievements and
 * cloud saves. Banner, native and interstitial loading return early off Android and iOS or when
 * that platform's ad unit id is null. Rewarded videos report through the RewardFunc and CancelFunc
 * events, which ShowRewardBasedVideo refills on each show. The endRewardAdShow flag decides which
 * of them fires. Cloud saves store DataBase state as a UTF-8 string in the "GameDB" snapshot, and
 * loads report once through the loadSuccess delegate.
 */
using UnityEngine;
using System.Collections;
using System;
using GoogleMobileAds.Api;
using UnityEngine.Events;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.SavedGame;

public class GPGSMng : Singleton<GPGSMng> {
    private BannerView bannerView;

    private RewardBasedVideoAd rewardBasedVideo;
    private InterstitialAd interstitialAd;
    
    private NativeExpressAdView nativeAd;

    /// <summary>
    /// Shared by the reward, native and interstitial loads; each of them overwrites it, so it holds
    /// only the most recently built request.
    /// </summary>
    private AdRequest adRequest;
    /// <summary>
    /// Passed to NativeExpressAdView as the AdSize width and height.
    /// </summary>
    public int nativeAdWidthSize = 360;
    public int nativeAdHeightSize = 250;

    /// <summary>
    /// Added as a test device only by LoadBannerAd and LoadRewardAd, and only when isTestMode is
    /// true and this is non-null; RewardReset and the interstitial loads build plain requests.
    /// </summary>
    public string testDeviceCode;
    public bool isTestMode;

    public string and_bannerAdCode;
    public string and_interstitialAdCode;
    public string and_rewardVideoAdCode;
    public string and_nativeAdCode;

    public string ios_bannerAdCode;
    public string ios_interstitialAdCode;
    public string ios_rewardVideoAdCode;
    public string ios_nativeAdCode;

    /// <summary>
    /// Refilled by ShowRewardBasedVideo for each show and invoked from the rewarded-video
    /// callbacks.
    /// </summary>
    public UnityEvent RewardFunc;
    public UnityEvent CancelFunc;

    /// <summary>
    /// Set by the loaded callback and cleared by a failed load or RewardReset; a show needs both
    /// this and IsLoaded().
    /// </summary>
    private bool rewardBasedVideoLoad;
    /// <summary>
    /// Set true on interstitial load and false on load failure; ShowInterstitialAd reloads only
    /// while it is false.
    /// </summary>
    private bool isInterstitialAdLoad;

    /// <summary>
    /// Holds the string last prepared for a cloud save or last read from the cloud.
    /// </summary>
    [HideInInspector]
    public string saveData;
    /// <summary>
    /// Called once with the load result and then cleared, so it must be assigned again before each
    /// LoadFromCloud.
    /// </summary>
    public LoadFunc loadSuccess;

    public bool debugText = true;
    /// <summary>
    /// Reset to false when a video starts and set true when the reward is granted; on close or
    /// leaving the app, false means the user cancelled.
    /// </summary>
    private bool endRewardAdShow;
    /// <summary>
    /// Time.time at the last successful save open, used to add session time to the stored playtime;
    /// starting at 0, the first save counts all time since startup.
    /// </summary>
    private float lastSaveTime;
    /// <summary>
    /// Stored as a PlayerPrefs int under the achievement id. PlayerPrefs.GetInt returns 0 for a
    /// missing key, so an unrecorded achievement reads as LOCK.
    /// </summary>
    public enum AchievementState { LOCK, UNLOCK }

    /// <summary>
    /// Returns true only when the SDK reports a loaded video and the loaded callback has fired. Any
    /// other case calls RewardReset, so asking also requests a fresh video; a null ad returns false
    /// without reloading.
    /// </summary>
    public bool GetRewardVideoReady() {
        if (this.rewardBasedVideo == null) {
            return false;
        }

        ShowDebugText(this.rewardBasedVideo.IsLoaded().ToString());

        if (this.rewardBasedVideo.IsLoaded() && this.rewardBasedVideoLoad) {
            return true;
        }
        else {
            RewardReset();
            return false;
        }
    }

    public bool GetInterstitialAdReady() {
        if (this.interstitialAd == null) {
            return false;
        }

        ShowDebugText(this.interstitialAd.IsLoaded().ToString());
        return this.interstitialAd.IsLoaded();
    }

    /// <summary>
    /// Receives true when cloud data was read and applied, false otherwise.
    /// </summary>
    public delegate void LoadFunc(bool value);

    // 현재 로그인 되어 있는지
    public bool bLogin
    { set; get; }

    /// <summary>
    /// Must run before login and cloud calls. Activate makes Play Games the Social.Active backend
    /// that Social.localUser uses, and EnableSavedGames is what the SavedGame client in
    /// OpenSavedGame needs.
    /// </summary>
    public void InitializeGPGS()
    {
        bLogin = false;

        // 안드로이드용 플랫폼 구성
        PlayGamesClientConfiguration config =
            new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
                .Build();

        // 위에서 구성한 내용으로 초기화
        PlayGamesPlatform.InitializeInstance(config);

        // 디버그 로그 비활성화
        PlayGamesPlatform.DebugLogEnabled = false;
        PlayGamesPlatform.Activate();
    }
    /*
     * GPGS 로그인
     */   
    public void LoginGPGS()
    {
        // Authentication is asynchronous, so bLogin stays false until LoginCallBackGPGS receives
        // the result.
        if (Social.localUser.authenticated == false)
        {
            // 활성화된 플랫폼으로 로그인
            Social.localUser.Authenticate(LoginCallBackGPGS);
        }
    }
    // 로그인 후 콜백
    public void LoginCallBackGPGS(bool result)
    {
        bLogin = result;
    }
    // 로그아웃
    public void LogoutGPGS()
    {
        if (Social.localUser.authenticated == true)
        {
            ((PlayGamesPlatform)Social.Active).SignOut();
            bLogin = false;
        }
    }
    // GPGS 인증 프로필 이미지 가져오기
    public Sprite GetImageGPGS()
    {
        // 로그인 상태일 경우만..
        if (Social.localUser.authenticated == true && Social.localUser.image != null)
        {
            Texture2D image = Social.localUser.image;
            // Builds a new sprite each call, spanning the whole texture with a centred pivot.
            return Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
        }

        return null;
    }
    // GPGS 인증 닉네임 가져오기
    public string GetNameGPGS()
    {
        // 로그인 상태일 경우만..
        if (Social.localUser.authenticated == true)
        {
            return Social.localUser.userName;
        }
        return null;
    }
    public void LoadBannerAd() {
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) {
            return;
        }

        if (Application.platform == RuntimePlatform.Android) {
            if (and_bannerAdCode == null) {
                return;
            }
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            if (ios_bannerAdCode == null) {
                return;
            }
        }

        if (PlayerPrefs.HasKey("AdOff")) {
            return;
        }

        // An existing banner is destroyed first so repeated calls replace it rather than stack
        // views.
        if (bannerView != null) {
            bannerView.Destroy();
            bannerView = null;
        }

        if (this.bannerView != null) {
            bannerView.Destroy();
        }

        if (Application.platform == RuntimePlatform.Android) {
            // A smart banner sized to the screen width, anchored at the bottom.
            bannerView = new BannerView(and_bannerAdCode, AdSize.SmartBanner, AdPosition.Bottom);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            bannerView = new BannerView(ios_bannerAdCode, AdSize.SmartBanner, AdPosition.Bottom);
        }

        // Called when an ad request has successfully loaded.
        this.bannerView.OnAdLoaded += this.HandleAdLoaded;
        // Called when an ad request failed to load.
        this.bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        // Called when an ad is clicked.
        this.bannerView.OnAdOpening += this.HandleAdOpened;
        // Called when the user returned from the app after an ad click.
        this.bannerView.OnAdClosed += this.HandleAdClosed;
        // Called when the ad click caused the user to leave the application.
        this.bannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;

        AdRequest request;

        if (isTestMode == true && this.testDeviceCode != null) {
            request = new AdRequest.Builder().AddTestDevice(AdRequest.TestDeviceSimulator).AddTestDevice(this.testDeviceCode).Build();
        }
        else {
            request = new AdRequest.Builder().Build();
        }

        // Loads asynchronously; the HandleAd* callbacks subscribed above do nothing.
        this.bannerView.LoadAd(request);
    }

    /// <summary>
    /// Since BannerOff destroys the view instead of hiding it, showing again builds and loads a
    /// fresh banner.
    /// </summary>
    public void BannerOn() {
        if (PlayerPrefs.HasKey("AdOff")) {
            return;
        }

        LoadBannerAd();
    }

    /// <summary>
    /// Called by the purchase callback in BuyNoAdsItem once ads are switched off.
    /// </summary>
    public void BannerOff() {
        if (bannerView != null) {
            bannerView.Destroy();
        }
    }

    /// <summary>
    /// Only the Windows editor is skipped; on other non-mobile platforms the request is built and
    /// handlers attached, but neither LoadAd branch runs.
    /// </summary>
    public void LoadRewardAd() {
        if (Application.platform == RuntimePlatform.WindowsEditor) {
            return;
        }

        if (Application.platform == RuntimePlatform.Android) {
            if (and_rewardVideoAdCode == null) {
                return;
            }
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            if (ios_rewardVideoAdCode == null) {
                return;
            }
        }

        AdRequest.Builder builder = new AdRequest.Builder();

        if (isTestMode == true && this.testDeviceCode != null) {
            this.adRequest = builder.AddTestDevice(AdRequest.TestDeviceSimulator)
                                    .AddTestDevice(this.testDeviceCode)
                                    .Build();
        }
        else {
            this.adRequest = builder.Build();
        }

        // RewardBasedVideoAd.Instance is one shared object, so these handlers attach to the same
        // instance on every call.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;

        this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
        this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
        this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
        this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
        this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
        this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;

        if (Application.platform == RuntimePlatform.Android) {
            this.rewardBasedVideo.LoadAd(this.adRequest, this.and_rewardVideoAdCode);

            ShowDebugText("rewardBasedVideo Load Start");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            this.rewardBasedVideo.LoadAd(this.adRequest, this.ios_rewardVideoAdCode);
        }
    }

    /// <summary>
    /// Clears both events so only this call's callbacks fire; a null argument leaves that event
    /// empty. If no video is ready, nothing is shown and neither callback ever runs.
    /// </summary>
    public void ShowRewardBasedVideo(System.Action rewardFunc = null, System.Action cancelFunc = null) {
        if (this.rewardBasedVideo.IsLoaded() && this.rewardBasedVideoLoad) {
            ShowDebugText("Reward IsLoaded is true. Start Reward Ad");

            RewardFunc.RemoveAllListeners();
            CancelFunc.RemoveAllListeners();
            
            if (rewardFunc != null) {
                RewardFunc.AddListener(() => rewardFunc());
            }
            if (cancelFunc != null) {
                CancelFunc.AddListener(() => cancelFunc());
            }

            this.rewardBasedVideo.Show();
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args) {
        ShowDebugText("Sucess Load Reward Ad");

        this.rewardBasedVideoLoad = true;
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
        ShowDebugText("Fail Load Reward Ad " + args.Message);

        this.rewardBasedVideoLoad = false;
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args) {
        ShowDebugText("Reward Open");
    }

    /// <summary>
    /// Clears the flag so a reward from an earlier show cannot suppress this show's cancel.
    /// </summary>
    public void HandleRewardBasedVideoStarted(object sender, EventArgs args) {
        this.endRewardAdShow = false;

        ShowDebugText("Reward Start");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args) {
        // A granted reward sets endRewardAdShow before close, so a completed view skips CancelFunc
        // here.
        if (!this.endRewardAdShow) {
            ShowDebugText("Reward Cancel");

            if (CancelFunc != null) {
                ShowDebugText("Invoke Reward Cancel Function");

                CancelFunc.Invoke();
            }
        }

        // Requests the next video one second after close, through RewardReset.
        StartCoroutine(RewardResetRoutine());
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args) {
        this.endRewardAdShow = true;

        if (RewardFunc != null) {
            ShowDebugText("Success Reward View. Go Reward Function");

            RewardFunc.Invoke();
        }
    }

    /// <summary>
    /// Clearing CancelFunc after invoking it means the later close callback finds no listeners, so
    /// the cancel action runs once.
    /// </summary>
    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args) {
        ShowDebugText("Application Exit");

        if (CancelFunc != null && !this.endRewardAdShow) {
            CancelFunc.Invoke();
            CancelFunc.RemoveAllListeners();
        }
    }

    IEnumerator RewardResetRoutine() {
        yield return new WaitForSeconds(1.0f);

        RewardReset();
    }

    /// <summary>
    /// Clears the ready flag before reloading, so GetRewardVideoReady reports false until the
    /// loaded callback fires again.
    /// </summary>
    public void RewardReset() {
        this.rewardBasedVideoLoad = false;

        this.adRequest = new AdRequest.Builder().Build();

        if (Application.platform == RuntimePlatform.Android) {
            this.rewardBasedVideo.LoadAd(this.adRequest, this.and_rewardVideoAdCode);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            this.rewardBasedVideo.LoadAd(this.adRequest, this.ios_rewardVideoAdCode);
        }
    }

    /// <summary>
    /// Creates a centred native ad of the configured size, starts loading it and hides it at once;
    /// NativeAdOn and NativeAdOff only toggle its visibility.
    /// </summary>
    public void LoadNativeAd() {
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) {
            return;
        }

        if (Application.platform == RuntimePlatform.Android) {
            if (and_nativeAdCode == null) {
                return;
            }
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            if (ios_nativeAdCode == null) {
                return;
            }
        }

        if (nativeAd != null) {
            nativeAd.Destroy();
            nativeAd = null;
        }

        if (Application.platform == RuntimePlatform.Android) {
            nativeAd = new NativeExpressAdView(and_nativeAdCode, new AdSize(nativeAdWidthSize, nativeAdHeightSize), AdPosition.Center);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            nativeAd = new NativeExpressAdView(ios_nativeAdCode, new AdSize(nativeAdWidthSize, nativeAdHeightSize), AdPosition.Center);
        }

        AdRequest.Builder builder = new AdRequest.Builder();

        this.adRequest = builder.Build();

        nativeAd.OnAdLoaded += HandleNativeExpressAdLoaded;
        nativeAd.OnAdFailedToLoad += HandleNativeExpressAdFailedToLoad;
        nativeAd.OnAdOpening += HandleNativeExpressAdOpened;
        nativeAd.OnAdClosed += HandleNativeExpressAdClosed;
        nativeAd.OnAdLeavingApplication += HandleNativeExpressAdLeftApplication;

        nativeAd.LoadAd(this.adRequest);

        // Hidden right after the load call, so nothing appears until NativeAdOn.
        nativeAd.Hide();
    }

    public void NativeAdOn() {
        if (nativeAd != null) {
            nativeAd.Show();
        }
    }

    public void NativeAdOff() {
        if (nativeAd != null) {
            nativeAd.Hide();
        }
    }

    public void HandleNativeExpressAdLoaded(object sender, EventArgs args) {
        ShowDebugText("HandleNativeExpressAdAdLoaded event received");
    }

    public void HandleNativeExpressAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
        ShowDebugText("HandleNativeExpressAdFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleNativeExpressAdOpened(object sender, EventArgs args) {
        ShowDebugText("HandleNativeExpressAdAdOpened event received");
    }

    public void HandleNativeExpressAdClosed(object sender, EventArgs args) {
        ShowDebugText("HandleNativeExpressAdAdClosed event received");
    }

    public void HandleNativeExpressAdLeftApplication(object sender, EventArgs args) {
        ShowDebugText("HandleNativeExpressAdAdLeftApplication event received");
    }

    public void LoadInterstitialAd() {
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) {
            return;
        }

        if (Application.platform == RuntimePlatform.Android) {
            if (and_interstitialAdCode == null) {
                return;
            }
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            if (ios_interstitialAdCode == null) {
                return;
            }
        }

        // Destroys any previous interstitial so each call creates exactly one new ad object.
        if (interstitialAd != null) {
            interstitialAd.Destroy();
            interstitialAd = null;
        }

        ShowDebugText("start load interstitial Ad");

        if (Application.platform == RuntimePlatform.Android) {
            interstitialAd = new InterstitialAd(and_interstitialAdCode);

            ShowDebugText("ad Id = " + and_interstitialAdCode);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            interstitialAd = new InterstitialAd(ios_interstitialAdCode);

            ShowDebugText("ad Id = " + ios_interstitialAdCode);
        }

        // 전면 광고 닫혔을 때
        interstitialAd.OnAdClosed += EventInterstitialAdClose;
        // 전면 광고 로드되었을 때
        interstitialAd.OnAdLoaded += EventInterstitialAdLoaded;
        // 전면 광고 열리지 못했을 때(로드 실패했을 때)
        interstitialAd.OnAdFailedToLoad += EventInterstitialAdLoadFail;

        this.adRequest = new AdRequest.Builder().Build();

        interstitialAd.LoadAd(this.adRequest);
    }

    /// <summary>
    /// Shows only when an ad is loaded and "AdOff" is unset. Otherwise it reloads only if the last
    /// load failed, so with "AdOff" set and an ad loaded, isInterstitialAdLoad stays true and no
    /// reload is requested.
    /// </summary>
    public void ShowInterstitialAd() {
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) {
            return;
        }

        if (interstitialAd.IsLoaded() && !PlayerPrefs.HasKey("AdOff")) {
            interstitialAd.Show();
        }
        else {
            if(isInterstitialAdLoad == false) {
                AdRequest request = new AdRequest.Builder().Build();
                interstitialAd.LoadAd(request);
            }
        }
    }

    /// <summary>
    /// The banner callbacks subscribed in LoadBannerAd have empty bodies.
    /// </summary>
    public void HandleAdLoaded(object sender, EventArgs args) {
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
    }

    public void HandleAdOpened(object sender, EventArgs args) {
    }

    public void HandleAdClosed(object sender, EventArgs args) {
    }

    public void HandleAdLeftApplication(object sender, EventArgs args) {
    }

    void EventInterstitialAdLoaded(object sender, EventArgs args) {
        this.isInterstitialAdLoad = true;

        ShowDebugText("Success load interstitial ad");
    }

    void EventInterstitialAdClose(object sender, EventArgs args) {
        // Reloads straight after close so the next ShowInterstitialAd has an ad.
        // isInterstitialAdLoad keeps its value until this load succeeds or fails.
        AdRequest request = new AdRequest.Builder().Build();

        interstitialAd.LoadAd(request);

        ShowDebugText("close interstitial ad and reload interstitial ad");
    }

    void EventInterstitialAdLoadFail(object sender, AdFailedToLoadEventArgs args) {
        this.isInterstitialAdLoad = false;

        ShowDebugText("load fail Interstital Ad");
    }

    /* 리더보드 */
    public void SaveToLeaderBoard(int num)
    {
    }

    // After the leader board is updated
    private void ScoreSaveSuccess(bool success)
    {
    }

    // Show leader board
    public void ShowLeaderBoard()
    {
        // Opens the leaderboard UI of whatever platform Social.Active is.
        Social.Active.ShowLeaderboardUI();
    }

    /* Cloud Data */
    public bool CheckLogin() {
        // 로그인 체크 add
        return Social.localUser.authenticated;
    }

    // save the game to the cloud
    public void SaveToCloud()
    {
        // Does nothing when signed out; no callback reports it.
        if (!CheckLogin()) {
            return;
        }
        
        // Captured before opening because the asynchronous open callback reads saveData.
        saveData = DataBase.GetInstance.GameDataToString();

        OpenSavedGame("GameDB", true);
    }

    /// <summary>
    /// Both modes open the same snapshot with longest-playtime conflict resolution; bSave only
    /// selects the callback.
    /// </summary>
    private void OpenSavedGame(string filename, bool bSave)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        if (bSave)
        {
            // 복구전략을 longest playtime 으로 채택
            savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpenedToSave);
        }
        else
        {
            savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpenedToRead);
        }
    }

    // 저장콜백. 여기서 실제로 효력 들어감
    private void OnSavedGameOpenedToSave(SavedGameRequestStatus status, ISavedGameMetadata game) {
        if (status == SavedGameRequestStatus.Success) {
            // Stored playtime plus session time: with 1 h stored, Time.time 300 and lastSaveTime
            // 120, the commit records 1 h 3 min.
            SaveGame(game, ConvertStringToByteArray(saveData), game.TotalTimePlayed + TimeSpan.FromSeconds(Time.time - lastSaveTime));
            lastSaveTime = Time.time;
        }
    }

    // 디테일 세이브 설정
    private void SaveGame(ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime)
    {
        // Sets the new playtime and a description stamped with local time, then commits the bytes
        // asynchronously; OnSavedGameWritten ignores the result.
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        var builder = new SavedGameMetadataUpdate.Builder();
        builder = builder
            .WithUpdatedPlayedTime(totalPlaytime)
            .WithUpdatedDescription("Saved game at " + DateTime.Now);

        // 마지막으로 builder 에 Build() 명령으로 미리 추가정보 기입해넣음
        SavedGameMetadataUpdate updatedMetadata = builder.Build();
        // 리턴콜백에서 마무리함
        savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
    }

    // 세이브 요청 콜백
    private void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game) {
    }

    /// <summary>
    /// Returns false without calling loadSuccess when signed out; true only means the read was
    /// started.
    /// </summary>
    public bool LoadFromCloud()
    {
        // 로그인 체크 add
        if (!CheckLogin()) {
            return false;
        }

        OpenSavedGame("GameDB", false);
        return true;
    }

    //-------------
    // Reads a saved game to the open file
    //-------------
    private void OnSavedGameOpenedToRead(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            LoadGameData(game);
        }
        else
        {
            // Each failure path reports false and clears the delegate, so no caller is left
            // waiting.
            if (loadSuccess != null) {
                loadSuccess(false);
            }

            loadSuccess = null;
        }
    }

    //-------------
    // Start reading in game data from the saved game
    //-------------
    private void LoadGameData(ISavedGameMetadata game)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
    }

    //-------------
    // Process the bytes that were loaded from the saved game
    //-------------
    private void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            saveData = ConvertByteArrayToString(data);

            // Game data is applied before loadSuccess(true), so the callback already sees the
            // loaded state.
            DataBase.GetInstance.StringToGameData(saveData);

            if (loadSuccess != null) {
                loadSuccess(true);
            }

            loadSuccess = null;
        }
        else
        {
            if (loadSuccess != null) {
                loadSuccess(false);
            }

            loadSuccess = null;
        }
    }

    private byte[] ConvertStringToByteArray(string str)
    {
        // UTF-8 in both directions, so a saved string reads back unchanged.
        return System.Text.Encoding.UTF8.GetBytes(str);
    }

    private string ConvertByteArrayToString(byte[] byteArray)
    {
        return System.Text.Encoding.UTF8.GetString(byteArray);
    }

    /// <summary>
    /// Logs only while debugText is true.
    /// </summary>
    private void ShowDebugText(string text) {
        if (debugText == false) {
            return;
        }

        Debug.Log(text);
    }

    /* Achievement */
    public void PostAchievement(string key) {
        // Skipped when signed out or when PlayerPrefs already records this achievement as
        // unlocked.
        if (!Social.localUser.authenticated) {
            return;
        }

        if (PlayerPrefs.GetInt(key) == (int)AchievementState.UNLOCK) {
            return;
        }

        // Reports 0% and, on success, 100%. Only a successful second report writes UNLOCK, so a
        // failed attempt is tried again on the next call.
        Social.ReportProgress(key, 0.0, (bool firstSuccess) => {
            if (firstSuccess) {
                Social.ReportProgress(key, 100.0, (bool success) => {
                    if (success) {
                        PlayerPrefs.SetInt(key, (int)AchievementState.UNLOCK);
                    }
                });
            }
        });
    }

    public void ShowAchievementPanel() {
        // Opens the achievements UI of the active social platform.
        Social.ShowAchievementsUI();
    }
}
