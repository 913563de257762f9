/*
 * Drives an inventory grid window: it binds slot objects under itemWindow to item ids from
 * ItemLoad, moves a selection cursor, shows descriptions, and routes the Use and Drop buttons
 * either to item effects or, when IsShop is set, to selling and cancelling. Initialize builds
 * three parallel lists (objects, images, ItemSelect) in one order, and UpdateItemList fills them
 * by that index. The chosen slot is held in itemSelect: OnClickItem sets it and ResetSelectCursor
 * clears it. Using, dropping and selling all remove the item by slot index and refresh the grid.
 * In battle, dropping or using a player item also locks input, waits, closes the window and
 * advances the turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイテムウィンドウのアクション制御
/// </summary>
public class ItemWindowController : MonoBehaviour {

	[SerializeField] private ItemLoad itemLoad;
	[SerializeField] private GameObject cursorObject;
	[SerializeField] private Text textItemDescription;
	[SerializeField] private UnityEngine.UI.Button buttonUse;
	[SerializeField] private UnityEngine.UI.Button buttonDrop;
	[SerializeField] private Text textButtonUse;
	[SerializeField] private Text textButtonDrop;
	[SerializeField] private GameObject shopWindow;
	[SerializeField] private Color colorPrice;
	[SerializeField] private Button button;
	[SerializeField] private GameObject itemWindow;


	/// <summary>
	/// Switches button labels, adds the sell price to descriptions, and turns Use into sell and
	/// Drop into close; UpdateItemList refreshes the labels, so set this before calling it.
	/// </summary>
	public bool IsShop { get; set; }

	/// <summary>
	/// Seconds waited before the window closes in battle, and before the random box picks its
	/// outcome.
	/// </summary>
	[SerializeField] public float intervalCloseWindowInBattle = 1.0f;	// 戦闘中にウィンドウを閉じるリード時間（戦闘中何のボタンも押させないことで二重操作防止）

	/// <summary>
	/// Selected slot, or null when nothing is selected; methods that read ItemId or ItemIndex from
	/// it run only from buttons, and EnableButton(false) turns those buttons off whenever this is
	/// cleared.
	/// </summary>
	private ItemSelect itemSelect;

	// アイテム部分
	private List<GameObject> listItemObject = new List<GameObject>();
	/// <summary>
	/// Parallel to listItemObject and listItemSelect: the same index refers to the same slot.
	/// </summary>
	private List<Image> listItemImage = new List<Image>();
	private List<ItemSelect> listItemSelect = new List<ItemSelect>();
	private PlayerData playerData;
	private BattleEvent battleEvent;

	private SoundManager soundManager;

	// Use this for initialization
	void Awake()
	{
		Initialize();
	}

	void Start()
	{
		ResetSelectCursor();
	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Initialize()
	{
		playerData = PlayerData.GetInstance();
		battleEvent = BattleEvent.GetInstance();
		soundManager = SoundManager.GetInstance();

		// Skips rebuilding the lists if they are already filled, so slots are never added twice;
		// the singletons above are still refetched.
		if (listItemImage.Count > 0)
		{
			return;
		}

		// Outer i is the second number (0..4) and inner j the first (1..6), so slots are read row
		// by row: Item1_0..Item6_0, then Item1_1 and so on, up to 30. Names not found are skipped,
		// so with all present, index 7 is Item2_1.
		for (var i = 0; i <= 4; i++)
		{
			for (var j = 1; j <= 6; j++)
			{
				var itemName = string.Format("Item{0}_{1}", j, i);
				var trans = itemWindow.transform.Find(itemName);
				if (trans)
				{
					var go = trans.gameObject;
					listItemObject.Add(go);
					listItemImage.Add(go.GetComponent<Image>());
					listItemSelect.Add(go.GetComponent<ItemSelect>());
				}
			}
		}
		ResetSelectCursor();
	}

	/// <summary>
	/// アイテムリストの更新
	/// </summary>
	public void UpdateItemList()
	{
		UpdateButtonText();

		// Indexes listItemSelect up to MaxItemCount, so Initialize must have found at least that
		// many slots. Slots past ListItem.Count become empty: id 0 and image Item000. Example: 3
		// items and MaxItemCount 8 fill slots 0-2 and clear 3-7.
		var maxItemCount = itemLoad.MaxItemCount;
		for (var i = 0; i < maxItemCount; i++)
		{
			var imgName = "Item000";
			var itemId = 0;
			if (itemLoad.ListItem.Count > i)
			{
				itemId = itemLoad.ListItem[i];
				imgName = itemLoad._ItemStatus.GetItemData(itemId).ItemImage;
			}
			listItemSelect[i].ItemId = itemId;
			listItemSelect[i].ItemIndex = i;
			listItemImage[i].sprite = Resources.Load<Sprite>(itemLoad.ImagePath + imgName);
		}
	}

	/// <summary>選択カーソル、アイテム説明のリセット</summary>
	public void ResetSelectCursor(bool isResetDescription = true)
	{
		cursorObject.SetActive(false);
		itemSelect = null;

		// Use and sell pass false so their result message stays on screen.
		if (isResetDescription)
		{
			UpdateItemDescription(-1);
		}
		EnableButton(false);
	}

	/// <summary>アイテム操作ボタンの有効化</summary>
	private void EnableButton(bool isEnable)
	{
		buttonUse.interactable = isEnable;
		buttonDrop.interactable = isEnable;
		textButtonUse.color = isEnable ? button.colorButtonTextEnable : button.colorButtonTextDisable;
		textButtonDrop.color = isEnable ? button.colorButtonTextEnable : button.colorButtonTextDisable;
	}

	/// <summary>アイテム操作ボタン名の更新</summary>
	private void UpdateButtonText()
	{
		textButtonUse.text = !IsShop ? "使う" : "売る";
		textButtonDrop.text = !IsShop ? "捨てる" : "やめる";
	}

	/// <summary>アイテム押下時のカーソル移動、アイテム説明の更新</summary>
	public void OnClickItem(GameObject gameObject, int itemId)
	{
		// Copies the slot's local position, so the cursor lands on the slot only when both share
		// one parent space.
		cursorObject.transform.localPosition = gameObject.transform.localPosition;
		cursorObject.SetActive(true);
		UpdateItemDescription(itemId);
		// The selection comes from the clicked object; the itemId argument is only used for the
		// description.
		itemSelect = gameObject.GetComponent<ItemSelect>();
		EnableButton(true);
	}

	/// <summary>アイテム説明の更新</summary>
	private void UpdateItemDescription(int itemId)
	{
		var itemData = itemLoad._ItemStatus.GetItemData(itemId);
		var itemName = "アイテム名";
		var itemEffect = "アイテム効果";
		if (itemData != null)
		{
			itemName = itemData.ItemName;
			itemEffect = itemData.ItemComment1;

			// shop
			if (IsShop)
			{
				// Appends the sell price in a rich-text color tag built from colorPrice.
				itemName += string.Format (" <color={0}>売値 {1}</color>", Lib.GetColorString (colorPrice), itemData.SellPrice);
			}
		}
		textItemDescription.text = itemName + "\n" + itemEffect;
	}

	/// <summary>アイテム破棄キャンセル</summary>
	public void CancelDropItem()
	{
		// Puts back the selected item's description, replacing any message written by ShowMessage.
		UpdateItemDescription(itemSelect.ItemId);
	}

	/// <summary>アイテムを捨てる</summary>
	public void DropItem()
	{
		// Item data is read first because ResetSelectCursor below nulls itemSelect and the name is
		// still needed for the message.
		var itemData = itemLoad._ItemStatus.GetItemData(itemSelect.ItemId);
		itemLoad.DropItem(itemSelect.ItemIndex);
		UpdateItemList();
		// The reset clears the description, so the drop message must be written after it.
		ResetSelectCursor();
		ShowMessage(string.Format("{0}を捨てた。", itemData.ItemName));

		if (battleEvent.IsInBattle)
		{
			StartCloseWindowInBattle();
		}
	}

	/// <summary>アイテムタブ押下 → 説明ウィンドウの更新</summary>
	public void OnClickItemTab()
	{
		soundManager.PlaySE(SoundManager.SE.ButtonPush);
		if (itemSelect)
		{
			UpdateItemDescription(itemSelect.ItemId);
		}
		else
		{
			ResetSelectCursor();
		}
	}

	/// <summary>アイテムを使う、紛れて商品を売却</summary>
	public void UseItem()
	{
		// In a shop the Use button sells instead.
		if (IsShop)
		{
			SellItem();
			return;
		}

		var itemData = itemLoad._ItemStatus.GetItemData(itemSelect.ItemId);

		// Enemy-target items are refused outside battle and the item is kept.
		if (!BattleEvent.GetInstance().IsInBattle && itemData.Target == ItemData.TargetType.Enemy)
		{
			ShowMessage ("これは敵に効果があるアイテムだ。\n戦闘中に使おう。");
			return;
		}
		var msg1 = string.Format("{0}を使った！", itemData.ItemName);
		// Each handler consumes the item only when its effect applies; effect types not listed
		// here do nothing.
		switch (itemData.Type)
		{
		case ItemData.EffectType.Antidote:
			// 毒を治す
			UseItemAntidote(itemData, msg1);
			break;
		case ItemData.EffectType.Blinding:
			// 煙幕
			UseItemBlinding(itemData, msg1);
			break;
		case ItemData.EffectType.CompleteRecovery:
			// 完全回復
			UseItemCompleteRecovery(itemData, msg1);
			break;
		case ItemData.EffectType.CurseCancelation:
			// 呪いを治す
			UseItemCurseCancelation(itemData, msg1);
			break;
		case ItemData.EffectType.Damage:
			// ダメージを与える
			UseItemDamage(itemData, msg1);
			break;
		case ItemData.EffectType.Escape:
			// 脱出
			UseItemEscape(itemData, msg1);
			break;
		case ItemData.EffectType.Healing:
			// HPを回復
			UseItemHealing(itemData, msg1);
			break;
		case ItemData.EffectType.LevelUp:
			// 経験地を獲得
			UseItemLevelUp(itemData, msg1);
			break;
		case ItemData.EffectType.RandomBox:
			// ランダムに効果
			StartCoroutine(UseItemRandomBox(itemData, msg1));
			break;
		case ItemData.EffectType.RecoverStone:
			// 石化を治す
			UseItemRecoverStone(itemData, msg1);
			break;
		case ItemData.EffectType.LevelUpCard:
			UseItemLevelUpCard(itemData, msg1);
			break;
		}

	}

	/// <summary>使用済みアイテムの破棄と選択解除</summary>
	private void DropUsedItem()
	{
		// Removes the slot by ItemIndex before ResetSelectCursor nulls itemSelect; the description
		// is kept for the result message.
		itemLoad.DropItem(itemSelect.ItemIndex);
		ResetSelectCursor (false);
		UpdateItemList();
	}

	/// <summary>アイテム使用後の処理</summary>
	private void UseItemAfter()
	{
		DropUsedItem();

		// 戦闘中に使用したらタイムリードしてウィンドウクローズ
		if (battleEvent.IsInBattle)
		{
			StartCloseWindowInBattle();
		}
	}

	/// <summary>
	/// アイテムの説明ウィンドウにメッセージ表示
	/// </summary>
	/// <param name="msg1">Message1.</param>
	/// <param name="msg2">Message2.</param>
	private void ShowMessage(string msg1, string msg2 = "")
	{
		// Always writes a line break, so an empty msg2 leaves a blank second line.
		textItemDescription.text = string.Format("{0}\n{1}", msg1, msg2);
	}

	/// <summary>毒治療効果のアイテム</summary>
	private void UseItemAntidote (ItemData itemData, string msg1)
	{
		// 自由に使える
		if (itemData.Target == ItemData.TargetType.Player)
		{
			// Returns whether poison was cured; if not, only a message is shown and the item
			// stays. The enemy-target branch does nothing.
			var isRecovery = playerData.RecoverPoisonByItem();
			if (isRecovery)
			{
				soundManager.PlaySE(SoundManager.SE.HpRecoverry);
				ShowMessage(msg1, itemData.ItemComment2);
				UseItemAfter();
			}
			else
			{
				ShowMessage("今は毒状態ではない。");
			}
		}
		// 敵の攻撃 戦闘外は不要のはず
		else
		{
		}
	}

	/// <summary>石化治療効果のアイテム</summary>
	private void UseItemRecoverStone (ItemData itemData, string msg1)
	{
		// 自由に使える
		if (itemData.Target == ItemData.TargetType.Player)
		{
			var isRecovery = playerData.RecoveryStoneByItem();
			if (isRecovery)
			{
				soundManager.PlaySE(SoundManager.SE.HpRecoverry);
				ShowMessage(msg1, itemData.ItemComment2);
				UseItemAfter();
			}
			else
			{
				ShowMessage("今は石化状態ではない。");
			}
		}
		// 敵の攻撃 戦闘外は不要のはず
		else
		{
		}
	}

	/// <summary>呪い治療効果のアイテム</summary>
	private void UseItemCurseCancelation (ItemData itemData, string msg1)
	{
		// 自由に使える
		if (itemData.Target == ItemData.TargetType.Player)
		{
			var isRecovery = playerData.RecoveryCurseByItem();
			if (isRecovery)
			{
				soundManager.PlaySE(SoundManager.SE.HpRecoverry);
				ShowMessage(msg1, itemData.ItemComment2);
				UseItemAfter();
			}
			else
			{
				ShowMessage("今は呪われていない。");
			}
		}
		// 敵の攻撃 戦闘外は不要のはず
		else
		{
		}
	}

	/// <summary>完全回復効果のアイテム</summary>
	private void UseItemCompleteRecovery (ItemData itemData, string msg1, bool isUseForce = false)
	{
		// 自由に使える
		var isRecovery = playerData.RecoveryComplete ();
		// isUseForce consumes the item even when nothing was recovered; the switch in UseItem
		// never passes it.
		if (isRecovery || isUseForce)
		{
			soundManager.PlaySE(SoundManager.SE.HpRecoverry);
			ShowMessage(msg1, itemData.ItemComment2);
			UseItemAfter();
		}
		else
		{
			ShowMessage("今は完全回復状態だ。");
		}
	}

	/// <summary>回復効果のアイテム</summary>
	private void UseItemHealing(ItemData itemData, string msg1)
	{
		// 自由に使える
		if (itemData.Target == ItemData.TargetType.Player)
		{
			// The amount healed fills the {0} placeholder of ItemComment2, e.g. 30 HP healed gives
			// that comment with 30 in place of {0}.
			var recoveryHP = playerData.RecoveryHpByItem(itemData.EffectVolume);
			if (recoveryHP > 0)
			{
				soundManager.PlaySE(SoundManager.SE.HpRecoverry);

				ShowMessage(msg1, string.Format(itemData.ItemComment2, recoveryHP));
				PlayerStatus.GetInstance().ShowStatus (false);
				UseItemAfter();
			}
			else
			{
				ShowMessage("HPは満タンだ。");
			}
		}
	}

	/// <summary>レベルアップ効果のアイテム</summary>
	private void UseItemLevelUp (ItemData itemData, string msg1, bool isUseForce = false)
	{
		// 自由に使える
		var levelUpCount = playerData.LevelUpByItem ();
		if (levelUpCount > 0)
		{
			soundManager.PlaySE(SoundManager.SE.LvUp);
			ShowMessage(msg1, string.Format(itemData.ItemComment2, levelUpCount));
			UseItemAfter();
		}
		else
		{
			ShowMessage ("しかし、何も起こらなかった。");
			// Only a forced use consumes the item when no level was gained.
			if (isUseForce)
			{
				UseItemAfter ();
			}
		}
	}

	/// <summary>戦闘中のアイテム使用時にウィンドウを閉じる</summary>
	void CloseWindowForUseBattleItem ()
	{
		// Closes at once with input disabled; unlike CloseWindowAndAddTurn there is no wait and no
		// AddTurn here.
		button._NormalEvent.DisableInput();
		button.ItemButtonClick();
	}

	/// <summary>煙幕のアイテム</summary>
	private void UseItemBlinding (ItemData itemData, string msg1)
	{
		// プレイヤー
		if (itemData.Target == ItemData.TargetType.Player)
		{
			// 自分に煙幕は無し
			Debug.LogError ("煙幕のターゲットがプレイヤーになっています");
		}
		// エネミー
		else
		{
			// The item is removed and the window closed before BattleEvent applies the effect.
			DropUsedItem ();
			CloseWindowForUseBattleItem ();
			battleEvent.UseItemBlinding(itemData, msg1);
		}
	}

	/// <summary>ダメージを与えるアイテム</summary>
	private void UseItemDamage (ItemData itemData, string msg1)
	{
		// プレイヤー
		if (itemData.Target == ItemData.TargetType.Player)
		{
			// 自分にダメージは無し
			Debug.LogError ("煙幕のターゲットがプレイヤーになっています");
		}
		// エネミー
		else
		{
			DropUsedItem ();
			CloseWindowForUseBattleItem ();
			battleEvent.UseItemDamage(itemData, msg1);
		}
	}

	/// <summary>脱出のアイテム</summary>
	private void UseItemEscape (ItemData itemData, string msg1)
	{
		// プレイヤー
		if (itemData.Target == ItemData.TargetType.Player)
		{
			// A player target only logs an error; the item is not consumed.
			Debug.LogError ("煙幕のターゲットがプレイヤーになっています");
		}
		// エネミー
		else
		{
			DropUsedItem ();
			CloseWindowForUseBattleItem ();
			battleEvent.UseItemEscape(itemData, msg1);
		}
	}

	/// <summary>ランダム効果のアイテム</summary>
	private IEnumerator UseItemRandomBox (ItemData itemData, string msg1)
	{
		// 二重操作防止（戦闘中限定、戦闘外ではまだ使わない）
		battleEvent._NormalEvent.DisableInput();

		// Input was disabled just above, so nothing can be pressed while the message shows and the
		// coroutine waits.
		ShowMessage (msg1, itemData.ItemComment2);
		yield return new WaitForSeconds(intervalCloseWindowInBattle);

		// Integer Random.Range excludes the upper bound, so 0, 1 and 2 each have a one-in-three
		// chance.
		var type = Random.Range(0, 3);
		switch (type)
		{
		case 0:
			// レベルアップ
			if (playerData.LevelUpByItem() > 0)
			{
				PlayerStatus.GetInstance().ShowStatus(false);
				ShowMessage("なんとレベルが上がった！");
				soundManager.PlaySE(SoundManager.SE.LvUp);
			}
			else
			{
				ShowMessage("しかし、何も起こらなかった。");
			}
			// The box is consumed whatever the outcome.
			UseItemAfter();
			break;
		case 1:
			// 完全回復
			playerData.RecoveryComplete();
			PlayerStatus.GetInstance().ShowStatus(false);
			soundManager.PlaySE(SoundManager.SE.HpRecoverry);
			ShowMessage(string.Format("なんと、完全回復した！", playerData.PlayerName));
			UseItemAfter();
			break;
		case 2:
			// HP1
			ShowMessage(string.Format("なんと、{0}のHPが1になってしまった！！", playerData.PlayerName));
			// Damage of PlayerHp - 1 leaves 1 HP, e.g. 40 HP takes 39; at 1 HP the damage is 0.
			playerData.AddDamage(playerData.PlayerHp - 1);
			soundManager.PlaySE(SoundManager.SE.Monster_Cut);
			PlayerStatus.GetInstance().ShowStatus(false);
			UseItemAfter();
			break;
		}

		// Input disabled at the start is turned back on once the outcome is applied.
		battleEvent._NormalEvent.EnableInput(false);
	}

	/// <summary>レベルアップカードのアイテム</summary>
	private void UseItemLevelUpCard (ItemData itemData, string msg1)
	{
		// 自由に使える
		bool levelUp = CardManager.GetInstance().LevelUp(1);
		// LevelUp(1) returning false means the card could not be raised, so the item is kept.
		if (levelUp)
		{
			soundManager.PlaySE(SoundManager.SE.CardMatch);
			ShowMessage(msg1, itemData.ItemComment2);
			UseItemAfter();
		}
		else
		{
			ShowMessage("既にカードは最強の状態だ。");
		}
	}

	/// <summary>使用 or 破棄（＋やめる）</summary>
	public void OnClickDropButton()
	{
		soundManager.PlaySE(SoundManager.SE.ButtonPush);
		// Outside a shop Drop opens the final confirmation; in a shop it acts as the close action.
		if (!IsShop)
		{
			button.ItemFinalConfirm();
		}
		else
		{
			button.ItemButtonClick();
		}
	}

	/// <summary>アイテムを売却</summary>
	void SellItem()
	{
		ShowMessage("毎度あり。");
		var itemData = itemLoad._ItemStatus.GetItemData(itemSelect.ItemId);
		// Gold is added from the sell price before the slot is removed; selling never triggers the
		// battle close.
		playerData.AddGold(itemData.SellPrice);
		itemLoad.DropItem(itemSelect.ItemIndex);
		ResetSelectCursor (false);
		UpdateItemList();
	}

	/// <summary>戦闘中ウィンドウ操作時にある程度リードしてから閉じる</summary>
	public void StartCloseWindowInBattle()
	{
		StartCoroutine (CloseWindowAndAddTurn());
	}

	/// <summary>戦闘中ウィンドウ操作時にある程度リードしてから閉じる</summary>
	private IEnumerator CloseWindowAndAddTurn ()
	{
		// Input stays disabled for the whole wait so no second action can start; then the window
		// closes and the battle advances one turn.
		button._NormalEvent.DisableInput();
		yield return new WaitForSeconds(intervalCloseWindowInBattle);
		button.ItemButtonClick();
		battleEvent.AddTurn (1);
	}

	/// <summary>戦闘中のメッセージ表示（戦闘ウィンドウに表示させてる場合）</summary>
	private void ShowBattleMessage(string msg1, string msg2 = "")
	{
		battleEvent.SetMessage(msg1 + "\n" + msg2);
	}
}
