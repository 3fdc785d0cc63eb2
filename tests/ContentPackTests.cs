using System.IO;
using UnityEngine;
using Xunit;

// The content pack jobs (K1 in the paint screen, K2 the store panel), from the program's start.
public class ContentPackTests
{
	const string Start = "frames 10";
	static readonly string[] ToStampPacks = new string[] {
		Start, "press PopupMsgCancelOk OnCancelEvent", "press MainMenu OnPaintEvent", "wait 1",
		"press Pictures OnNewPictureEvent", "wait 2", "select ToolsMenuScript listSubMenus 2", "wait 1"
	};

	[Fact]
	public void ThemePackStampIsPlacedAndSavedWithItsPack()
	{
		App app = new App();
		app.Run(App.Seq(ToStampPacks, "select ContentPackSelectScript listSubMenus 1", "wait 1", "show", "select StampsFarmyardScript listStamps 0", "wait 1",
			"tap BackgroundPanelScript btnBack", "wait 1", "tap BackgroundPanelScript btnBack", "wait 1",
			"select ToolsMenuScript listSubMenus 5", "wait 1", "select DiskFunctionsScript listSubMenus 0", "wait 2"));
		Assert.Contains("panel: MenuPanelManager/StampsFarmyard", app.Output);
		Assert.Contains("<contentpack>FARMYARD</contentpack>", File.ReadAllText(Path.Combine(app.DataPath, "LocalPictures.xml")));
		string guid = PlayerPrefs.GetString("CurrentPictureGUID");
		Assert.Contains("<prefab>pfbStampSchool01</prefab>", File.ReadAllText(Path.Combine(app.DataPath, guid + ".xml")));

		// A line art chosen after a Numberjacks stamp was placed and undone is saved as generic.
		app = new App();
		app.Run(App.Seq(ToStampPacks, "select ContentPackSelectScript listSubMenus 3", "wait 1", "select StampsNumberjacksScript listStamps 0", "wait 1",
			"tap BackgroundPanel btnUndo", "tap BackgroundPanelScript btnBack", "wait 1", "tap BackgroundPanelScript btnBack", "wait 1", "select ToolsMenuScript listSubMenus 1",
			"select BackgroundsScript listSubMenus 0", "select BackgroundLineArtScript listLineArtBackgrounds 2", "tap BackgroundLineArt btnBack", "tap Backgrounds btnBack",
			"select ToolsMenuScript listSubMenus 5", "wait 1", "select DiskFunctionsScript listSubMenus 0", "wait 2"));
		Assert.Contains("<contentpack>GENERIC</contentpack>", File.ReadAllText(Path.Combine(app.DataPath, "LocalPictures.xml")));
		guid = PlayerPrefs.GetString("CurrentPictureGUID");
		Assert.Contains("<contentpack>" + (int)eContentPack.GENERIC + "</contentpack><texture>LineArt", File.ReadAllText(Path.Combine(app.DataPath, guid + ".xml")));
	}

	[Fact]
	public void WrongAccessCodeIsRefusedAndThePackStaysLocked()
	{
		App app = new App();
		app.Run(App.Seq(ToStampPacks, "select ContentPackSelectScript listSubMenus 5", "wait 1", "show",
			"type PopupMsgFieldOk txtField not-the-code", "press PopupMsgFieldOk OnOkEvent", "wait 2", "show"));
		Assert.Contains(TextManager.GetText("MSG_STAMPS_BLOCKED"), app.Output);
		Assert.Contains(TextManager.GetText("MSG_WBD_CODE_FAILED"), app.LastShow());
		Assert.Equal(0, PlayerPrefs.GetInt("PackSpace"));
		UIScrollList packs = GameObject.Find("ContentPackSelectScript").GetComponent<ContentPackSelectPanel>().listSubMenus;
		Assert.Equal("locked", ((UIListItem)packs.GetItem(5)).Data);
	}

	[Fact]
	public void StoreShowsThePacksPreviews()
	{
		App app = new App();
		app.Run(Start, "press PopupMsgCancelOk OnCancelEvent", "wait 1");
		// Nothing in the code brings the store in or picks its pack (README): the test does both.
		PlayerPrefs.SetInt("CurrentContentPack", (int)eContentPack.SPACE);
		GameObject.Find("MenuPanelManager").GetComponent<UIPanelManager>().BringIn("BuyContentPacks");
		Host.Execute("wait 2");
		Host.Execute("show");
		string output = Host.Out.ToString();
		Assert.Contains("text: Space Preview: Stamps", output);
		Assert.Contains("text: " + TextManager.GetText("MENU_SUBTITLE_CONTENT_CONTAINS") + ":", output);
	}
}
