/*
 * Handles in-app purchases through Unity IAP. On Start it registers four consumable stone packs
 * and one non-consumable ad-removal product, then starts initialization with itself as the store
 * listener. Callers start a purchase with BuyItem or a restore with RestorePurchases, passing a
 * callback. That callback goes into one shared field, and each new call replaces it. The store
 * answers later through ProcessPurchase or OnPurchaseFailed, which map the product ID back to a
 * Type, grant crystals or set the ad-removed flag on PlayerData, refresh the status display and
 * report through the stored callback. Purchases can only start after OnInitialized has stored the
 * controller and the extension provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// 課金処理を行うためのスクリプト
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener {

    // 課金処理に利用するプロダクトのID
    public static string productIdAdDelete = "jp.braritor.darkblood.addelete";

    /// <summary>
    /// Each ID must match exactly the ID configured in the store, because GetTypeByProductId
    /// compares them ordinally. An ID that differs only in letter case maps a purchase to
    /// Type.None.
    /// </summary>
    public static string productIdStone30 = "jp.braritor.darkblood.stone30";

    public static string productIdStone100 = "jp.braritor.darkblood.stone100";

    public static string productIdStone200 = "jp.braritor.darkblood.stone200";

    public static string productIdStone500 = "jp.braritor.darkblood.stone500";


    // 課金タイプ
    public enum Type {
        // なし
        None,
        // 魔石30個
        Stone30,
        // 魔石100個
        Stone100,
        // 魔石200個
        Stone200,
        // 魔石500個
        Stone500,
        // 広告削除
        AdDelete,
        // 広告削除の復元
        AdDeleteRestore,
    }

    // ストアコントローラー
    private IStoreController m_StoreController;

    // 課金プロセスを仲介するプロバイダ
    private IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Set in Start. AddCrystal and DeleteAd use it to apply granted items.
    /// </summary>
    private PlayerData playerData;

    /// <summary>
    /// failureReason is Unknown on every success and on restore results. Only OnPurchaseFailed
    /// passes the reason the store actually reported.
    /// </summary>
    public delegate void OnCallbackPurchase(Type typeSelect, bool isSuccess, PurchaseFailureReason failureReason);
    /// <summary>
    /// Only one callback is held. A later BuyItem or RestorePurchases call replaces it, so the
    /// result of a purchase still in flight goes to the newer caller.
    /// </summary>
    private OnCallbackPurchase callbackPurchase;

    /// <summary>
    /// Used only as the wait time in StartDelayCallback.
    /// </summary>
    [SerializeField]
    private float intervalDebugDelayPurchase = 2.0f;    // 課金が失敗したように見せかけることのできるデバッグ用のUI表示する時間

    /// <summary>
    /// Initialization starts here rather than at the first purchase. Until the store reports back,
    /// BuyItem only logs.
    /// </summary>
    void Start() {
        this.playerData = PlayerData.GetInstance();
        // 初期化処理開始
        if (m_StoreController == null) { this.InitializePurchasing(); }
    }

    /// <summary>
    /// 課金初期化
    /// </summary>
    public void InitializePurchasing() {
        // Returns early once OnInitialized has stored both references, so repeated calls do
        // nothing.
        if (IsInitialized()) { return; }

        // 課金モジュールが作られているかどうかを確認する
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // プロダクトID追加
        builder.AddProduct(productIdStone30, ProductType.Consumable);
        builder.AddProduct(productIdStone100, ProductType.Consumable);
        builder.AddProduct(productIdStone200, ProductType.Consumable);
        builder.AddProduct(productIdStone500, ProductType.Consumable);
        // Ad removal is NonConsumable, so the store keeps its ownership and RestorePurchases can
        // bring it back. The stone packs are Consumable and can be bought repeatedly.
        builder.AddProduct(productIdAdDelete, ProductType.NonConsumable);

        // Initialization is asynchronous. The result arrives later in OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// 課金初期化済み判定
    /// </summary>
    private bool IsInitialized() {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// 商品の購入を行う。
    /// </summary>
    /// <param name="type">購入するアイテムの種類</param>
    public void BuyItem( Type type, OnCallbackPurchase callback ) {
        // The callback is stored before the switch. Type.None and Type.AdDeleteRestore match no
        // case, so nothing is bought and the callback is never invoked.
        this.callbackPurchase = callback;
        switch ( type ) {
            case Type.Stone30:
                BuyProductID( productIdStone30 );
                break;
            case Type.Stone100:
                BuyProductID( productIdStone100);
                break;
            case Type.Stone200:
                BuyProductID( productIdStone200 );
                break;
            case Type.Stone500:
                BuyProductID( productIdStone500 );
                break;
            case Type.AdDelete:
                BuyProductID( productIdAdDelete );
                break;
        }
    }
    /// <summary>
    /// If the store is not initialized, or the product is missing or not purchasable, this only
    /// logs and invokes no callback.
    /// </summary>
    void BuyProductID( string productId ) {
        // IAP(課金）開始
        if (IsInitialized() ) {

            // そのプロダクトがあるか取得
            Product product = m_StoreController.products.WithID( productId );

            if ( product != null && product.availableToPurchase ) {
                Debug.Log( string.Format( "Purchasing product asychronously: '{0}'", product.definition.id ) );

                // The outcome arrives asynchronously in ProcessPurchase on success or in
                // OnPurchaseFailed otherwise.
                m_StoreController.InitiatePurchase( product );
            } else {
                Debug.Log( "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase" );
            }
        }
        else {
            Debug.Log( "BuyProductID FAIL. Not initialized." );
        }
    }

    /// <summary>
    /// 購入履歴の復元処理
    /// </summary>
    public void RestorePurchases(OnCallbackPurchase callback)
    {
        // まだ復元されていなかったら復元処理開始
        this.callbackPurchase = callback;
        // Unlike BuyProductID, an uninitialized store here reports failure to the callback at
        // once, typed as AdDeleteRestore.
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            this.CallbackResult(Type.AdDeleteRestore, false, PurchaseFailureReason.Unknown);
            return;
        }

        // 購入履歴の復元処理(iOSのみ)
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer )
        {
            // fetch the Apple store-specific subsystem
            Debug.Log("RestorePurchases started ...");

            // Restored transactions are delivered again through ProcessPurchase, which reapplies
            // ad removal and reports Type.AdDelete. This lambda then reports AdDeleteRestore with
            // the overall success flag.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions(result => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                this.CallbackResult(Type.AdDeleteRestore,result, PurchaseFailureReason.Unknown);
            });
        }
        else
        {
            // On other platforms only this log line is written, and the callback is not invoked.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// 初期化終了時呼ばれる
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        Debug.Log("OnInitialized: PASS");
        // Both references must be set for IsInitialized to return true.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// 初期化失敗時に呼ばれる
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error) {
        // Only logged. The references stay null, so later purchases just log and restores report
        // failure.
        Debug.LogError("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// 各課金処理終了時に呼ばれる
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {

        // 購入アイテムに応じた処理を行う
        Type typeSelect = GetTypeByProductId(args.purchasedProduct.definition.id);
        // For example, the stone100 ID maps to Type.Stone100, which adds 100 crystals before the
        // callback reports success.
        switch (typeSelect) {
            case Type.Stone30:
                AddCrystal(30);
                this.CallbackResult(typeSelect, true,PurchaseFailureReason.Unknown);
                break;
            case Type.Stone100:
                AddCrystal(100);
                this.CallbackResult(typeSelect, true, PurchaseFailureReason.Unknown);
                break;
            case Type.Stone200:
                AddCrystal(200);
                this.CallbackResult(typeSelect, true, PurchaseFailureReason.Unknown);
                break;
            case Type.Stone500:
                AddCrystal(500);
                this.CallbackResult(typeSelect, true, PurchaseFailureReason.Unknown);
                break;
            case Type.AdDelete:
                DeleteAd();
                this.CallbackResult(typeSelect, true, PurchaseFailureReason.Unknown);
                break;
            default:
                Debug.LogError(String.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
                // An unrecognized ID still falls through to Complete below, so the store treats
                // the transaction as finished without anything being granted.
                this.CallbackResult(Type.None,false,PurchaseFailureReason.Unknown);
                break;
        }
        // Complete tells the store the purchase is fully handled and need not be delivered again.
        // All granting above happens synchronously before this return.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// 課金失敗時に呼ばれる
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        // Here storeSpecificId is matched against the same constants that ProcessPurchase matches
        // against definition.id. The callback therefore gets the right Type only when the
        // store-specific ID equals the generic one; otherwise it gets Type.None.
        Debug.Log(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        
        string strProductId = product.definition.storeSpecificId;
        Type type = this.GetTypeByProductId(strProductId);

        this.CallbackResult(type, false, failureReason);
    }

    /// <summary>
    /// プロダクトIDに紐づくタイプを返却する
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    private Type GetTypeByProductId(string productId) {
        // Any ID that matches no constant, including null, leaves the result as None.
        Type result = Type.None;

        if (String.Equals(productId, productIdStone30, StringComparison.Ordinal)) {
            result = Type.Stone30;
        } else if (String.Equals(productId, productIdStone100, StringComparison.Ordinal)) {
            result = Type.Stone100;
        } else if (String.Equals(productId, productIdStone200, StringComparison.Ordinal)) {
            result = Type.Stone200;
        } else if (String.Equals(productId, productIdStone500, StringComparison.Ordinal)) {
            result = Type.Stone500;
        } else if (String.Equals(productId, productIdAdDelete, StringComparison.Ordinal)) {
            result = Type.AdDelete;
        }

        return result;
    }

    /// <summary>
    /// 指定のクリスタル数を追加
    /// </summary>
    /// <param name="num">追加数</param>
    private void AddCrystal(int num) {
        Debug.Log( "AddCrystal:" + num );
        // PlayerData keeps the crystal count. After adding to it, the status display is redrawn
        // with ShowStatus(false).
        this.playerData.AddCrystal( num );
        PlayerStatus.GetInstance().ShowStatus(false);
    }

    /// <summary>
    /// 広告を削除する
    /// </summary>
    private void DeleteAd() {
        Debug.Log( "DeleteAd" );
        // This flag is what makes WarpWindowController.OnClickWarp skip the ad and warp directly.
        this.playerData.IsDeletedAd = true;
        PlayerStatus.GetInstance().ShowStatus(false);
    }

    /// <summary>
    /// コールバックで結果を返却する
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="failureReason"></param>
    private void CallbackResult(Type type,bool isSuccess,PurchaseFailureReason failureReason = PurchaseFailureReason.Unknown) {

        // 即座にコールバックを返却する
        this.CallbackResultExec(type,isSuccess,failureReason);
    }

    /// <summary>
    /// コールバックを実行する
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="failureReason"></param>
    private void CallbackResultExec(Type type, bool isSuccess, PurchaseFailureReason failureReason) {
        // If no callback was ever registered, results are dropped without notice.
        if (this.callbackPurchase != null) {
            this.callbackPurchase(type, isSuccess, failureReason);
        }
    }

    /// <summary>
    /// 検証用の結果待機処理
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="failureReason"></param>
    /// <returns></returns>
    private IEnumerator StartDelayCallback(Type type,bool isSuccess, PurchaseFailureReason failureReason) {
        // Waits intervalDebugDelayPurchase seconds before reporting, instead of reporting
        // immediately as CallbackResult does.
        yield return new WaitForSeconds(this.intervalDebugDelayPurchase);

        this.CallbackResultExec(type,isSuccess,failureReason);
    }

    /// <summary>
    /// 購入失敗時のエラー表示用メッセージを返却する
    /// </summary>
    /// <param name="failureReason"></param>
    /// <returns></returns>
    public string GetErrorMessage(PurchaseFailureReason failureReason) {
        // Maps each failure reason to a message for display. Unknown and any reason not listed
        // share the default branch.
        string msg = "購入処理中にエラーが発生しました。";
        switch (failureReason) {
            case PurchaseFailureReason.UserCancelled:
                msg = "購入がキャンセルされました。";
                break;
            case PurchaseFailureReason.SignatureInvalid:
                msg = "エラー：シグネチャが不正です。";
                break;
            case PurchaseFailureReason.DuplicateTransaction:
                msg = "エラー：トランザクションが重複しています。";
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                msg = "エラー：処理中の購入が残っています。";
                break;
            case PurchaseFailureReason.PaymentDeclined:
                msg = "エラー：支払いが拒否されました。";
                break;
            case PurchaseFailureReason.ProductUnavailable:
                msg = "エラー：プロダクトIDが無効です。";
                break;
            case PurchaseFailureReason.PurchasingUnavailable:
                msg = "エラー：購入できませんでした。";
                break;
            case PurchaseFailureReason.Unknown:
                default:
                msg = "エラー：不明なエラーです。";
                break;
        }

        return msg;
    }

}
