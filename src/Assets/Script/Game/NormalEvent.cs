using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

public class NormalEvent : MonoBehaviour {
    public static string SceneTitle = "TitleScene";

    public void ResetFirstNormalEventFlag() {
        isFirstNormalEvent = true;
    }

    public void SkippedFirstNormalEventFlag() {
        // １回目の処理を飛ばす
        isFirstNormalEvent = false;
    }

    /// <summary>
    /// このオブジェクトのインスタンスを取得する
    /// </summary>
    /// <returns></returns>
    public static NormalEvent GetInstance() {
        // GameObject.Find only sees active objects, so this returns null if the manager is
        // inactive or absent.
        GameObject obj = GameObject.Find("GameEventManager");
        if (obj != null) {
            return obj.GetComponent<NormalEvent>();
        }
        return null;
    }

    // イベント種類
    private enum EventType {
        None, 
        Battle,
        Random,
        Shop,
        Treasure
    }

    // 連続で同じイベントを許可するかどうか（デバッグ用）
    [Header("連続で同じイベントを許可するかどうか（デバッグ用）")]
    [SerializeField]
    private bool isSameEventOk = false;

    private PlayerData playerData;
    private SoundManager soundManager;

    private int oldEventIndex = 0;  // 前回発生したイベント
    private int battleContinuingCount = 0;  // 戦闘が連続で起きた回数
    private const int NormalEventOffsetIndex = 100;

    private const string KEY_OLD_EVENT_INDEX = "NormalEvent.oldEventIndex";
    private const string KEY_BATTLE_CONTINUING_COUNT = "NormalEvent.battleContinuingCount";

    private bool isBossFadeExecute = false;  // 王冠フェードステート遷移用

    private bool isStopStartTextEffect = false;

    // 悪い状態異常になった時に死亡するまでの待機時間
    [SerializeField]
    private float intervalDeadByBadStatus = 2.5f;

    public TresureEvent _TresureEvent;
    public BattleEvent _BattleEvent;
    public ShopEvent _ShopEvent;
    public RandomEvent _RandomEvent;

    // ステータスデータクラス
    public PlayerStatus _PlayerStatus;

    // ステージデータステータスコントローラー
    public StageDataStatus _StageDataStatus;

    public GameOverWindowController _GameOverWindowController;
    public ClearWindowController _ClearWindowController;

    public TutorialController _TutorialController;

    // 各メッセージウィンドウへのアクセス
    public Text MainText;
    public Text NormalButton_LText;
    public Text NormalButton_RText;
    public Text CancelButtonText;
    public GameObject NormalButton_L;
    public GameObject NormalButton_R;
    public GameObject ShopWindow;
    public GameObject SkillWindow;
    public GameObject ItemWindow;
    public GameObject EquipWindow;
    public GameObject StatusWindow;
    public GameObject StatusMessageWindow;
    public GameObject ItemMessageWindow;
    public GameObject ToutchCancelPanel;
    public GameObject ButtonScreen;
    public GameObject OptionButtonScreen;

    // レビュー遷移用 canvasそのもの
    public GameObject CanvasUI;

    [Header("何も起きないイベント時のメッセージ表示時間")]
    [SerializeField]
    private float intervalNoEvent = 3f;  // 何も起きない時のメッセージ表示時間

    // 拡張版
    [SerializeField]
    private SpriteAnimation dugeonAnim01;
    [SerializeField]
    private SpriteAnimation dugeonAnim02;
    [SerializeField]
    private SpriteAnimation dugeonAnim03;
    [SerializeField]
    private SpriteAnimation dugeonAnim04;
    [SerializeField]
    private SpriteAnimation dugeonAnim05;
    [SerializeField]
    private SpriteAnimation dugeonAnim06;
    [SerializeField]
    private SpriteAnimation dugeonAnim07;
    [SerializeField]
    private SpriteAnimation dugeonAnim08;
    [SerializeField]
    private SpriteAnimation warpAnimation;
    [SerializeField]
    private Image imageBackGround;

    // 確率
    [Header("イベント発生確率")]
    [SerializeField]
    private int percentBattle = 40;
    [SerializeField]
    private int percentRandom = 60;
    [SerializeField]
    private int percentShop = 30;
    [Header("戦闘が連続で起きて良い最大回数")]
    [SerializeField]
    private int MaxBattleContinuingCount = 3;  // 戦闘が連続で起きて良い最大回数

    // 追加演出
    [Header("ワープや転送時のフェード時間")]
    [SerializeField]
    public float intervalWarpFade = 1.5f;

    // チュートリアルで利用
    private bool isFirstNormalEvent = true;

    [Header("テキストエフェクト：更新速度")]
    [SerializeField]
    private float intervalTextEffect = 0.015f;
    [Header("テキストエフェクト：一度に表示する文字数")]
    [SerializeField]
    public int textEffectCharNum = 2;

    /// <summary>
    /// 格納されているイベントインデックスを取得する
    /// </summary>
    /// <returns></returns>
    int GetSelectEventIndex() {
        EventType eventType = EventType.None;
        RandomEvent.EventType randomEventType = RandomEvent.EventType.Normal;

        //---------------------------
        // 最終ボス：必殺撃破時は戦闘確定
        //---------------------------
        bool bBossBattle = _BattleEvent.IsBossBattle();
        // The checks are chained, so each percent applies only to what the earlier checks left.
        // Read as percent chances, the defaults give battle 40%, random 36%, shop 7.2% and
        // treasure 16.8%. A boss battle skips the roll.
        if (bBossBattle || Probability.DetectFromPercent(percentBattle)) {
            eventType = EventType.Battle;
        } else if (Probability.DetectFromPercent(percentRandom)) {
            eventType = EventType.Random;
            randomEventType = _RandomEvent.SelectEvent();
        } else if (Probability.DetectFromPercent(percentShop)) {
            eventType = EventType.Shop;
        } else {
            eventType = EventType.Treasure;
        }

        return GetEventIndex(eventType, randomEventType);
    }

    /// <summary>
    /// イベントの取得
    /// </summary>
    /// <param name="type"></param>
    /// <param name="randomEventType"></param>
    /// <returns></returns>
    int GetEventIndex(EventType type, RandomEvent.EventType randomEventType) {
        // Packs the type and the random sub-type into one int. For example, Random (2) with
        // sub-type 3 gives 203. This only decodes correctly while every RandomEvent.EventType
        // value is below 100.
        return (int)type * NormalEventOffsetIndex + (int)randomEventType;
    }

    /// <summary>
    /// インデックスからイベント種別を取得
    /// </summary>
    EventType GetEventTypeByIndex(int index) {
        // Removes the sub-type and divides by 100. For example, 203 becomes 200, then 2, which is
        // Random.
        return (EventType)((index - index % NormalEventOffsetIndex) / NormalEventOffsetIndex);
    }

    /// <summary>
    /// インデックスからランダムイベント種別を取得
    /// </summary>
    RandomEvent.EventType GetRandomEventTypeByIndex(int index) {
        EventType type = GetEventTypeByIndex(index);
        // Only Random indexes carry a sub-type. Every other type decodes to Normal.
        return (type == EventType.Random) ? (RandomEvent.EventType)(index % NormalEventOffsetIndex) : RandomEvent.EventType.Normal;
    }

    /// <summary>
    /// ステージに応じてランダムで分岐
    /// </summary>
    public void EventRaise() {
        bool isDetectJudge = false;
        int index = 0;

        EventType eventType = EventType.None;
        RandomEvent.EventType randomEventType = RandomEvent.EventType.Normal;

        //---------------------------
        // 最終ボス：必殺撃破時は戦闘確定
        //---------------------------
        bool bBossBattle = _BattleEvent.IsBossBattle();

        int loopCount = 0;

        // 判定まで繰り返す
        while (!isDetectJudge) {
            index = GetSelectEventIndex();
            eventType = GetEventTypeByIndex(index);
            randomEventType = GetRandomEventTypeByIndex(index);

            // An index that differs from the last one is accepted. The battle streak restarts at 1
            // for a battle, or 0 otherwise.
            if (index != oldEventIndex) {
                // 直前のイベントと違う場合のみ判定をtrue
                isDetectJudge = true;
                battleContinuingCount = (eventType == EventType.Battle) ? 1 : 0;

            } else {
                // 直前のイベントと同じでもtureにしたい場合はコレ
                if (eventType == EventType.Battle) {
                    // A repeated battle is allowed until the streak reaches
                    // MaxBattleContinuingCount, and always during a boss battle. Any other repeat
                    // becomes the no-event step.
                    if (bBossBattle || battleContinuingCount < MaxBattleContinuingCount) {
                        battleContinuingCount++;
                        isDetectJudge = true;
                        continue;
                    }
                    // それ以外は何も起こらず
                }

                eventType = EventType.None;
                // Storing 0 as the previous index means the step after a blocked repeat is not
                // compared with the repeated event.
                index = 0;
                isDetectJudge = true;
            }

            loopCount++;
            if (loopCount > 10 && !isDetectJudge) {
                isDetectJudge = true;
            }
        }

        // The choice and the streak are saved before the event starts, so the repeat rule still
        // holds after a reload.
        oldEventIndex = index;
        Save();

        if (bBossBattle) {
            SetBackGround(playerData.StageNumber, _BattleEvent.GetBossNumber());
            // On stage 6 with boss 5, the first call only starts the boss fade and raises nothing.
            // The flag lets the next call go on to the battle.
            if (playerData.StageNumber == 6 && _BattleEvent.GetBossNumber() == 5 && !isBossFadeExecute) {
                isBossFadeExecute = true;
                _BattleEvent.StartBossFade();
                return;
            }
        }
        // Any pass that gets this far clears the flag, so the fade runs again on a later visit.
        isBossFadeExecute = false;

        //都合上ここで強制的に一旦消す
        _BattleEvent.DeleteBattleImage();
        _TresureEvent.DeleteTresureImage();
        _RandomEvent.DeleteRandomImage();
        _ShopEvent.DeleteShopImage();
        DeleteNormalImage();

        ShopWindow.SetActive(false);

        ToutchCancelPanel.SetActive(false);

        switch (eventType) {
            case EventType.Battle:
                _BattleEvent.BattleEventRaise();
            break;
            case EventType.Random:
                _RandomEvent.RandomEventRaise(randomEventType);
            break;
            case EventType.Shop:
                _ShopEvent.ShopEventRaise();
            break;
            case EventType.Treasure:
                _TresureEvent.TresureEventRaise();

                break;
            case EventType.None:
                DisableInput();
            NormalButton_L.SetActive(true);
            NormalButton_R.SetActive(true);

            SetMessage(_StageDataStatus.GetData(playerData.StageNumber).NoEventMessage);

            // With no event, normal mode returns after intervalNoEvent seconds (3 s by default).
            StartCoroutine(StartDeleyNormalMode(intervalNoEvent));

            break;
        }
    }

    /// <summary>
    /// 平常モードにする
    /// </summary>
    /// <param name="isNoMessage">戦闘終了時にステータスが表示されないように。</param>
    public void GetNormalMode() {
        GetNormalMode(false);
    }

    public void GetNormalMode(bool isNoMessage = false) {
        soundManager.PlayBGM(SoundManager.BGM.Dungeon, false);

        //カードタップで効果発動をブロック
        CardManager.GetInstance().SetEnableCard(false);

        ToutchCancelPanel.SetActive(false);

        ButtonScreen.SetActive(false);
        _TresureEvent.DeleteTresureImage();

        _TresureEvent._eventType = TresureEvent.EventType.Normal;
        _RandomEvent.DeleteRandomImage();
        _BattleEvent.DeleteBattleImage();
        _ShopEvent.DeleteShopImage();

        // A dead player goes straight to game over, before anything is saved.
        if (playerData.IsDead()) {
            GameOver();
            return;
        }

        SetBackGround(playerData.StageNumber, _BattleEvent.GetBossNumber());

        _PlayerStatus.ShowMeter();

        // Meter 0 means the stage has just been entered, so it is marked as opened.
        if (playerData.MeterCount == 0) {
            // 開始時ステートとして保存
            playerData.SetStageOpenedFlag(playerData.StageNumber, true);
        }

        _BattleEvent.IsInBattle = false;
        playerData.ResetBattleParameter();   // このタイミングで毒などで死ぬ

        _BattleEvent.Save();
        playerData.Save(true);

        string nextMessage = "暗闇はさらに奥へと続いている。";

        // Integer division: a length of 15 puts the midpoint message at meter 7.
        if (_StageDataStatus.GetData(playerData.StageNumber).Length / 2 == playerData.MeterCount) {
            nextMessage = "中間地点を突破した。";
        }

        playerData.SetMaxStageWalkLength(playerData.StageNumber, playerData.MeterCount);

        string lButton = "進む";
        string rButton = "転送";

        NormalButton_L.SetActive(true);
        NormalButton_R.SetActive(true);

        NormalButton_LText.text = lButton;
        NormalButton_RText.text = rButton;

        // ステージ上のマスの残存量=プレイヤーがまだ踏んでない件数 による判定が出来ないので
        // ステージクリア後でなく1歩目踏むまでを判定する為、2歩目以降のみ判定
        if (isFirstNormalEvent) {
            // 1回目の判定を飛ばす
            isFirstNormalEvent = false;
        } else {
            // 平常時の継続ダメージ対応
            nextMessage = _BattleEvent.CheckBadStatusAndGetMessage(nextMessage);
            // ステータス表示
            _PlayerStatus.ShowStatus(false);
            if (playerData.IsDead()) {
                // セットからの変更
                SetMessage(nextMessage);
                DisableInput();

                DelayGameOver();
                return;
            }
        }

        // ボス分岐ポイント１
        bool tmpBeforeToLastBoss = false;

        // ゴール到達時
        int tmpStageNumber = playerData.StageNumber;
        // ゴールでアリーナ含めてクリアではないが特殊遷移
        if (isGoal() && tmpStageNumber < 8) {
            if (tmpStageNumber == 6) {
                tmpBeforeToLastBoss = true;
            } else {
                playerData.SetClearFlag(tmpStageNumber, true);

                if (tmpStageNumber < 6) {
                    nextMessage = "魔法陣からまばゆい光が溢れている。\nこれは時空を超えられる光の柱のようだ。";
                    lButton = "飛び込む";
                    NormalButton_LText.text = lButton;
                    warpAnimation.ShowAnimationObject();
                    StartCoroutine(warpAnimation.StartAnimation());
                } else {
                    _ClearWindowController.ShowWindow();
                    return;
                }
            }
        }
        // ゴールでアリーナ含めてクリア
        if (isClearLastBoss()) {
            _BattleEvent.DestroyedLastBoss();

            return;
        }

        // ジェネレーター停止用
        if (tmpBeforeToLastBoss) {
            _PlayerStatus.CountUp();
            _BattleEvent.StartBossFade();
            return;
        }

        // アリーナをクリアしたので最後にクリアメッセージ出す、ただしHPは２なのでp.DeginBattle前に
        if (isClearArena()) {
            _ClearWindowController.ShowWindow();
            return;
        }

        // アリーナ最中は戦闘させる、UI兼用早く帰還もできない
        if (playerData.IsInArena()) {
            _PlayerStatus.CountUp();
            EventRaise();
            return;
        }

        // Callers that show their own message right after pass true.
        if (!isNoMessage) {
            SetMessage(nextMessage);
        }
    }

    /// <summary>
    /// 通常ループを進める
    /// </summary>
    public void AdvanceEvent() {
        Debug.Log("Called Advance Event");

        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        DisableInput();

        // ワープアニメーション先行
        if (isGoal()) {
            warpAnimation.StopAnimation();
            warpAnimation.HideAnimationObject();

            playerData.WarpNextStage();

            // 複数SEが同時に再生されているため画面遷移コールバック内黙認
            soundManager.PlaySE(SoundManager.SE.FootStep);

            SceneFadeManager.GetInstance()
                .FadeOut(intervalWarpFade, () => {
                    GetNormalMode(true);
                    SetMessage(string.Format(
                        "{0}に転送された。                                         ",
                        _StageDataStatus.GetData(playerData.StageNumber).Name
                        )); // 文字ループ演出による半角スペース二重化無し

                    SceneFadeManager.GetInstance()
                        .FadeIn(intervalWarpFade, () => {
                            // レビュー誘導表示判定
                            if (playerData.StageNumber == 2
                                || playerData.StageNumber == 5) {
                                ReviewManager.ShowReview(CanvasUI);
                            }
                        });
                });
            return;
        }

        // ゴール以外は即時処理へ
        AdvanceEventAfter();
    }

    public void AdvanceEventAfter() {

        if (playerData.IsDead()) {
            GameOver();
            return;
        }

        soundManager.PlaySE(SoundManager.SE.FootStep);

        _PlayerStatus.CountUp();

        playerData.AddTurn();

        SpriteAnimation anim = GetCurrentDungeonAnimation(playerData.StageNumber);

        // Arena steps skip the walk animation and raise the event at once. Elsewhere the
        // animation's onFinished raises it.
        if (playerData.IsStageArena()) {
            EventRaise();
            return;
        }

        SetMessage(playerData.PlayerName + "は暗闇の奥へと進む...");

        StartCoroutine(anim.StartAnimation());
        // The panel blocks input until the walk animation's event takes over.
        ToutchCancelPanel.SetActive(true);
    }

    private void AnimationEnd() {
        ToutchCancelPanel.SetActive(true);
    }

    public void DeleteNormalImage() {
        NormalButton_L.SetActive(false);
        NormalButton_R.SetActive(false);
    }

    void Start() {
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();

        InitDungeonAnimation();

        Load();

        //ステータスの初期化
        RestoreAllStatus();
    }

    // Update is called once per frame
    void Update() {
    }

    public void PrintMemoryData(String filename) {
    }

    /// <summary>
    /// ステージ単位でダンジョンアニメーションを返却
    /// </summary>
    /// <param name="stageNumber"></param>
    /// <returns></returns>
    SpriteAnimation GetCurrentDungeonAnimation(int stageNumber) {
        // Stages 1 to 8 use their own animation, and stages 9 and 10 reuse the eighth. Any other
        // number falls back to the first. For example, stage 10 gives index 9, which is
        // dugeonAnim08.
        SpriteAnimation[] anims = { dugeonAnim01, dugeonAnim02, dugeonAnim03, dugeonAnim04, dugeonAnim05, dugeonAnim06, dugeonAnim07, dugeonAnim08, dugeonAnim08, dugeonAnim08 };
        int index = stageNumber - 1;
        if (index < 0 || index >= anims.Length) {
            index = 0;
        }

        return anims[index];
    }

    // ダンジョンアニメーションの初期化
    void InitDungeonAnimation() {
        // Each walk animation raises the next event when it finishes. Adding these handlers a
        // second time would raise two events per step.
        dugeonAnim01.onFinished += EventRaise;
        dugeonAnim02.onFinished += EventRaise;
        dugeonAnim03.onFinished += EventRaise;
        dugeonAnim04.onFinished += EventRaise;
        dugeonAnim05.onFinished += EventRaise;
        dugeonAnim06.onFinished += EventRaise;
        dugeonAnim07.onFinished += EventRaise;
        dugeonAnim08.onFinished += EventRaise;
    }

    // 背景を変更する
    public void SetBackGround(int stageNumber, int bossNo = 0) {

        // The _4 image is used from boss 5 on or at the goal; otherwise _3 is used. {0:00} pads to
        // two digits, so stage 3 gives Dungeon03/Background03_3.
        bool bLastStage = (bossNo >= 5);
        string basePath = (bLastStage || isGoal()) ?
            "Images/Background/Dungeon{0:00}/Background{0:00}_4" :
            "Images/Background/Dungeon{0:00}/Background{0:00}_3";

        int realStageNumber = stageNumber;
        // アリーナ５ステージ置き
        if (stageNumber >= 9) {
            realStageNumber = stageNumber + 1;
            basePath = "Images/Background/Dungeon{0:00}/Background{0:00}";
        } else if (bossNo == 6 || bossNo == 7) {
            // ステージ４置き
            realStageNumber = 9;
            basePath = "Images/Background/Dungeon{0:00}/Background{0:00}";
        }

        string path = string.Format(basePath, realStageNumber, realStageNumber);
        Debug.Log(string.Format("SetBackGround: stage:{0} bossNo:{1} path:{2}", stageNumber, bossNo, path));
        // Resources.Load gives null when the path has no sprite.
        imageBackGround.sprite = Resources.Load<Sprite>(path);
    }


    private bool isGoal() {
        // Uses >=, so stepping past the stage length still counts as the goal.
        return playerData.MeterCount >= _StageDataStatus.GetData(playerData.StageNumber).Length;
    }

    private bool isClearArena() {
        return isGoal() && playerData.StageNumber >= 9;
    }

    private bool isClearLastBoss() {
        return _BattleEvent.GetBossNumber() == 7;
    }

    private bool isStartBattleForLastBoss() {
        return _BattleEvent.GetBossNumber() == 6;
    }

    /// <summary>
    /// 文字列の設定
    /// this methodは、文字Effectのため使用廃止
    /// </summary>
    /// <param name="message"></param>
    public void SetMessageNoEffect(string message) {
        MainText.text = message;
    }

    public void SetMessage(string message) {
        SetMessageWithEffect(message);
    }

    /// <summary>
    /// メインボタンを使用可能にする（戦闘などで呼ばせる）
    /// </summary>
    /// <param name="isDisable"></param>
    public void EnableInput(bool isDisable = false) {
        // An active panel blocks the main buttons, so true here disables input.
        ToutchCancelPanel.SetActive(isDisable);
    }

    /// <summary>
    /// メインボタンを押せないようにする
    /// </summary>
    public void DisableInput() {
        EnableInput(true);
    }

    public void GameOver() {
        _GameOverWindowController.ShowWindow();
    }

    /// <summary>
    /// 各ウィンドウにステータスを書き出す
    /// </summary>
    void RestoreAllStatus() {
        SetBackGround(playerData.StageNumber);

        _PlayerStatus.ShowMeter();

        // The tutorial takes priority over restoring a battle or normal mode.
        if (_TutorialController.IsSwitchToTutorial()) {
                _TutorialController.InitCommon();

            _TutorialController.Play();
            return;
        }

        // チュートリアルステップ終了時も戦闘ステートのまま

        if (_BattleEvent.IsInBattle) {
            _BattleEvent.RestoreBattleStatus();
        } else {
            GetNormalMode();
        }
    }

    // フリックVerにて、冒頭直接利用する改変を為す
    public void SetMessageWithEffect(string msg, Text text = null) {
        if (text == null) {
            text = MainText;
        }

        StartCoroutine(StartTextEffect(msg, text));
    }

    IEnumerator StartTextEffect(string msg, Text text) {
        // Setting this flag tells any effect still running to write out its own full message and
        // stop at its next check; it is cleared after the 0.05 s wait. That wait must stay longer
        // than intervalTextEffect (0.015 s by default), or a running effect may miss the flag and
        // keep typing over the new message.
        isStopStartTextEffect = true;

        text.text = string.Empty;

        // これを噛ませないとアサーション防止不可
        yield return new WaitForSeconds(0.05f);

        isStopStartTextEffect = false;

        int max = msg.Length;

        string data = string.Empty;
        bool isColorTag = false;
        string tag = string.Empty;

        bool isSkip = false;

        int charNum = 0;

        for (int i = 0; i < max; i++) {
            char c = msg[i];
            isSkip = false;

            // タグの場合は、まずタグを取り出す
            if (c == '<') {
                // Each '<' flips the flag, so an opening tag sets it and the following closing tag
                // clears it. While it is set, the next tag is added after the partial text so the
                // markup stays balanced. For example, "<color=red>AB</color>" shows
                // "<color=red>A</color>" after the first letter.
                isColorTag = !isColorTag;

                bool bClose = false;
                // 終了タグを取得するまで処理を回す
                for (int j = i; j < max; j++) {
                    c = msg[j];
                    if (bClose) {
                        // i now points at the character just after '>', and c holds it, so the
                        // append below adds that character right after the tag.
                        i = j;
                        break;
                    }

                    data += c;

                    if (c == '>') {
                        bClose = true;

                        // ループ最後まで行った時のための措置
                        // 例 最後の 。 を <colore="red>。</color>で赤くしていて、そのまま </colore>だけがdataに乗ってしまう
                        if (j + 1 == max) {
                            // When '>' is the last character, c is still '>' and was already
                            // added, so the append below is skipped to avoid a second '>'.
                            i = j;
                            isSkip = true;
                        }
                    }
                }
            }

            if (!isSkip) {
                data += c;
            }

            tag = string.Empty;

            if (isColorTag) {
                tag = FindCloseTag(msg, i);
            }

            text.text = data + tag;

            // Waits only after every textEffectCharNum steps. With the defaults, 2 steps are shown
            // every 0.015 s. A whole tag counts as one step.
            charNum++;
            if (charNum < textEffectCharNum) {
                continue;
            }
            charNum = 0;

            yield return new WaitForSeconds(intervalTextEffect);

            if (isStopStartTextEffect) {
                text.text = msg;
                break;
            }
        }
    }

    int GetFindIndex(string msg, char tag, int startIndex) {
        int length = msg.Length;
        for (int i = startIndex; i < length; i++) {
            if (msg[i] == tag) {
                return i;
            }
        }

        // Returns 0, not -1, when the character is absent.
        return 0;
    }

    string FindCloseTag(string msg, int startIndex) {
        int startTagIndex = GetFindIndex(msg, '<', startIndex);
        int endTagIndex = GetFindIndex(msg, '>', startTagIndex);
        // For example, "</color>" found at 5 and ending at 12 gives a length of 8.
        int tagLength = (endTagIndex - startTagIndex) + 1;
        return msg.Substring(startTagIndex, tagLength);
    }

    // バッドステータスの継続ダメージ死亡待機時間
    public void DelayGameOver(float interval = 0) {
        // 0 stands for the default of intervalDeadByBadStatus (2.5 s), so a zero delay cannot be
        // requested.
        if (interval == 0) {
            interval = intervalDeadByBadStatus;
        }

        StartCoroutine(StartDelayGameOver(interval));
    }

    IEnumerator StartDelayGameOver(float interval) {
        yield return new WaitForSeconds(interval);

        GameOver();
    }

    IEnumerator StartDeleyNormalMode(float interval) {
        yield return new WaitForSeconds(interval);

        GetNormalMode();
    }

    public void EnableOptionButton(bool isEnable) {
        // Inverted: passing true hides the option screen.
        OptionButtonScreen.SetActive(!isEnable);
    }

    public void EnableButtonScreen(bool isEnable) {
        ButtonScreen.SetActive(isEnable);
    }

    public void EnableAllButton(bool isEnable) {
        // Both screens end up set to !isEnable: true hides both and false shows both.
        EnableButtonScreen(!isEnable);
        EnableOptionButton(isEnable);
    }

    void Save() {
        PreviewLabs.PlayerPrefs.SetInt(KEY_OLD_EVENT_INDEX, oldEventIndex);
        PreviewLabs.PlayerPrefs.SetInt(KEY_BATTLE_CONTINUING_COUNT, battleContinuingCount);
    }

    void Load() {
        // When the PreviewLabs store lacks the key, the values come from Unity's PlayerPrefs (0 if
        // absent) and are copied into the PreviewLabs store.
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_OLD_EVENT_INDEX)) {
            oldEventIndex = PlayerPrefs.GetInt(KEY_OLD_EVENT_INDEX, 0);
            battleContinuingCount = PlayerPrefs.GetInt(KEY_BATTLE_CONTINUING_COUNT, 0);
            Save();
        } else {
            oldEventIndex = PreviewLabs.PlayerPrefs.GetInt(KEY_OLD_EVENT_INDEX, 0);
            battleContinuingCount = PreviewLabs.PlayerPrefs.GetInt(KEY_BATTLE_CONTINUING_COUNT, 0);
        }
    }
}
