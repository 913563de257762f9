// Stand-in for the rewarded-video ad service (AdManager). No ad is shown here: the ad is reported
// watched on a later frame.
using System;
using System.Collections;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public void ShowAd(Action<bool> done)
    {
        StartCoroutine(ReportWatched(done));
    }

    IEnumerator ReportWatched(Action<bool> done)
    {
        yield return null;
        done(true);
    }
}
