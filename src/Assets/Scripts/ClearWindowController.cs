/*
 * Shows the stage-clear window and drives its two buttons. ShowWindow must run first: it fetches
 * PlayerData and calls UpdateTrophy. UpdateTrophy marks the stage cleared, ranks the turn count
 * into a trophy, records the best clear turn and, on arena stages, looks up a prize item. The
 * phase field decides what the buttons do. In the Twitter phase, left shares the result and right
 * returns to the title. In the ItemFull phase, left opens the item window and right gives up the
 * prize; closing that window calls OnCloseItemWindow, which retries the grant.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClearWindowController : MonoBehaviour
{
    [SerializeField] GameObject clearWindow;
    [SerializeField] Text textTitle;
    [SerializeField] Image imageTrophy;
    [SerializeField] Text textTrophy;
    [SerializeField] Text textTurn;
    [SerializeField] Text textNewRecord;
    [SerializeField] Text textItemName;
    [SerializeField] Image imageItem;
    [SerializeField] Sprite spriteGoldTrophy;
    [SerializeField] Sprite spriteSilverTrophy;
    [SerializeField] Sprite spriteBronzeTrophy;

    [SerializeField] Text textClearTurnLabel;   //Clear Turn Label
    [SerializeField] Text textGetPrizeLabel;    //Get Prize Label
    [SerializeField] Text textMessage;  //Message
    [SerializeField] Text textButtonL;
    [SerializeField] Text textButtonR;
    [SerializeField] ItemStatus _ItemStatus;
    [SerializeField] EquipLoad _EquipLoad;
    [SerializeField] StageDataStatus _StageDataStatus;
    [SerializeField] Button _Button;

    /// <summary>
    /// Trophy turn limits, both exclusive: fewer than 20 turns is gold, 20 to 49 is silver, and 50
    /// or more is bronze.
    /// </summary>
    [SerializeField] int turnGold = 20;
    [SerializeField] int turnSilver = 50;

    enum Trophy {
        Bronze,Silver,Gold
    };

    /// <summary>
    /// Equip IDs granted for each trophy rank on stages 9 and 10; they are passed to the equip
    /// loader.
    /// </summary>
    int stage09GoldItem = 129,stage09SilverItem = 149,stage09BronzeItem = 296;
    int stage10GoldItem = 293,stage10SilverItem = 302,stage10BronzeItem = 278;

    PlayerData playerData;
    EquipData equipData;

    enum Phase {
        Twitter,
        ItemFull
    }
    /// <summary>
    /// Set by UpdateTrophy and the prompt helpers, and read by both button handlers.
    /// </summary>
    Phase phase;



    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowWindow() {
        clearWindow.SetActive(true); 
        playerData = PlayerData.GetInstance();
        UpdateTrophy();
    }

    //update Trophy 
    void UpdateTrophy() {
        Sprite sprite = null;
        int stage09Item = 0, stage10Item = 0;
        int turn = playerData.PlayerTurn;
        // Marks the stage cleared before anything else, so the flag holds whichever button is
        // pressed.
        playerData.SetClearFlag(playerData.StageNumber,true);

        string title = "Game Clear";
        if(playerData.IsInArena()) {
            title = string.Format("{0}優勝！",_StageDataStatus.GetStageName(playerData.StageNumber));
        }
        textTitle.text = title;
        string trophyName = string.Empty;
        // Example: 35 turns fails turn < 20 but passes turn < 50, so it earns silver.
        if(turn<turnGold) {
            sprite = spriteGoldTrophy;
            trophyName = "ゴールド";
            stage09Item =  stage09GoldItem;
            stage10Item = stage10GoldItem;
        } else if(turn<turnSilver) {
            sprite = spriteSilverTrophy;
            trophyName = "シルバー";
            stage09Item =  stage09SilverItem;
            stage10Item = stage10SilverItem;
        } else {
            sprite = spriteBronzeTrophy;
            trophyName = "ブロンズ";
            stage09Item =  stage09BronzeItem;
            stage10Item = stage10BronzeItem;
        }
        if(playerData.IsInArena()) {
            textTrophy.text = string.Format("{0}トロフィー",trophyName);
            imageTrophy.sprite = sprite;
        }else {
            textTrophy.enabled = false;
            imageTrophy.enabled = false;
        }

        textTurn.text = turn.ToString();
        // The result of RegisterMinClearTurn only drives the new-record label.
        bool isNewRecord = playerData.RegisterMinClearTurn();
        textNewRecord.enabled = isNewRecord;
        if(!playerData.IsInArena()) {
            textGetPrizeLabel.enabled = false;
            textItemName.enabled = false;
            imageItem.enabled = false;

            phase = Phase.Twitter;
            textMessage.text = "Congraturations!\n結果をTwitterにシェアしますか？";
            textButtonL.text = "する";
            textButtonR.text = "しない";
        } else {
            // The item ID stays 0 on arena stages other than 9 and 10.
            int itemid = 0;
            if(playerData.StageNumber==9) {
                itemid = stage09Item;
            } else if(playerData.StageNumber==10) {
                itemid = stage10Item;
            }
            equipData = _EquipLoad.GetEquipData(itemid);
            textItemName.text = equipData.EquipName;
            imageItem.sprite = Resources.Load<Sprite>(_EquipLoad.ImagePath+
                equipData.EquipImage);     
                       
            // The prize is granted once per save. IsGotClearItem skips it on later clears, and a
            // full inventory defers it to the ItemFull phase.
            if(!playerData.IsGotClearItem) {
                string msg = string.Format("{0}を獲得した。",equipData.EquipName);
                if(_EquipLoad.IsCanAddItem()) {
                    GetItem();
                    SetTweetPromptMessage(msg);
                } else {
                    SetMessageAndButtonText(msg + "\nしかし、これ以上持てない。\nアイテムを整理する？",
                            "整理","諦める");
                    phase = Phase.ItemFull;
                }
            }else {
                SetTweetPromptMessage(string.Format("{0}をクリアした。",_StageDataStatus.GetStageName(playerData.StageNumber)));
            }
        }
    }

    /// <summary>
    /// Adds the prize, flags it as received and saves at once, so neither a later clear nor
    /// OnCloseItemWindow can grant it twice.
    /// </summary>
    void GetItem() {
        _EquipLoad.AddItem(new EquipItemInfo(equipData,0));
        playerData.IsGotClearItem = true;
        playerData.Save();
    }



    void SetTweetPromptMessage(string msg) {
        phase = Phase.Twitter;
        SetMessageAndButtonText(msg + "\n結果をTwitterにシェアしますか？","する","しない");
    }

    void SetMessageAndButtonText(string msg, string button1, string button2) {
        textMessage.text = msg;
        textButtonL.text = button1;
        textButtonR.text = button2;
    }

    //click button BackToTitle
    public void OnClickBackTitle() {
        SwitchSceneTitle();
    }

    //click Button left 
    public void OnClickButtonL() {
        switch(phase) {
            case Phase.Twitter:
                ShareTwitter();
            break;
            case Phase.ItemFull:
                _Button.ItemButtonClick();
            break;
        } 
    }
    
    //click Button right
    public void OnClickButtonR() {
        switch(phase) {
            case Phase.Twitter:
                SwitchSceneTitle();
            break;
            case Phase.ItemFull:
                SetTweetPromptMessage(string.Format("{0}をあきらめた。",equipData.EquipName));
            break;
        }
    }

    /// <summary>
    /// Clears the game-clear state, sets OldStageNumber as the start stage and saves before
    /// changing to the title scene.
    /// </summary>
    void SwitchSceneTitle() {
        playerData.ResetGameClear();
        playerData.SetStartStage(playerData.OldStageNumber);
        playerData.Save();
        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }

    /// <summary>
    /// Builds the share text from the stage name and turn count, URL-escapes it and opens the share
    /// intent in the browser.
    /// </summary>
    void ShareTwitter() {
        string tweetText = string.Format("{0}を{1}ターンでクリア！",
            _StageDataStatus.GetStageName(playerData.StageNumber),
            playerData.PlayerTurn);
        string shareUrl = string.Format("https://twitter.com/intent/tweet?text={0}&hashtags={1}",
            WWW.EscapeURL(tweetText),"DarkBlood");
        Debug.Log("shareURL:" + shareUrl);
        Application.OpenURL(shareUrl);
    }

    //Is Active Window
    public bool IsActive() {
        return clearWindow.activeSelf;
    }

    /// <summary>
    /// Called after the item window closes. Grants the prize only if there is room now and it
    /// wasn't already received, then switches to the share prompt; otherwise the current message
    /// and phase stay as they are.
    /// </summary>
    public void OnCloseItemWindow() {
        if(_EquipLoad.IsCanAddItem() && !playerData.IsGotClearItem) {
            GetItem();
            SetTweetPromptMessage(string.Format("{0}を獲得した。",equipData.EquipName));
        }
    }
}
