/*
 * Shows the enemy's remaining turns and HP gauge on the battle screen. Other code finds it through
 * the GameObject named UIUpDate.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 戦闘画面の敵の残りターン数とHPゲージの表示
/// </summary>
public class UIUpDate : MonoBehaviour
{
    [SerializeField] private Text textEnemyTurn;    // 敵の残りターン数
    [SerializeField] private Image imageEnemyLife;  // 敵のHPゲージ

    public static UIUpDate GetInstance()
    {
        GameObject obj = GameObject.Find("UIUpDate");
        if (obj != null)
        {
            return obj.GetComponent<UIUpDate>();
        }
        return null;
    }

    public void EnemyTurn(int turn)
    {
        textEnemyTurn.text = turn.ToString();
    }

    public void EnemyLife(float rate)
    {
        // The rate is a fraction, because fillAmount clamps to 0–1 and only shows on an Image of
        // the Filled type.
        imageEnemyLife.fillAmount = rate;
    }
}
