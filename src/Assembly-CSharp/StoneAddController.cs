/*
 * Runs an in-game store window where the player picks a stone pack, buys it through the purchaser,
 * or watches an ad for free stones. StoneAddMode fills the window's texts, clears the selection
 * and disables the option button. OnClickBuyItem records the chosen Purchaser.Type in typeSelect,
 * which UpdateButtonStatus reads to colour the choices and enable the buy button. OnClickBuy shows
 * the lock screen and hands typeSelect to purchaser.BuyItem. CallbackPurcaseResult then shows the
 * outcome and hides the lock screen, and Update spins the lock image only while that screen is up.
 * OnClickClose re-enables the option button and runs the callback stored at open time.
 */
using PreviewLabs;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// Awake must run before StoneAddMode or any click handler, because every handler plays a sound
/// through soundManager, which Awake assigns.
/// </summary>
public class StoneAddController : MonoBehaviour {

    //--------------------------------------------
    //  各種表示物
    //--------------------------------------------
    public Text StoneAddText;			// サイズ確認メッセージ
    public Text StoneAddButtonText;		// 魔石追加ボタンのテキスト
    public Text StoneCancelButtonText;	// 魔石追加ボタン戻るボタンのテキスト
    public Text StoneBuyText;			// タイトル
    /// <summary>
    /// The four pack texts map in order to Stone30, Stone100, Stone200 and Stone500 in
    /// UpdateButtonStatus.
    /// </summary>
    public Text StoneBuyChoice01;		// 購入するアイテム（種別１）
    public Text StoneBuyChoice02;		// 購入するアイテム（種別２）
    public Text StoneBuyChoice03;		// 購入するアイテム（種別３）
    public Text StoneBuyChoice04;		// 購入するアイテム（種別４）
    /// <summary>
    /// The ad choice is not coloured by UpdateButtonStatus, so it never shows the selected colour.
    /// </summary>
    public Text StoneBuyChoiceAd;		// 購入するアイテム（動画）

    //--------------------------------------------
    public GameObject		StoneAddWindow;			// 追加ウィンドウ
    public GameObject		StoneAddMessageWindow;	//確認画像
    public UnityEngine.UI.Button		StoneAddButton;			//魔石追加ボタン
    public GameObject		StoneCancelButton;		//戻るボタン

    //--------------------------------------------
    //  アプリ内課金用
    //--------------------------------------------
    [SerializeField] private Purchaser	purchaser;									// 購入管理
    [SerializeField] private AdManager	adManager;									// 動画広告
    /// <summary>
    /// Supplies the enabled and disabled text colours used for both the buy button and the option
    /// button.
    /// </summary>
    [SerializeField] private Button    button;                                      // ボタンコントローラー
    /// <summary>
    /// Its active state is the signal Update checks each frame to decide whether to spin
    /// imageLockScreen.
    /// </summary>
    [SerializeField] private GameObject	lockScreenForPurchase;						// 購入中画面ロック用ウィンドウ
    [SerializeField] private Text		textLockScreen;								// ロックスクリーンテキスト
    [SerializeField] private Text		textLockScreenMessage;						// ロックスクリーンメッセージ
    [SerializeField] private Image		imageLockScreen;							// ロックスクリーンイメージ
    [SerializeField] private UnityEngine.UI.Button		buttonOption;									// オプションボタンオブジェクト
    [SerializeField] private Text		textButtonOption;							// オプションボタンテキスト

    //--------------------------------------------
    [SerializeField] private Color		colorNormal	= Color.green;					// 通常時のボタンテキスト色
    [SerializeField] private Color		colorSelect	= Color.yellow;					// 選択時のボタンテキスト色
    private PlayerData				playerData;									// プレイヤーデータ
    private SoundManager			soundManager;								// サウンドデータ

    //--------------------------------------------
    private Purchaser.Type			typeSelect;									// 選択中の種別
    public delegate void CallbackOnClose();										// 魔石システムからの終了通知
    /// <summary>
    /// Overwritten on every open, so only the most recent StoneAddMode caller is notified; the
    /// parameterless overload stores null.
    /// </summary>
    private CallbackOnClose			callbackOnClose;

    //--------------------------------------------
    // ロックスクリーンのイメージを回転する速度（移行後Imageを調整して下さい）
    //--------------------------------------------
    [SerializeField] private float		rotateImageAngle = 2.0f;


    //--------------------------------------------
    // 魔石のウィンドウを開くための設定
    //--------------------------------------------
    public void StoneAddMode()
    {
        // 終了通知なしで魔石システム開く
        StoneAddMode( null );
    }

    //--------------------------------------------
    // 魔石のウィンドウを開く
    //--------------------------------------------
    public void StoneAddMode( CallbackOnClose callback=null )
	{
        // コールバック登録
        callbackOnClose = callback;

		//--------------------------------------------
		// 効果音を再生
		//--------------------------------------------
		soundManager.PlaySE( SoundManager.SE.ButtonPush );

		//--------------------------------------------
		// オプションを開くボタンを無効化しておく
		//--------------------------------------------
		SetEnableOptionButton( false );

        //--------------------------------------------
        //  魔石追加ウィンドウ画像
        //--------------------------------------------
        StoneAddMessageWindow.SetActive( true );

        //--------------------------------------------
        //  魔石追加ウィンドウ
        //--------------------------------------------
        StoneAddWindow.SetActive( true );

        //--------------------------------------------
        // 追加メッセージ
        //--------------------------------------------
        SetMessage( "注意\nアプリを削除すると現在所持している魔石は\n全て失われます。ご注意ください。" );

        //--------------------------------------------
        //  ショップ名
        //--------------------------------------------
        StoneBuyText.text = "魔石の追加";

		//--------------------------------------------
		//  ショップ品一覧
		//--------------------------------------------
		StoneBuyChoice01.text = "魔石を３０コ購入\n１２０円";
		StoneBuyChoice02.text = "魔石を１００コ購入（１０コお得）\n３６０円";
		StoneBuyChoice03.text = "魔石を２００コ購入（５０コお得）\n６００円";
		StoneBuyChoice04.text = "魔石を５００コ購入（２００コお得）\n１２００円";
		// The ten stones named here match the amount AddCrystalByWatchMovie grants.
		StoneBuyChoiceAd.text = "魔石を１０コもらう\n（動画広告が流れます）";

        //--------------------------------------------
        // ボタン名
        //--------------------------------------------
        StoneAddButtonText.text = "購入";

        //--------------------------------------------
        // ボタン名
        //--------------------------------------------
        StoneCancelButtonText.text = "やめる";

        //--------------------------------------------
        // 初期化
        //--------------------------------------------
        typeSelect = Purchaser.Type.None;

        // With typeSelect just reset to None, this paints all four choices in colorNormal and
        // makes the buy button non-interactable.
        UpdateButtonStatus();
	}

    //--------------------------------------------
    // Use this for initialization
    //--------------------------------------------
    void Awake()
	{
		//--------------------------------------------
		// プレイヤーデータを取得
		//--------------------------------------------
		playerData = PlayerData.GetInstance();

		//--------------------------------------------
		// サウンドを取得
		//--------------------------------------------
		soundManager = SoundManager.GetInstance();
	}

    void Start()
    {
    }
    
    //--------------------------------------------
    //  Update is called once per frame
    //--------------------------------------------
    void Update()
	{
        // The lock screen is active only between OnClickBuy and CallbackPurcaseResult, so the
        // spinner runs just while a purchase is pending.
        if ( lockScreenForPurchase.activeSelf == true )
        {
            // The rotation is applied once per frame, so its speed depends on frame rate; with the
            // default 2 degrees per frame, 60 fps gives 120 degrees per second.
            RotateImageForPurchasing();
        }
    }

	//--------------------------------------------
	// 動画を見て魔石を増やす
	//--------------------------------------------
	public void OnClickWatchAdMovie()
	{
		// Stones are added only when the ad reports true; a false result adds nothing and shows no
		// message.
		adManager.ShowAd( isWatched => { if ( isWatched ) { AddCrystalByWatchMovie(); } } );
	}

	//--------------------------------------------
	// 動画視聴時のコールバック
	//--------------------------------------------
	public void AddCrystalByWatchMovie()
	{
		//--------------------------------------------
		// 魔石を増やす
		//--------------------------------------------
		playerData.AddCrystal( 10 );
	}

    //--------------------------------------------
    //  ボタンのテキストカラー変更
    //--------------------------------------------
    private void UpdateButtonColor( Text text, bool isSelect )
    {
        // colorSelect marks the chosen pack and colorNormal every other pack.
        text.color = isSelect ? colorSelect : colorNormal;
    }

    //--------------------------------------------
    //  ボタンのテキストカラー変更
    //--------------------------------------------
    private void UpdateButtonStatus()
    {
        // Each choice is compared against typeSelect separately, so at most one of the four is
        // highlighted at a time.
        UpdateButtonColor( StoneBuyChoice01, typeSelect == Purchaser.Type.Stone30 );    // 魔石　３０個
        UpdateButtonColor( StoneBuyChoice02, typeSelect == Purchaser.Type.Stone100 );   // 魔石　１００個
        UpdateButtonColor( StoneBuyChoice03, typeSelect == Purchaser.Type.Stone200 );   // 魔石　２００個
        UpdateButtonColor( StoneBuyChoice04, typeSelect == Purchaser.Type.Stone500 );   // 魔石　５００個

        // Any value other than None enables purchase, including a value that matches none of the
        // four packs.
        bool    isValid = ( typeSelect != Purchaser.Type.None );

        StoneAddButton.interactable     = isValid;
        // The text colour is kept in step with interactable so the button looks disabled whenever
        // it cannot be pressed.
        StoneAddButtonText.color        = isValid ? button.colorButtonTextEnable : button.colorButtonTextDisable;

    }

    //--------------------------------------------
    // ボタンに応じた動作をする
    //--------------------------------------------
    public void OnClickBuyItem( int type )
	{
		//--------------------------------------------
		// 効果音を再生
		//--------------------------------------------
		soundManager.PlaySE( SoundManager.SE.ButtonPush );

        // The int from the UI event is cast without a range check; for example, 99 matches no
        // pack, highlights nothing, yet still enables the buy button if it is not None.
        typeSelect  = (Purchaser.Type)type;

        UpdateButtonStatus();
	}

    //--------------------------------------------
    //  購入ボタンを実行する
    //--------------------------------------------
    public void OnClickBuy()
    {
        //--------------------------------------------
        // 効果音を再生
        //--------------------------------------------
        soundManager.PlaySE( SoundManager.SE.ButtonPush );

        //--------------------------------------------
        //  既に魔石が含まれているので、魔石は等度外する
        //--------------------------------------------
        if ( typeSelect == Purchaser.Type.Stone30 )
        {
            // For Stone30, a buy press only plays the sound: no lock screen appears and BuyItem is
            // never called.
            return;
        }

        //--------------------------------------------
        //  ロックウィンドウ有効化
        //--------------------------------------------
        EnableLockWindow( true );

        //  購入を行う
        purchaser.BuyItem( typeSelect, CallbackPurcaseResult );
    }

    //--------------------------------------------
    // 購入結果
    //--------------------------------------------
    public void CallbackPurcaseResult( Purchaser.Type type, bool isSuccess, PurchaseFailureReason failureReason )
    {
        string  message = "購入処理中にエラーが発生しました。";

        //--------------------------------------------
        // 購入に失敗した場合
        //--------------------------------------------
        if (isSuccess == false)
        {
            // The failure text comes from the purchaser for the given reason and replaces the
            // default message.
            message = purchaser.GetErrorMessage( failureReason );

            //--------------------------------------------
            // 効果音を再生
            //--------------------------------------------
            soundManager.PlaySE( SoundManager.SE.AttackMiss );
        }
        else
        {
            //--------------------------------------------
            // 効果音を再生
            //--------------------------------------------
            soundManager.PlaySE( SoundManager.SE.ButtonPush );

            //--------------------------------------------
            // 購入成功
            //--------------------------------------------
            message = "ご購入いただきありがとうございました。";
        }

        //--------------------------------------------
        // メッセージ表示
        //--------------------------------------------
        SetMessage( message );

        //--------------------------------------------
        // ロックスクリーン無効化
        //--------------------------------------------
        EnableLockWindow( false );
    }

    //--------------------------------------------
    // ロックウィンドウ有効無効化
    //--------------------------------------------
    void EnableLockWindow( bool isEnable )
    {
        // Both texts are rewritten on every call, including when the screen is being hidden.
        textLockScreen.text         = "購入中です";
        textLockScreenMessage.text  = "処理の終了には\n時間がかかる場合があります\n\n処理中に強制終了した場合\nデータが破損する恐れがあります";




        // Activating this blocks input during the purchase and starts the rotation in Update;
        // deactivating it stops both.
        lockScreenForPurchase.SetActive( isEnable );
    }

    //--------------------------------------------
    // メッセージを設定する
    //--------------------------------------------
    void SetMessage( string msg )
    {
        // Both the opening notice and purchase results go to this single text, so each call
        // replaces the previous message.
        StoneAddText.text = msg;
    }

    //--------------------------------------------
    // ロック画面用イメージの回転
    //--------------------------------------------
    void RotateImageForPurchasing()
    {
        // Transform.Rotate with no space argument turns the image about its own local Y axis.
        imageLockScreen.transform.Rotate( 0f, rotateImageAngle, 0f );
    }

    //--------------------------------------------
    //  魔石のウィンドウを閉じる
    //--------------------------------------------
    public void OnClickClose()
	{
		//--------------------------------------------
		// 効果音を再生
		//--------------------------------------------
		soundManager.PlaySE( SoundManager.SE.ButtonPush );

        //--------------------------------------------
        // 魔石ウィンドウ終了
        //--------------------------------------------
        StoneAddWindow.SetActive( false );

		//--------------------------------------------
		// オプションを開くボタンを有効化しておく
		//--------------------------------------------
		SetEnableOptionButton( true );

        // コールバック処理が登録されている場合は実行する
        if ( callbackOnClose != null )
        {
            // The callback runs last, after the window is hidden and the option button is
            // re-enabled, so the caller sees the store already closed.
            callbackOnClose();
        }
    }

	//--------------------------------------------
	// オプションを開くボタンの有効無効を設定する
	//--------------------------------------------
	void SetEnableOptionButton( bool isEnable )
	{
		// This is paired with StoneAddMode: it disables the option button on open and re-enables
		// it on close.
		buttonOption.interactable   = isEnable;
		textButtonOption.color      = isEnable ? button.colorButtonTextEnable : button.colorButtonTextDisable;
    }
}
