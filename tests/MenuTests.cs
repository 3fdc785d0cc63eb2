using UnityEngine;
using Xunit;

// The menu jobs of the MainMenu scene (M2-M7), from the program's start.
public class MenuTests
{
	const string Start = "frames 10";

	[Fact]
	public void NotRegisteredPopupOkGoesToRegisterAndCancelStays()
	{
		App app = new App();
		app.Run(Start, "press PopupMsgCancelOk OnOkEvent", "wait 1", "show");
		Assert.Contains("panel: MenuPanelManager/Register", app.LastShow());

		app = new App();
		app.Run(Start, "press PopupMsgCancelOk OnCancelEvent", "wait 1", "show");
		Assert.Contains("panel: MenuPanelManager/MainMenu", app.LastShow());
		Assert.Contains("panel: PopupPanelManager/-", app.LastShow());
		Assert.Equal(1, PlayerPrefs.GetInt("MessageNotRegisteredDisplayedOK"));
	}

	[Fact]
	public void QuitAsksFirstThenQuits()
	{
		App app = new App();
		app.Run(Start, "press PopupMsgCancelOk OnCancelEvent", "wait 1", "press MainMenu OnQuitAppEvent", "show", "press PopupMsgCancelOk OnOkEvent", "wait 1", "show");
		Assert.Contains("You are about to quit.", app.Output);
		Assert.True(Host.QuitRequested);
		Assert.DoesNotContain("> show", app.Output.Substring(app.Output.IndexOf("OnOkEvent")));
	}

	[Fact]
	public void HelpModeShowsHelpInsteadOfActing()
	{
		App app = new App();
		app.Run(Start, "press PopupMsgCancelOk OnCancelEvent", "wait 1", "press GuiConstants OnOptionsEvent", "wait 1",
			"press GuiConstants OnHelpEvent", "wait 1", "press PopupHelpOk OnOkEvent", "wait 1", "press Options OnCreditsEvent", "wait 1", "show");
		Assert.Contains("panel: MenuPanelManager/Options", app.LastShow());
		Assert.Contains(TextManager.GetText("HELP_OPTIONS_VIEW_CREDITS"), app.LastShow());
		Assert.Equal(eGuiState.HELP, PopupManager.instance.CurrentGuiState);
	}

	[Fact]
	public void OptionsAndBackAndTheSpeechBubbleName()
	{
		App app = new App();
		app.Run(Start, "press PopupMsgCancelOk OnCancelEvent", "wait 1", "press GuiConstants OnOptionsEvent", "wait 1", "show",
			"press GuiConstants OnBackEvent", "wait 1", "show");
		Assert.Contains("panel: MenuPanelManager/Options", app.Output);
		Assert.Contains("panel: MenuPanelManager/MainMenu", app.LastShow());

		// A registered profile without a name key is greeted plainly, not with the last screen's text.
		PlayerPrefs.SetInt("ProfileRegistrationOK", 1);
		app.Run(Start, "press GuiConstants OnOptionsEvent", "wait 1", "press GuiConstants OnBackEvent", "wait 1", "show");
		Assert.Contains("text: Hi there!", app.LastShow());
	}

	[Fact]
	public void SoundOffAndOnIsStored()
	{
		App app = new App();
		app.Run(Start, "press PopupMsgCancelOk OnCancelEvent", "wait 1", "press GuiConstants OnOptionsEvent", "wait 1", "press Options OnSetSoundStateEvent", "wait 1");
		Assert.Equal(-1, PlayerPrefs.GetInt("SoundOn"));
		Assert.Equal(0f, AudioListener.volume);
		app.Run(Start, "press GuiConstants OnOptionsEvent", "wait 1", "press Options OnSetSoundStateEvent", "wait 1");
		Assert.Equal(1, PlayerPrefs.GetInt("SoundOn"));
	}

	[Fact]
	public void CreditsAreListLinesWithHelpOnTheList()
	{
		App app = new App();
		app.Run(Start, "press PopupMsgCancelOk OnCancelEvent", "wait 1", "press GuiConstants OnOptionsEvent", "wait 1",
			"press Options OnCreditsEvent", "wait 1", "press GuiConstants OnHelpEvent", "wait 1", "press PopupHelpOk OnOkEvent", "wait 1",
			"select Credits scrollListCredits 0", "wait 1", "show");
		UIScrollList list = GameObject.Find("Credits").GetComponent<CreditsPanel>().scrollListCredits;
		Assert.Equal(TextManager.GetText("MENU_CREDITS").Split('\n').Length, list.Count);
		Assert.Contains("Swipe over the text", app.LastShow());
	}

	[Fact]
	public void TutorialPickedOnTheCarouselOpensItsPage()
	{
		App app = new App();
		app.Run(Start, "press PopupMsgCancelOk OnCancelEvent", "wait 1", "press GuiConstants OnOptionsEvent", "wait 1",
			"press Options OnTutorialsEvent", "wait 1", "drag 700 384 300 384", "wait 1", "touch 512 384", "touch 512 384", "show");
		Assert.Contains("OpenURL: http://doodle.example/ws/doodle/tutorialipad.php?video=4&platform=pc", app.Output);
		Assert.Contains("text: " + TextManager.GetText("TUTORIAL_TITLE_BACKGROUNDS"), app.LastShow());
	}

	[Fact]
	public void ProfilesAskForTheLicenceThenGoToRegister()
	{
		App app = new App();
		app.Run(Start, "press PopupMsgCancelOk OnCancelEvent", "wait 1", "press MainMenu OnPaintEvent", "wait 1", "press Pictures OnNewPictureEvent",
			"wait 2", "drag 300 300 600 500", "wait 1", "tap ColoursScript btnTop", "wait 1", "tap ToolsMenuScript btnExit", "wait 1",
			"press PopupMsgCancelNoYes OnOkEvent", "wait 3",
			"press Pictures OnGoToGalleryPicturesEvent", "wait 1", "touch 230 458", "press PictureGallery OnUploadPictureEvent", "wait 1",
			"press PopupMsgCancelOk OnOkEvent", "wait 1", "press Profiles OnSelectProfile01Event", "wait 1", "show",
			"press PopupMsgEULAOk OnOkEvent", "wait 1", "show");
		Assert.Contains("panel: MenuPanelManager/Profiles", app.Output);
		Assert.Contains("panel: PopupPanelManager/PopupMsgEULAOkPanel", app.Output);
		Assert.Contains("panel: MenuPanelManager/Register", app.LastShow());
	}
}
