// Stand-in for the UniWebView plug-in's web view component. No browser exists here: Load fetches the
// page over HTTP through the engine's WWW (so the GAME_SERVER setting sends it to the game-server
// stand-in), raises OnLoadComplete, and when the page's body holds a "uniwebview://" URL raises
// OnReceivedMessage with it, as the real view does when the page navigates to such a URL (the first
// one in the body). Nothing is drawn and no page script runs.
using System.Collections;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
	public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	// Raised by a page script's result; no script runs here.
	public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
	// Raised by the device's close (back) button; none exists here.
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;
	public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;

	private const string MessageScheme = "uniwebview://";

	public string url;
	public bool loadOnStart = true;
	public bool backButtonEnable = true;

	private UniWebViewEdgeInsets _insets = new UniWebViewEdgeInsets(0, 0, 0, 0);

	protected virtual void Awake()
	{
	}

	void Start()
	{
		if (loadOnStart && !string.IsNullOrEmpty(url))
		{
			Load();
		}
	}

	protected virtual void OnDestroy()
	{
		StopAllCoroutines();
	}

	public void Load()
	{
		StartCoroutine(CoLoad(url));
	}

	public void Show()
	{
		// The view asks its owner for the margins of the current orientation as it appears.
		if (InsetsForScreenOreitation != null)
		{
			UniWebViewOrientation orientation = Screen.width > Screen.height ? UniWebViewOrientation.LandScape : UniWebViewOrientation.Portrait;
			_insets = InsetsForScreenOreitation(this, orientation);
		}
	}

	public void Hide()
	{
		// Nothing is shown.
	}

	public void EvaluatingJavaScript(string javaScript)
	{
		// No page script runs here, so there is no result to report.
	}

	public void SetShowSpinnerWhenLoading(bool show)
	{
		// No spinner is drawn.
	}

	public void SetUseWideViewPort(bool use)
	{
		// No page is laid out.
	}

	public void HideToolBar(bool animate)
	{
		// No tool bar is drawn.
	}

	private IEnumerator CoLoad(string loadUrl)
	{
		WWW www = new WWW(loadUrl);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			if (OnLoadComplete != null)
			{
				OnLoadComplete(this, false, www.error);
			}
			yield break;
		}

		if (OnLoadComplete != null)
		{
			OnLoadComplete(this, true, null);
		}

		string message = FindMessageUrl(www.text);
		if (message != null && OnReceivedMessage != null)
		{
			OnReceivedMessage(this, new UniWebViewMessage(message));
		}
	}

	// The first "uniwebview://" URL in the page, up to a space, quote or tag bracket; null when none.
	private static string FindMessageUrl(string body)
	{
		if (string.IsNullOrEmpty(body))
		{
			return null;
		}
		int start = body.IndexOf(MessageScheme, System.StringComparison.OrdinalIgnoreCase);
		if (start < 0)
		{
			return null;
		}
		int end = start;
		while (end < body.Length && !char.IsWhiteSpace(body[end]) && "\"'<>".IndexOf(body[end]) < 0)
		{
			end++;
		}
		return body.Substring(start, end - start);
	}
}
