/*
 * Holds one card's data on a GameObject. CopyCardData fills it from a card table row, and
 * EffectType reads the stored integer effect code as the Effect enum.
 */
using UnityEngine;

/// <summary>
/// カード情報格納用クラス
/// </summary>
public class CardStatus : MonoBehaviour {

    public enum Effect
    {
        Dummy = 0,
        Slash   =1,//斬撃ブースト
        Stab    =2,//刺突ブースト
        Blow    =3,//打撲ブースト
        Spell   =4,//魔法ブースト
        Heal    =5,//HP回復
        Guard = 6,//防御
    };
    public int CardID;       //カードID
    public string CardImage; //サムネイル画像
    public int CardAnim;     //カードアニメーション
    public int CardEffect;	// カード効果（int型でいいよ）
    public float CardPower;    //カード効能（ダメ計上）
    public int EffectTurn;   //効果ターン
    public string CardComment;//説明文
    public string CardName; //カード名
    public string CardDesc; //カード説明文
    public bool IsSkillDisable; // 切り札判定

    /// <summary>
    /// カード効果種別
    /// </summary>
    public Effect EffectType{
        get{
            // This is a plain cast, so an effect code outside 0 to 6 yields an unnamed Effect
            // value rather than an error.
            return (Effect)CardEffect;
        }
    }

    void Start()
    {

    }

    /// <summary>
    /// カード欄のカードデータのコピー
    /// </summary>
    /// <param name="cardData"></param>
    public void CopyCardData(Entity_CardData.Param cardData){
        // A null row zeroes the numeric fields and empties the strings. Neither branch sets
        // CardImage or IsSkillDisable, so both keep whatever they held before.
        if( cardData == null )
        {
            CardAnim     = 0;
            CardID     = 0;
            CardEffect   = 0;
            CardPower    = 0f;
            EffectTurn   = 0;
            CardComment  = string.Empty;
            CardName     = string.Empty;
            CardDesc     = string.Empty;
            return;
        }

        // Each copied field overwrites its old value, so the component mirrors the row only for
        // these eight fields.
        CardAnim     = cardData.CardAnim;
        CardID     = cardData.CardID;
        CardEffect   = cardData.CardEffect;
        CardPower    = cardData.CardPower;
        EffectTurn   = cardData.EffectTurn;
        CardComment  = cardData.CardComment;
        CardName     = cardData.CardName;
        CardDesc     = cardData.CardDesc;
    }
}
