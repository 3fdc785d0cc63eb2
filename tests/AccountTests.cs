using System.IO;
using UnityEngine;
using Xunit;

// The community account jobs (C1, C2, M2's auto-login, C7, C8), from the program's start against
// the server replacement on loopback.
public class AccountTests
{
	const string Start = "frames 10";
	/// <summary>
	/// The query form of kid's login. The email's '@' is sent as %40.
	/// </summary>
	const string Cred = "password=secret&username=kid%40mail.example";

	static ServerFixture ServerWithKid()
	{
		ServerFixture server = new ServerFixture();
		// Kid is registered on the server directly, so no test has to go through the Register
		// panel first.
		server.Ask("ig_register.php?username=kid&password=secret&email=kid%40mail.example");
		return server;
	}

	/// <summary>Kid's picture "Sun", and the story "Moon" over one page.</summary>
	static void UploadPictureAndStory(ServerFixture server)
	{
		string picture = "picture_submitpicture.php?" + Cred + "&picture_name=Sun&platform=0&contentpack=&filesize_thumb=1&filesize_surface=1&filesize_detail=1";
		// The GUID goes in before picture_name. A1 is a picture of its own (partofstory=0). A2 is
		// a story page (partofstory=1), and story B1 lists it as its only page.
		server.Ask(picture.Replace("&picture_name", "&picture_guid=00000000000000A1&picture_name") + "&orig_picture_guid=01&partofstory=0", "fileupload");
		server.Ask(picture.Replace("&picture_name", "&picture_guid=00000000000000A2&picture_name") + "&orig_picture_guid=02&partofstory=1", "fileupload");
		server.Ask("story_submitstory.php?" + Cred + "&story_guid=00000000000000B1&story_name=Moon&platform=0&contentpack=&orig_story_guid=03&filesize_thumb=3&filesize_data=0&ischainstory=0&picture_guidlist=00000000000000A2", "thumbupload");
	}

	/// <summary>A first launch, then a saved profile, registered, with this email and password.</summary>
	static App Saved(ServerFixture server, string email, string password)
	{
		App app = new App { Proxy = server.Proxy };
		// The first run builds the data folder. The prefs written after it are read when the next
		// Run starts, so that run begins with a saved, registered profile.
		app.Run(Start);
		PlayerPrefs.SetString("ProfileName", "kid");
		PlayerPrefs.SetString("ProfileEmail", email);
		PlayerPrefs.SetString("ProfilePassword", password);
		PlayerPrefs.SetInt("ProfileRegistrationOK", 1);
		return app;
	}

	[Fact]
	public void RegisterChecksTheFieldsRegistersLogsInAndRefusesATakenNameOrEmail()
	{
		using ServerFixture server = new ServerFixture();
		App app = new App { Proxy = server.Proxy };
		// The attempt named crap gets a message, which is dismissed before the name becomes kid.
		// Output holds every show, while LastShow holds only the final one.
		app.Run(Start, "press PopupMsgCancelOk OnOkEvent", "wait 1", "type Register txtName crap", "type Register txtEmail kid@mail.example",
			"type Register txtPassword secret", "press Register OnCheckProfileThenRegisterEvent", "wait 1", "show",
			"press PopupMsgOk OnOkEvent", "wait 1", "type Register txtName kid", "press Register OnCheckProfileThenRegisterEvent", "wait 1", "show");
		Assert.Contains(TextManager.GetText("MSG_REGISTRATION_COMPLETE_INFO"), app.Output);
		Assert.Contains(TextManager.GetText("MSG_LOGIN_SUCCESS"), app.LastShow());
		Assert.Equal(1, PlayerPrefs.GetInt("ProfileLoginOK"));
		// The server answers TRUE#name for a known login, so kid's account exists there as
		// registered.
		Assert.Equal("TRUE#kid", server.Ask("ig_login_returnusername.php?&" + Cred));

		app = new App { Proxy = server.Proxy };
		// The same password is reused: kid is refused as a name, and kid's email is refused for
		// ann.
		app.Run(Start, "press PopupMsgCancelOk OnOkEvent", "wait 1", "type Register txtName kid", "type Register txtEmail ann@mail.example",
			"type Register txtPassword secret", "press Register OnCheckProfileThenRegisterEvent", "wait 1", "show", "press PopupMsgOk OnOkEvent", "wait 1",
			"type Register txtName ann", "type Register txtEmail kid@mail.example", "type Register txtPassword other", "press Register OnCheckProfileThenRegisterEvent", "wait 1", "show");
		Assert.Contains(TextManager.GetText("MSG_REGISTRATION_USERNAME_UNAVAILABLE"), app.Output);
		Assert.Contains(TextManager.GetText("MSG_REGISTRATION_EMAIL_UNAVAILABLE"), app.LastShow());

		// A password with an ampersand and a plus is registered and logs in as typed.
		app = new App { Proxy = server.Proxy };
		app.Run(Start, "press PopupMsgCancelOk OnOkEvent", "wait 1", "type Register txtName ann", "type Register txtEmail ann@mail.example",
			"type Register txtPassword p&ss+1", "press Register OnCheckProfileThenRegisterEvent", "wait 1", "show");
		Assert.Contains(TextManager.GetText("MSG_LOGIN_SUCCESS"), app.LastShow());
		// A raw '&' would split the parameter and a raw '+' would decode to a space. So "p&ss+1"
		// goes over the wire as p%26ss%2B1.
		Assert.Equal("TRUE#ann", server.Ask("ig_login_returnusername.php?&password=p%26ss%2B1&username=ann%40mail.example"));
	}

	[Fact]
	public void LoginRefusesAWrongPasswordOrEmailSendsAReminderAndDeletesTheProfile()
	{
		using ServerFixture server = ServerWithKid();
		// One argument holding four commands. Run joins all arguments with '\n', so each line is
		// read as its own command.
		string login = "press GuiConstants OnOptionsEvent\nwait 1\npress Options OnProfileEvent\nwait 1";
		App app = Saved(server, "kid@mail.example", "wrong");
		app.Run(Start, login, "press Login OnCheckAndLoginUserDataEvent", "wait 1", "show", "press PopupMsgOk OnOkEvent", "wait 1",
			"press Login OnForgotPasswordEvent", "wait 1", "show", "press PopupMsgOk OnOkEvent", "wait 1",
			"type Login lblUserPassword secret", "press Login OnCheckAndLoginUserDataEvent", "wait 1");
		Assert.Contains(TextManager.GetText("MSG_LOGIN_PASSWORD_ERROR"), app.Output);
		Assert.Contains(TextManager.GetText("MSG_LOGIN_PASSWORD_REMINDER"), app.LastShow());
		// The server writes the reminder mail to outbox.txt in its data folder instead of sending
		// it.
		Assert.Contains("your password is: secret", File.ReadAllText(Path.Combine(server.Server.DataDir, "outbox.txt")));
		// The typed password is kept once it logs in.
		Assert.Equal(1, PlayerPrefs.GetInt("ProfileLoginOK"));
		Assert.Equal("secret", PlayerPrefs.GetString("ProfilePassword"));

		// An unknown email offers the Register panel.
		PlayerPrefs.SetString("ProfileEmail", "ann@mail.example");
		app.Run(Start, login, "press Login OnCheckAndLoginUserDataEvent", "wait 1", "show", "press PopupMsgOk OnOkEvent", "wait 1",
			"press Login OnRegisterProfileEvent", "wait 1", "show");
		Assert.Contains(TextManager.GetText("MSG_LOGIN_EMAIL_ERROR"), app.Output);
		Assert.Contains("panel: MenuPanelManager/Register", app.LastShow());

		// Logged in with the right password, the profile is deleted on the server too.
		PlayerPrefs.SetString("ProfileEmail", "kid@mail.example");
		PlayerPrefs.SetString("ProfilePassword", "secret");
		app.Run(Start, login, "show", "press Login OnDeleteProfileEvent", "press PopupMsgCancelOk OnOkEvent", "wait 1", "show");
		Assert.Contains(TextManager.GetText("LABEL_DELETE_INSTRUCTIONS"), app.Output);
		Assert.Contains("panel: MenuPanelManager/MainMenu", app.LastShow());
		Assert.Equal(0, PlayerPrefs.GetInt("ProfileRegistrationOK"));
		// Deleting the profile removes kid on the server as well: the same credentials no longer
		// log in.
		Assert.Equal("FALSE#1", server.Ask("ig_login.php?&" + Cred));
	}

	[Fact]
	public void ASavedProfileLogsInAtTheMainMenu()
	{
		using ServerFixture server = ServerWithKid();
		App app = Saved(server, "kid@mail.example", "secret");
		app.Run(Start, "show");
		Assert.Equal(1, PlayerPrefs.GetInt("ProfileLoginOK"));
		Assert.Contains("panel: PopupPanelManager/-", app.LastShow());
	}

	[Fact]
	public void AchievementsAreSetFromTheUsersStats()
	{
		using ServerFixture server = ServerWithKid();
		UploadPictureAndStory(server);
		App app = Saved(server, "kid@mail.example", "secret");
		app.Run(Start, "wait 5");
		// Kid's one picture and one story set these two keys. DTID_0002 must not be written at
		// all, not even as 0.
		Assert.Equal(1, PlayerPrefs.GetInt("DTID_0001"));
		Assert.Equal(1, PlayerPrefs.GetInt("DTID_0006"));
		Assert.False(PlayerPrefs.HasKey("DTID_0002"));
	}

	[Fact]
	public void FrontendRegistersLogsInAndListsOnlinePicturesAndStories()
	{
		using ServerFixture server = ServerWithKid();
		UploadPictureAndStory(server);
		server.Ask("ig_register.php?username=bob&password=pw&email=bob%40mail.example");
		server.Ask("picture_submitpicture.php?password=pw&username=bob%40mail.example&picture_guid=00000000000000C1&picture_name=Star&platform=0&contentpack="
			+ "&filesize_thumb=1&filesize_surface=1&filesize_detail=1&orig_picture_guid=04&partofstory=0", "fileupload");
		App app = new App { Proxy = server.Proxy };
		app.Run(Start, "load Frontend", "click Register", "field 0 ann", "field 1 ann@mail.example", "field 2 pw", "click Register", "wait 1",
			"click Back", "click Login", "field 0 kid@mail.example", "field 1 secret", "click Login", "wait 1", "click Back",
			"click My Online Pictures", "wait 1", "show", "click Back", "click My Online Stories", "wait 1", "show");
		// The Frontend scene writes its results as plain lines to the output.
		Assert.Contains("REGISTRATION: Registered ann.", app.Output);
		Assert.Contains("LOGIN: Logged in as kid.", app.Output);
		// The text after the first show and before the second, which is the pictures list. Bob's
		// Star must not be in it because the list is kid's own.
		string pictures = app.Output.Split("> show")[1];
		Assert.Contains("[label] name: Sun", pictures);
		Assert.DoesNotContain("Star", pictures);
		Assert.Contains("[label] name: Moon", app.LastShow());
	}
}
