/*
 * Handles the field screen's menu buttons. Each click handler plays the push sound, shows or hides
 * the item, equipment, status, skill, warp and stone-add windows, relabels the action buttons and
 * swaps sprites loaded from Resources. The windows' active flags are the shared state: a handler
 * toggles or forces a window, then reads its activeSelf to choose between the opened and the
 * closed layout. Start must run first, because it caches the sound manager and closes the item and
 * status windows.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 各画面でのボタン生成、表示管理を行う
/// </summary>
public class Button : MonoBehaviour
{
    public Text MainText;                 //!<　メインウィンドウのテキスト
    public Text SkillButtonText;          //!<　スキルボタンのテキスト
    public Text ItemUseButtonText;        //!<　アイテム使用ボタンのテキスト
    public Text DisposeButtonText;        //!<　廃棄ボタンのテキスト
    public Text CancelButtonText;         //!<　キャンセルボタンのテキスト
    public Text EquipButtonText;          //!<　装備ボタンのテキスト
    public Text EquipDisposeButtonText;   //!<　装備品廃棄ボタンのテキスト
    public Text GrowTypeButtonText;       //!<　成長タイプ変更ボタンのテキスト
    public Text SkillMainText;            //!<　スキル画面のメインテキスト
    public Text StatusMainText;           //!<　ステータス画面のメインテキスト
    public Text ItemMainText;             //!<　アイテム画面のメインテキスト 
    public Text EquipMainText;            //!<　装備画面のメインテキスト
    public Text WarpMainText;             //!<　ワープ画面のメインテキスト
    public Text ItemConfirmButton_LText;  //!<　アイテム廃棄の最終確認ボタン左側のテキス
    public Text ItemConfirmButton_RText;  //!<　アイテム廃棄の最終確認ボタン右側のテキス
    public Text EquipConfirmButton_LText; //!<　装備品廃棄の最終確認ボタン左側のテキス
    public Text EquipConfirmButton_RText; //!<　装備品廃棄の最終確認ボタン右側のテキスト
    public GameObject CardScreen;           //!<　カード画面のキャンバスゲームオブジェクト
    public GameObject ItemButton;           //!<　アイテムボタン
    public GameObject StatusButton;         //!<　ステータスボタン
    public GameObject SkillButton;          //!<　スキルボタン
    public GameObject ItemUseButton;        //!<　アイテム使用ボタン
    public GameObject DisposeButton;        //!<　アイテム廃棄ボタン
    public GameObject CancelButton;         //!<　キャンセルボタン
    public GameObject EquipButton;          //!<　装備ボタン
    public GameObject EquipDisposeButton;   //!<　装備品廃棄ボタン
    public GameObject NormalButton_L;       //!<　通常選択肢左ボタン
    public GameObject NormalButton_R;       //!<　通常選択肢右ボタン　
    public GameObject RandomButton_L;       //!<　ランダムイベントの左ボタン 
    public GameObject RandomButton_R;       //!<　ランダムイベントの右ボタン
    public GameObject TresureButton_L;      //!<　宝箱左のボタン
    public GameObject TresureButton_R;      //!<　宝箱右のボタン
    public GameObject ItemConfirmButton_L;  //!<　アイテム廃棄の最終確認ボタン左
    public GameObject ItemConfirmButton_R;  //!<　アイテム廃棄の最終確認ボタン右
    public GameObject EquipConfirmButton_L; //!<　装備品廃棄の最終確認ボタン左
    public GameObject EquipConfirmButton_R; //!<　装備品廃棄の最終確認ボタン右
    public GameObject GrowTypeButton;       //!<　成長タイプ変更ボタン
    public GameObject ItemChangeButton1;    //!<　アイテム切り替えボタン1
    public GameObject ItemChangeButton2;    //!<　アイテム切り替えボタン2
    public NormalEvent _NormalEvent;        //!<　通常イベントオブジェクト
    public WarpWindowController _WarpWindowController;          //!<　ワープウィンドウオブジェクト
    public StoneAddController _StoneAddController;              //!<　埋葬ウィンドウオブジェクト
    public ClearWindowController _ClearWindowController;        //!<　クリア時のウィンドウ制御オブジェクト
    /// <summary>
    /// ボタンテキストの色(通常時)
    /// </summary>
    [SerializeField]
    public Color colorButtonTextEnable = Color.white;

    /// <summary>
    /// EnableButton gives a disabled button's label this tint and uses the enable color above when
    /// the button is re-enabled.
    /// </summary>
    [SerializeField]
    public Color colorButtonTextDisable = Color.gray;

    /// <summary>
    /// This prefix is joined to a sprite name for Resources.Load. For example, imagePath +
    /// "Cancelbutton" gives "Images/Button/Cancelbutton", so the sprites must sit at that path
    /// under a Resources folder.
    /// </summary>
    private string imagePath = "Images/Button/"; //!< 画像の呼び出し先のフォルダを指定する
								
    private SoundManager soundManager;          // サウンドのマネージャ

    /// <summary>
    /// アイテムボタンが押された際の処理
    /// </summary>
    public void ItemButtonClick()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        //! 装備画面が開いていない場合は普通にアイテム画面を開く
        if ( !_NormalEvent.EquipWindow.activeSelf ) {
            _NormalEvent.ItemWindow.SetActive(!_NormalEvent.ItemWindow.activeSelf);
        }
        //! 装備画面が開いている場合はアイテム画面を見えなくするだけ
        else {
            _NormalEvent.ItemWindow.SetActive(false);
        }
        // The other panels are closed here in every case, though the blacksmith branch below may
        // reopen the equipment window.
        _NormalEvent.EquipWindow.SetActive(false);
        _NormalEvent.StatusWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _StoneAddController.StoneAddWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);

       
        // Returns the item action area to its default state: use and dispose are visible, the
        // discard yes/no pair is hidden, and the labels and placeholder text are restored.
        ItemUseButton.SetActive(true);
        DisposeButton.SetActive(true);
        ItemUseButton.SetActive(true);
        ItemConfirmButton_L.SetActive(false);
        ItemConfirmButton_R.SetActive(false);
        ItemUseButtonText.text = "使う";
        CancelButtonText.text = "捨てる";
        _NormalEvent.ItemMessageWindow.SetActive(true);
        ItemMainText.text = "アイテム名\nアイテム効果";            

        // Both controllers are fetched from the window objects, and the calls below expect each
        // window to carry its controller component.
        ItemWindowController itemScript = _NormalEvent.ItemWindow.GetComponent<ItemWindowController>();
        EquipWindowController equipScript = _NormalEvent.EquipWindow.GetComponent<EquipWindowController>();

        ItemChangeButton1.SetActive(true);
        // This flag is read after the toggle, so true means the press has just opened the item
        // list. The item button then becomes a cancel button, and both lists refresh and reset
        // their cursors.
        if (_NormalEvent.ItemWindow.activeSelf )
        {
            ItemButton.GetComponent<Image>().sprite =
                Resources.Load<Sprite>(imagePath + "Cancelbutton");
            StatusButton.GetComponent<Image>().sprite =
                Resources.Load<Sprite>(imagePath + "Statusbutton");
            itemScript.UpdateItemList();
            itemScript.ResetSelectCursor(true);
            equipScript.ResetSelectCursor(true);
            // BTの場合は装備品一覧を見せる
            if( equipScript.IsBlacksmith ){
                _NormalEvent.ItemWindow.SetActive(false);
                _NormalEvent.EquipWindow.SetActive(true);
                equipScript.UpdateItemList();
                ItemChangeButton1.SetActive(false);   
                EquipButton.SetActive(true);
                EquipDisposeButton.SetActive(true);
            }
            // チュートリアルで所持品一覧が開いた
            if (TutorialController.GetInstance().IsInTutorial())
            {
                // Opening the list counts as a tutorial step, so the tutorial advances only while
                // one is running.
                TutorialController.GetInstance().PlayNext();
            }
        }
        else
        {
            // On the closing path both windows leave shop mode. The sprite path literal here
            // equals imagePath plus "Itembutton".
            _NormalEvent.ItemWindow.GetComponent<ItemWindowController>().IsShop = false;
            _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsShop = false;

            ItemButton.GetComponent<Image>().sprite =
                Resources.Load<Sprite>("Images/Button/Itembutton");

            // If the clear window is up, it receives the close notice. Otherwise, a pending item
            // or equipment replacement from a treasure event is resumed, which needs a
            // TresureEvent component on this same GameObject.
            if(_ClearWindowController.IsActive()) {
                _ClearWindowController.OnCloseItemWindow();
            } else {              
                switch( GetComponent<TresureEvent>()._eventType )
                {
                    case TresureEvent.EventType.ItemReplace:
                    case TresureEvent.EventType.EquipReplace:
                        GetComponent<TresureEvent>().CheckItemSlotAndGetTreasure();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// アイテム、装備いずれかの画面切り替え用
    /// </summary>
    public void ChangeWindowButton1Click(){
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Unlike ItemButtonClick, this forces the item list on instead of toggling it, and closes
        // status, warp and skill.
        _NormalEvent.ItemWindow.SetActive(true);
        _NormalEvent.EquipWindow.SetActive(false);
        _NormalEvent.StatusWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);

        ItemUseButton.SetActive(true);
        DisposeButton.SetActive(true);
        ItemConfirmButton_L.SetActive(false);
        ItemConfirmButton_R.SetActive(false);
        ItemMainText.text = "アイテム名\nアイテム効果";
        ItemUseButtonText.text = "使う";
        CancelButtonText.text = "捨てる";

        if( _NormalEvent.ItemWindow.activeSelf )
        {
            ItemButton.GetComponent<Image>().sprite =
                Resources.Load<Sprite>(imagePath+"Cancelbutton");
            StatusButton.GetComponent<Image>().sprite =
                Resources.Load<Sprite>(imagePath+"Statusbutton");            
        }
        else
        {
            ItemButton.GetComponent<Image>().sprite =
                Resources.Load<Sprite>(imagePath+"Cancelbutton");
        }
    }


    public void ChangeWindowButton2Click(){
        
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        _NormalEvent.ItemWindow.SetActive(false);
        // Toggles the equipment list while forcing the item list off, so repeated presses open and
        // close the equipment list.
        _NormalEvent.EquipWindow.SetActive(!_NormalEvent.EquipWindow.activeSelf);
        EquipButton.SetActive(true);
        EquipDisposeButton.SetActive(true);
        _NormalEvent.StatusWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);

        // Item actions do not apply to equipment, so use and dispose are hidden and the equipment
        // discard yes/no pair is reset to hidden.
        ItemUseButton.SetActive(false);
        DisposeButton.SetActive(false);
        EquipConfirmButton_L.SetActive(false);
        EquipConfirmButton_R.SetActive(false);
        EquipButtonText.text = "装備";
        EquipDisposeButtonText.text = "捨てる";
        // This hint replaces any earlier discard prompt left in EquipMainText.
        EquipMainText.text = "武器のタイプを変更するとカードはリセットされます";

        // This flag is read after the toggle. When the list has just opened, the item button
        // becomes the cancel button and the equipment list is rebuilt from current data.
        if( _NormalEvent.EquipWindow.activeSelf )
        {
            ItemButton.GetComponent<Image>().sprite =
                Resources.Load<Sprite>(imagePath+"Cancelbutton");
            StatusButton.GetComponent<Image>().sprite =
                Resources.Load<Sprite>(imagePath+"Statusbutton");      
            CancelButton.SetActive(false);
            ItemUseButton.SetActive(false);
            _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().UpdateItemList();
           
            // Opening the equipment list advances the tutorial while one is running.
            if (TutorialController.GetInstance().IsInTutorial())
            {
                TutorialController.GetInstance().PlayNext();
            }
        }
        else
        {
            ItemButton.GetComponent<Image>().sprite =
                Resources.Load<Sprite>(imagePath+"Itembutton");
        }   
    }


    public void StatusButtonClick()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // The grow-type button and the status message window are shown on every press, even when
        // the press closes the status window.
        GrowTypeButton.SetActive(true);      
        // Toggles the status window and closes the item, equipment, warp and skill windows, so the
        // status window is shown alone.
        _NormalEvent.StatusWindow.SetActive(!_NormalEvent.StatusWindow.activeSelf);
        _NormalEvent.ItemWindow.SetActive(false);
        _NormalEvent.EquipWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);
        SkillButton.SetActive(false);
        _NormalEvent.StatusMessageWindow.SetActive(true);
        GrowTypeButtonText.text = "成長タイプ変更";

        // When status has just opened, the status button becomes the cancel button and the item
        // button gets its normal sprite back, since the item window was closed above.
        if (_NormalEvent.StatusWindow.activeSelf)
        {
            StatusButton.GetComponent<Image>().sprite =
                Resources.Load<Sprite>(imagePath+"Cancelbutton");
            ItemButton.GetComponent<Image>().sprite =
                Resources.Load<Sprite>(imagePath+"Itembutton");        
            CancelButton.SetActive(false);
            ItemUseButton.SetActive(false);
        }
        else
        {
            StatusButton.GetComponent<Image>().sprite =
                Resources.Load<Sprite>(imagePath+"Statusbutton");
        }
    }
    
    /// <summary>
    /// 開いているウィンドウを閉じ、ボタン表示を元に戻す
    /// </summary>
    public void CloseButtonClick()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Closes the item, warp, stone-add, skill and shop windows but leaves the equipment and
        // status windows as they are. Both menu buttons then get their normal sprites back.
        _NormalEvent.ItemWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _StoneAddController.StoneAddWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);
        _NormalEvent.ShopWindow.SetActive(false);

        SkillButton.SetActive(false);
        CancelButton.SetActive(false);
        ItemButton.GetComponent<Image>().sprite =
            Resources.Load<Sprite>(imagePath+"Itembutton");
        StatusButton.GetComponent<Image>().sprite =
            Resources.Load<Sprite>(imagePath+"Statusbutton");
    }
    //! アイテム廃棄の最終確認のボタン表示
    public void ItemFinalConfirm(){
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Only shows the yes/no pair and writes the prompt into ItemMainText through the
        // NormalEvent instance; nothing is discarded here.
        ItemConfirmButton_L.SetActive(true);
        ItemConfirmButton_R.SetActive(true);
        ItemConfirmButton_LText.text = "はい";
        ItemConfirmButton_RText.text = "いいえ";
        NormalEvent.GetInstance().SetMessageWithEffect("本当に捨てますか？",ItemMainText );
    }
    //! 装備品・武器の最終確認ボタン
    public void EquipFinalConfirm(){
        // Follows the same prompt flow as ItemFinalConfirm, using the equipment yes/no pair and
        // EquipMainText.
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        EquipConfirmButton_L.SetActive(true);
        EquipConfirmButton_R.SetActive(true);
        EquipConfirmButton_LText.text = "はい";
        EquipConfirmButton_RText.text = "いいえ";
		NormalEvent.GetInstance().SetMessageWithEffect("本当に捨てますか？",EquipMainText );
    }
    //! アイテム確認ボタンをしまう
    public void DeleteItemConfirmButton(){
        // Hides the item yes/no pair without changing ItemMainText, so the prompt stays until
        // another handler rewrites it.
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        ItemConfirmButton_L.SetActive(false);
        ItemConfirmButton_R.SetActive(false);
    }
    //! 装備確認ボタンをしまう
    public void DeleteEquipConfirmButton(){
        // Works like DeleteItemConfirmButton for equipment, and also leaves EquipMainText
        // unchanged.
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        EquipConfirmButton_L.SetActive(false);
        EquipConfirmButton_R.SetActive(false);
    }

	// Use this for initialization
	void Start ()
    {
        // Every click handler plays a sound through this reference, so none may be invoked before
        // Start assigns it.
        soundManager = SoundManager.GetInstance();

        // 一覧は初期化時には閉めておく
        _NormalEvent.ItemWindow.SetActive(false);
        // Equipment, skill and the other windows are not closed here, so their starting state
        // comes from the scene.
        _NormalEvent.StatusWindow.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
    }
    //! ボタンの有効化非有効化
    public void EnableButton(GameObject buttonObject, bool isEnable)
    {
        // ボタン有効化
        UnityEngine.UI.Button button = buttonObject.GetComponent<UnityEngine.UI.Button>();
        // Needs a UI Button on the object itself. When one is found, interactable is set and the
        // first active Text on the object or its children is tinted. For example, isEnable false
        // gives colorButtonTextDisable, which is gray by default.
        if (button != null) {
            button.interactable = isEnable;
            // テキストコンポーネントの取得
            Text text = buttonObject.transform.GetComponentInChildren<Text>();
            if ( text != null ) {
                text.color = isEnable ? colorButtonTextEnable : colorButtonTextDisable;
            }
            else {
                // A button without a label keeps the interactable state set above; only the tint
                // is skipped and an error is logged.
                Debug.LogError("EnableButton: text not found " + buttonObject.name);
            }
        }
        else {
            // Without a Button component, the only effect is the error log.
            Debug.LogError("EnableButton: button not found " + buttonObject.name);
        }
    }
}
