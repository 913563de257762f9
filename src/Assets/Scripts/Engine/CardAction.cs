/*
 * Saves the world positions of five card objects and later moves the cards back to those saved
 * positions. Both methods first fill any card field left unset by finding the object tagged
 * "card0" through "card4", so references assigned in the inspector take priority. Getcardposition
 * must run before ResetCardPos; otherwise the cards are moved to the default Vector3 values.
 */
using UnityEngine;

/// <summary>
/// カードの座標を設定
/// </summary>
public class CardAction : MonoBehaviour {
    public GameObject card1;
    public GameObject card2;
    public GameObject card3;
    public GameObject card4;
    public GameObject card5;
    /// <summary>
    /// Saved positions, written only by Getcardposition and read only by ResetCardPos.
    /// </summary>
    Vector3 card1Pos;
    Vector3 card2Pos;
    Vector3 card3Pos;
    Vector3 card4Pos;
    Vector3 card5Pos;

    /// <summary>
    /// カードの座標を取得
    /// </summary>
    public void Getcardposition()
    {

        if (card1 == null)
        {

            // Tags are zero-based while the fields are one-based, so card1 maps to "card0".
            card1 = GameObject.FindGameObjectWithTag("card0");
        }
        if (card2 == null)
        {

            card2 = GameObject.FindGameObjectWithTag("card1");
        }
        if (card3 == null)
        {

            card3 = GameObject.FindGameObjectWithTag("card2");
        }
        if (card4 == null)
        {

            card4 = GameObject.FindGameObjectWithTag("card3");
        }
        if (card5 == null)
        {

            card5 = GameObject.FindGameObjectWithTag("card4");
        }

        // Vector3 is a struct, so these are copies and later moves of the cards do not change the
        // saved values.
        card1Pos = card1.gameObject.transform.position;
        card2Pos = card2.gameObject.transform.position;
        card3Pos = card3.gameObject.transform.position;
        card4Pos = card4.gameObject.transform.position;
        card5Pos = card5.gameObject.transform.position;
    }
   /// <summary>
   /// カードの座標をリセット
   /// </summary>
    public void ResetCardPos()
    {
        if (card1 == null)
        {

            card1 = GameObject.FindGameObjectWithTag("card0");
        }
        if (card2 == null)
        {

            card2 = GameObject.FindGameObjectWithTag("card1");
        }
        if (card3 == null)
        {

            card3 = GameObject.FindGameObjectWithTag("card2");
        }
        if (card4 == null)
        {

            card4 = GameObject.FindGameObjectWithTag("card3");
        }
        if (card5 == null)
        {

            card5 = GameObject.FindGameObjectWithTag("card4");
        }

        // Cards are restored in order and the method returns at the first missing one: if card3 is
        // null, cards 1 and 2 move back but cards 4 and 5 stay where they are.
        if (card1 == null)
        {
            return;
        }
        card1.transform.position = new Vector3(card1Pos.x, card1Pos.y, card1Pos.z);
        if (card2 == null)
        {
            return;
        }
        card2.transform.position = new Vector3(card2Pos.x, card2Pos.y, card2Pos.z);
        if (card3 == null)
        {
            return;
        }
        card3.transform.position = new Vector3(card3Pos.x, card3Pos.y, card3Pos.z);
        if (card4 == null)
        {
            return;
        }
        card4.transform.position = new Vector3(card4Pos.x, card4Pos.y, card4Pos.z);
        if (card5 == null)
        {
            return;
        }
        card5.transform.position = new Vector3(card5Pos.x, card5Pos.y, card5Pos.z);
    }
}
