/*
 * Asks the player once to rate the app and remembers the answer in PreviewLabs.PlayerPrefs.
 */
using PreviewLabs;
using UnityEngine;

public class ReviewManager : MonoBehaviour
{
    private const string KEY_REVIEW_IS_REVIEWD = "ReviewManager.IsReviewed";

    private void Start()
    {
    }

    private void Update()
    {
    }

    public static void ShowReview(GameObject parent)
    {
        // Only the first button marks the player as having rated; the second button and cancel
        // leave the flag unset, so a later call shows the dialog again.
        if (!IsReviewed())
        {
            UIDialog.Show(0, parent, "楽しんでいただけていますか？\nよろしければ評価をお願いいたします。", "評価する", "今はしない", delegate(int dialogId, UIDialog.Result result)
            {
                SoundManager.GetInstance().PlaySE(SoundManager.SE.ButtonPush);
                switch (result)
                {
                    case UIDialog.Result.Button1:
                        ShowReviewPage();
                        break;
                    case UIDialog.Result.Button2:
                        break;
                    case UIDialog.Result.Cancel:
                        break;
                }
            });
        }
        else
        {
            Debug.Log("Player already reviewed.");
        }
    }

    private static void ShowReviewPage()
    {
        // The flag is saved before the store page is opened.
        SetReviewed(true);
        Application.OpenURL("market://details?id=com.example.darkblood");
    }

    private static bool IsReviewed()
    {
        // When the key is absent from PreviewLabs.PlayerPrefs, the value is read from Unity's
        // PlayerPrefs with 0 as the default and copied across, so later calls read only the
        // PreviewLabs store.
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_REVIEW_IS_REVIEWD))
        {
            bool result = Lib.IsFlagByInt(UnityEngine.PlayerPrefs.GetInt(KEY_REVIEW_IS_REVIEWD, 0));
            SetReviewed(result);
            return result;
        }
        return Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_REVIEW_IS_REVIEWD, 0));
    }

    private static void SetReviewed(bool isReviewed)
    {
        PreviewLabs.PlayerPrefs.SetInt(KEY_REVIEW_IS_REVIEWD, Lib.GetIntValueByBool(isReviewed));
    }
}
