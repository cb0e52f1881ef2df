// Stand-in for the Facebook SDK (Facebook.Unity.FB), an analytics service here: each call prints
// the event it would send.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Unlike the SDK, which finishes initializing asynchronously, this stub calls
        /// onInitComplete at once.
        /// </summary>
        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            Console.WriteLine("facebook: initialized");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Console.WriteLine("facebook: app activated");

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string shown = "facebook: event " + logEvent + (valueToSum == null ? string.Empty : " value=" + valueToSum);
            foreach (var pair in parameters ?? new Dictionary<string, object>())
            {
                shown += " " + pair.Key + "=" + pair.Value;
            }
            Console.WriteLine(shown);
        }
    }
}
