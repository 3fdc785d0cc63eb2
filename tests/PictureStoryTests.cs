/*
 * Tests drive the MainMenu scene by feeding App scripted command strings, then check the XML lists
 * and images it writes under DataPath, the PlayerPrefs it sets and the text it prints on "show".
 * The helpers build those scripts: Pictures reaches the Pictures panel and paints n pictures,
 * Paint saves the picture open in the paint screen, Story builds and names a story, and Touch
 * turns a gallery index into a screen tap. Guids reads any of the XML lists back as guids in file
 * order. Most tests call Run twice on one App: the first run paints pictures, and the second
 * starts again from Start and works on the files that run left in DataPath.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The picture and story jobs (G1-G6) of the MainMenu scene, from the program's start, with pictures
// painted and saved in the paint screen.
public class PictureStoryTests
{
	/// <summary>
	/// Every run begins with this command, including the second runs that start from saved data.
	/// </summary>
	const string Start = "frames 10";

	#region helpers
	/// <summary>The start, then n pictures painted and saved through the paint screen; ends in the Pictures panel.</summary>
	static List<string> Pictures(int n)
	{
		// Only the scripts built here, and the StoriesPanel test, cancel a PopupMsgCancelOk right
		// after Start; the second runs go straight to MainMenu.
		List<string> commands = new List<string> { Start, "press PopupMsgCancelOk OnCancelEvent", "wait 1", "press MainMenu OnPaintEvent", "wait 1" };
		// With n of zero the script only reaches the Pictures panel.
		for (int i = 0; i < n; i++)
		{
			// Each pass opens a fresh picture, and Paint ends by answering Yes to save, so n
			// passes give n guids in LocalPictures.xml.
			commands.Add("press Pictures OnNewPictureEvent");
			commands.AddRange(Paint);
		}
		return commands;
	}

	/// <summary>In the paint screen: a stroke, back to the tools menu, Exit, and Yes to save first.</summary>
	static readonly string[] Paint = { "wait 2", "drag 300 300 600 500", "wait 1", "tap ColoursScript btnTop", "wait 1",
		"tap ToolsMenuScript btnExit", "wait 1", "press PopupMsgCancelNoYes OnOkEvent", "wait 3" };

	/// <summary>From the Stories panel: a new story of the pictures touched in the add-page gallery, saved as name on Back.</summary>
	static string[] Story(string name, params int[] pictures)
	{
		// Must start from the Stories panel, since its first press is the Stories panel's
		// new-story event.
		List<string> commands = new List<string> { "press Stories OnNewStoryEvent", "wait 1", "press StoryEditor OnAddPageEvent", "wait 1" };
		// Touch wraps every six, and Story never turns the gallery page, so indexes 6 and up tap
		// the same cells as 0 to 5.
		foreach (int picture in pictures)
		{
			commands.Add(Touch(picture));
		}
		// Back on an unnamed story brings up the name field, so typing the name and pressing OK is
		// what saves it.
		commands.AddRange(new string[] { "press StoryAddPageGallery OnAddPageEvent", "wait 1", "press GuiConstants OnBackEvent", "wait 1",
			"type PopupMsgFieldCancelOk txtField " + name, "press PopupMsgFieldCancelOk OnOkEvent", "wait 1" });
		return commands.ToArray();
	}

	/// <summary>A touch on item i of the gallery grids: three across, two down, six a page.</summary>
	static string Touch(int i)
	{
		// Example: i = 7 gives x = 230 + 161 * (7 % 3) = 391 and y = 458 - 138 * (1 / 3) = 458,
		// the second cell of the top row. i = 4 gives x = 391 and y = 320, the middle of the
		// second row.
		return "touch " + (230 + 161 * (i % 3)) + " " + (458 - 138 * (i % 6 / 3));
	}

	/// <summary>
	/// Reads a file under the app's DataPath and returns each guid element's text in document
	/// order. ReadAllText throws if the file was never written.
	/// </summary>
	static string[] Guids(App app, string file)
	{
		// The lazy group stops at the first closing tag, so each guid element gives exactly one
		// match.
		MatchCollection found = Regex.Matches(File.ReadAllText(Path.Combine(app.DataPath, file)), "<guid>(.*?)</guid>");
		string[] guids = new string[found.Count];
		for (int i = 0; i < guids.Length; i++)
		{
			guids[i] = found[i].Groups[1].Value;
		}
		return guids;
	}
	#endregion

	/// <summary>
	/// Two pictures are painted and saved, and the gallery is opened at the end.
	/// </summary>
	[Fact]
	public void NewPicturesArePaintedSavedAndListedWithTheirThumbnails()
	{
		App app = new App();
		app.Run(App.Seq(Pictures(2), "show", "press Pictures OnGoToGalleryPicturesEvent", "wait 1", "show"));
		string[] pictures = Guids(app, "LocalPictures.xml");
		Assert.Equal(2, pictures.Length);
		Assert.Contains("panel: MenuPanelManager/Pictures", app.Output);
		Assert.Contains("panel: MenuPanelManager/PictureGallery", app.LastShow());
		foreach (string guid in pictures)
		{
			Assert.True(File.Exists(Path.Combine(app.DataPath, guid + "_XL.jpg")));
			// Each saved picture needs both the large image on disk and a thumbnail known to
			// ThumbnailManager.
			Assert.True(ThumbnailManager.GetInstance().DoesThumbExist(guid));
		}
	}

	/// <summary>
	/// Pictures 1 and 7 go into the story Farm, and an attempt to delete one of its pages is
	/// cancelled. Picture 6 is viewed, then deleted through a selection made on the second gallery
	/// page. Picture 1 is refused because a story uses it, and picture 2 is edited.
	/// </summary>
	[Fact]
	public void PictureGalleryPagesViewDeleteEditAndAStoryPictureKept()
	{
		App app = new App();
		app.Run(App.Seq(Pictures(8)));
		string[] pictures = Guids(app, "LocalPictures.xml");
		// Touch(7) after the next-page press taps the second cell of page two, which is picture 7.
		// Touch(6) after the gallery's next page is that page's first cell, picture 6.
		app.Run(App.Seq(Start, "press MainMenu OnStoriesEvent", "wait 1", "press Stories OnNewStoryEvent", "wait 1", "press StoryEditor OnAddPageEvent", "wait 1",
			Touch(1), "press StoryAddPageGallery OnNextPageEvent", "wait 1", Touch(7), "press StoryAddPageGallery OnAddPageEvent", "wait 1",
			Touch(0), "press StoryEditor OnDeletePageEvent", "wait 1", "show", "press PopupMsgCancelOk OnCancelEvent", "wait 1",
			"press GuiConstants OnBackEvent", "wait 1", "type PopupMsgFieldCancelOk txtField Farm", "press PopupMsgFieldCancelOk OnOkEvent", "wait 1",
			"press GuiConstants OnBackEvent", "wait 1", "press MainMenu OnPaintEvent", "wait 1",
			"press Pictures OnGoToGalleryPicturesEvent", "wait 1", "press PictureGallery OnNextPageEvent", "wait 1", Touch(6), Touch(6), "wait 1", "show",
			"press GuiConstants OnBackEvent", "wait 1", Touch(6), "press PictureGallery OnPreviousPageEvent", "wait 1",
			"press PictureGallery OnDeletePictureEvent", "wait 1", "press PopupMsgCancelOk OnOkEvent", "wait 1",
			Touch(1), "press PictureGallery OnDeletePictureEvent", "wait 1", "show", "press PopupMsgOk OnOkEvent", "wait 1",
			Touch(2), "press PictureGallery OnEditPictureEvent", Paint, "show"));
		// Text before the first "show" lands in shows[0], so shows[k] is the output after the k-th
		// show.
		string[] shows = app.Output.Split("> show");
		Assert.Contains(TextManager.GetText("MSG_STORY_EDITOR_DELETE_DOODLE"), shows[1]);
		Assert.Contains("panel: MenuPanelManager/ViewingGallery", shows[2]);
		Assert.Contains(pictures[6] + "_XL.jpg", app.Output);
		Assert.Contains(TextManager.GetText("MSG_PIC_GALLERY_DOODLE_MEMBER_OF_TALE"), shows[3]);
		List<string> kept = new List<string>(pictures);
		// Picture 6 is the only deletion that went through. Picture 1 stays because the popup
		// after its delete attempt was the OK-only message.
		kept.RemoveAt(6);
		Assert.Equal(kept.ToArray(), Guids(app, "LocalPictures.xml"));
		Assert.False(File.Exists(Path.Combine(app.DataPath, pictures[6] + ".jpg")));
		// The story keeps both pages because the page delete was cancelled.
		Assert.Equal(new string[] { pictures[1], pictures[7] }, Guids(app, PlayerPrefs.GetString("CurrentStoryGUID") + ".xml"));
		Assert.Contains("SAVE: EDIT_CURRENT_PICTURE", app.Output);
		Assert.Equal(pictures[2], PlayerPrefs.GetString("CurrentPictureGUID"));
		Assert.Contains("panel: MenuPanelManager/PictureGallery", app.LastShow());
	}

	/// <summary>
	/// A two-page story, Farm, is played forward, back and left to run, and its editor is opened
	/// from the viewer. Then picture 2 is deleted from the viewer, picture 0 is refused as part of
	/// the story, and picture 0 is edited.
	/// </summary>
	[Fact]
	public void ViewingOwnStoryPlaysPagesBackAndForthThenOwnPictureDeletedAndEdited()
	{
		App app = new App();
		app.Run(App.Seq(Pictures(3)));
		string[] pictures = Guids(app, "LocalPictures.xml");
		string[] toStory = { Start, "press MainMenu OnStoriesEvent", "wait 1", "press Stories OnGoToGalleryStoriesEvent", "wait 1", Touch(0),
			"press StoryGallery OnPlayStoryEvent", "wait 1", "press ViewingGallery OnPlayEvent", "wait 1" };
		// The first run builds Farm from pictures 0 and 1 and then opens it in the viewer. A
		// two-page story must leave the next-page button showing.
		app.Run(App.Seq(Start, "press MainMenu OnStoriesEvent", "wait 1", Story("Farm", 0, 1), "press GuiConstants OnBackEvent", "wait 1", toStory));
		Assert.False(GameObject.Find("ViewingGallery").GetComponent<ViewingGalleryPanel>().btnNextPage.IsHidden());

		app.Run(App.Seq(toStory, "press ViewingGallery OnNextPageEvent", "wait 1", "press ViewingGallery OnPrevPageEvent", "wait 7",
			"press ViewingGallery OnEditEvent", "wait 1", "show", "press GuiConstants OnBackEvent", "wait 1", "press GuiConstants OnBackEvent", "wait 1",
			"press GuiConstants OnBackEvent", "wait 1", "press MainMenu OnPaintEvent", "wait 1", "press Pictures OnGoToGalleryPicturesEvent", "wait 1",
			Touch(2), Touch(2), "wait 1", "press ViewingGallery OnDeleteEvent", "wait 1", "press PopupMsgCancelOk OnOkEvent", "wait 1",
			Touch(0), Touch(0), "wait 1", "press ViewingGallery OnDeleteEvent", "wait 1", "show", "press PopupMsgOk OnOkEvent", "wait 1",
			"press ViewingGallery OnEditEvent", Paint, "show"));
		// The regex collects every guid printed before "_XL.jpg", in output order. It takes only
		// the word characters just before the suffix.
		string[] shown = Regex.Matches(app.Output, "(\\w+)_XL\\.jpg").Select(m => m.Groups[1].Value).ToArray();
		// The expected order: story pages 0 and 1, back to 0 and on to 1 again, then the two
		// pictures viewed from the picture gallery. This only holds if Output carries the second
		// run's text alone, since the first run also played the story.
		Assert.Equal(new string[] { pictures[0], pictures[1], pictures[0], pictures[1], pictures[2], pictures[0] }, shown);
		Assert.Contains("text: Farm", app.Output);
		Assert.Equal(new string[] { pictures[0], pictures[1] }, Guids(app, "LocalPictures.xml"));
		Assert.Contains(TextManager.GetText("MSG_PIC_GALLERY_DOODLE_MEMBER_OF_TALE"), app.Output);
		Assert.Contains("SAVE: EDIT_CURRENT_PICTURE", app.Output);
		Assert.Contains("panel: MenuPanelManager/PictureGallery", app.LastShow());
	}

	/// <summary>
	/// Touch(0) in the story gallery is Farm, which gains picture 2 and is saved with OK. Touch(1)
	/// is Pond, which is played and then edited from the viewer.
	/// </summary>
	[Fact]
	public void EditInTheViewerOpensTheStoryViewedAndEachStoryKeepsItsPages()
	{
		App app = new App();
		app.Run(App.Seq(Pictures(3)));
		string[] pictures = Guids(app, "LocalPictures.xml");
		// Farm gets a page in the editor opened from the gallery, which returns to the gallery. The
		// third story's name holds markup characters.
		app.Run(App.Seq(Start, "press MainMenu OnStoriesEvent", "wait 1", Story("Farm", 0, 1), Story("Pond", 2), Story("Tom & <Jerry>", 0), "press Stories OnGoToGalleryStoriesEvent", "wait 1",
			Touch(0), "press StoryGallery OnEditStoryEvent", "wait 1", "press StoryEditor OnAddPageEvent", "wait 1", Touch(2), "press StoryAddPageGallery OnAddPageEvent", "wait 1",
			"press GuiConstants OnBackEvent", "wait 1", "press PopupMsgFieldCancelOk OnOkEvent", "wait 1", Touch(1), "press StoryGallery OnPlayStoryEvent", "wait 1",
			"press ViewingGallery OnPlayEvent", "wait 4", "press ViewingGallery OnEditEvent", "wait 1", "show"));
		// The gallery indexes 0 and 1 are expected to match the first two entries of
		// LocalStories.xml, Farm and Pond.
		string[] stories = Guids(app, "LocalStories.xml");
		Assert.Contains("text: Pond", app.LastShow());
		Assert.Equal(new string[] { pictures[0], pictures[1], pictures[2] }, Guids(app, stories[0] + ".xml"));
		Assert.Equal(new string[] { pictures[2] }, Guids(app, stories[1] + ".xml"));
	}

	/// <summary>
	/// Without any pictures, this test goes to the story editor and the story gallery and backs out
	/// of each.
	/// </summary>
	[Fact]
	public void StoriesPanelOpensANewStoryAndMyStories()
	{
		App app = new App();
		// Run takes the commands directly here, with no Seq.
		app.Run(Start, "press PopupMsgCancelOk OnCancelEvent", "wait 1", "press MainMenu OnStoriesEvent", "wait 1", "show",
			"press Stories OnNewStoryEvent", "wait 1", "show", "press GuiConstants OnBackEvent", "wait 1", "show",
			"press Stories OnGoToGalleryStoriesEvent", "wait 1", "show", "press GuiConstants OnBackEvent", "wait 1", "show");
		string[] shows = app.Output.Split("> show");
		Assert.Contains("panel: MenuPanelManager/Stories", shows[1]);
		Assert.Contains("panel: MenuPanelManager/StoryEditor", shows[2]);
		// A new story shows the default name before anything is saved.
		Assert.Contains("text: My Story", shows[2]);
		Assert.Contains("panel: MenuPanelManager/Stories", shows[3]);
		Assert.Contains("panel: MenuPanelManager/StoryGallery", shows[4]);
		Assert.Contains("panel: MenuPanelManager/Stories", shows[5]);
		// Opening a story and backing out of it without pages or a name must not write the story
		// list.
		Assert.False(File.Exists(Path.Combine(app.DataPath, "LocalStories.xml")));
	}

	/// <summary>
	/// Seven stories are made, and Tale7, the first cell of the second gallery page, is played,
	/// opened in the editor and deleted.
	/// </summary>
	[Fact]
	public void StoryGalleryPagesPlayEditDelete()
	{
		App app = new App();
		// Tale1 and Tale2 saved when played, then given a second page: Tale1 saved again on Back (one
		// entry), Tale2 left with No (the played version stays).
		List<string> commands = new List<string>(Pictures(1)) { "press GuiConstants OnBackEvent", "wait 1", "press MainMenu OnStoriesEvent", "wait 1" };
		// Playing an unnamed story asks for a name in PopupMsgFieldOk and saves the story. Each
		// loop pass then adds a second page and answers the save prompt on Back.
		for (int i = 1; i <= 2; i++)
		{
			commands.AddRange(new string[] { "press Stories OnNewStoryEvent", "wait 1", "press StoryEditor OnAddPageEvent", "wait 1",
				Touch(0), "press StoryAddPageGallery OnAddPageEvent", "wait 1", "press StoryEditor OnPlayStoryEvent", "wait 1", "type PopupMsgFieldOk txtField Tale" + i,
				"press PopupMsgFieldOk OnOkEvent", "wait 1", "press GuiConstants OnBackEvent", "wait 1", "press StoryEditor OnAddPageEvent", "wait 1", Touch(0),
				"press StoryAddPageGallery OnAddPageEvent", "wait 1", "press GuiConstants OnBackEvent", "wait 1", "press PopupMsgFieldCancelOk " + (i == 1 ? "OnOkEvent" : "OnNoEvent"), "wait 1" });
		}
		// Tale3 to Tale7 each get one page, showing picture 0.
		for (int i = 3; i <= 7; i++)
		{
			commands.AddRange(Story("Tale" + i, 0));
		}
		app.Run(App.Seq(commands, "press Stories OnGoToGalleryStoriesEvent", "wait 1", "press StoryGallery OnNextPageEvent", "wait 1", Touch(6), "show",
			"press StoryGallery OnPlayStoryEvent", "wait 1", "press ViewingGallery OnPlayEvent", "wait 4", "press GuiConstants OnBackEvent", "wait 1",
			Touch(6), "press StoryGallery OnEditStoryEvent", "wait 1", "show", Touch(0), "press StoryEditor OnDeletePageEvent", "wait 1", "show",
			"press PopupMsgCancelOk OnCancelEvent", "wait 1", "press GuiConstants OnBackEvent", "wait 1",
			Touch(6), "press StoryGallery OnDeleteStoryEvent", "wait 1", "press PopupMsgCancelOk OnOkEvent", "wait 1", "show"));
		string[] shows = app.Output.Split("> show");
		Assert.Contains("text: Tale7", shows[1]);
		Assert.Contains("panel: MenuPanelManager/StoryEditor", shows[2]);
		Assert.Contains("text: Tale7", shows[2]);
		Assert.Contains(TextManager.GetText("MSG_STORY_EDITOR_DELETE_DOODLE"), shows[3]);
		Assert.Contains("panel: MenuPanelManager/StoryGallery", shows[4]);
		string stories = File.ReadAllText(Path.Combine(app.DataPath, "LocalStories.xml"));
		Assert.Contains("<name>Tale1</name>", stories);
		Assert.DoesNotContain("Tale7", stories);
		// Seven stories minus the deleted Tale7 leave six, so Tale1's second save must not add a
		// new entry.
		string[] guids = Guids(app, "LocalStories.xml");
		Assert.Equal(6, guids.Length);
		// guids[1] is Tale2, whose second page was dropped by answering No.
		Assert.Single(Guids(app, guids[1] + ".xml"));
	}

	/// <summary>
	/// Pages come from the gallery, from a new painting and from duplicating a page. The pages are
	/// then dragged, deleted and the story saved.
	/// </summary>
	[Fact]
	public void StoryEditorAddsNewDuplicatesReordersDeletesPagesAndSaves()
	{
		App app = new App();
		app.Run(App.Seq(Pictures(2)));
		string[] pictures = Guids(app, "LocalPictures.xml");
		// The drag runs along the top row of the page strip, from x 310 to x 335.
		app.Run(App.Seq(Start, "press MainMenu OnStoriesEvent", "wait 1", "press Stories OnNewStoryEvent", "wait 1", "press StoryEditor OnAddPageEvent", "wait 1",
			Touch(0), Touch(1), "press StoryAddPageGallery OnAddPageEvent", "wait 1", "press StoryEditor OnNewPageEvent", Paint,
			Touch(1), "press StoryEditor OnDuplicatePageEvent", "wait 1", "drag 310 458 335 458", "wait 1",
			Touch(2), "press StoryEditor OnDeletePageEvent", "wait 1", "press PopupMsgCancelOk OnOkEvent", "wait 1",
			"press StoryEditor OnSaveStoryEvent", "wait 1", "type PopupMsgFieldCancelOk txtField Farm", "press PopupMsgFieldCancelOk OnOkEvent", "wait 1", "show"));
		string[] all = Guids(app, "LocalPictures.xml");
		// Besides the two first pictures, two more guids are added while the story editor is open.
		Assert.Equal(4, all.Length);
		// The dragged result puts picture 1 ahead of picture 0, and the deleted page removes one
		// of the two pictures made in the editor.
		Assert.Equal(new string[] { pictures[1], pictures[0], all[3] }, Guids(app, PlayerPrefs.GetString("CurrentStoryGUID") + ".xml"));
		Assert.Equal(new string[] { PlayerPrefs.GetString("CurrentStoryGUID") }, Guids(app, "LocalStories.xml"));
		Assert.Contains("<name>Farm</name>", File.ReadAllText(Path.Combine(app.DataPath, "LocalStories.xml")));
		Assert.Contains("text: Farm", app.LastShow());
	}

	/// <summary>
	/// In a saved story, a page added and then left with Cancel keeps the editor open, and No
	/// discards it. A second run edits the story's page and plays the story.
	/// </summary>
	[Fact]
	public void StoryEditorBackCancelNoSaveAndPlayAndEditPage()
	{
		App app = new App();
		app.Run(App.Seq(Pictures(2)));
		string[] pictures = Guids(app, "LocalPictures.xml");
		// Cancel on the Back prompt must keep the editor, and No must return to the Stories panel
		// without saving the second page.
		app.Run(App.Seq(Start, "press MainMenu OnStoriesEvent", "wait 1", "press Stories OnNewStoryEvent", "wait 1", "press StoryEditor OnAddPageEvent", "wait 1",
			Touch(0), "press StoryAddPageGallery OnAddPageEvent", "wait 1",
			"press StoryEditor OnSaveStoryEvent", "wait 1", "type PopupMsgFieldCancelOk txtField Farm", "press PopupMsgFieldCancelOk OnOkEvent", "wait 1",
			"press StoryEditor OnAddPageEvent", "wait 1", Touch(1), "press StoryAddPageGallery OnAddPageEvent", "wait 1",
			"press GuiConstants OnBackEvent", "wait 1", "press PopupMsgFieldCancelOk OnCancelEvent", "wait 1", "show",
			"press GuiConstants OnBackEvent", "wait 1", "show", "press PopupMsgFieldCancelOk OnNoEvent", "wait 1", "show"));
		string story = PlayerPrefs.GetString("CurrentStoryGUID") + ".xml";
		string[] shows = app.Output.Split("> show");
		Assert.Contains("panel: MenuPanelManager/StoryEditor", shows[1]);
		Assert.Contains("button: No", shows[2]);
		Assert.Contains("panel: MenuPanelManager/Stories", shows[3]);
		Assert.Equal(new string[] { pictures[0] }, Guids(app, story));

		// The first edit-page press comes before any page is touched. The second follows Touch(0)
		// and opens the paint screen.
		app.Run(App.Seq(Start, "press MainMenu OnStoriesEvent", "wait 1", "press Stories OnGoToGalleryStoriesEvent", "wait 1", Touch(0),
			"press StoryGallery OnEditStoryEvent", "wait 1", "press StoryEditor OnEditPageEvent", "wait 1", Touch(0), "press StoryEditor OnEditPageEvent", Paint,
			"press StoryEditor OnPlayStoryEvent", "wait 1", "show", "press PopupMsgFieldOk OnOkEvent", "wait 1", "show",
			"press GuiConstants OnBackEvent", "wait 1", "press GuiConstants OnBackEvent", "wait 1", "show"));
		shows = app.Output.Split("> show");
		// Editing a page reuses that page's picture, so the story file still lists only picture 0.
		Assert.Contains("SAVE: EDIT_STORY_PAGE", app.Output);
		// Playing after a page edit first shows a message, and its OK leads to the viewer.
		Assert.Contains(TextManager.GetText("MSG_STORY_EDITOR_SAVE_DOODLE_THEN_PLAY"), shows[1]);
		Assert.Contains("panel: MenuPanelManager/ViewingGallery", shows[2]);
		Assert.Contains(pictures[0] + "_XL.jpg", app.Output);
		Assert.Contains("panel: MenuPanelManager/StoryGallery", shows[3]);
		Assert.Equal(new string[] { pictures[0] }, Guids(app, story));
	}
}
