/*
 * Small static helpers for saved values and display. They convert between 0/1 ints and flags, turn
 * comma-separated int lists into lists or arrays through ItemLoad, build Unity rich-text color
 * tags, and roll a percent chance through Probability.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 共通の小さな処理
/// </summary>
public static class Lib
{
	/// <summary>保存値(0/1)をフラグにする</summary>
	public static bool IsFlagByInt(int value)
	{
		// Any non-zero saved value counts as true, not only 1.
		return value != 0;
	}

	/// <summary>フラグを保存値(0/1)にする</summary>
	public static int GetIntValueByBool(bool flag)
	{
		return flag ? 1 : 0;
	}

	/// <summary>intのリストからカンマ区切りの文字列を取得する。</summary>
	public static string GetStringByIntList(IEnumerable<int> list)
	{
		return ItemLoad.GetStringByIntList(new List<int>(list));
	}

	/// <summary>カンマ区切りの文字列をリストに設定する。</summary>
	public static void SetIntListByString(List<int> list, string data)
	{
		ItemLoad.SetIntListByString(list, data);
	}

	/// <summary>カンマ区切りの文字列を配列に先頭から設定する（足りない分は0）。</summary>
	public static void SetIntListByString(int[] list, string data)
	{
		List<int> work = new List<int>();
		ItemLoad.SetIntListByString(work, data);
		for (int i = 0; i < list.Length; i++)
		{
			// Parsed values past the array length are dropped and missing slots become 0, so a
			// parse that gives 3 and 5 fills a 4-slot array with 3,5,0,0.
			list[i] = i < work.Count ? work[i] : 0;
		}
	}

	/// <summary>文字列に色タグをつける</summary>
	public static string GetStringWithColorTag(string text, Color color)
	{
		return string.Format("<color={0}>{1}</color>", GetColorString(color), text);
	}

	/// <summary>色タグ用の色文字列（#RRGGBBAA）</summary>
	public static string GetColorString(Color color)
	{
		// Each channel is scaled to 0–255 and written as two hex digits in RGBA order, so opaque
		// red gives #FF0000FF.
		return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a));
	}

	static int ToByte(float value)
	{
		// Rounds rather than truncates, and the clamp keeps out-of-range channels within one byte:
		// 1.5 becomes 382 and is clamped to 255.
		return Mathf.Clamp(Mathf.RoundToInt(value * 255f), 0, 255);
	}

	/// <summary>指定パーセントの確率で当たる</summary>
	public static bool IsPercent100(int percent)
	{
		return Probability.DetectFromPercent(percent);
	}
}
