/*
 * Shows a Unity Ads rewarded video and runs a stored callback only when the viewer finishes it.
 * The callback lives in a static field, so all callers share it.
 */
using UnityEngine.Advertisements;

public class OpenAds
{
    private static System.Action resultCallback;

    public static void ShowAds(System.Action endCallback = null)
    {
        // A null argument keeps the previously stored callback, which then runs on the next
        // finished ad.
        if (endCallback != null)
        {
            resultCallback = endCallback;
        }

        // When no ad is ready the method returns without calling the callback.
        if (!Advertisement.IsReady("rewardedVideo"))
        {
            AppDebug.LogError("Not Ready");
            return;
        }

        var options = new ShowOptions { resultCallback = OnResult };
        Advertisement.Show("rewardedVideo", options);

    }

    static void OnResult(ShowResult showresult)
    {
        switch (showresult)
        {
            case ShowResult.Finished:
                if (resultCallback != null)
                {
                    resultCallback();
                }
                break;

            // Failed and skipped ads only log, so the callback does not run.
            case ShowResult.Failed:
            case ShowResult.Skipped:
                AppDebug.LogError("ADS failed");
                break;
        }
    }
}
