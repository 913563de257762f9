/*
 * Shows a help panel that describes one of the player's status ailments. ShowHelp plays the button
 * sound, builds the description text from current values on PlayerData, writes it to the
 * description Text and then activates the base panel. HideHelp plays the same sound and
 * deactivates the panel. Both methods use the sound manager and player data references that Start
 * caches, so neither may be called before Start has run.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 状態異常の説明表示用
/// </summary>
public class BadStatusHelpController : MonoBehaviour {

    /// <summary>
    /// The integer values 0 to 5 match the int that ShowHelp receives and casts to this enum. Any
    /// other int matches no case, which gives an empty message and a null icon.
    /// </summary>
    public enum Type {
        Confuse = 0,		// 混乱状態
        Bleed = 1,			// 出血状態
        Poison = 2,			// 猛毒状態
        Paralysis = 3,		// マヒ
        Stone = 4,			// 石化
        Curse = 5,			// 死の呪い
    }
	
    /// <summary>
    /// ShowHelp and HideHelp show and hide this panel as a whole, and ShowHelp fills the
    /// description Text before activating it.
    /// </summary>
    [SerializeField]
    private GameObject badStatusBasePanel;// 使用するときにSetActiveするパネル

    [SerializeField]
    private GameObject badStatusWindow;

    [SerializeField]
    private Text textDescription;       // 説明文

    // アイコン表示
    [SerializeField]
    private GameObject iconConfuse;      // 混乱
    [SerializeField]
    private GameObject iconBleed;        // 出血
    [SerializeField]
    private GameObject iconPoison;       // 毒
    [SerializeField]
    private GameObject iconParalysis;    // 麻痺
    [SerializeField]
    private GameObject iconStone;        // 石化
    [SerializeField]
    private GameObject iconCurse;        // 死の呪い

    // サウンドのマネージャ
    private SoundManager soundManager;

    private PlayerData playerData;

    private void Start() {
        soundManager = SoundManager.GetInstance();
        playerData = PlayerData.GetInstance();
    }

    private void Update() {}


    /// <summary>
    /// 状態異常の説明を表示する
    /// </summary>
    /// <param name="type">見る状態異常の種類</param>
    public void ShowHelp(int type) {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Both lookups use the same cast value, so the text and the icon always refer to the same
        // ailment.
        string message = GetMessage((Type)type);
        GameObject icon = GetIconObject((Type)type);

        textDescription.text = message;

        // 有効化
        badStatusBasePanel.SetActive(true);
    }


    /// <summary>
    /// 説明画面を非表示にする
    /// </summary>
    public void HideHelp() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        badStatusBasePanel.SetActive(false);
    }

    /// <summary>
    /// 状態異常のアイコンを取得する
    /// </summary>
    private GameObject GetIconObject(Type type) {
        GameObject iconObject = null;

        switch (type) {

            case Type.Confuse:
                iconObject = iconConfuse;
                break;

            case Type.Bleed:
                iconObject = iconBleed;
                break;

            case Type.Poison:
                iconObject = iconPoison;
                break;

            case Type.Paralysis:
                iconObject = iconParalysis;
                break;

            case Type.Stone:
                iconObject = iconStone;
                break;

            case Type.Curse:
                iconObject = iconCurse;
                break;
        }

        return iconObject;
    }

    /// <summary>
    /// 状態異常のメッセージを取得する
    /// </summary>
    private string GetMessage(Type type) {
        string strMessage = string.Empty;
        switch (type) {

            case Type.Confuse:
                break;

            case Type.Bleed:
                // Fractions become whole percents by multiplying by 100 and truncating toward
                // zero, e.g. a BleedDamagePercent of 0.125 prints 12. The first number is the
                // turns remaining and the last is the full duration.
                strMessage = string.Format("出血状態　あと{0}ターン継続\n\n１ターン経過後に現在のHpの{1}％分のダメージを受ける。{2}ターン経過後に終了。", playerData.CountBleed, (int)(playerData.BleedDamagePercent * 100f), playerData.MaxTurnBleed);
                break;

            case Type.Poison:
                // Paralysis uses the same percent conversion, but Poison shows no turn count
                // because it has no turn limit in this text.
                strMessage = string.Format("猛毒状態\n\n１ターン経過後にMaxHpの{0}％分のダメージを受ける。戦闘終了後も続く。", (int)(playerData.PoisonDamagePercent * 100f));
                break;

            case Type.Paralysis:
                strMessage = string.Format("マヒ状態\n\n{0}％の確率で行動がキャンセルされる。戦闘が終わると自動解除される。", (int)(playerData.ParalysisPercent * 100f));
                break;

            case Type.Stone:
                // StoneMinusPercent is printed as stored, as a multiplier, and is not converted to
                // a percent like the other rates.
                strMessage = string.Format("石化状態　あと{0}ターンで死亡\n\n攻撃、防御、回避、魔法の全ての効果に{1}倍の補正がかかる。{2}ターン経過でゲームオーバー。", playerData.CountStone, playerData.StoneMinusPercent, playerData.MaxTurnStone);
                break;

            case Type.Curse:
                // Remaining and total turns are read from PlayerData at call time, so the text
                // shows the state when the help was opened and is not refreshed while the panel
                // stays open.
                strMessage = string.Format("死の呪い状態　あと{0}ターンで死亡\n\n{1}ターン経過後にゲームオーバーとなる。その敵を倒すと呪いは解除される。", playerData.CountCurse, playerData.MaxTurnCurse);
                break;
        }
        return strMessage;
    }
}
