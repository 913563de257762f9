/*
 * Lets the player drag a hand card and resolves the drop. When a drag begins, the card is hidden
 * and a copy follows the pointer inside limits set by the card manager. Pushing the copy high
 * enough starts the StartAttack coroutine. Releasing it instead slides it either onto an
 * overlapped card, which gets the dragged card's ID plus 10, or back to its own slot. Every path
 * ends in DestroyDraggingCard, which removes the copy, restores the card and re-enables input; the
 * attack and merge paths then advance the turn. Damage, dodge and heal amounts come from the
 * card's power and the current player and monster stats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardUseCheck : MonoBehaviour,
                            IBeginDragHandler,IDragHandler,IEndDragHandler,IPointerClickHandler {

    BattleEvent battleEvent;
    PlayerStatus playerStatus;
    PlayerData playerData;
    UIUpDate uiUpdate;
    CardManager cardManager;
    SoundManager soundManager;
    TutorialController tutorialController;

    public NormalEvent _NormalEvent;

    /// <summary>
    /// Slot index used for every card status lookup and every card manager call this component
    /// makes.
    /// </summary>
    public int CardIndex { get; set; } //カード番号

    Transform canvasTran;
    /// <summary>
    /// Created fresh on each accepted begin drag and destroyed in DestroyDraggingCard; StartAttack
    /// only deactivates it before that.
    /// </summary>
    GameObject draggingObject;             // ドラッグ中のオブジェクト
    RectTransform draggingRectTransform;   // ドラッグ中のオブジェクトのRectTransform
    Color colorSrc;
    /// <summary>
    /// Optional override for the transform whose position is read and restored; see
    /// TargetTransform.
    /// </summary>
    public RectTransform Target;

    /// <summary>
    /// True only between an accepted OnBeginDrag and either the attack threshold or OnEndDrag;
    /// OnDrag and OnEndDrag do nothing while it is false.
    /// </summary>
    protected bool dragging;

    RectTransform rectTransform;

    /// <summary>
    /// Current drag position in the card's anchored space, built up from pointer deltas and clamped
    /// in OnDrag.
    /// </summary>
    Vector2 anchoredPosition;
    /// <summary>
    /// Resting position, captured once on the first begin drag and restored by DestroyDraggingCard
    /// after every drop.
    /// </summary>
    Vector2 baseAnchorPosition;
    bool isSettingAnchorPosition;
    /// <summary>
    /// When true at cleanup, DestroyDraggingCard asks the card manager to reset this slot; the
    /// attack and merge paths set it, and InitParam clears it.
    /// </summary>
    bool isReset; //drag不要
    /// <summary>
    /// Which drop outcome is running; StartOverlap uses Grow versus Back to choose between merging
    /// and returning.
    /// </summary>
    Phase phase;
    /// <summary>
    /// isAvoidance is set by ShowAttackMessage when the monster dodges; isAttack is set there for
    /// damage effects and tells StartAttack to apply damage and flash the monster.
    /// </summary>
    bool isAvoidance,isAttack;
    //effect time
    [SerializeField] int MonsterFlashTimes = 20; //effect Monster flashing times
    /// <summary>
    /// Each flash step waits half of this value and the loop runs twice MonsterFlashTimes, so the
    /// full flash lasts MonsterFlashTimes × MonsterFlashSecond: 20 × 0.05 = 1 s.
    /// </summary>
    [SerializeField] float MonsterFlashSecond = 0.05f; //effect Monster flashing
    [SerializeField] float IntervalAvoidMsg = 1.5f; //effect Monster Avoid interval
    /// <summary>
    /// Fraction of the attack animation length to wait before showing the result: 0.5 with a 1.2 s
    /// animation gives 0.6 s.
    /// </summary>
    [SerializeField] float IntervalAtkAnimeRate = 0.5f; //effect Attack interval
    /// <summary>
    /// Wait between the halving steps of the slide in StartOverlap; with at most 10 steps, the
    /// slide lasts at most ten times this value.
    /// </summary>
    [SerializeField] float CardMoveIntercalSec = 0.05f; //effect drag move

    enum Phase {
        Stop,
        Attack,
        Grow,
        Back
    }

    /// <summary>
    /// Caches the shared singleton instances; the pointer handlers use them without null checks.
    /// </summary>
    void Start()
    {
        battleEvent = BattleEvent.GetInstance();
        playerStatus = PlayerStatus.GetInstance();
        playerData = PlayerData.GetInstance();
        uiUpdate = UIUpDate.GetInstance();
        cardManager = CardManager.GetInstance();
        _NormalEvent = NormalEvent.GetInstance();
        soundManager = SoundManager.GetInstance();
        tutorialController = TutorialController.GetInstance();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Builds the on-screen copy under canvasTran as the last sibling, so it draws above the other
    /// cards. Its CanvasGroup ignores raycasts, so pointer hits pass through it. It starts with a
    /// placeholder sprite from Resources and takes its size, color and material from this card;
    /// OnDrag swaps in the real sprite. OnBeginDrag sets canvasTran before this runs.
    /// </summary>
    void CreateDragObject() {
        draggingObject = new GameObject("Dragging Object");
        draggingObject.transform.SetParent(canvasTran, false);
        draggingObject.transform.SetAsLastSibling();
        draggingObject.transform.localScale = Vector3.one;

        CanvasGroup cg = draggingObject.AddComponent<CanvasGroup>();
        cg.blocksRaycasts = false;
        Image image = draggingObject.AddComponent<Image>();
        Image srcImage = this.GetComponent<Image>();
        image.sprite = Resources.Load<Sprite>("Images/Card/Dummy");
        image.rectTransform.sizeDelta = srcImage.rectTransform.sizeDelta;
        image.color = srcImage.color;
        image.material = srcImage.material;
        colorSrc = srcImage.color;
        Debug.Log("posCurrent:"+this.transform.position+" drag:" + draggingObject.transform.position);

        draggingRectTransform = draggingObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Copies this card's image onto the given object unless it already has an Image, and points
    /// draggingRectTransform at that object.
    /// </summary>
    void SetImage(GameObject draggingObject) {
        if(draggingObject.GetComponent<Image>() != null) {
            return;
        }
        Image image = draggingObject.AddComponent<Image>();
        Image srcImage = this.GetComponent<Image>();
        image.sprite = srcImage.sprite;
        image.rectTransform.sizeDelta = srcImage.rectTransform.sizeDelta;
        image.color = srcImage.color;
        image.material = srcImage.material;
        draggingRectTransform = draggingObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Returns Target when assigned; otherwise returns this object's own RectTransform, fetched
    /// once and cached.
    /// </summary>
    public RectTransform TargetTransform {
        get {
            if (Target != null) {
                return Target;
            }

            if (rectTransform == null) {
                rectTransform = GetComponent<RectTransform>();
            }

            return rectTransform;
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        // Captured on the very first drag only, before any other check, so even a refused drag
        // fixes the resting position and the parent.
        if(!isSettingAnchorPosition) {
            isSettingAnchorPosition = true;
            baseAnchorPosition = TargetTransform.anchoredPosition;
            canvasTran = this.transform.parent;
        }
        // No drag starts while the skill window is open, while MayDrag refuses, or when the press
        // point can't be mapped into the card's rectangle.
        if(battleEvent.SkillWindow.activeSelf) return;
        if(MayDrag(eventData)) { 

            Vector2 oldPos;
            var rectTransform = TargetTransform;
            if(RectTransformUtility.ScreenPointToLocalPointInRectangle(
                rectTransform,
                eventData.position,
                eventData.pressEventCamera,
                out oldPos)) {
                // A slot whose card ID is 0 cannot be dragged.
                if(cardManager.GetCardStatus(CardIndex).CardID==0) return;   
                dragging = true;
                anchoredPosition = TargetTransform.anchoredPosition;
                CreateDragObject();
                draggingRectTransform.anchoredPosition = anchoredPosition;
                // Colors the hand and shows the card's description for the start position, before
                // any movement.
                cardManager.SetCardColorInDrag(CardIndex, anchoredPosition);
                cardManager.HideSkill();
                SetCardInfoMessage();
                Debug.Log("OnBeginDrag");
            }
        }
    }

    /// <summary>
    /// Each event maps the previous and current pointer positions into the card's local space and
    /// adds their difference, so the copy tracks the pointer whatever the canvas scale. InitParam
    /// runs on every move and resets the phase to Stop.
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData) {
        
        if(dragging) {
            InitParam();
            Vector2 oldPos;
            var rectTransform = TargetTransform;

            if(RectTransformUtility.ScreenPointToLocalPointInRectangle(
                rectTransform,
                eventData.position - eventData.delta,
                eventData.pressEventCamera,
                out oldPos)) {
                Vector2 currentPos;
                if(RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    rectTransform,
                    eventData.position,
                    eventData.pressEventCamera,
                    out currentPos)) {
                    //Move Object
                    anchoredPosition += (currentPos - oldPos);
                    // Clamps the left, right and bottom edges to the card manager's bounds; the
                    // top is not clamped, because crossing the attack line ends the drag.
                    if(anchoredPosition.x<cardManager.MinCardX) {
                        anchoredPosition.x = cardManager.MinCardX;
                    }
                    if(anchoredPosition.x>cardManager.MaxCardX) {
                        anchoredPosition.x = cardManager.MaxCardX;
                    }
                    if(anchoredPosition.y<cardManager.MinCardY) {
                        anchoredPosition.y = cardManager.MinCardY;
                    }
                    // While the tutorial disables attacks, the card can't rise above y 0, so it
                    // never reaches the attack line.
                    if(anchoredPosition.y>0&&tutorialController.IsDisableAttack()) {
                        anchoredPosition.y = 0;
                    }
                    //attack 
                    if(anchoredPosition.y>cardManager.MaxCardY*cardManager.cardAttackMoveRate
                          && !tutorialController.IsDisableAttack()) {
                        // Above MaxCardY × cardAttackMoveRate the card is used: with 300 and 0.5,
                        // any y past 150 triggers it. Clearing dragging makes the rest of the
                        // gesture's events and OnEndDrag do nothing.
                        dragging=false;
                        phase = Phase.Attack;
                        StartCoroutine(StartAttack());
                        return;
                    }
                    // 表示更新
                    cardManager.SetCardColorInDrag(CardIndex, anchoredPosition);
                    draggingRectTransform.anchoredPosition = anchoredPosition;
                    draggingObject.GetComponent<Image>().sprite
                        = this.GetComponent<Image>().sprite;
                    Debug.LogFormat("{0}, {1}", anchoredPosition.ToString(),
                        baseAnchorPosition.ToString());
                    // Keeps this card hidden and the other cards locked while the copy stands in
                    // for it.
                    EnableCard(false);
                }
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        if(!dragging) {
            return;
        }
        var rectTransform = TargetTransform;
        dragging = false;
        cardManager.HideSkill();
        
        if(phase==Phase.Attack) return; 
        // Input stays disabled until DestroyDraggingCard re-enables it at the end of StartOverlap.
        _NormalEvent.DisableInput();

        // -1 means no card lies under the drop point. Both outcomes run StartOverlap: one merges
        // into the overlapped slot, the other slides back to this card's own slot.
        int overlappedCardIndex = -1;
        if(draggingRectTransform != null) {
            overlappedCardIndex =
                cardManager.GetOverlappedCard(CardIndex, draggingRectTransform.anchoredPosition);
        }

        if(overlappedCardIndex >=0) {
            phase = Phase.Grow;
            StartCoroutine(StartOverlap(overlappedCardIndex));
        } else {
            phase = Phase.Back;
            StartCoroutine(StartOverlap(CardIndex));
        }
    }

    /// <summary>
    /// A drag is allowed only while this component is enabled and the card's Image is shown.
    /// EnableCard(false) hides the Image, so a card already in use can't start another drag.
    /// </summary>
    bool MayDrag(PointerEventData eventData) {
        if(!this.enabled) {
            Debug.LogError("locked:"+CardIndex);
            return false;
        }
        return this.gameObject.GetComponent<Image>().enabled;
    }

    /// <summary>
    /// Clears the reset request and returns the phase to Stop; runs on every drag move and again
    /// after cleanup.
    /// </summary>
    void InitParam() {
        isReset = false;
        phase = Phase.Stop;
    }

    /// <summary>
    /// Shared end of every drop path, and the order matters. The slot is reset while isReset still
    /// holds, the card snaps back before it is shown again, and InitParam clears the flags before
    /// input is re-enabled.
    /// </summary>
    void DestroyDraggingCard() {
        Destroy(draggingObject);
        draggingRectTransform = null;
        if(isReset) {
            cardManager.ResetCard(CardIndex);
        }
        TargetTransform.anchoredPosition = baseAnchorPosition;

        //パラメータ初期化
        EnableCard(true);
        cardManager.SetCardColorRestore();
        InitParam();  
        _NormalEvent.EnableInput();
    }

    /// <summary>
    /// Shows or hides this card through both its color (opaque white or fully transparent) and
    /// Image.enabled, and has the card manager lock the other cards while this one is hidden.
    /// </summary>
    void EnableCard(bool isEnable) {
        this.gameObject.GetComponent<Image>().color
            = isEnable ? Vector4.one : Vector4.zero;
        this.gameObject.GetComponent<Image>().enabled = isEnable;

        cardManager.LockOtherCard(this, !isEnable);
    }

    /// <summary>
    /// Hides the copy and disables input, then waits the longer of the effect's own timing and the
    /// battle's pre-attack interval. On a dodge, only the dodge message is shown. Otherwise the
    /// result message is shown, and for damage effects the damage is applied, the max damage record
    /// is updated and the monster flashes. The slot is then reset through DestroyDraggingCard and
    /// the turn advances.
    /// </summary>
    IEnumerator StartAttack() {
        //drag不可
        EnableCard(false);
        _NormalEvent.DisableInput();
        //インターバル
        draggingObject.SetActive(false);
        // Cleared before ShowAttackMessage, which sets it only for damage effects.
        isAttack = false;
        float wait = Mathf.Max(ShowAttackMessage(),battleEvent.intervalPlayerAttackPre);
        yield return new WaitForSeconds(wait);
        wait = battleEvent.intervalPlayerAttackAfter;
        if(isAvoidance) {
            _NormalEvent.SetMessage(string.Format("{0}に攻撃をかわされた！",battleEvent._MonsterData.MonsterName));
        } else {
            _NormalEvent.SetMessage(attackMessage);
            playerStatus.ShowStatus();
            battleEvent.UpdateMonsterHpGauge();
            if(isAttack) {
                //モンスターへのダメージ
                battleEvent._MonsterData.AddDamage(carddamage);
                playerStatus.ShowStatus();
                battleEvent.UpdateMonsterHpGauge();
                playerData.RegisterMaxDamage(carddamage); //最大ダメージ更新
                Image MonsterImage = battleEvent.Monster.GetComponent<Image>();
                // Toggles visibility twice per flash; with 20 flashes the last step, i = 39, is
                // odd, so the monster ends visible.
                for(int i=0;i<MonsterFlashTimes*2;i++) {
                    MonsterImage.enabled = i%2==0 ? false : true;
                    yield return new WaitForSeconds(MonsterFlashSecond/2f);
                }
                // Flash time is taken out of the after-attack wait and clamped at 0: a 1.5 s wait
                // minus 20 × 0.05 leaves 0.5 s.
                wait = Mathf.Max(0f,wait-MonsterFlashTimes*MonsterFlashSecond);
            }
        }
        yield return new WaitForSeconds(wait);
        //カード削除
        isReset = true;
        DestroyDraggingCard();
        
        battleEvent.AddTurn();
    }

    int carddamage;
    string attackMessage;
    /// <summary>
    /// Resolves the card's effect and returns how long the caller should wait for its animation.
    /// Fills carddamage and attackMessage for StartAttack, applies heal and guard at once through
    /// PlayerData, and sets isAvoidance or isAttack. Damage effects first roll against
    /// GetAvoidPercent and return IntervalAvoidMsg on a dodge, before any damage is computed.
    /// </summary>
    float ShowAttackMessage() {
        CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);
        MonsterData monsterData = battleEvent._MonsterData;

        carddamage = 0;
        int healpoint = 0;
        float ret = 0f;
        attackMessage = string.Empty;
        isAvoidance = false;

        switch(cardStatus.EffectType) {
            case CardStatus.Effect.Slash:
            case CardStatus.Effect.Stab:
            case CardStatus.Effect.Blow:
            case CardStatus.Effect.Spell:
                //確率で回避
                int avoidpercent = GetAvoidPercent();
                // Per-mille roll: Random.Range with ints yields 0 to 999, so an avoid value of 100
                // dodges 100 times in 1000.
                if(UnityEngine.Random.Range(0,1000)<avoidpercent) { //回避
                    ret = battleEvent.ShowAttackAnimation(cardStatus.EffectType);
                    isAvoidance = true;
                    soundManager.PlaySE(SoundManager.SE.AttackMiss);
                    return IntervalAvoidMsg;
                }
            break;
        }

        switch(cardStatus.EffectType) {
            case CardStatus.Effect.Slash:
                carddamage = GetDirectDamage();
                Debug.Log("斬撃");
                attackMessage = string.Format(cardStatus.CardComment,monsterData.MonsterName,carddamage);
                ret = battleEvent.ShowAttackAnimation(cardStatus.EffectType) * IntervalAtkAnimeRate;
                isAttack = true;
                soundManager.PlaySE(SoundManager.SE.Slash);
            break;
            case CardStatus.Effect.Stab:
                carddamage = GetDirectDamage();
                Debug.Log("刺突");
                attackMessage = string.Format(cardStatus.CardComment,monsterData.MonsterName,carddamage);
                ret = battleEvent.ShowAttackAnimation(cardStatus.EffectType) * IntervalAtkAnimeRate;
                isAttack = true;
                soundManager.PlaySE(SoundManager.SE.Stab);
            break;
            case CardStatus.Effect.Blow:
                carddamage = GetDirectDamage();
                Debug.Log("打撃");
                attackMessage = string.Format(cardStatus.CardComment,monsterData.MonsterName,carddamage);
                ret = battleEvent.ShowAttackAnimation(cardStatus.EffectType) * IntervalAtkAnimeRate;
                isAttack = true;
                soundManager.PlaySE(SoundManager.SE.Blow);
            break;
            case CardStatus.Effect.Spell:
                carddamage = GetMagicDamage();
                Debug.Log("魔法攻撃");
                attackMessage = string.Format(cardStatus.CardComment,monsterData.MonsterName,carddamage);
                ret = battleEvent.ShowAttackAnimation(cardStatus.EffectType) * IntervalAtkAnimeRate;
                isAttack = true;
                soundManager.PlaySE(SoundManager.SE.Magic_Thunder);
            break;
            case CardStatus.Effect.Heal:
                healpoint =  GetHealPoint();
                Debug.Log("回復");
                // The message shows the amount PlayerData returns, not the requested heal.
                healpoint = playerData.RecoveryHpByItem(healpoint);
                attackMessage = string.Format(cardStatus.CardComment,healpoint);
                ret = battleEvent.StartPlayerHealAnimation();
                soundManager.PlaySE(SoundManager.SE.HpRecoverry);
            break;
            case CardStatus.Effect.Guard:
                playerData.SkillUpDef(cardStatus.CardPower);
                Debug.Log("防御");
                attackMessage = string.Format(cardStatus.CardComment,GetGuardUpPoint());
                ret = battleEvent.StartPlayerGuardAnimation();
                soundManager.PlaySE(SoundManager.SE.Guard);
            break;
            default:
                Debug.Log("その他");
                carddamage = (int)(cardStatus.CardPower * playerStatus.AtkTotal-monsterData.DefCalced);
                attackMessage = string.Format(cardStatus.CardComment,monsterData.MonsterName,carddamage);
                ret = battleEvent.ShowAttackAnimation(cardStatus.EffectType) * IntervalAtkAnimeRate;
                soundManager.PlaySE(SoundManager.SE.Slash);
            break;
        }
        Debug.Log(monsterData.MonsterName + "に"+carddamage+"のダメージを与えた！");
        return ret;
    }

    /// <summary>
    /// Scales the card's power by the attacker stat and by the equipment's attribute rate against
    /// the current monster, subtracts the defense, floors the result at 1 and truncates it. Power
    /// 1.5, attack 40, rate 1.0 and defense 20 give 60 − 20 = 40; defense 70 would give 1.
    /// </summary>
    int CalcDamage(CardStatus cardStatus, int atk, int def) {
        float cardPower = cardStatus.CardPower;
        float attributePowerRate = playerStatus.equipLoad.GetAttributePower(
            battleEvent._MonsterData.MonsterAtt, battleEvent.AttackWeaponPlusRate,
                battleEvent.AttackOtherPlusRate);
        return (int)Mathf.Max(1,cardPower*atk*attributePowerRate-def);
    }

    /// <summary>
    /// Slides the copy toward the given slot by halving the remaining gap on each step, for at most
    /// 10 steps, then finishes the drop. A 100 px gap becomes 50, then 25, then 12.5; the loop
    /// stops once the gap measured before a step is within 1 px on both axes.
    /// </summary>
    IEnumerator StartOverlap(int baseCardIndex) {
        Vector2 posBase = cardManager.GetCardRectTransform(baseCardIndex).anchoredPosition;
        Vector2 posCard = draggingRectTransform.anchoredPosition;

        int count = 10;
        if (phase == Phase.Grow) {
            soundManager.PlaySE(SoundManager.SE.CardMatch);
        }

        while(count > 0) {
            yield return new WaitForSeconds(CardMoveIntercalSec);
            Vector2 posWork = posBase - draggingRectTransform.anchoredPosition;
            draggingRectTransform.anchoredPosition
                = draggingRectTransform.anchoredPosition + posWork/2;
            if(Mathf.Abs(posWork.x) <= 1.0f && Mathf.Abs(posWork.y) <= 1.0f) {
                break;
            }
            count--;
        }

        // Merge: the target slot receives the dragged card's ID plus 10 (ID 3 becomes 13). The
        // dragged slot is reset, the cards are disabled and the turn advances.
        if (phase == Phase.Grow) {
            // 選択したカードを進化
            CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);
            int cardID = cardStatus.CardID;
            cardID += 10;
            cardManager.SetCardData(baseCardIndex, cardID);
            _NormalEvent.SetMessage("カードがレベルアップ！");

            //表示削除
            isReset = true;
            DestroyDraggingCard();

            cardManager.SetEnableCard(false);
            battleEvent.AddTurn();
        } else {
            // Return: the card goes back unchanged and no turn is spent; only the skill check
            // runs.
            DestroyDraggingCard();
            battleEvent.SkillCheck();
        }
    }

    /// <summary>
    /// While dragging, shows the card's name and description, filling the description with the
    /// damage, heal or guard number that using the card would give, plus a hit percent for damage
    /// effects. Effect types not listed leave the description empty.
    /// </summary>
    void SetCardInfoMessage() {
        if(tutorialController.IsInTutorial()) return; //チュートリアル中
        
        CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);
        string cardName = cardStatus.CardName;
        string cardDesc = string.Empty;
        // Hit percent comes from the per-mille avoid value: avoid 100 gives (1000 − 100) / 10 =
        // 90. Avoid values above 1000 are capped, so the hit percent stays at 0.
        int hitPercent = Mathf.RoundToInt((1000-Mathf.Min(GetAvoidPercent(),1000))/10f);
        switch(cardStatus.EffectType) {
            case CardStatus.Effect.Slash:
                cardDesc = string.Format(cardStatus.CardDesc,GetDirectDamage(),hitPercent);
                break;
            case CardStatus.Effect.Stab:
                cardDesc = string.Format(cardStatus.CardDesc,GetDirectDamage(),hitPercent);
                break;
            case CardStatus.Effect.Blow:
                cardDesc = string.Format(cardStatus.CardDesc,GetDirectDamage(),hitPercent);
                break;
            case CardStatus.Effect.Spell:
                cardDesc = string.Format(cardStatus.CardDesc,GetMagicDamage(),hitPercent);
                break;
            case CardStatus.Effect.Heal:
                cardDesc = string.Format(cardStatus.CardDesc,GetHealPoint());
                break;
            case CardStatus.Effect.Guard:
                cardDesc = string.Format(cardStatus.CardDesc,GetGuardUpPoint());
                break;
        }
        _NormalEvent.SetMessageNoEffect(string.Format("カード効果（{0}）\n{1}",cardName,cardDesc));
    }

    /// <summary>
    /// Per-mille chance that the monster dodges: (agility − power × 5) × 10, floored at 0. Agility
    /// 20 with power 2 gives 100, a 10% dodge; power 4 or more gives 0.
    /// </summary>
    int GetAvoidPercent() {
        CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);
        MonsterData monsterData = battleEvent._MonsterData;
        return (int)Mathf.Max(0f,(monsterData.Monsteragi-cardStatus.CardPower*5)*10);
    }

    int GetDirectDamage() {
        CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);
        return CalcDamage(cardStatus,
            playerStatus.AtkTotal,
            battleEvent._MonsterData.DefCalced);
    }

    /// <summary>
    /// Magic uses the player's magic total, with the monster's magic stat as the defense.
    /// </summary>
    int GetMagicDamage() {
        CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);
        return CalcDamage(cardStatus,
            playerStatus.MagTotal,
            battleEvent._MonsterData.Monstermag);
    }

    /// <summary>
    /// Percent shown for a guard card: power 0.3 gives 30.
    /// </summary>
    int GetGuardUpPoint() {
        CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);
        return (int)(cardStatus.CardPower*100);
    }

    /// <summary>
    /// Heal amount is power times the player's magic total, truncated: 1.5 × 30 = 45.
    /// </summary>
    int GetHealPoint() {
        CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);
        return (int)(cardStatus.CardPower*playerStatus.MagTotal);
    }

    /// <summary>
    /// Clicks matter only while the skill window is open: when isChangeSkillDisable is set, a card
    /// whose effect type matches the manager's skill type toggles its skill.
    /// </summary>
    public void OnPointerClick(PointerEventData pointerEventData) {
        if(battleEvent.SkillWindow.activeSelf) {
            CardStatus cardStatus = cardManager.GetCardStatus(CardIndex);
            if(cardManager.isChangeSkillDisable && cardStatus.EffectType == cardManager.typeSkillEffect) {
                cardManager.ChangeCardEnableSkill(CardIndex);
            };
        }
    }
}
