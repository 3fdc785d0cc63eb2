/*
 * Shows a preview of the content pack whose index is stored under CurrentContentPack in
 * PlayerPrefs. OnEnable resolves that index to a resource directory and name through ContentPacks
 * and shows either the buy or the unlocked button. It hides the summary labels and starts
 * LoadPackInfo, which fills in item counts and then lists the stamps. The category buttons reload
 * the scroll list from the matching subfolder. Each popup first records a currentAction, and
 * OnPopupOkEvent reads it to decide the follow-up. Store callbacks act only while their matching
 * request or purchase flag is set.
 */
using UnityEngine;

public class BuyContentPacksPanel : GUIBasePanel, IPopupPanel
{
	/// <summary>
	/// Chooses which pack subfolder PopulateScrollList loads; NULL has no folder of its own and
	/// falls to the stamps folder through the default case.
	/// </summary>
	private enum eItemType
	{
		NULL = 0,
		BACKGROUND = 1,
		STAMP = 2,
		PATTERN_BRUSH = 3
	}

	/// <summary>
	/// Tells OnPopupOkEvent which popup is open, so pressing OK can do the right follow-up.
	/// </summary>
	private enum eUserAction
	{
		NULL = 0,
		LOGIN = 1,
		BUY_CONTENT_PACK = 2,
		IN_APP_PURCHASE_OFF = 3,
		LIST_REQUEST_FAILED = 4
	}

	public PopupMessagePanel popupMsgCancelOkPanel;

	public PopupMessagePanel popupMsgOkPanel;

	public UIButton btnBuyPack;

	public SpriteText lblBuyPackPrice;

	public UIButton btnUnlocked;

	public SpriteText title;

	public SpriteText lblPackTitle;

	public SpriteText lblSubTitle;

	public SpriteText lblPackBackgrounds;

	public SpriteText lblPackStamps;

	public SpriteText lblPackBrushes;

	public UIScrollList scrollListContents;

	public GameObject pfbListItem;

	public ToolTip toolTipBackgrounds;

	public ToolTip toolTipStamps;

	public ToolTip toolTipBrushes;

	public ToolTip toolTipUnlocked;

	public ToolTip toolTipBuyPack;

	/// <summary>
	/// Written just before each popup is shown and read when the popup reports OK.
	/// </summary>
	private eUserAction currentAction;

	private bool isStoreKitPaymentsAvailable;

	/// <summary>
	/// Gates OnProductListRequestFailedEvent and is cleared there, so a request failure produces at
	/// most one popup; Update also logs while it is set.
	/// </summary>
	private bool isRequestingProductData;

	/// <summary>
	/// OnPurchaseSuccessfulEvent ignores callbacks unless this is set; success, cancel and failure
	/// all clear it.
	/// </summary>
	private bool isPurchasingProduct;

	private string contentPackDirectory = string.Empty;

	private string contentPackName = string.Empty;

	private string productIdentifier = string.Empty;

	/// <summary>
	/// Every handled action re-enables the scroll list that the popup disabled; LOGIN also
	/// schedules a move to the Login panel. Other action values have no case and do nothing.
	/// </summary>
	public void OnPopupOkEvent()
	{
		switch (currentAction)
		{
		case eUserAction.LOGIN:
			// The inherited isNextPanelSet flag stops a second tap from scheduling a second panel
			// change; GoToPanel is invoked by name after 0.2 s.
			if (!isNextPanelSet)
			{
				isNextPanelSet = true;
				nextPanel = "Login";
				Invoke("GoToPanel", 0.2f);
			}
			scrollListContents.controlIsEnabled = true;
			break;
		case eUserAction.IN_APP_PURCHASE_OFF:
			scrollListContents.controlIsEnabled = true;
			break;
		case eUserAction.LIST_REQUEST_FAILED:
			scrollListContents.controlIsEnabled = true;
			break;
		case eUserAction.NULL:
			scrollListContents.controlIsEnabled = true;
			break;
		}
	}

	public void OnPopupNoEvent()
	{
	}

	/// <summary>
	/// Cancel re-enables the list whatever currentAction holds.
	/// </summary>
	public void OnPopupCancelEvent()
	{
		scrollListContents.controlIsEnabled = true;
	}

	/// <summary>
	/// An empty message is replaced with the generic try-again text. currentAction is reset to
	/// NULL, so OK only re-enables the list.
	/// </summary>
	private void ShowMessageOk(string message)
	{
		if (string.Empty == message)
		{
			message = TextManager.GetText("MSG_TRY_AGAIN");
		}
		popupMsgOkPanel.OnShowPanelEvent(this, message, 44f);
		currentAction = eUserAction.NULL;
	}

	/// <summary>
	/// Disables the list while the popup is up; the LOGIN action makes OK open the Login panel.
	/// </summary>
	private void ShowMessageNotLoggedIn()
	{
		scrollListContents.controlIsEnabled = false;
		string empty = string.Empty;
		// Profile slots 0, 1 and 2 each read their own name key. For example, slot 1 reads
		// Profile02Name. Any other slot leaves the name empty, which leads to the create-profile
		// message.
		switch (PlayerPrefs.GetInt("CurrentProfile"))
		{
		case 0:
			empty = PlayerPrefs.GetString("ProfileName");
			break;
		case 1:
			empty = PlayerPrefs.GetString("Profile02Name");
			break;
		case 2:
			empty = PlayerPrefs.GetString("Profile03Name");
			break;
		}
		currentAction = eUserAction.LOGIN;
		if (string.Empty == empty)
		{
			popupMsgOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_BUY_CONTENT_CREATE_PROFILE"));
		}
		else
		{
			popupMsgOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_HI") + " " + empty + TextManager.GetText("MSG_BUY_CONTENT_LOGIN_FIRST"));
		}
	}

	/// <summary>
	/// Shares the OK path with NULL: OK simply re-enables the list.
	/// </summary>
	private void ShowMessageInAppPurchasesDisabled()
	{
		scrollListContents.controlIsEnabled = false;
		currentAction = eUserAction.IN_APP_PURCHASE_OFF;
		popupMsgOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_BUY_CONTENT_IN_APP_DISABLED"));
	}

	/// <summary>
	/// Called from OnProductListRequestFailedEvent; the LIST_REQUEST_FAILED action makes OK
	/// re-enable the list.
	/// </summary>
	private void ShowMessageProductListRequestFailed()
	{
		scrollListContents.controlIsEnabled = false;
		currentAction = eUserAction.LIST_REQUEST_FAILED;
		popupMsgOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_BUY_CONTENT_LIST_REQUEST_FAILED"));
	}

	/// <summary>
	/// Gated on the same isStartEventComplete flag as OnEnable, so the back-button unsubscribe
	/// matches the subscribe. Unloading unused assets frees preview materials once the panel is
	/// hidden.
	/// </summary>
	private void OnDisable()
	{
		if (isStartEventComplete)
		{
			GuiConstantsPanel.BackBtnTriggered -= OnExitEvent;
			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// Work is skipped until isStartEventComplete is set, so the first enable before Start does no
	/// setup.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		if (isStartEventComplete)
		{
			GuiConstantsPanel.instance.ShowBackButton("MainMenu");
			GuiConstantsPanel.BackBtnTriggered += OnExitEvent;
			lblBuyPackPrice.Text = string.Empty;
			// Only the backgrounds tool tip's visibility is checked, and it decides whether all
			// three category tool tips receive OnFadeEvent.
			if (1 == PlayerPrefs.GetInt("ToolTipsOn") && !toolTipBackgrounds.IsVisible)
			{
				toolTipBackgrounds.OnFadeEvent();
				toolTipStamps.OnFadeEvent();
				toolTipBrushes.OnFadeEvent();
			}
			// Defaults to pack 0 when the key is missing; the same index picks both the directory
			// and the locked or unlocked state.
			int @int = PlayerPrefs.GetInt("CurrentContentPack", 0);
			ContentPacks.GetMaterialDirectoryAndNameByIndex(@int, ref contentPackDirectory, ref contentPackName);
			if (ContentPacks.IsContentPackUnlocked(@int))
			{
				btnBuyPack.enabled = false;
				btnBuyPack.Hide(true);
				btnUnlocked.enabled = true;
				btnUnlocked.Hide(false);
				if (1 == PlayerPrefs.GetInt("ToolTipsOn"))
				{
					toolTipUnlocked.OnFadeInEvent();
					toolTipBuyPack.OnFadeOutEvent();
				}
			}
			else
			{
				btnBuyPack.enabled = true;
				btnBuyPack.Hide(false);
				btnUnlocked.enabled = false;
				btnUnlocked.Hide(true);
				if (1 == PlayerPrefs.GetInt("ToolTipsOn"))
				{
					toolTipUnlocked.OnFadeOutEvent();
					toolTipBuyPack.OnFadeInEvent();
				}
			}
			// The labels stay hidden until DisplayContentPackInfo fills them, so stale text from a
			// previous pack is never shown.
			lblPackTitle.Hide(true);
			lblSubTitle.Hide(true);
			lblPackBackgrounds.Hide(true);
			lblPackStamps.Hide(true);
			lblPackBrushes.Hide(true);
			// Started by name, so the coroutine method must keep the name LoadPackInfo.
			StartCoroutine("LoadPackInfo");
		}
	}

	/// <summary>
	/// Tool tip texts and sizes are set before base.Start runs.
	/// </summary>
	protected override void Start()
	{
		title.Text = TextManager.GetText("MENU_TITLE_CONTENT_STORE");
		toolTipBackgrounds.SetText(TextManager.GetText("TOOL_TIP_PACK_BACKGROUNDS"));
		toolTipStamps.SetText(TextManager.GetText("TOOL_TIP_PACK_STAMPS"));
		toolTipBrushes.SetText(TextManager.GetText("TOOL_TIP_PACK_BRUSHES"));
		toolTipUnlocked.SetText(TextManager.GetText("TOOL_TIP_PACK_UNLOCKED"));
		toolTipBuyPack.SetText(TextManager.GetText("TOOL_TIP_PACK_BUY_PACK"));
		toolTipBackgrounds.SetTextSize(22f);
		toolTipStamps.SetTextSize(22f);
		toolTipBrushes.SetTextSize(22f);
		toolTipUnlocked.SetTextSize(22f);
		toolTipBuyPack.SetTextSize(22f);
		base.Start();
	}

	/// <summary>
	/// Logs on every frame while a product request is pending.
	/// </summary>
	private void Update()
	{
		if (isRequestingProductData)
		{
			Debug.Log("... requesting ");
		}
	}

	/// <summary>
	/// Waits half a second, shows the counts, waits another half second, then shows the stamps list
	/// by default with a title to match.
	/// </summary>
	private System.Collections.IEnumerator LoadPackInfo()
	{
		yield return new WaitForSeconds(0.5f);
		DisplayContentPackInfo();
		yield return new WaitForSeconds(0.5f);
		PopulateScrollList(eItemType.STAMP);
		lblPackTitle.Text = contentPackName + " " + TextManager.GetText("MENU_SUBTITLE_CONTENT_PREVIEW") + ": " + TextManager.GetText("MENU_SUBTITLE_CONTENT_STAMPS");
	}

	/// <summary>
	/// Empties the list before leaving, then schedules a single move to MainMenu.
	/// </summary>
	private void OnExitEvent()
	{
		if (null != scrollListContents && 0 < scrollListContents.Count)
		{
			scrollListContents.ClearList(true);
		}
		if (!isNextPanelSet)
		{
			isNextPanelSet = true;
			nextPanel = "MainMenu";
			Invoke("GoToPanel", 0.2f);
		}
	}

	/// <summary>
	/// In help mode this shows help text and returns; in any other state it does nothing.
	/// </summary>
	private void OnBuyContentPackEvent()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
            PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_BUY_CONTENT_PACK")); 
			return;
		}
	}

	/// <summary>
	/// Outside help mode this tells the user they already own the pack. The NULL action makes OK
	/// re-enable the list.
	/// </summary>
	private void OnUnlockedPackEvent()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
            PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_CONTENT_PACK_UNLOCKED")); 
			return;
		}
		currentAction = eUserAction.NULL;
		popupMsgOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_BUY_CONTENT_YOU_HAVE_THIS"));
	}

	/// <summary>
	/// In NORMAL state this lists backgrounds. Any other GUI state, not only HELP, shows the help
	/// text instead.
	/// </summary>
	private void OnShowBackgroundsEvent()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
			PopulateScrollList(eItemType.BACKGROUND);
			lblPackTitle.Text = contentPackName + " " + TextManager.GetText("MENU_SUBTITLE_CONTENT_PREVIEW") + ": " + TextManager.GetText("MENU_SUBTITLE_CONTENT_BACKGROUNDS");
		}
		else
		{
            PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_VIEW_PACK_LINEART_BACKGROUNDS"));
		}
	}

	private void OnShowStampsEvent()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
			PopulateScrollList(eItemType.STAMP);
			lblPackTitle.Text = contentPackName + " " + TextManager.GetText("MENU_SUBTITLE_CONTENT_PREVIEW") + ": " + TextManager.GetText("MENU_SUBTITLE_CONTENT_STAMPS");
		}
		else
		{
            PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_VIEW_PACK_STAMPS")); 
		}
	}

	private void OnShowPatternBrushesEvent()
	{
		if (PopupManager.instance.CurrentGuiState == eGuiState.NORMAL)
		{
			PopulateScrollList(eItemType.PATTERN_BRUSH);
			lblPackTitle.Text = contentPackName + " " + TextManager.GetText("MENU_SUBTITLE_CONTENT_PREVIEW") + ": " + TextManager.GetText("MENU_SUBTITLE_CONTENT_BRUSHES");
		}
		else
		{
            PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_VIEW_PACK_PATTERNED_BRUSHES")); 
		}
	}

	/// <summary>
	/// Each folder is loaded only to count its materials. The array is then cleared and unused
	/// assets unloaded so those materials can be freed. The three paths match the ones
	/// PopulateScrollList uses, so each count equals the number of items in that category's list.
	/// </summary>
	private void DisplayContentPackInfo()
	{
		string path = string.Empty;
		path = contentPackDirectory + "/Backgrounds/FrontEndListItems";
		Object[] array = Resources.LoadAll(path, typeof(Material));
		int num = array.Length;
		System.Array.Clear(array, 0, array.Length);
		Resources.UnloadUnusedAssets();
		path = contentPackDirectory + "/Stamps/PaintSurfaceStamp";
		array = Resources.LoadAll(path, typeof(Material));
		int num2 = array.Length;
		System.Array.Clear(array, 0, array.Length);
		Resources.UnloadUnusedAssets();
		path = contentPackDirectory + "/BrushesPatterned/FrontEndListItems";
		array = Resources.LoadAll(path, typeof(Material));
		int num3 = array.Length;
		System.Array.Clear(array, 0, array.Length);
		Resources.UnloadUnusedAssets();
		lblPackTitle.Text = contentPackName + " " + TextManager.GetText("MENU_SUBTITLE_CONTENT_PREVIEW");
		lblSubTitle.Text = TextManager.GetText("MENU_SUBTITLE_CONTENT_CONTAINS") + ":";
		lblPackBackgrounds.Text = TextManager.GetText("MENU_SUBTITLE_CONTENT_BACKGROUNDS") + ": " + num;
		lblPackStamps.Text = TextManager.GetText("MENU_SUBTITLE_CONTENT_STAMPS") + ": " + num2;
		lblPackBrushes.Text = TextManager.GetText("MENU_SUBTITLE_CONTENT_BRUSHES") + ": " + num3;
		lblPackTitle.Hide(false);
		lblSubTitle.Hide(false);
		lblPackBackgrounds.Hide(false);
		lblPackStamps.Hide(false);
		lblPackBrushes.Hide(false);
	}

	/// <summary>
	/// Rebuilds the scroll list with one prefab item per material in the chosen category folder.
	/// With no prefab assigned it logs and leaves the list unchanged.
	/// </summary>
	private void PopulateScrollList(eItemType type)
	{
		if (null == pfbListItem)
		{
			Debug.Log("Warning: null reference for default list-item prefab.");
			return;
		}
		if (null != scrollListContents && 0 < scrollListContents.Count)
		{
			scrollListContents.ClearList(true);
		}
		// The old items were just cleared, so their materials can now be unloaded before the new
		// folder is loaded.
		Resources.UnloadUnusedAssets();
		Transform transform = null;
		MeshRenderer meshRenderer = null;
		UIButton uIButton = null;
		string path = string.Empty;
		UIListItemContainer uIListItemContainer = null;
		switch (type)
		{
		case eItemType.BACKGROUND:
			path = contentPackDirectory + "/Backgrounds/FrontEndListItems";
			break;
		case eItemType.STAMP:
			path = contentPackDirectory + "/Stamps/PaintSurfaceStamp";
			break;
		case eItemType.PATTERN_BRUSH:
			path = contentPackDirectory + "/BrushesPatterned/FrontEndListItems";
			break;
		default:
			path = contentPackDirectory + "/Stamps/PaintSurfaceStamp";
			break;
		}
		Object[] array = Resources.LoadAll(path, typeof(Material));
		// An empty or missing folder leaves the list empty, because it was already cleared above.
		if (0 >= array.Length)
		{
			return;
		}
		Object[] array2 = array;
		foreach (Object @object in array2)
		{
			// The prefab must have child objects named Item, with a MeshRenderer, and Button, with
			// a UIButton; otherwise the lookups below return null.
			uIListItemContainer = (UIListItemContainer)(object)scrollListContents.CreateItem(pfbListItem);
			transform = uIListItemContainer.transform.FindChild("Item");
			meshRenderer = transform.GetComponent<MeshRenderer>();
			meshRenderer.material = (Material)@object;
			transform = uIListItemContainer.transform.FindChild("Button");
			uIButton = transform.GetComponent<UIButton>();
			// The button calls back by method name, so OnListItemTouched must keep that name.
			uIButton.scriptWithMethodToInvoke = this;
			uIButton.methodToInvoke = "OnListItemTouched";
		}
	}

	/// <summary>
	/// Tells the user the touched item comes with the pack, and disables the list until OK
	/// re-enables it through the NULL action.
	/// </summary>
	private void OnListItemTouched()
	{
		currentAction = eUserAction.NULL;
		ShowMessageOk(TextManager.GetText("MSG_BUY_CONTENT_INCLUDED_IN_PACK"));
		scrollListContents.controlIsEnabled = false;
	}

	/// <summary>
	/// Acts only while a request is pending; clearing the flag makes later failure callbacks for
	/// the same request silent.
	/// </summary>
	private void OnProductListRequestFailedEvent(string error)
	{
		if (isRequestingProductData)
		{
			Debug.Log("isRequestingProductData: " + ((!isRequestingProductData) ? "NO" : "YES") + " : isPurchasingProduct: " + ((!isPurchasingProduct) ? "NO" : "YES"));
			Debug.Log("ProductListRequestFailed: " + error);
			ShowMessageProductListRequestFailed();
			Debug.Log("SHOW FAILED MESSAGE");
			isRequestingProductData = false;
		}
	}

	/// <summary>
	/// Records ownership of the current pack, swaps the buy button for the unlocked one and clears
	/// the purchase flag.
	/// </summary>
	private void OnPurchaseSuccessfulEvent(string productIdentifier, string receipt, int quantity)
	{
		if (!isPurchasingProduct)
		{
			return;
		}
		Debug.Log("purchased product: " + productIdentifier + ", quantity: " + quantity);
		// Each listed index sets its own pack flag. Index 0 and indices not listed (1 to 3, or
		// above 10) record nothing, but the buttons below still switch to unlocked.
		switch (PlayerPrefs.GetInt("CurrentContentPack"))
		{
		case 0:
			break;
		case 4:
			PlayerPrefs.SetInt("PackFarmyard", 1);
			break;
		case 5:
			PlayerPrefs.SetInt("PackKnightsCastles", 1);
			break;
		case 6:
			PlayerPrefs.SetInt("PackSeascape", 1);
			break;
		case 7:
			PlayerPrefs.SetInt("PackNumberjacks", 1);
			break;
		case 8:
			PlayerPrefs.SetInt("PackSpace", 1);
			break;
		case 9:
			PlayerPrefs.SetInt("PackLazyTown", 1);
			break;
		case 10:
			PlayerPrefs.SetInt("PackMrMen", 1);
			break;
		}
		btnBuyPack.enabled = false;
		btnBuyPack.Hide(true);
		btnUnlocked.enabled = true;
		btnUnlocked.Hide(false);
		if (1 == PlayerPrefs.GetInt("ToolTipsOn"))
		{
			toolTipBuyPack.OnFadeOutEvent();
			toolTipUnlocked.OnFadeInEvent();
		}
		isPurchasingProduct = false;
	}

	/// <summary>
	/// Only clears the purchase flag; the buy button stays visible so the user can try again.
	/// </summary>
	private void OnPurchaseCancelledEvent(string error)
	{
		Debug.Log("Purchase cancelled with error: " + error);
		isPurchasingProduct = false;
	}

	/// <summary>
	/// Same handling as a cancellation: the flag is cleared and the UI is left as it was.
	/// </summary>
	private void OnPurchaseFailedEvent(string error)
	{
		Debug.Log("Purchase failed with error: " + error);
		isPurchasingProduct = false;
	}
}
