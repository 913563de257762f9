/*
 * Runs the warp window. WarpMode clears the selection and fills the stage-button list: ten
 * full-warp buttons and six half-warp buttons, each enabled according to what the player has
 * opened. The warp button stays disabled until a stage is picked. OnClickStageButton records the
 * chosen stage and half flag. OnClickWarp then warps at once if ads are removed, or shows a
 * rewarded ad first. The ad callback only sets two flags. Update picks them up on a later frame to
 * resume the BGM, unlock the screen, and either call Warp or show a failure message. Warp moves
 * the player, resets cards, closes the command window and fades back into normal exploration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 転送ラピス画面のコントローラ
/// </summary>
public class WarpWindowController : MonoBehaviour {
    public Text WarpButtonText;              //転送ボタンのテキストUI
    public Text WarpCancelButtonText;        //転送キャンセルボタンのテキストUI
    public Text WarpMainText;                //転送メインテキストUI
    public Text WarpTitleText;               //転送メインタイトルUI
    public Text WarpTitleText2;              //転送説明文
    public Text AddStoneText;                //魔石追加ボタンのテキストUI
    public Text Stage01;                     // 各ステージテキストUI
    public Text Stage02;
    public Text Stage03;
    public Text Stage04;
    public Text Stage05;
    public Text Stage06;
    public Text Stage07;
    public Text Stage08;
    public Text Stage09;
    public Text Stage10;
    public Text Stage01half;                 // 各ステージ半転送テキストUI
    public Text Stage02half;
    public Text Stage03half;
    public Text Stage04half;
    public Text Stage05half;
    public Text Stage06half;
    public Text Stage07half;
    public Text Stage08half;

    /// <summary>
    /// Shown and hidden by ShowMessageWindow. WarpMode hides it each time the window opens.
    /// </summary>
    public GameObject WarpMessageWindow;    //転送メッセージウィンドウ
    public GameObject WarpButton;           //転送ボタン
    public GameObject WarpCancelButton;     //転送キャンセルボタン
    public GameObject WarpWindow;           // 転送ウィンドウGameObject

    [SerializeField]
    private AdManager adManager;

    [SerializeField]
    private NormalEvent normalEvent;        // 通常探索イベント

    [SerializeField]
    private Button buttonClass;             // 通常探索コマンドボタンクラス

    [SerializeField]
    private StageDataStatus stageDataStatus;      // 各ステージ情報

    /// <summary>
    /// Update spins imageLockScreen for as long as this object is active.
    /// </summary>
    [SerializeField]
    private GameObject lockScreenForPurchase;       // 広告表示中に操作させないためのUI

    [SerializeField]
    private Text textLockScreen;            // 広告表示中に操作させないためのUIを表示するためのText

    [SerializeField]
    private Text textLockScreenMessage;     // 広告表示中に操作させないためのUIを表示するためのメッセージText

    [SerializeField]
    private Image imageLockScreen;          // 広告表示中に操作させないためのUIを表示するためのImage

    [SerializeField]
    private Color colorNormal = Color.white;        //選択されていない場合の色

    [SerializeField]
    private Color colorDisable = Color.gray;        //選択不可能状態の色

    [SerializeField]
    private Color colorSelect = Color.yellow;       //選択されている場合の色

    [SerializeField]
    private float rotateImageAngle = 2f;            // loadingImageを一定時間毎に回転させる角度


    private PlayerData playerData;                  // プレイヤーデータ

    private SoundManager soundManager;              // 音響管理

    /// <summary>
    /// SetStageButton fills this list and WarpMode clears it. SelectText recolors only these
    /// entries, so without the clear each reopening would add every Text again.
    /// </summary>
    private List<Text> listText = new List<Text>(); // 各ステージテキストのリスト

    /// <summary>
    /// 0 means no stage is chosen. OnClickWarp and Warp do nothing while it stays 0.
    /// </summary>
    private int selectStage = 0;                    //選択中のステージ（通常探索）

    /// <summary>
    /// Compared with CristalCount when a stage is picked and when warping, and subtracted in Warp.
    /// </summary>
    private const int UseCrystal = 0;               //魔石使用数


    [SerializeField]
    private float intervalMessage = 3f;             //イベントメッセージ表示時間

    /// <summary>
    /// Set with each stage selection. When true, Warp starts the player at half the stage length
    /// instead of 0.
    /// </summary>
    private bool isHalf = false;                    // ハーフ転送


    /// <summary>
    /// OnCallbackRewardAd sets this and Update consumes it. The UI work in CheckCallbackResult
    /// therefore runs inside a normal frame update, not inside the ad callback.
    /// </summary>
    private bool isRewardCallback = false;        // 報酬表示のコールバック

    private bool isRewardCallbackResult = false;  // 報酬表示のコールバック結果

    /// <summary>
    /// 転送モードへ移行。
    /// </summary>
    public void WarpMode() {

        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // 選択状態の転送ステージをクリア
        this.selectStage = 0;
        // Cleared before the SetStageButton calls below refill the list.
        this.listText.Clear();

        ShowMessageWindow(false);
        this.WarpWindow.SetActive(true);
        this.WarpButton.SetActive(true);
        this.WarpCancelButton.SetActive(true);

        this.WarpTitleText.text = "別の場所に転送可能";
        this.WarpTitleText2.text = "（カードがリセットされます）";

        NormalEvent.GetInstance().SetMessageWithEffect("転送しますか？", this.WarpMainText);
        this.WarpButtonText.text = "転送";
        this.WarpCancelButtonText.text = "やめる";
        this.AddStoneText.text = "魔石の追加";

        // Each call also adds its Text to listText and binds the stage number to the button's
        // WarpSelect.
        SetStageButton(1, this.Stage01);
        SetStageButton(2, this.Stage02);
        SetStageButton(3, this.Stage03);
        SetStageButton(4, this.Stage04);
        SetStageButton(5, this.Stage05);
        SetStageButton(6, this.Stage06);
        SetStageButton(7, this.Stage07);
        SetStageButton(8, this.Stage08);
        SetStageButton(9, this.Stage09);
        SetStageButton(10, this.Stage10);

        // Half-warp buttons are set up only for stages 1 to 6.
        SetStageButton(1, this.Stage01half, true);
        SetStageButton(2, this.Stage02half, true);
        SetStageButton(3, this.Stage03half, true);
        SetStageButton(4, this.Stage04half, true);
        SetStageButton(5, this.Stage05half, true);
        SetStageButton(6, this.Stage06half, true);

        // 転送ボタンを押せなくしておく
        EnableButton(false, this.WarpButton, this.WarpButtonText);

    }

    /// <summary>
    /// 指定ボタンを操作可能かどうか設定
    /// </summary>
    /// <param name="stageNumber"></param>
    private void SetStageButton(int stageNumber, Text text, bool isHalf = false) {
        // Added before the open check, so locked stages are in the list too. SelectText skips them
        // because their buttons are not interactable.
        this.listText.Add(text);

        StageData data = this.stageDataStatus.GetData(stageNumber);
        bool isOpen = playerData.IsStageOpened(stageNumber);
        if (!isHalf) {
            // ハーフのテキストは名称変更はしない
            Text name = ((stageNumber < 7) ? text.gameObject.transform.parent.parent.Find(String.Format("Stage_{0:00}name", stageNumber)).GetComponent<Text>() : text);
            // For stages 1 to 6, the name lives in a sibling Text named Stage_NNname two levels
            // up; stage 3, for example, gives Stage_03name. For stage 7 and up, the button's own
            // Text is renamed. Locked stages show placeholder marks.
            name.text = (isOpen ? data.Name : "？？？？？");
        }
        GameObject button = text.transform.parent.gameObject;

        if( isOpen && isHalf ) {
            // Integer division: a stage of length 41 gives 20. A player whose longest walk there
            // is 19 cannot use the half warp; at 20 they can.
            if (this.playerData.GetMaxStageWalkLength(stageNumber) < data.Length / 2) {
                isOpen = false;
            }
        }

        EnableButton(isOpen, button, text);

        // 各ボタンに紐づくデータを設定しておく
        button.GetComponent<WarpSelect>().StageNumber = stageNumber;
        // WarpSelect carries these values back into OnClickStageButton when the button is clicked.
        button.GetComponent<WarpSelect>().IsHalf = isHalf;
        button.GetComponent<WarpSelect>().Text = text;
    }

    /// <summary>
    /// ボタンを操作可能状態にする
    /// </summary>
    /// <param name="isEnable"></param>
    /// <param name="buttonObject"></param>
    /// <param name="text"></param>
    private void EnableButton(bool isEnable, GameObject buttonObject, Text text) {
        // Disabled buttons keep colorDisable, which SelectText never overwrites.
        text.color = (isEnable) ? this.colorNormal : this.colorDisable;

        UnityEngine.UI.Button button = buttonObject.GetComponent<UnityEngine.UI.Button>();
        button.interactable = isEnable;

    }

    //起きたとき
    private void Awake() {
        // Fetched in Awake so that WarpMode and the click handlers can use them even before Start.
        this.playerData = PlayerData.GetInstance();
        this.soundManager = SoundManager.GetInstance();
    }


    //毎回起きる処理
    private void Start() {
    }

    //毎回起きる処理
    private void Update() {

        // loadingImageの回転
        if( lockScreenForPurchase.activeSelf ) {
            // Spins the loader only while the lock screen is visible.
            this.RotateImageForPurchasing();
        }

        // The flag is reset before handling, so each ad result is processed exactly once.
        if( isRewardCallback ) {
            isRewardCallback = false;
            CheckCallbackResult(isRewardCallbackResult);
        }
    }

    /// <summary>
    /// 行き先のステージを選択
    /// </summary>
    public void OnClickStageButton(WarpSelect warpSelect) {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        Debug.LogFormat("stage:{0} half:{1}", warpSelect.StageNumber, warpSelect.IsHalf);
        this.selectStage = warpSelect.StageNumber;
        this.isHalf = warpSelect.IsHalf;

        // The warp button is enabled only when the player has at least UseCrystal crystals.
        bool isEnable = playerData.CristalCount >= WarpWindowController.UseCrystal;

        EnableButton(isEnable, this.WarpButton, this.WarpButtonText);

        // 選択時の色設定
        SelectText(warpSelect.Text);
    }

    /// <summary>
    /// 選択状態のテキストの色を変更する
    /// </summary>
    /// <param name="textSelect"></param>
    private void SelectText(Text textSelect) {

        foreach ( Text text in this.listText ) {

            // Only interactable buttons are recolored. The clicked one turns colorSelect and the
            // rest return to colorNormal.
            if (text.transform.parent.GetComponent<UnityEngine.UI.Button>().interactable) {
                // 操作可能ボタン状態なら
                // 選択状態と一致した場合はSelectカラーにする
                // それ以外はNormalカラーにする
                text.color = (text == textSelect) ? this.colorSelect : this.colorNormal;
            }

        }
    }

    /// <summary>
    /// 転送ボタンクリック時に転送へ
    /// </summary>
    public void OnClickWarp() {

        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        //魔石が足りているかどうかチェック
        if ( playerData.CristalCount < WarpWindowController.UseCrystal ) {
            NormalEvent.GetInstance().SetMessageWithEffect("魔石が足りないようだ……", WarpMainText);
        } else {
            // Does nothing until a stage has been chosen.
            if (this.selectStage > 0) {
                // 広告を削除している場合は、広告を表示せず転送する
                // 広告を削除していない場合は、広告表示後に転送する
                if( playerData.IsDeletedAd) {
                    this.Warp();
                } else {
                    this.ShowAdMovie();
                }
            }
        }
    }

    /// <summary>
    /// 転送処理
    /// </summary>
    public void Warp() {

        if (this.selectStage > 0) {

            // ハーフの場合は、カードの長さの半分を初期位置カードの長さにする
            StageData stageData = this.stageDataStatus.GetData(this.selectStage);
            // For example, a stage of length 40 with the half option starts the card length at 20;
            // a full warp starts at 0.
            int cardLength = (this.isHalf) ? stageData.Length / 2 : 0;

            // プレイヤー情報：「別の階層へ」を押したときと同じ処理

            // これまでいたステージを保存しておく
            playerData.RegisterCurrentStage();

            // RegisterCurrentStage must run before WarpStage, so that the stage being left is
            // saved rather than the destination.
            playerData.WarpStage(this.selectStage, cardLength);

            // 魔石消費
            playerData.MinusCrystal(WarpWindowController.UseCrystal);

            // カードデータ履歴リセット
            // プレイヤー情報：「別の階層へ」を押したときと同じ処理
            Debug.Log("ResetCardAll before");
            // Resets the card history, as the "go to another floor" action does.
            CardManager.GetInstance().ResetCardAll();

            // ボタンウィンドウを閉じる
            this.buttonClass.CloseButtonClick();

            // 最初の通常イベントを発生フラグをOFF
            Debug.Log("ResetFirstNormalEventFlag before");
            // The first-normal-event flag is turned off here, before the fade.
            normalEvent.ResetFirstNormalEventFlag();

            //探索へ

            float intervalFade = this.normalEvent.intervalWarpFade;

            // 足音
            soundManager.PlaySE(SoundManager.SE.FootStep);

            // フェードアウト&フェードイン
            SceneFadeManager.GetInstance().FadeOut(intervalFade, () => {
                // 通常
                UnityEngine.Debug.Log("GetNormalMode before");
                // The arrival message below reads playerData.StageNumber, which WarpStage has
                // already set to the destination.
                this.normalEvent.GetNormalMode(true);
                // 転送完了メッセージ
                this.normalEvent.SetMessage(string.Format( "{0}に転送された。                                         ", stageDataStatus.GetData( playerData.StageNumber).Name));
                // The fade-in callback does nothing further. Exploration was already restored
                // before it starts.
                SceneFadeManager.GetInstance().FadeIn(intervalFade, () => {
                    return;
                });
            });
        }
    }

    /// <summary>
    /// 広告を表示する
    /// </summary>
    private void ShowAdMovie() {

        UnityEngine.Debug.Log("OnClickWarp: Show Ad");
        // 報酬のコールバック結果は未設定
        this.isRewardCallback = false;
        // Both flags are cleared before the ad is shown, so a stale result from an earlier ad
        // cannot trigger a warp.
        this.isRewardCallbackResult = false;

        //BGMを停止
        SoundManager.GetInstance().StopBGM();

        // アクションを操作できないようにしておく
        this.EnableLockWindow(true);

        // 広告を表示する
        // 広告の視聴が完了したら OnCallbackRewardAd が呼ばれる
        this.adManager.ShowAd(OnCallbackRewardAd);
    }

    /// <summary>
    /// 広告の表示・リワード報酬取得結果のコールバック
    /// </summary>
    /// <param name="isSuccess"></param>
    public void OnCallbackRewardAd(bool isSuccess) {
        UnityEngine.Debug.Log("OnCallbackRewardAd:" + isSuccess);
        this.isRewardCallbackResult = isSuccess;
        // isRewardCallback is set last, so that when Update sees it, the result field is already
        // in place.
        this.isRewardCallback = true;
    }

    /// <summary>
    /// Called only from Update after the ad reports back. It resumes the BGM that ShowAdMovie
    /// stopped.
    /// </summary>
    private void CheckCallbackResult(bool isSuccess) {

        // BGMを再会
        SoundManager.GetInstance().RestartBGM();

        // 広告の視聴が完了していたら転送する
        // そうでなければ失敗メッセージを表示する
        if ( isSuccess ) {
            // 操作可能にする
            this.EnableLockWindow(false);
            // The lock is released before Warp, so the lock screen is gone when the fade begins.
            this.Warp();
        } else {
            soundManager.PlaySE(SoundManager.SE.AttackMiss);
            // With a message, EnableLockWindow keeps the lock screen up for intervalMessage
            // seconds, then hides it.
            this.EnableLockWindow(false, "広告の表示に失敗しました。\nしばらくしてから\n再度お試しください。");
        }
    }

    /// <summary>
    /// 広告表示のエミュレート
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartDummyAdMovie() {
        this.EnableLockWindow(true);
        yield return new WaitForSeconds(this.rotateImageAngle);
        this.EnableLockWindow(false);
        this.Warp();
    }

    /// <summary>
    /// Ad表示中のアニメーション
    /// </summary>
    private void RotateImageForPurchasing() {
        // 広告視聴中のスピナーを回転するアニメーション
        this.imageLockScreen.transform.Rotate(0f, this.rotateImageAngle, 0f);
    }

    /// <summary>
    /// 操作不可能／可能にする
    /// </summary>
    /// <param name="isEnable"></param>
    private void EnableLockWindow(bool isEnable, string msg = "") {
        // The title is always reset. An empty msg shows or hides the lock screen at once.
        this.textLockScreen.text = "広告処理中";
        this.textLockScreenMessage.text = msg;
        if( msg.Length == 0 ) {
            this.lockScreenForPurchase.SetActive(isEnable);
        } else {
            // After intervalMessage seconds, the message is cleared and then isEnable is applied.
            soundManager.WaitCallback(this.intervalMessage, () => {
                this.textLockScreenMessage.text = string.Empty;
                this.lockScreenForPurchase.SetActive(isEnable);
            });
        }
    }


    /// <summary>
    /// メッセージ表示
    /// </summary>
    /// <param name="msg"></param>
    private void SetMessage(string msg) {
        this.StartCoroutine(this.StartShowMessage(msg));
    }

    //一定時間メッセージを表示する関数
    private IEnumerator StartShowMessage(string msg) {

        // The window shows msg for intervalMessage seconds and then hides again.
        ShowMessageWindow(true);

        WarpMainText.text = msg;

        yield return new WaitForSeconds(intervalMessage);

        ShowMessageWindow(false);

    }

    /// <summary>
    /// メッセージウィンドウの表示／非表示
    /// </summary>
    /// <param name="isShow"></param>
    private void ShowMessageWindow(bool isShow) {
        WarpMessageWindow.SetActive(isShow);
    }

}
