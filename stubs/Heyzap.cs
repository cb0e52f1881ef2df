// Stand-in for the Heyzap ad SDK: no real ads. The interstitial is ready once the SDK starts; a
// rewarded video is ready after Fetch and plays to its end when shown; the banner is printed.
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

        public static void SetDisplayListener(AdDisplayListener newListener) => listener = newListener;

        public static void Fetch()
        {
            ready = true;
            listener?.Invoke("available", null);
        }

        public static bool IsAvailable() => ready;

        /// <summary>Plays the ready video to its end; the next one needs a new Fetch.</summary>
        public static void Show()
        {
            if (!ready)
            {
                return;
            }
            ready = false;
            Console.WriteLine("ads: rewarded video played to its end");
            listener?.Invoke("incentivized_result_complete", null);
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
