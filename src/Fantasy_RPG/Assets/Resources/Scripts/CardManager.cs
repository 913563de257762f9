/*
 * Builds and manages a fixed row of card UI objects and keeps their card IDs and the card-screen
 * visibility in PreviewLabs.PlayerPrefs. Awake creates the cards and fills parallel lists of
 * status, image, frame and transform components, so every card index refers to the same slot in
 * each list. Load reads the saved ID list, with Unity PlayerPrefs used when the PreviewLabs key is
 * absent, and draws each slot or deals a fresh card. During play, drag helpers test overlap
 * between cards of the same ID, a skill is chosen when three or more enabled cards share an
 * effect, and coroutines flash the frames and then replace the cards used. Most changes to a card
 * end in Save, which rewrites the full ID list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

/// <summary>
/// カード管理
/// </summary>
public class CardManager : MonoBehaviour {
    [SerializeField]
    private CanvasScaler canvasScaler;
    public GameObject cardPrefab;
    public Transform cardParent;
    public CardLoad _CardLoad;
    public SkillLoad _SkillLoad;
    [SerializeField]
    private GameObject cardScreen;
    [SerializeField]
    private Image imageSkillButtonEffect; // スキルボタンのエフェクト
    /// <summary>
    /// Cards with an ID of 50 or more are excluded from same-ID merge highlighting and overlap
    /// matching, and LevelUp adds 10 only while an ID is below this.
    /// </summary>
    private const int MaxCardId = 50; // 最大の武器ID。これ以上は進化できない。

    public int CardMax = 5; // カードの最大数
    [SerializeField]
    private Color colorCardRect = Color.yellow; // カード枠の色

    [SerializeField]
    public float cardAttackMoveRate = 0.5f; // カードを攻撃で使うときの移動を何分の１にするか

    /// <summary>
    /// Index i in this list and in the four lists below always refers to the same card, because
    /// CardCreate adds to all of them in one loop.
    /// </summary>
    public List<GameObject> cardList = new List<GameObject>();
    private List<CardStatus> listCardStatus = new List<CardStatus>();
    private List<Image> listCardImage = new List<Image>();
    /// <summary>
    /// Holds CardMax card frames plus the skill button effect as one extra last entry, so loops
    /// over the whole list also flash or hide the button.
    /// </summary>
    private List<Image> listCardImageRect = new List<Image>();
    private List<RectTransform> listCardRectTransform = new List<RectTransform>();
    private const string imagePath = "Images/Card/";

    /// <summary>
    /// Reused buffers for Save and Load. listWorkSave also keeps the IDs from the most recent Save,
    /// and Backup writes that copy.
    /// </summary>
    private List<int> listWorkSave = new List<int>();
    private List<int> listWorkLoad = new List<int>();

    private const string KEY_LIST_CARD_ID = "CardManager.ListCardId";

    // 表示中かどうかのフラグキー
    private const string KEY_IS_SHOW_CARD_SCREEN = "CardManager.IsShowCardScreen";

    // 退避時の保存
    private const string BACKUP_SUFFIX = "Backup";

    private TutorialController tutorialController;

    /// <summary>
    /// カードが移動できる最小のX位置
    /// </summary>
    public float MinCardX { get; set; }
    /// <summary>
    /// カードが移動できる最小のY位置
    /// </summary>
    public float MinCardY { get; set; }
    /// <summary>
    /// カードが移動できる最大のX位置
    /// </summary>
    public float MaxCardX { get; set; }
    /// <summary>
    /// カードが移動できる最大のY位置
    /// </summary>
    public float MaxCardY { get; set; }

    /// <summary>
    /// カード枠:true なら無効化対象になっています
    /// </summary>
    [HideInInspector]
    public bool isChangeSkillDisable = false;
    [HideInInspector]
    public CardStatus.Effect typeSkillEffect;
    private int countSkillShowing = 0;
    private bool isShowSkill = false;

    /// <summary>
    /// Indexed by the integer value of each CardStatus.Effect. GetSkillData refills it on every
    /// call.
    /// </summary>
    private int[] listEffectTypeCount = new int[Enum.GetValues(typeof(CardStatus.Effect)).Length];
    private CardTypeNum cardTypeNum = new CardTypeNum();

    // インスタンスの作成
    public static CardManager GetInstance() {
        // シーンからインスタンスを取る
        GameObject gameManager = GameObject.Find("GameManager");
        if (gameManager != null) {
            return gameManager.GetComponent<CardManager>();
        }
        return null;
    }

    /// <summary>
    /// カードを作成
    /// </summary>
    private void CardCreate() {
        RectTransform rectTransform = null;
        for (int ii = 0; ii < CardMax; ii++) {
            // Builds cards left to right. Each card's CardUseCheck gets its index so input
            // handlers can find its slot in the lists.
            GameObject cardObject = Instantiate(cardPrefab, cardParent, false);
            rectTransform = cardObject.GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = new Vector2(GetCardX(ii), 0);
            cardObject.name = "card" + ii;
            cardObject.tag = "card" + ii;
            cardList.Add(cardObject);
            listCardStatus.Add(cardObject.GetComponent<CardStatus>());
            listCardImage.Add(cardObject.GetComponent<Image>());
            listCardImageRect.Add(cardObject.transform.Find("CardRect").gameObject.GetComponent<Image>());
            listCardRectTransform.Add(rectTransform);
            cardObject.GetComponent<CardUseCheck>().CardIndex = ii;
        }
        // Added after the loop so it sits at index CardMax. Loops bounded by CardMax skip it.
        listCardImageRect.Add(imageSkillButtonEffect);

        MinCardY = 0;
        // The drag limits come from the last card made: Y runs from 0 to one card height, and X
        // runs from the first slot's centre to the last slot's centre.
        MaxCardY = rectTransform.rect.height;
        MinCardX = GetCardX(0);
        MaxCardX = GetCardX(CardMax - 1);
        Debug.Log("MaxCardY:" + MaxCardY);

        // Load runs only after all lists are filled, because it indexes them. The Save after it
        // writes whatever Load settled on.
        Load();
        Save();
    }

    /// <summary>
    /// カードの幅を取得
    /// </summary>
    /// <returns></returns>
    private float GetCardWidth() {
        // Splits the canvas reference width evenly. For example, 1000 units and 5 cards give 200
        // units per card.
        return canvasScaler.referenceResolution.x / CardMax;
    }

    /// <summary>
    /// カードのX位置を取得
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private float GetCardX(int index) {
        float cardWidth = GetCardWidth();
        // Starts two widths left of centre. With width 200 this gives -400, -200, 0, 200 and 400,
        // so the row is centred when CardMax is 5.
        float posX = -cardWidth * 2 + cardWidth * index;
        return posX;
    }

    // Use this for initialization
    void Awake() {
        // Cards are created in Awake so that components that use them in their own Start can find
        // them.
        tutorialController = TutorialController.GetInstance();
        CardCreate();
    }

    void Start() {
        SetEnableCard(false);
        // The initial call disables input and greys all cards. Card positions are then handed to
        // CardAction.
        GameObject.FindGameObjectWithTag("GameManager").GetComponent<CardAction>().Getcardposition();
    }

    // Update is called once per frame
    void Update() {
    }

    /// <summary>
    /// カードをすべて作り直す
    /// </summary>
    public void ResetCardAll() {
        // Tries to show the screen (this is refused during battle) and saves. Each ResetCard call
        // also saves, so the stored list is rewritten once per card.
        ShowCardScreen();
        for (int ii = 0; ii < CardMax; ii++) {
            ResetCard(ii);
        }
        Save();
    }

    /// <summary>
    /// 指定したインデックスのカードを作り直す
    /// </summary>
    /// <param name="index"></param>
    public void ResetCard(int index) {
        // In a tutorial the slot becomes the dummy card instead of a dealt one.
        if (tutorialController.IsInTutorial()) {
            SetCardData(index, null);
            return;
        }
        _CardLoad.ShowCard(index);
        Save();
    }

    /// <summary>
    /// カード状態を取得
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public CardStatus GetCardStatus(int cardIndex) {
        // No range check is made. The index must be between 0 and CardMax - 1.
        return listCardStatus[cardIndex];
    }

    /// <summary>
    /// カード画像を取得
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public Image GetCardImage(int cardIndex) {
        return listCardImage[cardIndex];
    }

    /// <summary>
    /// カード表示領域を取得
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public RectTransform GetCardRectTransform(int cardIndex) {
        return listCardRectTransform[cardIndex];
    }

    /// <summary>
    /// カード情報を保存
    /// </summary>
    public void Save(bool isFlush = false) {
        // Saves IDs in slot order. Load reads them back in that order.
        listWorkSave.Clear();
        foreach (CardStatus cardStatus in listCardStatus) {
            listWorkSave.Add(cardStatus.CardID);
        }
        PreviewLabs.PlayerPrefs.SetString(KEY_LIST_CARD_ID, Lib.GetStringByIntList(listWorkSave));
        PreviewLabs.PlayerPrefs.SetInt(KEY_IS_SHOW_CARD_SCREEN, Lib.GetIntValueByBool(IsShowCardScreen()));
        // Without a flush the values are only set in PreviewLabs.PlayerPrefs. A later
        // PreviewLabs.PlayerPrefs.Save call writes them out.
        if (isFlush) {
            PreviewLabs.PlayerPrefs.Save();
        }
    }

    public void Backup() {
        // The backup is written only when the backup key is empty or missing, so an existing
        // backup is never overwritten. It stores the IDs from the last Save, not a fresh read of
        // the cards.
        string backupCardIds = PreviewLabs.PlayerPrefs.GetString(KEY_LIST_CARD_ID + BACKUP_SUFFIX, string.Empty);
        if (backupCardIds.Length == 0) {
            PreviewLabs.PlayerPrefs.SetString(KEY_LIST_CARD_ID + BACKUP_SUFFIX, Lib.GetStringByIntList(listWorkSave));
            PreviewLabs.PlayerPrefs.SetInt(KEY_IS_SHOW_CARD_SCREEN + BACKUP_SUFFIX, Lib.GetIntValueByBool(IsShowCardScreen()));
        }
    }

    public void Restore() {
        // キーがない場合は3.3以前の形式から浸漬のキーに切り替える
        if (PreviewLabs.PlayerPrefs.HasKey(KEY_LIST_CARD_ID + BACKUP_SUFFIX) == false) {
            // 切り替え
            PreviewLabs.PlayerPrefs.SetString(KEY_LIST_CARD_ID, PlayerPrefs.GetString(KEY_LIST_CARD_ID + BACKUP_SUFFIX));
            PreviewLabs.PlayerPrefs.SetInt(KEY_IS_SHOW_CARD_SCREEN, PlayerPrefs.GetInt(KEY_IS_SHOW_CARD_SCREEN + BACKUP_SUFFIX));
        } else {
            // 切り戻し
            PreviewLabs.PlayerPrefs.SetString(KEY_LIST_CARD_ID, PreviewLabs.PlayerPrefs.GetString(KEY_LIST_CARD_ID + BACKUP_SUFFIX));
            PreviewLabs.PlayerPrefs.SetInt(KEY_IS_SHOW_CARD_SCREEN, PreviewLabs.PlayerPrefs.GetInt(KEY_IS_SHOW_CARD_SCREEN + BACKUP_SUFFIX));
        }

        // Emptying the ID backup lets the next Backup call record again.
        PreviewLabs.PlayerPrefs.SetString(KEY_LIST_CARD_ID + BACKUP_SUFFIX, string.Empty);
        PreviewLabs.PlayerPrefs.SetString(KEY_IS_SHOW_CARD_SCREEN + BACKUP_SUFFIX, string.Empty);
    }

    /// <summary>
    /// カード情報をロードする
    /// </summary>
    public void Load() {

        bool isShowCard = true;
        string cardIdListBuff = string.Empty;

        // キーがない場合は3.3以前の浸漬版のキーにして合わせる
        if (PreviewLabs.PlayerPrefs.HasKey(KEY_IS_SHOW_CARD_SCREEN) == false) {
            isShowCard = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_IS_SHOW_CARD_SCREEN, 1));
            cardIdListBuff = PlayerPrefs.GetString(KEY_LIST_CARD_ID, string.Empty);
        } else {
            isShowCard = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_IS_SHOW_CARD_SCREEN, 1));
            cardIdListBuff = PreviewLabs.PlayerPrefs.GetString(KEY_LIST_CARD_ID, string.Empty);
        }

        // Called without saving: Save reads IDs from the cards, which are not yet filled in, and
        // would overwrite the stored list.
        ShowCardScreen(isShowCard, false);
        // リストに変換
        Lib.SetIntListByString(listWorkLoad, cardIdListBuff);

        // カードが未作成の場合は作る
        if (cardIdListBuff == string.Empty) {
            ResetCardAll();
            return;
        }

        // Each slot gets its stored card when that ID resolves to data. A slot that is missing
        // from a shorter list, or whose ID is unknown, gets a fresh card from ShowCard. For
        // example, if two IDs are stored and CardMax is 5, slots 2 to 4 are dealt.
        for (int ii = 0, size = CardMax; ii < size; ii++) {
            bool isSetCard = false;
            if (listWorkLoad.Count > ii) {
                Entity_CardData.Param cardData = _CardLoad.GetCardData(listWorkLoad[ii]);
                if (cardData != null) {
                    SetCardData(ii, cardData, false);
                    isSetCard = true;
                }
            }
            if (isSetCard == false) {
                _CardLoad.ShowCard(ii);
            }
        }
    }


    /// <summary>
    /// カード情報を元にカードを描画
    /// </summary>
    public void SetCardData(int cardIndex, Entity_CardData.Param cardData, bool isSave = true) {
        // カードステータスを更新
        GetCardStatus(cardIndex).CopyCardData(cardData);
        // The sprite is loaded from Resources/Images/Card/ under the card data's image name.
        string imageName = cardData != null ? cardData.CardImage : "Dummy"; // nullのときはダミーカードにする
        GetCardImage(cardIndex).sprite = Resources.Load<Sprite>(imagePath + imageName);
        if (isSave) {
            Save();
        }
    }

    /// <summary>
    /// カードIDに対応するデータをセットする
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <param name="cardId"></param>
    public void SetCardData(int cardIndex, int cardId) {
        // Resolves the ID through CardLoad. The overload above then handles null data by drawing
        // the dummy sprite.
        SetCardData(cardIndex, _CardLoad.GetCardData(cardId));
    }

    /// <summary>
    /// ドラッグして移動しているカードの表示を視覚的にする
    /// </summary>
    /// <param name="cardObject"></param>
    public void SetCardColorInDrag(int dragCardIndex, Vector2 position) {
        // Cards with the same ID as the dragged one, and below MaxCardId, turn white, or yellow
        // while the drag position is over them. All other cards stay at half-grey. The dragged
        // card itself is left unchanged.
        int dragCardId = GetCardStatus(dragCardIndex).CardID;
        Color normalColor = Vector4.one * 0.5f;
        Color overlappColor = Color.yellow;
        for (int ii = 0; ii < CardMax; ii++) {
            if (ii == dragCardIndex) continue;
            Color color = normalColor;
            if ((GetCardStatus(ii).CardID == dragCardId) && dragCardId < MaxCardId) {
                GetCardImage(ii).color = Vector4.one * 0.5f;
                color = IsOverlappCard(ii, dragCardIndex, position) ? overlappColor : Color.white;
            }
            GetCardImage(ii).color = color;
        }
    }

    /// <summary>
    /// カードの表示を元に戻す
    /// </summary>
    public void SetCardColorRestore() {
        // Sets full white with full alpha on every card.
        for (int ii = 0; ii < CardMax; ii++) {
            GetCardImage(ii).color = Vector4.one;
        }
    }

    /// <summary>
    /// カードが重なっているか
    /// </summary>
    /// <param name="cardObject"></param>
    /// <returns></returns>
    public bool IsOverlappCard(int index1, int index2, Vector2 position) {
        // A card never overlaps itself. GetOverlappedCard relies on this to exclude the dragged
        // card.
        if (index1 == index2) {
            return false;
        }
        RectTransform cardTransform1 = GetCardRectTransform(index1);
        RectTransform cardTransform2 = GetCardRectTransform(index2);

        // Measures from the centre of the first card to the drag position. For example, with width
        // 200 and height 300, a card at (0,0) overlaps (90,-140) but not (110,0).
        Vector2 subtract = cardTransform1.anchoredPosition - position;
        float height = listCardRectTransform[index1].rect.height;
        if (Mathf.Abs(subtract.x) < GetCardWidth() / 2 && Mathf.Abs(subtract.y) < height / 2) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 指定したカードと同じIDを持っているカードの位置を返す
    /// 重なっていない場合は-1を返す
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public int GetOverlappedCard(int cardIndex, Vector2 position) {
        int cardId = GetCardStatus(cardIndex).CardID;
        for (int index = 0; index < CardMax; index++) {
            // Returns the lowest matching index. Merging needs a matching ID below MaxCardId. If
            // nothing matches, -1 is returned.
            if (IsOverlappCard(index, cardIndex, position) && GetCardStatus(index).CardID == cardId && cardId < MaxCardId) {
                return index;
            }
        }
        return -1;
    }

    /// <summary>
    /// スキルデータを取得
    /// </summary>
    public Entity_SkillData.Param GetSkillData() {
        // エフェクト毎の個数カウントのリセット
        foreach (CardStatus.Effect effectType in Enum.GetValues(typeof(CardStatus.Effect))) {
            // Only cards whose skill is not disabled count. The first effect, in enum order, that
            // has three or more cards returns skill data chosen by that effect and its count. With
            // five cards, only one effect can reach three.
            listEffectTypeCount[(int)effectType] = 0;
        }
        // カウント
        foreach (CardStatus status in listCardStatus) {
            if (status.IsSkillDisable == false) // スキル有効化されている場合のみカウント
            {
                listEffectTypeCount[(int)status.EffectType]++;
            }
        }

        // 3つ以上あるエフェクトがあるか調べる
        foreach (CardStatus.Effect effectType in Enum.GetValues(typeof(CardStatus.Effect))) {
            int count = listEffectTypeCount[(int)effectType];
            if (count >= 3) {

                // 効果のスキルデータを取得する
                return _SkillLoad.GetSkillData(effectType, count);
            }
        }

        return null;

    }

    /// <summary>
    /// 全てのカード枠の無効化フラグをリセット
    /// </summary>
    public void ResetSkillDisableFlag() {
        for (int ii = 0; ii < CardMax; ii++) {
            GetCardStatus(ii).IsSkillDisable = false;
        }
        typeSkillEffect = CardStatus.Effect.Dummy;
        isChangeSkillDisable = false;
    }

    /// <summary>
    /// カードをタップされたときのコールバック
    /// </summary>
    /// <param name="cardIndex"></param>
    public void ChangeCardEnableSkill(int cardIndex) {
        // Toggles the tapped card's exclusion, then checks that a skill still exists. For example,
        // with four matching cards one can be excluded and three remain, but excluding a second
        // leaves two. That second tap is undone and plays the miss sound.
        bool isDisable = !GetCardStatus(cardIndex).IsSkillDisable;
        SoundManager.SE seType = SoundManager.SE.ButtonPush;

        // ステータス変更
        GetCardStatus(cardIndex).IsSkillDisable = isDisable;
        Entity_SkillData.Param skillData = GetSkillData();

        if (skillData == null) {
            seType = SoundManager.SE.AttackMiss;
            isDisable = !isDisable;
            // スキル効果がnullの場合は無効化できないので逆戻しする
            GetCardStatus(cardIndex).IsSkillDisable = isDisable;
        } else {
            // スキルの説明文を更新
            BattleEvent.GetInstance().SkillMainText.text = GetSkillDescription(skillData);
        }
        // The frame is shown only while the card still counts toward the skill.
        Image imageRect = listCardImageRect[cardIndex];
        imageRect.enabled = !isDisable;

        SoundManager.GetInstance().PlaySE(seType);
    }

    /// <summary>
    /// スキル発動時の説明文
    /// </summary>
    /// <param name="skillData"></param>
    /// <returns></returns>
    public string GetSkillDescription(Entity_SkillData.Param skillData) {
        // The tap hint appears only when ShowSkill found four or more matching cards.
        string message = isChangeSkillDisable ? "（カードをタップすれば対象から外せます）" : string.Empty;
        return string.Format("{0}\n{1}\n{2}", skillData.Name, skillData.Description, message);
    }

    /// <summary>
    /// スキル用のカード枠を表示する
    /// </summary>
    /// <param name="type"></param>
    public void ShowSkill(CardStatus.Effect type) {
        typeSkillEffect = type;

        // Frames start fully transparent so the flash coroutine fades them in.
        Color color = colorCardRect;
        color.a = 0;
        bool isShowSkillButton = false;
        int overEffectTypeCardNum = 0;

        for (int ii = 0; ii < CardMax; ii++) {
            bool isUseSkill = GetCardStatus(ii).EffectType == type;
            Image image = listCardImageRect[ii];
            image.enabled = isUseSkill;
            image.color = color;
            if (isUseSkill == true) {
                isShowSkillButton = true;
                overEffectTypeCardNum++;
            }
        }

        // With four or more matching cards, one can be excluded and three still remain, so tapping
        // to exclude is allowed. Only ResetSkillDisableFlag clears this flag.
        if (overEffectTypeCardNum >= 4) {
            isChangeSkillDisable = true;
        }

        imageSkillButtonEffect.color = new Color(1, 1, 1, 0);
        imageSkillButtonEffect.enabled = isShowSkillButton;
        // A second call while the flash is running only sets isShowSkill again. The running
        // coroutine keeps going.
        StartCoroutine(FlashSkillRect());
    }

    /// <summary>
    /// スキル用カード枠を非表示にする
    /// </summary>
    public void HideSkill() {
        // Clearing this flag ends the FlashSkillRect loop after its current wait.
        isShowSkill = false;
        foreach (Image image in listCardImageRect) {
            image.enabled = false;
            image.color = Color.clear;
        }
    }

    /// <summary>
    /// スキル用カード枠を点滅させる
    /// </summary>
    /// <returns></returns>
    [SerializeField]
    private float intervalSkillFlash = 1f;
    [SerializeField]
    private int countFadeSkillFlash = 10;
    private IEnumerator FlashSkillRect() {
        isShowSkill = true;
        // Lets only one flash loop run. Later calls exit after setting isShowSkill.
        if (countSkillShowing > 0) {
            yield break;
        }
        countSkillShowing++;
        float interval = 0;
        float alphaPlus = 0;
        bool isPlus = false;
        int count = 0;
        // Each step lasts intervalSkillFlash / 2 / countFadeSkillFlash. The defaults give 1 / 2 /
        // 10 = 0.05 s, so alpha goes from 0 to 1 over 0.5 s and back over the next 0.5 s.
        interval = intervalSkillFlash / 2 / countFadeSkillFlash;
        while (isShowSkill == true) {
            if (count == 0) {
                count = countFadeSkillFlash;
                isPlus = !isPlus;
                alphaPlus = 1f / countFadeSkillFlash * (isPlus == true ? 1 : -1);
                foreach (Image image in listCardImageRect) {
                    Color color = image.color;
                    // Alpha is reset to 0 or 1 at the start of each half-cycle, so rounding from
                    // the repeated steps does not build up.
                    color.a = (alphaPlus > 0) ? 0 : 1;
                    image.color = color;
                }
            }
            yield return new WaitForSeconds(interval);
            foreach (Image image in listCardImageRect) {
                Color color = image.color;
                color.a += alphaPlus;
                image.color = color;
            }

            count--;
        }
        countSkillShowing--;
    }

    /***************************/
    /* スキル実行エフェクト */
    /***************************/
    [SerializeField]
    private int countSkillExecFlash = 20;
    [SerializeField]
    private float intervalSkillExecFlash = 1.5f;
    [SerializeField]
    private float intervalSkillExecAfter = 0.5f;
    /// <summary>
    /// スキル発動
    /// </summary>
    public void UseSkill(CardStatus.Effect type) {
        StartCoroutine(SkillExecuteFlash(type));
    }

    /// <summary>
    /// スキル発動のときのフラッシュ
    /// </summary>
    /// <returns></returns>
    private IEnumerator SkillExecuteFlash(CardStatus.Effect type) {
        // 枠線を消す
        HideSkill();

        // フラッシュ
        float interval = intervalSkillExecFlash / (countSkillExecFlash * 2);
        for (int ii = 0; ii < countSkillExecFlash * 2; ii++) {
            for (int index = 0; index < CardMax; index++) {
                CardStatus cardStatus = GetCardStatus(index);
                if (cardStatus.EffectType == type && cardStatus.IsSkillDisable == false) {
                    GetCardImage(index).enabled = ii % 2 == 0 ? true : false;
                }
            }
            yield return new WaitForSeconds(interval);
        }
        // Greys all cards and disables their input before the replacement.
        SetEnableCard(false);

        // 発動したカードのフラッシュが終わった後に遅延して発動させる
        yield return new WaitForSeconds(intervalSkillExecAfter);

        // 発動させてフラッシュ
        for (int index = 0; index < CardMax; index++) {
            CardStatus cardStatus = GetCardStatus(index);
            if (cardStatus.EffectType == type && cardStatus.IsSkillDisable == false) {
                ResetCard(index);
                GetCardImage(index).enabled = true;
            }
        }
        Save();

        // スキル発動後にターン経過
        BattleEvent.GetInstance().AddTurn(1);
    }

    /// <summary>
    /// 他のカードをロックする
    /// </summary>
    public void LockOtherCard(CardUseCheck cardUseCheck, bool isLock) {
        foreach (Image cardImage in listCardImage) {
            CardUseCheck cardUseCheckBuff = cardImage.gameObject.GetComponent<CardUseCheck>();
            // The given card keeps its current enabled state. Every other card is enabled or
            // disabled together.
            if (cardUseCheckBuff != cardUseCheck) {
                cardUseCheckBuff.enabled = !isLock;
            }
        }
    }

    /// <summary>
    /// カードの押下判定のON/OFFを切り替える
    /// </summary>
    /// <param name="isEnable"></param>
    public void SetEnableCard(bool isEnable) {
        // Disabling also hides the skill frames, so a running flash loop ends.
        if (isEnable == false) {
            HideSkill();
        }
        foreach (Image cardImage in listCardImage) {
            cardImage.gameObject.GetComponent<CardUseCheck>().enabled = isEnable;
            cardImage.color = isEnable ? Color.white : Color.gray;
        }
    }

    /// <summary>
    /// カード詳細：画面
    /// </summary>
    public void ShowCardScreen(bool isShow = true, bool isSave = true) {
        // The screen cannot be shown while a battle is running. The stored flag then saves it as
        // hidden.
        if (isShow == true && BattleEvent.GetInstance().IsInBattle == true) {
            isShow = false;
        }
        cardScreen.SetActive(isShow);
        if (isSave == true) {
            Save();
        }
    }

    /// <summary>
    /// フラグ：アクティブかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsShowCardScreen() {
        return cardScreen.activeSelf;
    }

    /// <summary>
    /// カードのレベルを上げる
    /// </summary>
    public bool LevelUp(int level = 1) {
        bool up = false;
        for (int index = 0; index < CardMax; index++) {
            // Each level pass re-reads the ID, so raising one card several levels stops at the
            // cap. For example, 30 with level 3 goes to 40 and then 50, and the third pass does
            // nothing. Each SetCardData call saves.
            for (int _i = 0; _i < level; _i++) {
                int id = GetCardStatus(index).CardID;
                if (id < MaxCardId) {
                    SetCardData(index, id + 10);
                    up = true;
                }
            }
        }
        return up;
    }

    /// <summary>
    /// カードのレベルを下げる
    /// </summary>
    public bool LevelDown(int level = 1) {
        bool down = false;

        for (int i = 0; i < CardMax; i++) {
            for (int j = 0; j < level; j++) {
                int id = GetCardStatus(i).CardID;
                // IDs are lowered by 10 only while above 20, so 20 is the floor. For example, 40
                // with level 3 goes to 30 and then 20. Returns true if any card changed.
                if (id > 20) {
                    SetCardData(i, id - 10);
                    down = true;
                }
            }
        }
        return down;
    }

    /// <summary>
    /// カード情報をリセット
    /// </summary>
    public static void ResetCard() {
        // Clears both stores so that Load finds an empty list and deals new cards. The PreviewLabs
        // values are set but not flushed here.
        PlayerPrefs.SetString(KEY_LIST_CARD_ID, string.Empty);
        PlayerPrefs.SetInt(KEY_IS_SHOW_CARD_SCREEN, 1);

        PreviewLabs.PlayerPrefs.SetString(KEY_LIST_CARD_ID, string.Empty);
        PreviewLabs.PlayerPrefs.SetInt(KEY_IS_SHOW_CARD_SCREEN, 1);
    }

    /// <summary>
    /// チュートリアル用のカード作成
    /// </summary>
    /// <param name="id1"></param>
    /// <param name="id2"></param>
    /// <param name="id3"></param>
    /// <param name="id4"></param>
    /// <param name="id5"></param>
    public void TutorialSetCard(int id1, int id2, int id3, int id4, int id5) {
        // Uses fixed slots 0 to 4, so CardMax must be at least 5. Each call saves.
        SetCardData(0, id1);
        SetCardData(1, id2);
        SetCardData(2, id3);
        SetCardData(3, id4);
        SetCardData(4, id5);
    }

    // 今ある属性の数と属性の情報
    class CardTypeNum {
        public CardStatus.Effect type { get; set; }
        public int num { get; set; }
        /// <summary>
        /// Reset sets the Dummy effect with a count of zero.
        /// </summary>
        public void Reset() {
            type = CardStatus.Effect.Dummy;
            num = 0;
        }
    }
}
