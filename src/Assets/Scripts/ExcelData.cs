/*
 * Base data asset for imported spreadsheet data: a list of sheets, each pairing a name with its
 * rows of type TParam.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Excelから取り込んだデータアセットの共通部分：シートごとの行のリスト
/// </summary>
public class ExcelData<TParam> : ScriptableObject
{
	public List<Sheet> sheets = new List<Sheet>();

	[System.Serializable]
	public class Sheet
	{
		public string name = string.Empty;
		public List<TParam> list = new List<TParam>();
	}
}
