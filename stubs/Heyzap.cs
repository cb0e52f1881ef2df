// Stand-in for the Heyzap ad SDK: no real ads. The interstitial is ready once the SDK starts; a
// rewarded video is ready after Fetch and plays to its end when shown, unless the player is to
// close it first; the banner is printed.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public static void Start(string publisherId, int options)
        {
            HZInterstitialAd.ready = true;
            HZIncentivizedAd.ready = false;
            Console.WriteLine("ads: started");
        }

        public static void ShowMediationTestSuite() => Console.WriteLine("ads: mediation test suite shown");
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        static AdDisplayListener listener;
        internal static bool ready;

        /// <summary>Set by the player's input: the next video shown is closed before its end.</summary>
        public static bool closeNextBeforeEnd;

        public static void SetDisplayListener(AdDisplayListener newListener) => listener = newListener;

        public static void Fetch()
        {
            ready = true;
            listener?.Invoke("available", null);
        }

        public static bool IsAvailable() => ready;

        /// <summary>Plays the ready video to its end, or until the player closes it; the next one needs a new Fetch.</summary>
        public static void Show()
        {
            if (!ready)
            {
                return;
            }
            ready = false;
            bool closed = closeNextBeforeEnd;
            closeNextBeforeEnd = false;
            Console.WriteLine(closed ? "ads: rewarded video closed before its end" : "ads: rewarded video played to its end");
            listener?.Invoke(closed ? "incentivized_result_incomplete" : "incentivized_result_complete", null);
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        static AdDisplayListener listener;
        internal static bool ready;

        public static void SetDisplayListener(AdDisplayListener newListener) => listener = newListener;

        public static bool IsAvailable() => ready;

        public static void Show()
        {
            if (!ready)
            {
                return;
            }
            Console.WriteLine("ads: interstitial shown");
            listener?.Invoke("show", null);
            listener?.Invoke("hide", null);
        }
    }

    public class HZBannerShowOptions
    {
        public string Position;
    }

    public static class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions options) => Console.WriteLine("ads: banner shown at " + options.Position);
    }
}
