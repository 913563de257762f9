/*
 * Holds one stage's settings as public fields, with no logic of its own.
 */
using UnityEngine;

public class StageData
{
    public int Id;
    public string Name;
    public int Length;
    public int Boss1Length;
    public int Boss2Length;
    public int Boss3Length;
    public int Boss4Length;
    public int Boss5Length;
    public int ShopItemRareLv;
    public string NoEventMessage;
}
