/*
 * Keeps the player's owned item IDs as an in-memory list of ints, saved as one comma-separated
 * string under a single PlayerPrefs key, and sets the image of a treasure chest object. Awake
 * loads the list, and every successful add or drop writes it back through Save. Backup and Restore
 * copy that string to and from a second key. ShowItem picks a random item whose rarity the stage
 * allows from the master list held by the ItemStatus reference, and GetItem then adds whichever
 * item was last shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class ItemLoad : MonoBehaviour {
	/// <summary>
	/// Key of the saved ID string; the backup lives under this key with BACKUP_SUFFIX appended.
	/// </summary>
	private const string KEY_ITEM_DATALIST = "ItemLoad.DataList";
	private const string BACKUP_SUFFIX = "Backup";

	public ItemData _ItemData;
	public ItemStatus _ItemStatus;

	private string imagePath = "Images/Item/";

	/// <summary>
	/// Capacity checked by IsCanAddItem, settable in the inspector.
	/// </summary>
	[SerializeField]
	private int maxItemCount = 30;

	/// <summary>
	/// Owned item IDs in pick-up order; duplicates are allowed, and DropItem removes by position,
	/// not by ID.
	/// </summary>
	private List<int> listItem = new List<int>();

	/// <summary>
	/// 宝箱用オブジェクト
	/// </summary>
	public GameObject Item;                 //アイテム

	public string ImagePath
	{
		get { return imagePath; }
	}
	
	public int MaxItemCount
	{
		get { return maxItemCount; }
	}

	public List<int> ListItem
	{
		get { return listItem; }
	}

	[SerializeField]
	private StageDataStatus stageDataStatus;	// ステージ情報

	// Use this for initialization
	void Awake () {
		// 所持アイテムリスト読み込み
		Load();
	}
	
	void Start () {
    }
	// Update is called once per frame
	void Update () {
	}

    //////////////////////////////////////////////
    //
    //  ドロップアイテムチェスト
    //
    //////////////////////////////////////////////

	//アイテムチェストに展開
    public void ShowItem(int stageId)
    {
		_ItemData = new ItemData();

		List<ItemData> list = CreateTreasureItemList(stageId);

		int cnt = list.Count;
		int roll = 0;

		// With no candidates _ItemData stays the blank ItemData made above, so its ItemID is 0.
		// Random.Range on ints excludes the upper bound, so roll runs from 0 to cnt-1; for
		// example, cnt 4 gives 0 to 3.
		if( cnt > 0 ){
			roll = Random.Range(0, cnt);
			_ItemData = list[roll];
		}  
        
        ShowItemImage();

        Debug.Log(   _ItemData.ItemID + ","
                  +  _ItemData.ItemImage );
	}

    /// <summary>
    /// アイテム画像設定
    /// </summary>
    private void ShowItemImage()
    {
        //アイテム画像の設定
        Item.GetComponent<Image>().sprite=Resources.Load<Sprite>(imagePath + _ItemData.ItemImage);
    }

    //////////////////////////////////////////////
    //
    //  ゲットしたアイテムをチェストに表示
    //
    //////////////////////////////////////////////

    //取得アイテムをチェストに展開
    public void ShowItemForBattleEnd(int itemId){

		// Looks the item up in the master data instead of rolling, so the chest shows exactly the
		// item the battle awarded.
		_ItemData = _ItemStatus.GetItemData(itemId);
        
        ShowItemImage();
    }


	//////////////////////////////////////////////////////////
	
	/// <summary>
	/// 保有可能か判定する
	/// </summary>
	public bool IsCanAddItem() {
		return listItem.Count < maxItemCount;
	}

	/// <summary>
	/// 指定アイテムを保有リストへ追加
	/// </summary>
	/// <param name="itemId">アイテムID</param>
	public bool AddItem(int itemId) {
		bool isAdded = false;
		
		// When the list is full nothing is added or saved and false is returned; GetItem ignores
		// that result.
		if ( IsCanAddItem() ) {
			listItem.Add(itemId);
			isAdded = true;
			Save();
		}
		
		return isAdded;
	}
    /// <summary>
    /// アイテムをゲット
    /// </summary>
    public void GetItem()
    {
        AddItem( _ItemData.ItemID );
	}	
	/// <summary>
	/// アイテムを捨てる
	/// </summary>
	/// <param name="index">IDのリスト番号</param>
	public void DropItem( int index ){
		// Throws if index is outside the list, and nothing is saved then.
		listItem.RemoveAt(index);
		Save();
	}

	/// <summary>
	/// 所持アイテムをセーブ
	/// </summary>
	public void Save(bool isFlush = false) {
		PlayerPrefs.SetString(KEY_ITEM_DATALIST, GetStringByIntList(listItem));

		// The string is only handed to PlayerPrefs above; the store is written out only when
		// isFlush is true.
		if (isFlush) {
			PlayerPrefs.Save ();
			Debug.Log ("ItemLoad.Save: isFlush = " + isFlush);
		}
	}

	/// <summary>
	/// バックアップする.
	/// </summary>
	public void Backup() {
		string result = PlayerPrefs.GetString (KEY_ITEM_DATALIST + BACKUP_SUFFIX, string.Empty);
		// Writes only when no backup exists yet, so the first snapshot survives repeated Backup
		// calls until Restore clears it.
		if (result.Length == 0) {
			PlayerPrefs.SetString (KEY_ITEM_DATALIST + BACKUP_SUFFIX, GetStringByIntList(listItem));
		}
	}

	/// <summary>
	/// リストアする.
	/// </summary>
	public void Restore() {
		if (! PlayerPrefs.HasKey (KEY_ITEM_DATALIST + BACKUP_SUFFIX)) {
			PlayerPrefs.SetString (KEY_ITEM_DATALIST, UnityEngine.PlayerPrefs.GetString (KEY_ITEM_DATALIST + BACKUP_SUFFIX));
		} else {
			PlayerPrefs.SetString (KEY_ITEM_DATALIST, PlayerPrefs.GetString (KEY_ITEM_DATALIST + BACKUP_SUFFIX));
		}
		// Clearing the backup lets the next Backup take a fresh snapshot. listItem itself is not
		// reloaded here, so Load must run before the restored list is seen in memory.
		PlayerPrefs.SetString (KEY_ITEM_DATALIST + BACKUP_SUFFIX, string.Empty);
	}

	/// <summary>
	/// チュートリアル用の初期装備をセットする。
	/// </summary>
	public void SetTutorialItem() {
		// Replaces the whole owned list with the single item ID 1.
		SetIntListByString (listItem, "1");
        Save();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Load() {
		string data = string.Empty;
		bool isNewData = false;
		
		// 所持アイテムリスト読み込み
		if (! PlayerPrefs.HasKey(KEY_ITEM_DATALIST)) {
			data = UnityEngine.PlayerPrefs.GetString (KEY_ITEM_DATALIST, string.Empty);
			isNewData = true;
		} else {
			data = PlayerPrefs.GetString (KEY_ITEM_DATALIST, string.Empty);
		}

		SetIntListByString (listItem, data);

		if (isNewData) {
			Save();
		}
	}

	/// <summary>
	/// テスト用にランダムアイテムを追加する。
	/// </summary>
	/// <returns>The random item for test.</returns>
	private IEnumerator AddRandomItemForTest() {
		// Waits until the master item list is filled, since the roll below indexes into it.
		yield return new WaitUntil( ()=> {
			return _ItemStatus.listItem.Count > 0;
		});

		// Tries maxItemCount adds; once the list is full AddItem returns false, so the owned list
		// never passes capacity.
		for (int index = 0; index < maxItemCount; index++) {
			int roll = Random.Range (0, _ItemStatus.listItem.Count);
			AddItem(_ItemStatus.listItem[roll].ItemID);
		}
	}

	/// <summary>
	/// intのリストからカンマ区切りの文字列を取得する。
	/// </summary>
	/// <returns>The string by int list.</returns>
	/// <param name="list">List.</param>
	public static string GetStringByIntList(List<int> list) {
		// Joins with commas and no trailing separator: [1, 5, 3] gives "1,5,3", and an empty list
		// gives an empty string.
		string result = string.Empty;
		foreach (int id in list) {
			if (result.Length > 0) {
				result += ",";
			}
			result += id.ToString ();
		}

		return result;
	}

	/// <summary>
	/// カンマ区切りの文字列をリストに設定する。
	/// </summary>
	/// <returns>The string by int list.</returns>
	/// <param name="list">List.</param>
	public static void SetIntListByString(List<int> list, string data) {
		// The target list is cleared first, so this replaces rather than appends. Empty pieces are
		// skipped: "1,,3" gives [1, 3] and an empty string gives an empty list. A non-numeric
		// piece makes int.Parse throw.
		list.Clear ();
		string[] dataList = data.Split (new char[]{ ',' });
		foreach (string d in dataList) {
			if (d.Length > 0) {
				list.Add(int.Parse(d));
			}
		}
	}

	/// <summary>
	/// 宝箱の中身一覧。
	/// </summary>
	/// <returns>The treasure item list.</returns>
	/// <param name="stageId">Stage identifier.</param>
	public List<ItemData> CreateTreasureItemList(int stageId){

		// The stage's shop rarity level caps the chest; with level 2, items of rarity 1 and 2 pass
		// and rarity 3 does not.
		int rareLv = stageDataStatus.GetData(stageId).ShopItemRareLv;

		List<ItemData> list = new List<ItemData>();

		foreach( ItemData data in _ItemStatus.listItem ){
			if( data.ItemRare <= rareLv ){
				list.Add(data);
			}
		}

		return list;
	}
}
