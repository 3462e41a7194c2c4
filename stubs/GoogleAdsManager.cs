// Stand-in for the Google Mobile Ads network, which cannot be had here: no ad ever loads by itself,
// so rewardVideoReady stays false and an interstitial is only logged. Only a test's own call to
// LoadVideoForTest makes a rewarded video ready.
using UnityEngine;

public class GoogleAdsManager : MonoBehaviour
{
    public delegate void ActionGotCoins(int coins);
    public static event ActionGotCoins OnActionGotCoins;

    public delegate void ActionVideoLoaded();
    public static event ActionVideoLoaded OnActionVideoLoaded;

    public int rewardCoins = 1;
    public bool rewardVideoReady { get; private set; }

    public void ShowInterstitial()
    {
        Debug.Log("ads: no ad network here, interstitial not shown");
    }

    public void ShowRewardBasedVideo()
    {
        if (rewardVideoReady)
        {
            rewardVideoReady = false;
            if (OnActionGotCoins != null)
            {
                OnActionGotCoins(rewardCoins);
            }
        }
    }

    public void LoadVideoForTest()
    {
        rewardVideoReady = true;
        if (OnActionVideoLoaded != null)
        {
            OnActionVideoLoaded();
        }
    }
}
