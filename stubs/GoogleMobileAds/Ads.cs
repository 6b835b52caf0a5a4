// Plain stand-in for the Google Mobile Ads SDK: no ad network is reached and no ad is shown. A banner
// keeps what it was made with and what it was asked; the host can make its load fail.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";
        public readonly List<string> TestDevices;

        private AdRequest(List<string> testDevices) { TestDevices = testDevices; }

        public class Builder
        {
            private readonly List<string> _testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                _testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() { return new AdRequest(new List<string>(_testDevices)); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        /// <summary>The banner made last, for the host to read.</summary>
        public static BannerView latest { get; private set; }

        public readonly string adUnitId;
        public readonly AdPosition position;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
            latest = this;
        }

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public bool isShown { get; private set; }
        public bool isDestroyed { get; private set; }
        public AdRequest request { get; private set; }

        public void LoadAd(AdRequest adRequest) { request = adRequest; }
        public void Show() { isShown = true; }
        public void Hide() { isShown = false; }

        public void Destroy()
        {
            isShown = false;
            isDestroyed = true;
        }

        /// <summary>The host's call: the loaded ad failed with message.</summary>
        public void FailLoad(string message)
        {
            if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = message });
        }
    }
}
