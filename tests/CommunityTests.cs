/*
 * The tests drive the app with scripted command strings (frames, press, tap, touch, select, type,
 * drag, wait, show) and check what each show printed, together with the server's replies and
 * data.json. Before the app runs, each test seeds the server over HTTP: Accounts registers kid and
 * ann, and Picture, Story and Chain post uploads whose replies must be exactly TRUE#. AMonthAgo
 * edits data.json while the server is stopped, so uploads fall into the previous month and the
 * last upload time lies far back. Seeding must come before the Run it is meant to affect; a seed
 * that comes later is only seen by later Runs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The community jobs (C3-C6), from the program's start against the server replacement on loopback:
// kid uses the app (a saved profile, logged in at the main menu); ann's uploads are seeded.
public class CommunityTests
{
	const string Start = "frames 10";
	/// <summary>
	/// The username is the account's email with @ escaped as %40, the same text the registrations
	/// below send as email, and the password is the one registered; seeding requests put this text
	/// in front of their own fields.
	/// </summary>
	const string KidCred = "password=secret&username=kid%40mail.example";
	const string AnnCred = "password=pw&username=ann%40mail.example";
	static readonly string[] CommunityPictures = { Start, "press MainMenu OnPaintEvent", "wait 1", "press Pictures OnGoToCommunityPicturesEvent", "wait 2" };
	static readonly string[] CommunityStories = { Start, "press MainMenu OnStoriesEvent", "wait 1", "press Stories OnGoToCommunityStoriesEvent", "wait 2" };
	static readonly string[] Search = { "press CommunityGallery OnSearchEvent", "wait 1" };
	/// <summary>
	/// Two touches at one screen point, then a wait; after a gallery these open its item in the
	/// viewer (the first assertion of the download test finds the ViewingGallery panel).
	/// </summary>
	static readonly string[] View = { "touch 512 384", "touch 512 384", "wait 2" };
	/// <summary>
	/// A new picture with one drag stroke; the paint tests follow it with a disk-functions upload
	/// or with SaveAndExit.
	/// </summary>
	static readonly string[] Paint = { "press Pictures OnNewPictureEvent", "wait 2", "drag 300 300 600 500", "wait 1", "tap ColoursScript btnTop", "wait 1" };
	static readonly string[] SaveAndExit = { "tap ToolsMenuScript btnExit", "wait 1", "press PopupMsgCancelNoYes OnOkEvent", "wait 3" };

	#region helpers
	/// <summary>The server with the accounts of kid and ann.</summary>
	static ServerFixture Accounts()
	{
		ServerFixture server = new ServerFixture();
		// Both registrations must succeed, or KidCred and AnnCred name no account and every
		// seeding upload fails its TRUE# check.
		server.Ask("ig_register.php?username=kid&password=secret&email=kid%40mail.example");
		server.Ask("ig_register.php?username=ann&password=pw&email=ann%40mail.example");
		return server;
	}

	/// <summary>A first launch, then the saved profile of kid (or ann), which logs in at the main menu.</summary>
	static App AppOf(ServerFixture server, string name = "kid", string password = "secret")
	{
		App app = new App { Proxy = server.Proxy };
		// The profile prefs are written after this first launch, so they are in place for the
		// test's own Run calls and not for this one.
		app.Run(Start);
		PlayerPrefs.SetString("ProfileName", name);
		PlayerPrefs.SetString("ProfileEmail", name + "@mail.example");
		PlayerPrefs.SetString("ProfilePassword", password);
		PlayerPrefs.SetInt("ProfileRegistrationOK", 1);
		return app;
	}

	/// <summary>What each `show` printed.</summary>
	static string[] Shows(App app)
	{
		// Output is split at each "> show" prompt. The text before the first one is dropped, and
		// each piece is cut at the next "\n> " prompt. For "> frames 10\n...> show\ntext: a\n>
		// wait 1" this gives one entry, "\ntext: a", so shows[0] is what the first show printed.
		return app.Output.Split("> show").Skip(1).Select(shown => shown.Split("\n> ")[0]).ToArray();
	}

	static string G(int guid)
	{
		// The GUID as 16 upper-case hex digits, the form the server accepts for new items and file
		// names: G(0x33) is "0000000000000033" and G(20) is "0000000000000014".
		return guid.ToString("X16");
	}

	/// <summary>
	/// One small encoded image serves as every uploaded thumbnail and surface, so a downloaded file
	/// can be compared byte for byte with it.
	/// </summary>
	static readonly byte[] Jpg = MakeJpg();

	static byte[] MakeJpg()
	{
		MemoryStream jpg = new MemoryStream();
		// A 64 by 48 RGB pixel buffer whose bytes follow i * 7, wrapping at 256, encoded at
		// quality 90.
		new StbImageWriteSharp.ImageWriter().WriteJpg(Enumerable.Range(0, 64 * 48 * 3).Select(i => (byte)(i * 7)).ToArray(), 64, 48, StbImageWriteSharp.ColorComponents.RedGreenBlue, jpg, 90);
		return jpg.ToArray();
	}

	static void Post(ServerFixture server, string request, string field, byte[] data)
	{
		using HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });
		// One multipart file part, named by field and carrying the file name upload.jpg.
		MultipartFormDataContent form = new MultipartFormDataContent { { new ByteArrayContent(data), field, "upload.jpg" } };
		// A reply other than TRUE# fails the test here, during seeding, and not later in an
		// assertion about the app.
		Assert.Equal("TRUE#", client.PostAsync(server.Proxy + "/ws/doodle/" + request, form).Result.Content.ReadAsStringAsync().Result);
	}

	/// <summary>A picture (a story page with page 1), its thumbnail and surface a JPEG.</summary>
	static void Picture(ServerFixture server, string cred, int guid, string name, int page = 0)
	{
		// The file part is Jpg twice with a detail size of 0, so thumb, surface and detail sizes
		// add up to the posted length. The original GUID is set to the GUID itself, so repeated
		// calls never count as the same picture uploaded again. page 1 marks a story page, which
		// stays out of picture lists and the daily count. The name is sent unescaped.
		Post(server, "picture_submitpicture.php?" + cred + "&picture_guid=" + G(guid) + "&picture_name=" + name + "&platform=0&contentpack=&orig_picture_guid=" + G(guid)
			+ "&filesize_thumb=" + Jpg.Length + "&filesize_surface=" + Jpg.Length + "&filesize_detail=0&partofstory=" + page, "fileupload", Jpg.Concat(Jpg).ToArray());
	}

	/// <summary>A story (chained 1) over new pages.</summary>
	static void Story(ServerFixture server, string cred, int guid, string name, int chained, params int[] pages)
	{
		// A story may only use existing story pages by its own author, so each page goes up first
		// with the same credentials.
		foreach (int page in pages)
		{
			Picture(server, cred, page, "STP_NV0", 1);
		}
		// The page GUIDs are joined with ';' into picture_guidlist, and Jpg is posted as the story
		// thumbnail in the thumbupload field.
		Post(server, "story_submitstory.php?" + cred + "&story_guid=" + G(guid) + "&story_name=" + name + "&platform=0&contentpack=&orig_story_guid=" + G(guid)
			+ "&filesize_thumb=" + Jpg.Length + "&filesize_data=0&ischainstory=" + chained + "&picture_guidlist=" + string.Join(";", pages.Select(G)), "thumbupload", Jpg);
	}

	/// <summary>Kid's chained story "Chain": kid's first page, then ann's.</summary>
	static void Chain(ServerFixture server)
	{
		// Kid's chained story 0x33 starts with kid's page 0x24.
		Story(server, KidCred, 0x33, "Chain", 1, 0x24);
		// Ann's page must already be on the server, be a story page and be hers before it can be
		// appended.
		Picture(server, AnnCred, 0x25, "STP_NV0", 1);
		// The reply is not checked; the later assertions of two pages, with kid then ann as
		// authors, show whether the append took place.
		server.Ask("story_appendstory.php?" + AnnCred + "&story_guid=" + G(0x33) + "&picture_guid=" + G(0x25));
	}

	/// <summary>Moves every upload so far, and the last upload times, back a month (the server is restarted on its data).</summary>
	static void AMonthAgo(ServerFixture server)
	{
		// The store keeps its data in memory, so the file is edited only while the server is
		// stopped.
		server.Server.Stop();
		string data = Path.Combine(server.Server.DataDir, "data.json");
		// Group 1 keeps the key and the opening quote, and the value up to the next quote is
		// replaced with now minus a month in round-trip format. The pattern needs the space after
		// the colon that the indented JSON has. A LastUpload still null has no quote after the
		// colon and stays null. Every item then belongs to the previous, finished month and no
		// longer counts as uploaded today, and the seconds since the last upload are far beyond
		// three minutes.
		File.WriteAllText(data, Regex.Replace(File.ReadAllText(data), "(\"(Uploaded|LastUpload)\": \")[^\"]*", "${1}" + DateTime.UtcNow.AddMonths(-1).ToString("o")));
		server.Server.Start();
	}

	/// <summary>The past-month popup's pick of its last month, last month (item 0 is December 2011): label tells it.</summary>
	static string[] LastMonth(out string label)
	{
		DateTime last = DateTime.Today.AddMonths(-1);
		// The year's distance from 2012 times 12, plus the month number 1 to 12; item 0 is the
		// month before 2012 began, so item counts up month by month from there.
		int item = (last.Year - 2012) * 12 + last.Month;
		label = last.ToString("MMMM", CultureInfo.InvariantCulture) + ", " + last.Year + "\n";
		// Selecting item + 1 is a probe: it fails when the list ends at last month, which one test
		// checks in the output. The list then selects item, last month itself.
		return new string[] { "press CommunitySearch OnPrevMonthsTop20Event", "wait 1", "select PopupSearchPrevMonth listDates " + (item + 1),
			"select PopupSearchPrevMonth listDates " + item, "press PopupSearchPrevMonth OnOkEvent", "wait 2", "show" };
	}
	#endregion

	[Fact]
	public void CommunityPicturesPageByTwentyListTheUsersOwnAndDeleteOne()
	{
		using ServerFixture server = Accounts();
		// Ann's ten go up first, so kid's eleven are the newest of 21. With twenty on a page, the
		// second page holds only ann's oldest picture, which is why shows[1] finds ann and
		// shows[0] and shows[2] find kid.
		for (int i = 1; i <= 21; i++)
		{
			Picture(server, i <= 10 ? AnnCred : KidCred, i, "Sun" + i);
		}
		App app = AppOf(server);
		app.Run(App.Seq(CommunityPictures, new string[] { "show", "press CommunityGallery OnNext20ThumbsEvent", "wait 2", "show", "press CommunityGallery OnPrev20ThumbsEvent", "wait 2", "show",
			"press CommunityGallery OnViewMyPicturesOrStoriesEvent", "wait 2", "show", "press CommunityGallery OnAdminDeleteEvent", "wait 2" }));
		string[] shows = Shows(app);
		Assert.Contains("text: Artist: kid", shows[0]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_VIEW_ALL_PICTURES"), shows[0]);
		Assert.Contains("text: Artist: ann", shows[1]);
		Assert.Contains("text: Artist: kid", shows[2]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_VIEW_MY_PICTURES"), shows[3]);
		Assert.True(ThumbnailManager.GetInstance().DoesThumbExist(G(20)));
		// From eleven pictures, the delete in kid's own view leaves ten, and picture 21, kid's
		// newest, is gone.
		string mine = server.Ask("picture_getuserpictureinfo.php?" + KidCred);
		Assert.Contains("<searchcount>10</searchcount>", mine);
		Assert.DoesNotContain(G(21), mine);
	}

	[Fact]
	public void CommunityStoriesAndChainedStoriesListTheUsersOwnAndDeleteOne()
	{
		using ServerFixture server = Accounts();
		// Ann's plain story Moon and kid's plain story Sea, then kid's chained story Chain, whose
		// second page is ann's.
		Story(server, AnnCred, 0x31, "Moon", 0, 0x21, 0x22);
		Story(server, KidCred, 0x32, "Sea", 0, 0x23);
		Chain(server);
		App app = AppOf(server);
		app.Run(App.Seq(CommunityStories, new string[] { "show", "press CommunityGallery OnToggleStoryType", "wait 2", "show", "press CommunityGallery OnToggleStoryType", "wait 2",
			"press CommunityGallery OnViewMyPicturesOrStoriesEvent", "wait 2", "show", "press CommunityGallery OnAdminDeleteEvent", "wait 2", "show" }));
		string[] shows = Shows(app);
		Assert.Contains("text: Author: kid", shows[0]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_VIEW_ALL_STORIES"), shows[0]);
		Assert.Contains("text: Pages: 2", shows[1]);
		// The chained list shows ann among the page authors, though Chain is kid's.
		Assert.Contains("text: ann", shows[1]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_VIEW_MY_STORIES"), shows[2]);
		Assert.Contains("text: Author: kid", shows[2]);
		Assert.DoesNotContain("text: Author:", shows[3]);
		// With getchainstories=0 only plain stories count, so kid's chained Chain is left out and
		// the deleted Sea leaves none.
		Assert.Contains("<searchcount>0</searchcount>", server.Ask("story_getuserstoryinfo.php?" + KidCred + "&getchainstories=0"));
	}

	[Fact]
	public void EverySearchOfPicturesListsItsPictures()
	{
		using ServerFixture server = Accounts();
		Picture(server, AnnCred, 1, "Tree");
		// Kid rates ann's Tree 4 before AMonthAgo moves it into last month. Kid's Sun, uploaded
		// afterwards and rated 2, stays in this month.
		server.Ask("picture_ratepicture.php?" + KidCred + "&picture_guid=" + G(1) + "&quality=4&difficulty=4");
		AMonthAgo(server);
		Picture(server, KidCred, 2, "Sun");
		server.Ask("picture_ratepicture.php?" + AnnCred + "&picture_guid=" + G(2) + "&quality=2&difficulty=2");
		App app = AppOf(server);
		string month;
		// Ann's Tree leads all-time (4 against 2) and last month, and it is the only prize winner
		// because only last month is finished. Kid's Sun is the only picture of this month. The
		// rating search is cancelled once before the 4-star search.
		app.Run(App.Seq(CommunityPictures, Search, new string[] { "press CommunitySearch OnAllTimeTop20Event", "wait 2", "show" }, Search,
			new string[] { "press CommunitySearch OnThisMonthsTop20Event", "wait 2", "show" }, Search, LastMonth(out month), Search,
			new string[] { "press CommunitySearch OnRatedSearchEvent", "wait 1", "press PopupRatingsSearch OnCancelEvent", "wait 1", "press CommunitySearch OnRatedSearchEvent", "wait 1",
				"press PopupRatingsSearch UpdateStar04", "press PopupRatingsSearch OnOkEvent", "wait 2", "show" }, Search,
			new string[] { "type CommunitySearch txtAnyAuthorSearch kid", "press CommunitySearch OnAnyAuthorSearchEvent", "wait 2", "show" }, Search,
			new string[] { "press CommunitySearch OnWinnersSearchEvent", "wait 2", "show", "press GuiConstants OnBackEvent", "wait 1", "show" }));
		string[] shows = Shows(app);
		Assert.Contains("text: Artist: ann", shows[0]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_ALL_TIME_TOP_20_PICTURES"), shows[0]);
		Assert.Contains("text: Artist: kid", shows[1]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_THIS_MONTHS_TOP_20_PICTURES"), shows[1]);
		Assert.Contains("text: Artist: ann", shows[2]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_ANY_MONTHS_TOP_20_PICTURES") + " " + month, shows[2]);
		// The probe from LastMonth: the list has exactly item + 1 entries, so the index asked for
		// equals the count.
		Assert.Matches("select: no item (\\d+) \\(the list holds \\1\\)", app.Output);
		Assert.Contains("text: Artist: ann", shows[3]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_RATINGS_PICTURES") + " 4 stars", shows[3]);
		Assert.Contains("text: Artist: kid", shows[4]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_USER_NAME_PICTURES") + " kid", shows[4]);
		Assert.Contains("text: Artist: ann", shows[5]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_TOP_20_WINNING_PICTURES"), shows[5]);
		// Back from the winners list returns to the pictures panel.
		Assert.Contains("panel: MenuPanelManager/Pictures", shows[6]);
	}

	[Fact]
	public void SearchesOfStoriesListStoriesAndChainedStoriesByTheirFirstAndLastAuthor()
	{
		using ServerFixture server = Accounts();
		Story(server, AnnCred, 0x31, "Moon", 0, 0x21, 0x22);
		// Moon is rated 5 and then moved into last month, so it wins last month's story prize.
		// Chain is seeded after AMonthAgo and stays in this month.
		server.Ask("story_ratestory.php?" + KidCred + "&story_guid=" + G(0x31) + "&quality=5&difficulty=5");
		AMonthAgo(server);
		Chain(server);
		App app = AppOf(server);
		string month;
		// After the toggle to chained stories, first author kid finds Chain. Last author kid finds
		// nothing, because Chain's last page is ann's. Last author ann and any author ann both
		// find Chain through its pages, though ann is not its author.
		app.Run(App.Seq(CommunityStories, Search, LastMonth(out month), Search, new string[] { "press CommunitySearch OnWinnersSearchEvent", "wait 2", "show",
			"press CommunityGallery OnToggleStoryType", "wait 2" }, Search,
			new string[] { "type CommunitySearch txtFirstAuthorSearch kid", "press CommunitySearch OnFirstAuthorSearchEvent", "wait 2", "show" }, Search,
			new string[] { "type CommunitySearch txtLastAuthorSearch kid", "press CommunitySearch OnLastAuthorSearchEvent", "wait 2", "show" }, Search,
			new string[] { "type CommunitySearch txtLastAuthorSearch ann", "press CommunitySearch OnLastAuthorSearchEvent", "wait 2", "show" }, Search,
			new string[] { "type CommunitySearch txtAnyAuthorSearch ann", "press CommunitySearch OnAnyAuthorSearchEvent", "wait 2", "show" }, Search,
			new string[] { "press CommunitySearch OnPrevMonthsTop20Event", "wait 1", "press PopupSearchPrevMonth OnCancelEvent", "wait 1", "press GuiConstants OnBackEvent", "wait 2", "show" }));
		string[] shows = Shows(app);
		Assert.Contains("text: Author: ann", shows[0]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_ANY_MONTHS_TOP_20_STORIES") + " " + month, shows[0]);
		Assert.Contains("text: Author: ann", shows[1]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_TOP_20_WINNING_STORIES"), shows[1]);
		Assert.Contains("text: Pages: 2", shows[2]);
		Assert.DoesNotContain("text: Author:", shows[3]);
		Assert.Contains("text: Pages: 2", shows[4]);
		Assert.Contains("text: Pages: 2", shows[5]);
		Assert.Contains("text: " + TextManager.GetText("SEARCH_USER_NAME_STORIES") + " ann", shows[5]);
		// Cancelling the month popup and going back leaves the chained list showing all stories.
		Assert.Contains("text: " + TextManager.GetText("SEARCH_VIEW_ALL_STORIES"), shows[6]);
		Assert.Contains("text: Pages: 2", shows[6]);
	}

	[Fact]
	public void ACommunityPictureIsDownloadedReportedAndRatedOnce()
	{
		using ServerFixture server = Accounts();
		Picture(server, AnnCred, 1, "Tree");
		App app = AppOf(server);
		app.Run(App.Seq(CommunityPictures, View, new string[] { "show", "press ViewingGallery OnReportEvent", "wait 1", "press PopupMsgReportOk OnOkEvent", "wait 1",
			"press PopupMsgReportOk OnOkEvent", "wait 1", "press ViewingGallery OnRateEvent", "wait 1", "press PopupRatingsSearch UpdateStar05", "press PopupRatingsSearch OnOkEvent", "wait 1",
			"press GuiConstants OnBackEvent", "wait 2" }, View, new string[] { "touch 512 384", "wait 1", "tap ViewingGallery btnRate", "press GuiConstants OnBackEvent", "wait 1" }));
		Assert.Contains("panel: MenuPanelManager/ViewingGallery", Shows(app)[0]);
		Assert.Equal(Jpg, File.ReadAllBytes(Path.Combine(app.DataPath, "download_XL.jpg")));
		Assert.Contains("Picture/story already rated", app.Output);
		Assert.Contains("tap: the button is hidden or disabled", app.Output);
		// A community search needs no valid login, so password and username can be null here. Sort
		// type 0 is by quality.
		string list = server.Ask("picture_getpictureinfo.php?password=null&username=null&sorttype=0&arg_username=&arg_month=0&arg_year=0&arg_contentpack=&loffset=0");
		Assert.Contains("<currating_quality>5</currating_quality>", list);
		Assert.Contains("<num_ratings>1</num_ratings>", list);
		// The report is kept in data.json with the reporter's email and the picture's GUID.
		Assert.Matches("\"Reports\": \\[\\s*\\{\\s*\"Email\": \"kid@mail.example\",\\s*\"Guid\": \"" + G(1) + "\"", File.ReadAllText(Path.Combine(server.Server.DataDir, "data.json")));
	}

	[Fact]
	public void ACommunityStoryAndAChainedStoryArePlayedPageByPageAndRated()
	{
		using ServerFixture server = Accounts();
		Story(server, AnnCred, 0x31, "Moon", 0, 0x21, 0x22);
		Chain(server);
		App app = AppOf(server);
		// Moon is played and rated 4, then the chained list is opened and Chain's popup confirmed,
		// which plays its first page.
		app.Run(App.Seq(CommunityStories, View, new string[] { "press ViewingGallery OnPlayEvent", "wait 8", "press ViewingGallery OnRateEvent", "wait 1",
			"press PopupRatingsSearch UpdateStar04", "press PopupRatingsSearch OnOkEvent", "wait 1", "press GuiConstants OnBackEvent", "wait 2", "press CommunityGallery OnToggleStoryType", "wait 2" },
			View, new string[] { "show", "press PopupChainedStory OnOkEvent", "wait 5", "press GuiConstants OnBackEvent", "wait 1" }));
		// The playback log names each page GUID in list order, so Moon's two pages appear at index
		// 0 and 1.
		Assert.Contains("Next page guid: " + G(0x21) + " at index: 0", app.Output);
		Assert.Contains("Next page guid: " + G(0x22) + " at index: 1", app.Output);
		Assert.Contains("Next page guid: " + G(0x24) + " at index: 0", app.Output);
		Assert.Equal(Jpg, File.ReadAllBytes(Path.Combine(app.DataPath, "download_XL.jpg")));
		Assert.Contains("text: Chain\ntext: by kid", Shows(app)[0]);
		// The rating given in the app reached the server under kid's account.
		Assert.Equal("TRUE#", server.Ask("story_hasratedstory.php?" + KidCred + "&story_guid=" + G(0x31)));
	}

	[Fact]
	public void PicturesAreUploadedFromThePaintScreenTheGalleryAndTheViewerOnceEveryThreeMinutes()
	{
		using ServerFixture server = Accounts();
		App app = AppOf(server);
		// Two uploads from the paint screen's disk functions, then an upload of another painting
		// from the gallery and a second gallery upload right after it.
		app.Run(App.Seq(new string[] { Start, "press MainMenu OnPaintEvent", "wait 1" }, Paint, new string[] { "select ToolsMenuScript listSubMenus 5", "wait 1",
			"select DiskFunctionsScript listSubMenus 2", "wait 3", "select DiskFunctionsScript listSubMenus 2", "wait 3", "show", "press PopupMsgOk OnOkEvent", "wait 1",
			"tap DiskFunctionsScript btnTop", "wait 1", "tap ToolsMenuScript btnExit", "wait 3" }, Paint, SaveAndExit, new string[] { "press Pictures OnGoToGalleryPicturesEvent", "wait 1",
			"touch 391 458", "press PictureGallery OnUploadPictureEvent", "wait 1", "press PopupMsgCancelOk OnOkEvent", "wait 2", "show",
			"touch 230 458", "press PictureGallery OnUploadPictureEvent", "wait 1", "press PopupMsgCancelOk OnOkEvent", "wait 2", "show" }));
		string[] shows = Shows(app);
		string wait = TextManager.GetText("MSG_PIC_GALLERY_UPLOAD_DELAYED_1_1") + " 3 " + TextManager.GetText("MSG_PIC_GALLERY_UPLOAD_DELAYED_1_2");
		Assert.Contains(wait, shows[0]);
		Assert.Contains("Your drawing was uploaded successfully.", shows[1]);
		Assert.Contains(wait, shows[2]);
		// Two pictures reach the server; the two other attempts are told to wait three minutes.
		Assert.Contains("<searchcount>2</searchcount>", server.Ask("picture_getuserpictureinfo.php?" + KidCred));

		// Three minutes on, the viewer uploads the first picture again, under a new GUID.
		AMonthAgo(server);
		app.Run(Start, "press MainMenu OnPaintEvent", "wait 1", "press Pictures OnGoToGalleryPicturesEvent", "wait 1", "touch 230 458", "touch 230 458", "wait 1",
			"press ViewingGallery OnUploadEvent", "wait 1", "press PopupMsgCancelOk OnOkEvent", "wait 3", "press GuiConstants OnBackEvent", "wait 1");
		Assert.Contains("Uploading doodle again with new Guid", app.Output);
		// The viewer's upload under a new GUID makes a third picture; the first one is still
		// listed.
		Assert.Contains("<searchcount>3</searchcount>", server.Ask("picture_getuserpictureinfo.php?" + KidCred));

		// With 20 uploads today, a new picture is refused from the paint screen and the viewer, and each says so.
		for (int i = 1; i <= 19; i++)
		{
			// After AMonthAgo, only the viewer's re-upload is dated today, so these 19 make 20,
			// the daily limit. The next picture is refused whether it comes from the paint screen
			// or the viewer, and kid's own list ends at 3 + 19 = 22.
			Picture(server, KidCred, i, "Sun" + i);
		}
		app.Run(App.Seq(new string[] { Start, "press MainMenu OnPaintEvent", "wait 1" }, Paint, new string[] { "select ToolsMenuScript listSubMenus 5", "wait 1",
			"select DiskFunctionsScript listSubMenus 2", "wait 3", "show", "press PopupMsgOk OnOkEvent", "wait 1", "tap DiskFunctionsScript btnTop", "wait 1", "tap ToolsMenuScript btnExit", "wait 3",
			"press Pictures OnGoToGalleryPicturesEvent", "wait 1", "touch 552 458", "touch 552 458", "wait 1", "press ViewingGallery OnUploadEvent", "wait 1",
			"press PopupMsgCancelOk OnOkEvent", "wait 3", "show" }));
		shows = Shows(app);
		// The last two shows are the paint screen's refusal and the viewer's refusal, from this
		// third Run.
		Assert.Contains(TextManager.GetText("MSG_TRY_AGAIN"), shows[^2]);
		Assert.Contains(TextManager.GetText("MSG_TRY_AGAIN"), shows[^1]);
		Assert.Contains("<searchcount>22</searchcount>", server.Ask("picture_getuserpictureinfo.php?" + KidCred));
	}

	[Fact]
	public void AStoryAndAChainedStoryAreUploadedOnceEveryThreeMinutes()
	{
		using ServerFixture server = Accounts();
		App app = AppOf(server);
		// A new story with one page picked from the picture gallery, saved through the name popup;
		// it runs twice, for two local stories.
		string[] story = { "press Stories OnNewStoryEvent", "wait 1", "press StoryEditor OnAddPageEvent", "wait 1", "touch 230 458", "press StoryAddPageGallery OnAddPageEvent", "wait 1",
			"press GuiConstants OnBackEvent", "wait 1", "press PopupMsgFieldCancelOk OnOkEvent", "wait 1" };
		// A saved painting gives the story editor a picture to add as a page.
		app.Run(App.Seq(new string[] { Start, "press MainMenu OnPaintEvent", "wait 1" }, Paint, SaveAndExit));
		app.Run(App.Seq(new string[] { Start, "press MainMenu OnStoriesEvent", "wait 1" }, story, story, new string[] { "press Stories OnGoToGalleryStoriesEvent", "wait 1",
			"touch 230 458", "press StoryGallery OnUploadStoryEvent", "wait 1", "press PopupMsgFieldCancelOk OnOkEvent", "wait 3", "show",
			"touch 391 458", "press StoryGallery OnUploadChainedStoryEvent", "wait 1", "press PopupMsgFieldCancelOk OnOkEvent", "wait 3", "show",
			"touch 230 458", "press StoryGallery OnUploadStoryEvent", "wait 1", "press PopupMsgFieldCancelOk OnOkEvent", "wait 3", "show" }));
		string[] shows = Shows(app);
		Assert.Contains("Your story was uploaded successfully.", shows[0]);
		Assert.Contains("Your story was uploaded successfully.", shows[1]);
		Assert.Contains(TextManager.GetText("MSG_PIC_GALLERY_UPLOAD_DELAYED_1_1") + " 3 ", shows[2]);
		// getchainstories splits kid's two uploads: one plain story and one chained.
		Assert.Contains("<searchcount>1</searchcount>", server.Ask("story_getuserstoryinfo.php?" + KidCred + "&getchainstories=0"));
		Assert.Contains("<searchcount>1</searchcount>", server.Ask("story_getuserstoryinfo.php?" + KidCred + "&getchainstories=1"));

		// Three minutes on, the chained story goes up again, chained, under a new GUID.
		AMonthAgo(server);
		// The chained story goes up again, as chained, after AMonthAgo has pushed the last upload
		// time back.
		app.Run(Start, "press MainMenu OnStoriesEvent", "wait 1", "press Stories OnGoToGalleryStoriesEvent", "wait 1",
			"touch 391 458", "press StoryGallery OnUploadChainedStoryEvent", "wait 1", "press PopupMsgFieldCancelOk OnOkEvent", "wait 3");
		Assert.Contains("Uploading story again with new Guid", app.Output);
		Assert.Contains("<searchcount>2</searchcount>", server.Ask("story_getuserstoryinfo.php?" + KidCred + "&getchainstories=1"));
	}

	[Fact]
	public void APagePaintedForAChainedStoryIsAddedToIt()
	{
		using ServerFixture server = Accounts();
		// Chain is the oldest of 21 chained stories, on the second page the gallery comes back to.
		Story(server, KidCred, 0x33, "Chain", 1, 0x24);
		// A third account, bob, owns the twenty newer chained stories. Their GUIDs, 0x100 to
		// 0x113, and their pages, 0x200 to 0x213, stay clear of Chain's 0x33 and 0x24.
		server.Ask("ig_register.php?username=bob&password=pw&email=bob%40mail.example");
		for (int i = 0; i < 20; i++)
		{
			Story(server, "password=pw&username=bob%40mail.example", 0x100 + i, "Chain" + i, 1, 0x200 + i);
		}
		App app = AppOf(server, "ann", "pw");
		// Ann's app opens the chained list's second page, where Chain is the only story, paints a
		// page for it and confirms the exit popup.
		app.Run(App.Seq(CommunityStories, new string[] { "press CommunityGallery OnToggleStoryType", "wait 2", "press CommunityGallery OnNext20ThumbsEvent", "wait 2" }, View, new string[] { "press PopupChainedStory OnOkEvent", "wait 5",
			"press ViewingGallery OnAddPageEvent", "wait 3", "drag 300 300 600 500", "wait 1", "tap ColoursScript btnTop", "wait 1", "tap ToolsMenuScript btnExit", "wait 1", "show",
			"press PopupMsgCancelNoYes OnOkEvent", "wait 4", "show" }));
		string[] shows = Shows(app);
		Assert.Contains("panel: PopupPanelManager/PopupMsgCancelNoYesPanel", shows[0]);
		Assert.Contains("panel: MenuPanelManager/CommunityGallery", shows[1]);
		Assert.Contains("text: Pages: 2", shows[1]);
		// Sorted by most recent (sort type 9) with offset 20, the chained list reaches Chain. Its
		// author list shows kid's page followed by the page ann just added.
		Assert.Contains("<picture_authorlist>kid;ann</picture_authorlist>",
			server.Ask("story_getstoryinfo.php?password=null&username=null&sorttype=9&arg_username=&arg_month=0&arg_year=0&arg_contentpack=&loffset=20&getchainstories=1"));
	}
}
