/*
 * Shows and hides one bottom-anchored smart banner ad. Start builds a hidden banner after the
 * first frame, and ShowBanner and HideBanner toggle it. Update destroys the banner in the scene
 * named "mainGame", and rebuilds a visible banner when the screen orientation no longer matches
 * the one recorded when it was built. RequestBanner is the only place a banner is created and
 * loaded, and it refuses to build while isBannerShowing is true. The load-failure handler destroys
 * the banner, so the next ShowBanner builds a fresh one.
 */
using System;
using System.Collections;
using GoogleMobileAds.Api;
using JetBrains.Annotations;
using TheInfiniteBlack.Unity.UI;
using AdvancedInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TheInfiniteBlack.Unity
{
  [AdvancedInspector]
  public class AdManager : PreInstantiatedSingleton<AdManager>
  {
    [Inspect(0)] public string adUnitId;
    [Inspect(1), UsedImplicitly] public bool runAsTest;
    [Inspect(2, MethodName = "IsRunningAsTest"), UsedImplicitly] public string testDeviceId;

    private BannerView _bannerView;
    /// <summary>
    /// Orientation captured when the banner was created; Update compares the current screen
    /// orientation against it to detect a rotation.
    /// </summary>
    private ScreenOrientation _bannerOrientation;

    public bool isBannerShowing { get; private set; }

    private IEnumerator Start()
    {
      // After the first frame ends, the banner is built and loaded but kept hidden, so a later
      // ShowBanner only has to call Show.
      yield return new WaitForEndOfFrame();
      RequestBanner(false);
    }

    public void ShowBanner()
    {
      this.LogD("Showing Banner Ad View");
      if (_bannerView != null)
      {
        _bannerView.Show();
        isBannerShowing = true;
      }
      else
      {
        // The flag is cleared before the call because RequestBanner returns without doing anything
        // while isBannerShowing is true.
        isBannerShowing = false;
        RequestBanner(showView: true);
      }
    }

    public void HideBanner()
    {
      this.LogD("Hiding Banner Ad View");
      if (_bannerView != null)
      {
        _bannerView.Hide();
      }
      isBannerShowing = false;
    }

    private void Update()
    {
      // In the scene named "mainGame" any existing banner is destroyed on the next frame,
      // including one just requested through ShowBanner.
      if (_bannerView != null && (SceneManager.GetActiveScene().name == "mainGame"))
      {
        _bannerView.Destroy();
        _bannerView = null;
        isBannerShowing = false;
        return;
      }

      // Only a visible banner is rebuilt on rotation; a hidden banner keeps its old orientation
      // until ShowBanner shows it, and the next frame then rebuilds it.
      if (!isBannerShowing || _bannerView == null || Screen.orientation == _bannerOrientation)
      {
        return;
      }

      if (isBannerShowing && Screen.orientation != _bannerOrientation)
      {
        this.LogD("Screen orientation changed, rebuilding banner");
        // Clearing the flag before RequestBanner is required, otherwise its isBannerShowing guard
        // would skip the rebuild.
        _bannerView.Destroy();
        _bannerView = null;
        isBannerShowing = false;
        RequestBanner(showView: true);
      }
    }

    private void RequestBanner(bool showView)
    {
      if (string.IsNullOrEmpty(adUnitId)) { return; }
      if (isBannerShowing) { return; }

      if (_bannerView == null)
      {
        _bannerOrientation = Screen.orientation;

        try
        {
          _bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
        }
        catch (Exception e)
        {
          Debug.LogException(e);
          return;
        }
        // The failure handler is attached before LoadAd so that a load error raised by the request
        // reaches it.
        _bannerView.OnAdFailedToLoad += _bannerView_AdFailedToLoad;

        if (!showView)
        {
          _bannerView.Hide();
        }
        else
        {
          _bannerView.Show();
          isBannerShowing = true;
        }

        this.LogD("Building Banner Ad");
        var builder = new AdRequest.Builder();
        // In test mode both the simulator and the configured testDeviceId are registered as test
        // devices on the request.
        if (runAsTest) { builder.AddTestDevice(AdRequest.TestDeviceSimulator).AddTestDevice(testDeviceId); }
        var request = builder.Build();

        this.LogD("Loading Banner Ad");
        try
        {
          _bannerView.LoadAd(request);
        }
        catch (Exception e)
        {
          Debug.LogException(e);
        }
      }

      this.LogD("Showing Banner View.");
    }

    /// <summary>
    /// Destroys and drops the banner and clears the flag, so the next ShowBanner goes through
    /// RequestBanner and builds a new banner.
    /// </summary>
    private void _bannerView_AdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
      this.LogE(new Exception(e.Message));

      isBannerShowing = false;
      if (_bannerView != null)
      {
        _bannerView.Destroy();
      }

      _bannerView = null;
    }

    private bool IsRunningAsTest()
    {
      return runAsTest;
    }
  }
}
