/*
 * Random helpers built on UnityEngine.Random: a percent chance check and a weighted pick from a
 * dictionary of weights.
 */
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
        int decimalDigits = 0;
        // Scales by the decimal places of the invariant-culture text: 12.5 gives scale 10, range
        // 1000 and threshold 125, so 0..999 below 125 is a 12.5% chance.
        if (percent.ToString(System.Globalization.CultureInfo.InvariantCulture).IndexOf(".") > 0)
        {
            decimalDigits = percent.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.')[1].Length;
        }
        int scale = (int)Mathf.Pow(10f, decimalDigits);
        int range = 100 * scale;
        int threshold = (int)(scale * percent);
        // The integer Range excludes its maximum, so 100 or more always succeeds and 0 or less
        // never does.
        return Random.Range(0, range) < threshold;
    }

    public static T DetermineFromDict<T>(Dictionary<T, int> targetDict)
    {
        Dictionary<T, float> floatDict = new Dictionary<T, float>();
        foreach (KeyValuePair<T, int> item in targetDict)
        {
            floatDict.Add(item.Key, item.Value);
        }
        return DetermineFromDict(floatDict);
    }

    public static T DetermineFromDict<T>(Dictionary<T, float> targetDict)
    {
        float total = 0f;
        foreach (float value in targetDict.Values)
        {
            total += value;
        }
        // The float Range includes total, so a roll equal to it never drops below zero and the
        // fallback picks the first key.
        float roll = Random.Range(0f, total);
        foreach (KeyValuePair<T, float> item in targetDict)
        {
            roll -= item.Value;
            if (roll < 0f)
            {
                return item.Key;
            }
        }
        return new List<T>(targetDict.Keys)[0];
    }
}
