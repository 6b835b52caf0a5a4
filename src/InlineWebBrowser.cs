/*
 * A dialog that hosts a UniWebView inside the area of the webViewSizer widget, shown either full
 * screen or windowed. Each show destroys any previous web view, creates a new one under the sizer,
 * and after two end-of-frame waits turns the sizer's corners into screen insets before loading the
 * URL. Between shows, Update repeats only the inset step when the screen size changes, and hides
 * the dialog once the web view is gone. Loads of one particular path are sent out of the dialog
 * through Application.OpenURL instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TheInfiniteBlack.Unity.UI;
using TheInfiniteBlack.Unity;
using System;
public class InlineWebBrowser : DialogBase
{
	public UIWidget dialogContent;
	public UIWidget fullScreenToolbar;
	public UIWidget windowedToolbar;
	
	public UIWidget webViewSizer;
	
	public GameObject webView;
	
	private string _url;
	private bool _isFullScreen;
	private UniWebView _webView;
	private int _screenWidth;
    private int _screenHeight;
    private bool _browserIsShowing;
	
	public bool isFullScreen
	{
		get
		{
			return _isFullScreen;
		}
		// Full screen makes the content fill its parent top to bottom. Windowed mode places it 29
		// below the top and stops it at 10% of the height. The web view area's top either clears
		// the full-screen toolbar by 10 or sits 5 below the windowed top.
		set
		{
			_isFullScreen = value;
			
			fullScreenToolbar.gameObject.SetActive(_isFullScreen);
			windowedToolbar.gameObject.SetActive(!_isFullScreen);
			if(_isFullScreen)
			{
				dialogContent.topAnchor.relative = 1;
				dialogContent.topAnchor.absolute = 0;
				dialogContent.bottomAnchor.relative = 0;
				dialogContent.bottomAnchor.absolute = 0;
				dialogContent.UpdateAnchors();
				
				webViewSizer.topAnchor.absolute = -(fullScreenToolbar.height + 10);
			}
			else
			{
				dialogContent.topAnchor.relative = 1;
				dialogContent.topAnchor.absolute = -29;
				dialogContent.bottomAnchor.relative = 0.1f;
				dialogContent.bottomAnchor.absolute = 0;
				dialogContent.UpdateAnchors();
				
				webViewSizer.topAnchor.absolute = -5;
			}
		}
	}
	
	public static void ShowFullScreen(string pUrl)
	{
		var d = DialogManager.GetDialog<InlineWebBrowser>();
		d._url = pUrl;
		d.isFullScreen = true;
		d.Show();
	}
	
	/// <summary>
	/// Windowed browsing opens with ShowOnTop, whereas ShowFullScreen uses Show.
	/// </summary>
	public static void Show(string pUrl)
	{
		var d = DialogManager.GetDialog<InlineWebBrowser>();
		d._url = pUrl;
		d.isFullScreen = false;
		d.ShowOnTop();
	}
	
	public void BrowserBack()
	{
		// Does nothing before a web view exists or after OnHide has destroyed it.
		if(null != _webView)
		{
			_webView.GoBack();
		}
	}
	
	public void BrowserForward()
	{
		if(null != _webView)
		{
			_webView.GoForward();
		}
	}
	
	protected override void OnAwake()
	{
		base.OnAwake();
		isFullScreen = false;
		// This picks up the web view placed in the scene; the first show destroys it and creates a
		// fresh one.
		_webView = webView.GetComponent<UniWebView>();
	}

	protected override void OnShow()
	{
		base.OnShow();
		
		StartCoroutine(ShowWebBrowserNextFrameCoroutine(false));
	}
	
	private void WebViewLoadBegin(UniWebView pWebView, string loadingURL)
	{
		// Any load whose URL contains this path closes the dialog and opens a purchase page
		// outside it, adding the player's name when a player is known.
		if(loadingURL.Contains("/tib/blackdollars"))
		{
			Hide();
			if(TibProxy.gameState != null && TibProxy.gameState.MyPlayer != null)
			{
				Application.OpenURL(string.Format("https://store.example/purchase/tib/blackdollars.php?playername={0}&mobile=1",TibProxy.gameState.MyPlayer.Name));
			}
			else
			{
				Application.OpenURL("https://store.example/purchase/tib/blackdollars.php?mobile=1");
			}
		}
	}

	protected override void OnHide()
	{
		if(_webView == null)
			Debug.Log("_webView is null");

		// The web view is stopped and its object destroyed, and the dialog returns to the windowed
		// layout for the next show.
		if(_webView!= null)
		{
			_webView.Stop();
			Destroy(_webView.gameObject);
		}
		isFullScreen = false;
	}
	
	protected override void OnRegisterEventHandlers()
	{
	}
	
	protected override void OnUnRegisterEventHandlers()
	{
	}
	
	private void Update()
    {
        // Only acts between passes: a changed screen size starts a resize-only pass, and a web
        // view that no longer exists hides the dialog.
        if (!_browserIsShowing)
        {
            if(Screen.width != _screenWidth || Screen.height != _screenHeight)
            {
                StartCoroutine(ShowWebBrowserNextFrameCoroutine(true));
            }
        }
        if(!_browserIsShowing && _webView == null)
        {
            Hide();
        }
    }

    private IEnumerator ShowWebBrowserNextFrameCoroutine(bool resizeOnly)
    {
        // The flag keeps Update from starting another pass until this one ends. The stored size is
        // what later screen sizes are compared against.
        _browserIsShowing = true;
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;
        
        if(!resizeOnly)
        {
            if(null != _webView)
            {
                Destroy(_webView.gameObject);
            }

            // The new object sits at the sizer's origin with no rotation and unit scale, so its
            // transform matches the sizer.
            var go = new GameObject();

            var trans = go.transform;
            trans.parent = webViewSizer.transform;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;
            _webView = go.AddComponent<UniWebView>();

            // Loading and showing are left to this coroutine rather than happening automatically.
            // The handler is removed before being added so it is attached only once.
            _webView.loadOnStart = false;
            _webView.autoShowWhenLoadComplete = false;
            _webView.toolBarShow = false;
            _webView.OnLoadBegin -= WebViewLoadBegin;
            _webView.OnLoadBegin += WebViewLoadBegin;

        }
        // Waits until the end of the second frame, so the corners read below reflect the layout
        // after those frames.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
		var ptHeight = UniWebViewHelper.screenHeight;
		var ptWidth = UniWebViewHelper.screenWidth;

        //Map webView places relative to the camera viewing the webView.
		Vector3[] worldCorners = webViewSizer.worldCorners;
		Vector3 wBottomLeft = worldCorners[0];
		Vector3 wTopLeft = worldCorners[1];
		Vector3 wTopRight = worldCorners[2];
		Vector3 wBottomRight = worldCorners[3];

		Vector3 sBottomLeft = UICamera.mainCamera.WorldToViewportPoint(wBottomLeft);
		Vector3 sTopLeft = UICamera.mainCamera.WorldToViewportPoint(wTopLeft);
		Vector3 sTopRight = UICamera.mainCamera.WorldToViewportPoint(wTopRight);
		Vector3 sBottomRight = UICamera.mainCamera.WorldToViewportPoint(wBottomRight);

        //map unity screen space to pixels.
		int topInset = UnityEngine.Mathf.RoundToInt(ptHeight *(1-sTopLeft.y));
		int bottomInset = UnityEngine.Mathf.RoundToInt(ptHeight *sBottomLeft.y);
		_webView.insets = new UniWebViewEdgeInsets(topInset,2,bottomInset,2);
		_webView.url = _url;
        // A resize pass only updates the insets and URL; showing and loading happen only on a full
        // show.
        if(!resizeOnly)
        {
            _webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            _webView.Load();
        }
        _browserIsShowing = false;
    }
}
