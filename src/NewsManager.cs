using UnityEngine;

/// <summary>
/// Holds the news feed for the main menu's news button. No feed address is configured, so it
/// reports no news (0) and the menu hides the button.
/// </summary>
public class NewsManager : MonoBehaviour
{
	#region member data
	public static NewsManager instance = null;

	private int		newsStatus = 0;
	private int		newsVersion = 0;
	private string	news = string.Empty;
	private string	themeDoodles = string.Empty;
	private string	themeTales = string.Empty;
	private int		newsFlashVersion = 0;
	private string	newsFlash = string.Empty;
	#endregion

	#region Unity messages
	void Awake() {
		instance = this;
	}
	#endregion

	#region public methods
	/// <summary>
	/// 1: news ready, 0: no news, other: still loading.
	/// </summary>
	public int IsNewsAvailable() {
		return newsStatus;
	}

	public int GetNewsVersion() {
		return newsVersion;
	}

	/// <summary>
	/// The news page's URL, opened in the browser.
	/// </summary>
	public string GetNews() {
		return news;
	}

	public string GetThemeDoodles() {
		return themeDoodles;
	}

	public string GetThemeTales() {
		return themeTales;
	}

	public bool IsNewsFlashAvailable() {
		return string.Empty != newsFlash;
	}

	public int GetNewsVersion_NewsFlash() {
		return newsFlashVersion;
	}

	public string GetNewsFlash() {
		return newsFlash;
	}
	#endregion
}
