using System.Collections.Generic;
using UnityEngine;

public static class Probability
{
    public static bool DetectFromPercent(int percent)
    {
        return DetectFromPercent((float)percent);
    }

    public static bool DetectFromPercent(float percent)
    {
        int num = 0;
        if (percent.ToString(System.Globalization.CultureInfo.InvariantCulture).IndexOf(".") > 0)
        {
            num = percent.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.')[1].Length;
        }
        int num2 = (int)Mathf.Pow(10f, num);
        int num3 = 100 * num2;
        int num4 = (int)((float)num2 * percent);
        return Random.Range(0, num3) < num4;
    }

    public static T DetermineFromDict<T>(Dictionary<T, int> targetDict)
    {
        Dictionary<T, float> dictionary = new Dictionary<T, float>();
        foreach (KeyValuePair<T, int> item in targetDict)
        {
            dictionary.Add(item.Key, item.Value);
        }
        return DetermineFromDict(dictionary);
    }

    public static T DetermineFromDict<T>(Dictionary<T, float> targetDict)
    {
        float num = 0f;
        foreach (float value in targetDict.Values)
        {
            num += value;
        }
        float num2 = Random.Range(0f, num);
        foreach (KeyValuePair<T, float> item in targetDict)
        {
            num2 -= item.Value;
            if (num2 < 0f)
            {
                return item.Key;
            }
        }
        return new List<T>(targetDict.Keys)[0];
    }
}
