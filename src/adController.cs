/*
 * Manages Heyzap ads: a bottom banner, interstitials gated by a cooldown, and rewarded videos
 * whose reward is a callback stored before the video is shown. Each ShowIncentivizedAd method sets
 * adSuccess and then shows a video. On a complete view, the listener calls
 * onIncentivizedAdSuccess, which runs and clears the callback, restarts the cooldown and fetches
 * the next video. timeCheck is the cooldown flag: timeCheckStart clears it and schedules
 * timeCheckActivate to set it again after a delay. Button visibility follows video availability,
 * set both from the listener and from a five-second repeating check.
 */
using UnityEngine;
using System;
using Heyzap;

public class adController : MonoBehaviour
{
    [HideInInspector]
    public static adController current;
    int gameStartCounter;
    public bool timeCheck;
    /// <summary>
    /// These delays are in seconds and go to Invoke: 40 after start, 60 after an interstitial and
    /// 90 after a rewarded video.
    /// </summary>
    int startGameDelayTime = 40;
    int ad2adDelayTime = 60;
    int afterIncentivizedDelayForIncentivized = 90;

    [HideInInspector]
    public bool showAds = true;

    /// <summary>
    /// Holds only the latest reward, so a new request overwrites any pending one.
    /// </summary>
    System.Action adSuccess;
    public GameObject speedButton;
    public GameObject rewardButton;

    void Awake()
    {
        current = this;
    }

    public void ChangeButtonStatus(bool isActive)
    {
        // During the tutorial, no button state changes.
        if (!GameManager.instance.isInTutorial)
        {
            // The speed button is left as it is while double speed is running.
            if (!UIManager.instance.IsDoubleSpeedActive())
            {
                speedButton.SetActive(isActive);
            }
            rewardButton.SetActive(isActive);
            // The free-buy icons show only when a video is ready and the allowance is not used up;
            // for example, 2 used of 3 allowed shows them.
            if (isActive && GameManager.instance.numberOfFreeBoughtCar < GameManager.instance.numberOfAllowedFreeBoughtCar)
            {
                UIManager.instance.setVisibleFreeBuyIcon();
            }
            else
            {
                UIManager.instance.setAllFreeBuyIconInvisible();
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        ChangeButtonStatus(false);
        // Invoked by name, so the string must match the method name; the first call comes after 5
        // seconds and then every 5 seconds.
        InvokeRepeating("reCheckButtonStates",5f,5f);
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);
        timeCheckStart(startGameDelayTime);

        HZIncentivizedAd.AdDisplayListener listener2 = delegate (string adState, string adTag)
        {
            // The reward runs only on a completed view; an incomplete view leaves adSuccess set
            // until the next request replaces it, and fetches the next video.
            if (adState.Equals("incentivized_result_complete"))
            {
                onIncentivizedAdSuccess();
            }
            if (adState.Equals("incentivized_result_incomplete"))
            {
                fetchIncentivizedAd();
            }
            if (adState.Equals("available"))
            {
                ChangeButtonStatus(true);
            }
        };

        HZInterstitialAd.AdDisplayListener listener = delegate (string adState, string adTag)
        {
            if (adState.Equals("show"))
            {
            }
            if (adState.Equals("hide"))
            {
            }
            if (adState.Equals("click"))
            {
            }
            if (adState.Equals("failed"))
            {
            }
            if (adState.Equals("available"))
            {
            }
            if (adState.Equals("fetch_failed"))
            {
            }
            if (adState.Equals("audio_starting"))
            {
            }
            if (adState.Equals("audio_finished"))
            {
            }
        };
        HZInterstitialAd.SetDisplayListener(listener);
            HZIncentivizedAd.SetDisplayListener(listener2);
        fetchIncentivizedAd();

        HZBannerShowOptions options = new HZBannerShowOptions();
        // now set the optional member
        options.Position = "bottom";
        HZBannerAd.ShowWithOptions(options);
    }

    #region timecheck

    public void timeCheckStart(int delayTime)
    {
        timeCheck = false;
        // Cancelling first keeps only the newest schedule, so a 60-second restart replaces a
        // pending 40-second one.
        CancelInvoke("timeCheckActivate");
        Invoke("timeCheckActivate", delayTime);
    }

    void timeCheckActivate()
    {
        timeCheck = true;
    }

    void timeCheckActivateForIncentivized()
    {

    }

    #endregion

    #region INTERSTITIAL

    public void showAd()
    {
        // Unlike showAdForOpeningPanel, this does not wait for timeCheck.
        if (HZInterstitialAd.IsAvailable() && !UIManager.instance.IsDoubleSpeedActive())
        {
            GameManager.instance.isComingFromVideoWatching = true;
            HZInterstitialAd.Show();
            timeCheckStart(ad2adDelayTime);
        }
    }

    public void showAdForOpeningPanel()
    {
        if (HZInterstitialAd.IsAvailable() && timeCheck && !UIManager.instance.IsDoubleSpeedActive())
        {
            GameManager.instance.isComingFromVideoWatching = true;
            HZInterstitialAd.Show();
            timeCheckStart(ad2adDelayTime);
        }
    }

    public void fetchIncentivizedAd()
    {
        // Fetches only when no video is already loaded.
        if (!HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Fetch();
        }
    }

    public bool isIncentivizedAvailable()
    {
        return HZIncentivizedAd.IsAvailable();
    }

    void showIncentivizedAd(BuyItem buyItem = null)
    {
        if (HZIncentivizedAd.IsAvailable())
        {
            if (buyItem != null)
            {
                // For a free car with no empty park space, the video is not shown and the counter
                // stays unchanged.
                if (!GameManager.instance.IsThereEmptyParkAreaForNewCar())
                {
                    return;
                }
                // The free-car counter rises when the video is shown, not when the view completes.
                GameManager.instance.numberOfFreeBoughtCar++;
                buyItem.setBuyIconState(false);
            }
            GameManager.instance.isComingFromVideoWatching = true;
            HZIncentivizedAd.Show();
        }
    }

    public void onIncentivizedAdSuccess()
    {
        // A 90-second restart keeps the opening-panel interstitial from showing right after a
        // reward.
        timeCheckStart(afterIncentivizedDelayForIncentivized);
        if (adSuccess != null)
        {
            adSuccess();
            // Clearing the callback stops a later complete event from granting the same reward
            // twice.
            adSuccess = null;
        }
        HZIncentivizedAd.Fetch();
    }

    public void ShowIncentivizedAd2XSpeed()
    {
        adSuccess = delegate
        {
            // Levels below 6 use the before-level-6 counter, so level 5 counts as before and level
            // 6 as after.
            if (GameManager.instance.Level < 6)
            {
                AnalyticsController.instance.Log2xSpeedWatchedEventBeforeLevel6();
            }
            else
            {
                AnalyticsController.instance.Log2xSpeedWatchedEventAfterLevel6();
            }
            UIManager.instance.Activate2XSpeed();
        };
        showIncentivizedAd();
    }

    public void ShowIncentivizedAd2XReward()
    {
        adSuccess = delegate
        {
            UIManager.instance.collectPrize(2);
        };
        showIncentivizedAd();
    }

    public void ShowIncentivizedAdForFreeBuyCar(BuyItem buyItem)
    {
        adSuccess = delegate
        {
            // The captured buyItem supplies the car id when the reward runs.
            GameManager.instance.putNewCarToEmptyParkingArea(buyItem.ID, true);
            UIManager.instance.closeBuyCarPanel();
        };

        showIncentivizedAd(buyItem);
    }



    public void TestHeyzap()
    {
        HeyzapAds.ShowMediationTestSuite();
    }
    public void reCheckButtonStates()
    {
        // This can turn the buttons off as well as on, whereas the listener only turns them on.
        ChangeButtonStatus(HZIncentivizedAd.IsAvailable());
    }


    #endregion
}
