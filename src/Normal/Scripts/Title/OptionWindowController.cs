using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class OptionWindowController : MonoBehaviour
{
    [SerializeField]
    private Text textBgm3;
    [SerializeField]
    private Text textBgm2;
    [SerializeField]
    private Text textBgm1;
    [SerializeField]
    private Text textBgm0;

    [SerializeField]
    private Color colorDisable = Color.white;
    [SerializeField]
    private Color colorEnable = Color.green;

    [SerializeField]
    private Text textFontDot;
    [SerializeField]
    private Text textFontNormal;

    [SerializeField]
    private Text textRanking;

    [SerializeField]
    private Text textButtonOption;

    [SerializeField]
    private GameObject optionWindow;

    [SerializeField]
    private GameObject dialogWindow;
    [SerializeField]
    private Text textDialogWindow;
    [SerializeField]
    private Text textDialogButtonL;
    [SerializeField]
    private Text textDialogButtonR;

    [SerializeField]
    private GameObject nameEntryWindow;
    [SerializeField]
    private InputField inputField;
    [SerializeField]
    private UnityEngine.UI.Button NameEntryButton;
    [SerializeField]
    private Text NameEntryButtonText;
    [SerializeField]
    private Text textNameEntryDesc;
    [SerializeField]
    private int playerNameLengthPlus = 10;

    [SerializeField]
    private Button button;
    [SerializeField]
    private PlayerStatus playerStatus;

    [SerializeField]
    private GameObject prefabTutorial;
    [SerializeField]
    private GameObject canvasUI;

    [SerializeField]
    private Purchaser purchaser;
    [SerializeField]
    private GameObject AdDelete;
    [SerializeField]
    private GameObject RestoreAdDelete;

    [SerializeField]
    private GameObject lockScreenForPurchase;
    [SerializeField]
    private Text textLockScreen;
    [SerializeField]
    private Text textLockScreenMessage;
    [SerializeField]
    private Image imageLockScreen;
    [SerializeField]
    private float rotateImageAngle = 2f;

    private SoundManager soundManager;
    private PlayerData playerData;

    private void Start()
    {
        soundManager = SoundManager.GetInstance();
        playerData = PlayerData.GetInstance();

        inputField.characterLimit = PlayerData.MaxPlayerNameLength + playerNameLengthPlus;
        this.textNameEntryDesc.text = string.Format("最大{0}文字まで有効", PlayerData.MaxPlayerNameLength);
    }

    private void Update()
    {
        if (lockScreenForPurchase.activeSelf)
        {
            RotateImageForPurchasing();
        }
    }

    public void OnClickBgm(int volume)
    {
        SetBgmVolume(volume);
        soundManager.Volume = volume;
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
    }

    private void SetBgmVolume(int volume)
    {
        bool isVolume3 = false;
        bool isVolume2 = false;
        bool isVolume1 = false;
        bool isVolume0 = false;
        switch (volume)
        {
            case 3:
                isVolume3 = true;
                break;
            case 2:
                isVolume2 = true;
                break;
            case 1:
                isVolume1 = true;
                break;
            case 0:
                isVolume0 = true;
                break;
        }

        SetTextColor(this.textBgm3, isVolume3 ? colorEnable : colorDisable);
        SetTextColor(this.textBgm2, isVolume2 ? colorEnable : colorDisable);
        SetTextColor(this.textBgm1, isVolume1 ? colorEnable : colorDisable);
        SetTextColor(this.textBgm0, isVolume0 ? colorEnable : colorDisable);
    }

    public void OnClickFont(int type)
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        SetFontType(type);
    }

    private void SetFontType(int type)
    {
        bool isTypeDot = false;
        bool isTypeNormal = false;

        switch (type)
        {
            case 0:
                isTypeDot = true;
                break;
            case 1:
                isTypeNormal = true;
                break;
        }

        SetTextColor(this.textFontDot, isTypeDot ? colorEnable : colorDisable);
        SetTextColor(this.textFontNormal, isTypeNormal ? colorEnable : colorDisable);
    }

    private void SetTextColor(Text text, Color color)
    {
        text.color = color;
    }

    public void OnClickOption()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        bool isShow = !this.optionWindow.activeSelf;

        if (isShow)
        {
            SetBgmVolume(SoundManager.GetInstance().Volume);
            SetFontType(0);
            ShowBuyAdDelete();
        }

        ShowDialogWindow(false);
        this.optionWindow.SetActive(isShow);
        this.textButtonOption.text = isShow ? "戻る" : "Option";
    }

    public void OnClickRanking()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        Debug.Log("ランキング表示は未実装");
    }

    public void OnClickBackTitle()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }

    public void OnClickAdDelete()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        EnableLockWindow(true);
        this.purchaser.BuyItem(Purchaser.Type.AdDelete, OnCallbackBuyAdDelete);
    }

    public void OnClickRestoreAdDelete()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        EnableLockWindow(true);
        this.purchaser.RestorePurchases(OnCallbackBuyAdDelete);
    }

    public void OnCallbackBuyAdDelete(Purchaser.Type type, bool isSuccess, PurchaseFailureReason failureReason)
    {
        string result = string.Empty;

        if(type == Purchaser.Type.AdDeleteRestore)
        {
            if (isSuccess == false)
            {
                result = "エラーが発生しました。";
                soundManager.PlaySE(SoundManager.SE.AttackMiss);
            }
            else
            {
                result = "復元処理完了";
            }

            this.button._NormalEvent.SetMessage(result);

            EnableLockWindow(false);

            this.OnClickOption();

            return;
        }

        if (isSuccess == false)
        {
            result = purchaser.GetErrorMessage(failureReason);
            soundManager.PlaySE(SoundManager.SE.AttackMiss);
        }
        else
        {
            result = "ご購入いただきありがとうございました。";
            soundManager.PlaySE(SoundManager.SE.ButtonPush);
        }

        this.button._NormalEvent.SetMessage(result);

        EnableLockWindow(false);

        this.OnClickOption();
    }

    // -------- データ初期化 -------- //
    public void OnClickDataResetAll()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        ShowDialogWindow(true);
    }

    public void OnClickDialogButtonL()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        this.ResetAll();
    }

    public void OnClickDialogButtonR()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        ShowDialogWindow(false);
    }

    public void ShowDialogWindow(bool isShow = true)
    {
        this.dialogWindow.SetActive(isShow);
    }


    private void ResetAll()
    {
        PlayerData.ResetAllData();
        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }

    // -------- 名前入力 -------- //
    public void OnClickNameChange()
    {
        this.ShowNameEntry(true);
    }

    private void ShowNameEntry(bool isShow = true)
    {
        if (isShow)
        {
            this.inputField.text = this.playerData.PlayerName;
            this.inputField.ActivateInputField();
            this.UpdateNameEntryButton();
        }

        this.nameEntryWindow.SetActive(isShow);
    }

    public void OnEditingName()
    {
        Debug.Log(this.inputField.text);
        this.UpdateNameEntryButton();
    }

    private void UpdateNameEntryButton()
    {
        bool result = this.inputField.text.Length > 0;
        this.NameEntryButton.interactable = result;
        this.NameEntryButtonText.color = result ? this.button.colorButtonTextEnable : this.button.colorButtonTextDisable;
    }

    public void OnEnterName()
    {
        this.CutPlayerName();
    }

    private void CutPlayerName()
    {
        string name = this.inputField.text;
        if (name.Length > PlayerData.MaxPlayerNameLength)
        {
            name = name.Substring(0, PlayerData.MaxPlayerNameLength);
        }
        this.inputField.text = name;
        this.UpdateNameEntryButton();
    }

    public void OnCkickNameEntryOk()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        this.playerData.PlayerName = this.inputField.text;
        this.playerData.Save(false);
        this.playerStatus.ShowStatus(false);
        this.ShowNameEntry(false);
    }

    public void OnClickTutorial()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        Instantiate(this.prefabTutorial, this.canvasUI.transform, false);
    }

    // -------- ロック -------- //
    private void EnableLockWindow(bool isEnable)
    {
        this.textLockScreen.text = "購入中です";
        this.textLockScreenMessage.text = "処理の終了には\n時間がかかる場合があります\n\n処理中に強制終了した場合\nデータが破損する恐れがあります";
        this.lockScreenForPurchase.SetActive(isEnable);
    }

    private void RotateImageForPurchasing()
    {
        this.imageLockScreen.transform.Rotate(0f, this.rotateImageAngle, 0f);
    }

    private void ShowBuyAdDelete()
    {
        this.AdDelete.SetActive(!this.playerData.IsDeletedAd);
        this.RestoreAdDelete.SetActive(!this.playerData.IsDeletedAd);
#if !UNITY_IOS
        this.RestoreAdDelete.SetActive(false);
#endif
    }
}
