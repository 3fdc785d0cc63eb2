// Stand-in replacement of the app's community server: accounts, uploads, lists, ratings, comments and files, kept in a data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

/// <summary>
/// The community's data and the work of every request (shared/PROTOCOL.md). The data lives in
/// DATA/data.json (System.Text.Json) and the uploaded files in DATA/userfiles/; every change is
/// written at once, so it all survives a restart. One lock guards everything.
/// </summary>
internal class CommunityStore
{
	#region rules
	private const string PICTURE = "picture";
	private const string STORY = "story";
	private const int PAGE_SIZE = 20;						// items a list reply holds
	private const int UPLOADS_PER_DAY = 20;					// pictures (not story pages) and stories a user may submit a day
	private const int COMMENTS_PER_USER_AND_ITEM = 5;		// then FALSE#2
	private static readonly string[] s_BadWords = { "damn", "crap", "stupid", "idiot", "dumb" };	// then FALSE#0
	private static readonly Regex s_Guid = new Regex("^[0-9A-F]{16}$");
	private static readonly Regex s_Email = new Regex("^[^@\\s]+@[^@\\s]+\\.[^@\\s]+$");
	#endregion

	#region data model
	internal class Account
	{
		public string Name { get; set; }
		public string Email { get; set; }
		public string Password { get; set; }		// as the register request carried it
		public DateTime Registered { get; set; }
		public DateTime? LastUpload { get; set; }
	}

	internal class Rating
	{
		public string Email { get; set; }
		public int Quality { get; set; }
		public int Difficulty { get; set; }
	}

	internal class Comment
	{
		public string Email { get; set; }
		public string Name { get; set; }
		public long Date { get; set; }				// seconds since 1970
		public string Text { get; set; }
	}

	internal class Report
	{
		public string Email { get; set; }
		public string Guid { get; set; }
		public DateTime Date { get; set; }
	}

	internal class Item
	{
		public string Type { get; set; }			// PICTURE or STORY
		public string Guid { get; set; }
		public string OrigGuid { get; set; }		// the uploader's local guid
		public string Name { get; set; }
		public string AuthorEmail { get; set; }
		public string AuthorName { get; set; }
		public DateTime Uploaded { get; set; }		// UTC
		public string ContentPack { get; set; }
		public int Platform { get; set; }
		public bool PartOfStory { get; set; }		// a story page: never listed as a picture
		public bool IsChainStory { get; set; }
		public List<string> Pages { get; set; } = new List<string>();
		public List<Rating> Ratings { get; set; } = new List<Rating>();
		public List<Comment> Comments { get; set; } = new List<Comment>();
		public int Downloads { get; set; }
	}

	internal class StoreData
	{
		public List<Account> Accounts { get; set; } = new List<Account>();
		public List<Item> Items { get; set; } = new List<Item>();
		public List<Report> Reports { get; set; } = new List<Report>();
		public int UnlockNotices { get; set; }
	}
	#endregion

	#region member data
	private static readonly JsonSerializerOptions s_JsonOptions = new JsonSerializerOptions { WriteIndented = true };
	private readonly object m_Lock = new object();
	private readonly string m_DataFile;
	private readonly string m_FilesDir;
	private readonly string m_OutboxFile;
	private readonly StoreData m_Data;
	#endregion

	#region construction and saving
	public CommunityStore(string dataDir)
	{
		Directory.CreateDirectory(dataDir);
		m_DataFile = Path.Combine(dataDir, "data.json");
		m_FilesDir = Path.Combine(dataDir, "userfiles");
		m_OutboxFile = Path.Combine(dataDir, "outbox.txt");
		Directory.CreateDirectory(m_FilesDir);
		m_Data = File.Exists(m_DataFile) ? JsonSerializer.Deserialize<StoreData>(File.ReadAllText(m_DataFile), s_JsonOptions) : new StoreData();
		if (m_Data == null)
		{
			m_Data = new StoreData();
		}
	}

	private void Save()
	{
		string temp = m_DataFile + ".tmp";
		File.WriteAllText(temp, JsonSerializer.Serialize(m_Data, s_JsonOptions));
		File.Move(temp, m_DataFile, true);
	}
	#endregion

	#region dispatch
	/// <summary>The reply text for a request script name, or null when there is no such request.</summary>
	public string Answer(string script, RequestArgs q)
	{
		lock (m_Lock)
		{
			switch (script)
			{
				case "ig_login.php": return Login(q, false);
				case "ig_login_returnusername.php": return Login(q, true);
				case "ig_register.php": return Register(q);
				case "ig_sendpassword.php": return SendPassword(q);
				case "ig_deleteuser.php": return DeleteUser(q);
				case "ig_getstats.php": return Stats(q);

				case "picture_getpictureinfo.php": return SearchList(q, PICTURE);
				case "story_getstoryinfo.php": return SearchList(q, STORY);
				case "picture_getuserpictureinfo.php": return OwnList(q, PICTURE);
				case "story_getuserstoryinfo.php": return OwnList(q, STORY);

				case "picture_hasratedpicture.php": return HasRated(q, PICTURE, "picture_guid");
				case "story_hasratedstory.php": return HasRated(q, STORY, "story_guid");
				case "picture_ratepicture.php": return Rate(q, PICTURE, "picture_guid");
				case "story_ratestory.php": return Rate(q, STORY, "story_guid");
				case "picture_report.php": return ReportItem(q, PICTURE, "picture_guid");
				case "story_report.php": return ReportItem(q, STORY, "story_guid");
				case "picture_commentonpicture.php": return CommentOn(q, PICTURE, "picture_guid");
				case "story_commentonstory.php": return CommentOn(q, STORY, "story_guid");
				// No account here is an admin: an admin delete has the rights of the user's own delete.
				case "adminpicture_deletepicture.php":
				case "picture_deletepicture.php": return UserDelete(q, PICTURE, "picture_guid");
				case "adminstory_deletestory.php":
				case "story_deletestory.php": return UserDelete(q, STORY, "story_guid");

				case "picture_submitpicture.php": return SubmitPicture(q);
				case "upload_checkspam.php": return CheckSpam(q);
				case "story_hassubmittedstory.php": return HasSubmittedStory(q);
				case "story_submitstory.php": return SubmitStory(q);
				case "story_appendstory.php": return AppendStory(q);

				case "unlock.php": return UnlockNotice();
				default: return null;
			}
		}
	}
	#endregion

	#region accounts
	private Account FindAccount(string email)
	{
		return m_Data.Accounts.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// The register request and FSItemList send the password unescaped, the login pages escape it
	/// (and a URL may have its escapes undone on the way): a password matches if the sent text, as
	/// is or %XX-decoded once or twice, meets the stored one read the same ways.
	/// </summary>
	private static bool PasswordMatches(Account account, string rawPassword)
	{
		List<string> stored = Decodings(account.Password);
		return Decodings(rawPassword).Any(s => stored.Contains(s, StringComparer.Ordinal));
	}

	private static List<string> Decodings(string text)
	{
		string once = RequestArgs.PercentDecode(text);
		return new List<string> { text, once, RequestArgs.PercentDecode(once) };
	}

	/// <summary>The account the cred fields (password raw, username = escaped email) name, or null.</summary>
	private Account Authenticate(RequestArgs q)
	{
		Account account = FindAccount(q.Form("username"));
		if (account == null || !PasswordMatches(account, q.Raw("password")))
		{
			return null;
		}
		return account;
	}

	private string Login(RequestArgs q, bool returnName)
	{
		Account account = FindAccount(q.Form("username"));
		if (account == null)
		{
			return "FALSE#1";
		}
		if (!PasswordMatches(account, q.Raw("password")))
		{
			return "FALSE#2";
		}
		return returnName ? "TRUE#" + account.Name : "TRUE#";
	}

	private string Register(RequestArgs q)
	{
		string name = q.Percent("username").Trim();
		string email = q.Form("email").Trim();
		string password = q.Raw("password");
		if (name.Length == 0 || m_Data.Accounts.Any(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)))
		{
			return "FALSE#1";
		}
		if (!s_Email.IsMatch(email))
		{
			return "FALSE#2";
		}
		if (FindAccount(email) != null)
		{
			return "FALSE#3";
		}
		if (password.Length == 0)
		{
			return "FALSE#4";
		}
		m_Data.Accounts.Add(new Account { Name = name, Email = email, Password = password, Registered = DateTime.UtcNow });
		Save();
		return "TRUE#0";
	}

	/// <summary>There is no mail here: the reminder is written to DATA/outbox.txt.</summary>
	private string SendPassword(RequestArgs q)
	{
		Account account = FindAccount(q.Form("username"));
		if (account == null)
		{
			return "FALSE#1";
		}
		File.AppendAllText(m_OutboxFile, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) + " To: " + account.Email
			+ " - Hello " + account.Name + ", your password is: " + RequestArgs.PercentDecode(account.Password) + "\n");
		return "TRUE#";
	}

	/// <summary>Removes the account, its pictures and stories (pages still in others' stories stay).</summary>
	private string DeleteUser(RequestArgs q)
	{
		Account account = Authenticate(q);
		if (account == null)
		{
			return "FALSE#";
		}
		foreach (Item item in m_Data.Items.Where(i => i.AuthorEmail == account.Email && !i.PartOfStory).ToList())
		{
			DeleteItem(item);
		}
		foreach (Item page in m_Data.Items.Where(i => i.AuthorEmail == account.Email && i.PartOfStory && !IsPageInUse(i.Guid)).ToList())
		{
			DeleteItem(page);
		}
		m_Data.Accounts.Remove(account);
		Save();
		return "TRUE#";
	}

	/// <summary>
	/// TRUE#a#b#c#d#e#f#g#h: pictures uploaded, stories uploaded, picture prizes, story prizes,
	/// pictures rated over 3.5, stories over 3.5, pictures over 4.5, stories over 4.5.
	/// </summary>
	private string Stats(RequestArgs q)
	{
		Account account = Authenticate(q);
		if (account == null)
		{
			return "FALSE#";
		}
		List<Item> pictures = Listed(PICTURE).Where(i => i.AuthorEmail == account.Email).ToList();
		List<Item> stories = Listed(STORY).Where(i => i.AuthorEmail == account.Email).ToList();
		int picturePrizes = PrizeWinners(Listed(PICTURE)).Count(i => i.AuthorEmail == account.Email);
		int storyPrizes = PrizeWinners(Listed(STORY)).Count(i => i.AuthorEmail == account.Email);
		int[] stats =
		{
			pictures.Count,
			stories.Count,
			picturePrizes,
			storyPrizes,
			pictures.Count(i => i.Ratings.Count > 0 && Average(i) > 3.5),
			stories.Count(i => i.Ratings.Count > 0 && Average(i) > 3.5),
			pictures.Count(i => i.Ratings.Count > 0 && Average(i) > 4.5),
			stories.Count(i => i.Ratings.Count > 0 && Average(i) > 4.5),
		};
		return "TRUE#" + string.Join("#", stats);
	}
	#endregion

	#region lists
	/// <summary>Pictures (not story pages) or stories, as the lists show them.</summary>
	private IEnumerable<Item> Listed(string type)
	{
		return m_Data.Items.Where(i => i.Type == type && !i.PartOfStory);
	}

	private static IEnumerable<Item> ChainFilter(IEnumerable<Item> items, string type, RequestArgs q)
	{
		if (type != STORY || !q.Has("getchainstories"))
		{
			return items;
		}
		bool chain = q.Raw("getchainstories") == "1";
		return items.Where(i => i.IsChainStory == chain);
	}

	private static double Average(Item item)
	{
		return item.Ratings.Count == 0 ? 0.0 : item.Ratings.Average(r => r.Quality);
	}

	private static double AverageDifficulty(Item item)
	{
		return item.Ratings.Count == 0 ? 0.0 : item.Ratings.Average(r => r.Difficulty);
	}

	/// <summary>Best rated first; then the most rated; then the newest.</summary>
	private static IEnumerable<Item> ByQuality(IEnumerable<Item> items)
	{
		return items.OrderByDescending(Average).ThenByDescending(i => i.Ratings.Count).ThenByDescending(i => i.Uploaded);
	}

	private static IEnumerable<Item> ByDate(IEnumerable<Item> items)
	{
		return items.OrderByDescending(i => i.Uploaded);
	}

	private static bool InMonth(Item item, int year, int month)
	{
		DateTime local = item.Uploaded.ToLocalTime();
		return local.Year == year && local.Month == month;
	}

	/// <summary>
	/// The prize of a finished month goes to the best rated item of it (at least one rating), one
	/// for each kind (pictures, stories, chained stories). Newest month first.
	/// </summary>
	private static List<Item> PrizeWinners(IEnumerable<Item> items)
	{
		DateTime now = DateTime.Now;
		DateTime thisMonth = new DateTime(now.Year, now.Month, 1);
		return items.Where(i => i.Ratings.Count > 0 && i.Uploaded.ToLocalTime() < thisMonth)
			.GroupBy(i => new { i.Type, i.IsChainStory, i.Uploaded.ToLocalTime().Year, i.Uploaded.ToLocalTime().Month })
			.Select(g => ByQuality(g).First())
			.OrderByDescending(i => i.Uploaded)
			.ToList();
	}

	/// <summary>Does the name (or "!EMAIL!" + email) in a username search name this author?</summary>
	private bool AuthorMatches(string search, string authorEmail, string authorName)
	{
		if (search.StartsWith("!EMAIL!", StringComparison.Ordinal))
		{
			return string.Equals(search.Substring(7), authorEmail, StringComparison.OrdinalIgnoreCase);
		}
		return search.Length > 0 && string.Equals(search, authorName, StringComparison.OrdinalIgnoreCase);
	}

	private bool PageAuthorMatches(string search, string pageGuid)
	{
		Item page = FindItem(PICTURE, pageGuid);
		return page != null && AuthorMatches(search, page.AuthorEmail, page.AuthorName);
	}

	/// <summary>L1/L2: a community search (sorttype = eFSSearchType), 20 items from loffset.</summary>
	private string SearchList(RequestArgs q, string type)
	{
		int sort = q.Int("sorttype", -1);
		int offset = Math.Max(0, q.Int("loffset", 0));
		string search = q.Form("arg_username");
		int argMonth = q.Int("arg_month", 0);
		int argYear = q.Int("arg_year", 0);
		string pack = q.Percent("arg_contentpack");
		DateTime now = DateTime.Now;
		IEnumerable<Item> items = ChainFilter(Listed(type), type, q);

		IEnumerable<Item> found;
		switch (sort)
		{
			case 0:		// Quality
				found = ByQuality(items);
				break;
			case 1:		// Username
				found = ByDate(items.Where(i => AuthorMatches(search, i.AuthorEmail, i.AuthorName)));
				break;
			case 2:		// ThisMonth
				found = ByQuality(items.Where(i => InMonth(i, now.Year, now.Month)));
				break;
			case 3:		// LastMonth
				DateTime last = now.AddMonths(-1);
				found = ByQuality(items.Where(i => InMonth(i, last.Year, last.Month)));
				break;
			case 4:		// SpecificMonth: arg_month 0-based, arg_year
				found = ByQuality(items.Where(i => InMonth(i, argYear, argMonth + 1)));
				break;
			case 5:		// Prizewinners
				found = PrizeWinners(items);
				break;
			case 6:		// ContentPack
				found = ByDate(items.Where(i => string.Equals(ContentPackOf(i), pack, StringComparison.OrdinalIgnoreCase)));
				break;
			case 7:		// Random
				Random random = new Random();
				found = items.OrderBy(i => random.Next()).ToList();
				break;
			case 8:		// SpecificQuality: average rating (of rated items) from arg_month to arg_year
				found = ByQuality(items.Where(i => i.Ratings.Count > 0 && Average(i) >= argMonth && Average(i) <= argYear));
				break;
			case 9:		// MostRecent
				found = ByDate(items);
				break;
			case 10:	// UsernameChainPage_First
			case 11:	// UsernameChainPage_Last
			case 12:	// UsernameChainPage_Any
				if (type == PICTURE)
				{
					found = ByDate(items.Where(i => AuthorMatches(search, i.AuthorEmail, i.AuthorName)));
				}
				else if (sort == 10)
				{
					found = ByDate(items.Where(i => i.Pages.Count > 0 && PageAuthorMatches(search, i.Pages[0])));
				}
				else if (sort == 11)
				{
					found = ByDate(items.Where(i => i.Pages.Count > 0 && PageAuthorMatches(search, i.Pages[i.Pages.Count - 1])));
				}
				else
				{
					found = ByDate(items.Where(i => AuthorMatches(search, i.AuthorEmail, i.AuthorName) || i.Pages.Any(p => PageAuthorMatches(search, p))));
				}
				break;
			default:
				return "FALSE";
		}
		List<Item> all = found.ToList();
		return ListXml(all.Skip(offset).Take(PAGE_SIZE), all.Count);
	}

	/// <summary>L3/L4: all of the user's own pictures or stories, newest first.</summary>
	private string OwnList(RequestArgs q, string type)
	{
		Account account = Authenticate(q);
		if (account == null)
		{
			return "FALSE";
		}
		List<Item> all = ByDate(ChainFilter(Listed(type), type, q).Where(i => i.AuthorEmail == account.Email)).ToList();
		return ListXml(all, all.Count);
	}

	private static string ContentPackOf(Item item)
	{
		return string.IsNullOrEmpty(item.ContentPack) ? "default" : item.ContentPack;
	}

	/// <summary>Text for an XML leaf: the client decodes no entities, so markup characters go.</summary>
	private static string Clean(string text)
	{
		StringBuilder clean = new StringBuilder();
		foreach (char c in text ?? string.Empty)
		{
			if (c != '<' && c != '>' && c != '&' && !char.IsControl(c))
			{
				clean.Append(c);
			}
		}
		return clean.ToString();
	}

	private static string Number(double value)
	{
		return value.ToString("0.##", CultureInfo.InvariantCulture);
	}

	private string ListXml(IEnumerable<Item> items, int total)
	{
		StringBuilder xml = new StringBuilder();
		xml.Append("<fsitemlist>\n");
		xml.Append("\t<fsinfo><searchcount>").Append(total).Append("</searchcount></fsinfo>\n");
		foreach (Item item in items)
		{
			DateTime local = item.Uploaded.ToLocalTime();
			xml.Append("\t<fsitem type=\"").Append(item.Type).Append("\">\n");
			Leaf(xml, "guid", item.Guid);
			Leaf(xml, "orig_guid", Clean(item.OrigGuid));
			Leaf(xml, "name", Clean(item.Name));
			Leaf(xml, "author_email", Clean(item.AuthorName));
			Leaf(xml, "date_uploaded", local.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
			Leaf(xml, "contentpack", Clean(ContentPackOf(item)));
			Leaf(xml, "is_public", "1");
			Leaf(xml, "is_vetted", "1");
			Leaf(xml, "num_downloads", item.Downloads.ToString(CultureInfo.InvariantCulture));
			Leaf(xml, "is_developer", "0");
			Leaf(xml, "author_platform", item.Platform.ToString(CultureInfo.InvariantCulture));
			Leaf(xml, "currating_quality", Number(Average(item)));
			Leaf(xml, "currating_difficulty", Number(AverageDifficulty(item)));
			Leaf(xml, "num_ratings", item.Ratings.Count.ToString(CultureInfo.InvariantCulture));
			Leaf(xml, "is_chainstory", item.IsChainStory ? "1" : "0");
			if (item.Type == STORY)
			{
				Leaf(xml, "picture_guidlist", string.Join(";", item.Pages));
				Leaf(xml, "picture_authorlist", string.Join(";", item.Pages.Select(p => Clean(FindItem(PICTURE, p)?.AuthorName ?? "anonymous").Replace(";", ""))));
			}
			foreach (Comment comment in item.Comments)
			{
				xml.Append("\t\t<comment><name>").Append(Clean(comment.Name)).Append("</name><date>").Append(comment.Date)
					.Append("</date><info>").Append(Uri.EscapeDataString(comment.Text)).Append("</info></comment>\n");
			}
			xml.Append("\t</fsitem>\n");
		}
		xml.Append("</fsitemlist>");
		return xml.ToString();
	}

	private static void Leaf(StringBuilder xml, string name, string value)
	{
		xml.Append("\t\t<").Append(name).Append('>').Append(value).Append("</").Append(name).Append(">\n");
	}
	#endregion

	#region items, ratings, reports, comments, deletes
	private Item FindItem(string type, string guid)
	{
		return m_Data.Items.FirstOrDefault(i => i.Type == type && i.Guid == guid);
	}

	private bool IsPageInUse(string pageGuid)
	{
		return m_Data.Items.Any(i => i.Type == STORY && i.Pages.Contains(pageGuid));
	}

	/// <summary>Removes an item with its files and reports; a story takes its pages no other story holds.</summary>
	private void DeleteItem(Item item)
	{
		m_Data.Items.Remove(item);
		m_Data.Reports.RemoveAll(r => r.Guid == item.Guid);
		foreach (string suffix in new[] { ".jpg", "_XL.jpg", ".xml" })
		{
			File.Delete(Path.Combine(m_FilesDir, item.Guid + suffix));
		}
		if (item.Type == STORY)
		{
			foreach (string pageGuid in item.Pages)
			{
				Item page = FindItem(PICTURE, pageGuid);
				if (page != null && page.PartOfStory && !IsPageInUse(pageGuid))
				{
					DeleteItem(page);
				}
			}
		}
	}

	private string HasRated(RequestArgs q, string type, string guidField)
	{
		Account account = Authenticate(q);
		Item item = FindItem(type, q.Raw(guidField));
		if (account == null || item == null)
		{
			return "FALSE#";
		}
		return item.Ratings.Any(r => r.Email == account.Email) ? "TRUE#" : "FALSE#";
	}

	private string Rate(RequestArgs q, string type, string guidField)
	{
		Account account = Authenticate(q);
		Item item = FindItem(type, q.Raw(guidField));
		if (account == null || item == null)
		{
			return "FALSE#";
		}
		if (item.Ratings.Any(r => r.Email == account.Email))
		{
			return "FALSE#1";
		}
		item.Ratings.Add(new Rating
		{
			Email = account.Email,
			Quality = Math.Clamp(q.Int("quality", 0), 0, 5),
			Difficulty = Math.Clamp(q.Int("difficulty", 0), 0, 5),
		});
		Save();
		return "TRUE#";
	}

	private string ReportItem(RequestArgs q, string type, string guidField)
	{
		Account account = Authenticate(q);
		Item item = FindItem(type, q.Raw(guidField));
		if (account == null || item == null)
		{
			return "FALSE#";
		}
		m_Data.Reports.Add(new Report { Email = account.Email, Guid = item.Guid, Date = DateTime.UtcNow });
		Save();
		return "TRUE#";
	}

	private static bool HasBadWord(string text)
	{
		string[] words = Regex.Split(text.ToLowerInvariant(), "[^a-z0-9]+");
		return words.Any(w => s_BadWords.Contains(w));
	}

	private string CommentOn(RequestArgs q, string type, string guidField)
	{
		Account account = Authenticate(q);
		Item item = FindItem(type, q.Raw(guidField));
		string text = q.Form("comment");
		if (account == null || item == null || text.Trim().Length == 0)
		{
			return "FALSE#1";
		}
		if (HasBadWord(text))
		{
			return "FALSE#0";
		}
		if (item.Comments.Count(c => c.Email == account.Email) >= COMMENTS_PER_USER_AND_ITEM)
		{
			return "FALSE#2";
		}
		item.Comments.Add(new Comment { Email = account.Email, Name = account.Name, Date = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Text = text });
		Save();
		return "TRUE#";
	}

	private string UserDelete(RequestArgs q, string type, string guidField)
	{
		Account account = Authenticate(q);
		Item item = FindItem(type, q.Raw(guidField));
		if (account == null || item == null || item.AuthorEmail != account.Email)
		{
			return "FALSE#";
		}
		DeleteItem(item);
		Save();
		return "TRUE#";
	}
	#endregion

	#region uploads
	private bool IsNewGuid(string guid)
	{
		return s_Guid.IsMatch(guid) && !m_Data.Items.Any(i => i.Guid == guid);
	}

	/// <summary>Pictures (story pages not counted) and stories the user submitted today.</summary>
	private bool ReachedLimit(Account account)
	{
		DateTime today = DateTime.Now.Date;
		return Listed(PICTURE).Concat(Listed(STORY)).Count(i => i.AuthorEmail == account.Email && i.Uploaded.ToLocalTime().Date == today) >= UPLOADS_PER_DAY;
	}

	private bool AlreadyUploaded(Account account, string type, string origGuid)
	{
		return Listed(type).Any(i => i.AuthorEmail == account.Email && i.OrigGuid == origGuid);
	}

	private Item NewItem(Account account, RequestArgs q, string type, string guid, string nameField, string origField)
	{
		return new Item
		{
			Type = type,
			Guid = guid,
			OrigGuid = q.Raw(origField),
			Name = q.Form(nameField),
			AuthorEmail = account.Email,
			AuthorName = account.Name,
			Uploaded = DateTime.UtcNow,
			ContentPack = q.Form("contentpack"),
			Platform = q.Int("platform", 0),
		};
	}

	/// <summary>U1: field "fileupload" holds thumb, surface and detail joined; their sizes are in the query.</summary>
	private string SubmitPicture(RequestArgs q)
	{
		Account account = Authenticate(q);
		string guid = q.Raw("picture_guid");
		if (account == null || !IsNewGuid(guid))
		{
			return "FALSE#";
		}
		bool partOfStory = q.Raw("partofstory") == "1";
		if (!partOfStory && AlreadyUploaded(account, PICTURE, q.Raw("orig_picture_guid")))
		{
			return "FALSE#-1#";
		}
		if (!partOfStory && ReachedLimit(account))
		{
			return "FALSE#-2#";
		}
		byte[] data = q.Field("fileupload");
		int thumbSize = q.Int("filesize_thumb", -1);
		int surfaceSize = q.Int("filesize_surface", -1);
		int detailSize = q.Int("filesize_detail", -1);
		if (data == null || thumbSize < 0 || surfaceSize < 0 || detailSize < 0 || (long)thumbSize + surfaceSize + detailSize != data.Length)
		{
			return "FALSE#";
		}
		WriteUserFile(guid + ".jpg", data, 0, thumbSize);
		WriteUserFile(guid + "_XL.jpg", data, thumbSize, surfaceSize);
		WriteUserFile(guid + ".xml", data, thumbSize + surfaceSize, detailSize);

		Item item = NewItem(account, q, PICTURE, guid, "picture_name", "orig_picture_guid");
		item.PartOfStory = partOfStory;
		m_Data.Items.Add(item);
		account.LastUpload = item.Uploaded;
		Save();
		return "TRUE#";
	}

	private void WriteUserFile(string name, byte[] data, int offset, int count)
	{
		using (FileStream file = File.Create(Path.Combine(m_FilesDir, name)))
		{
			file.Write(data, offset, count);
		}
	}

	/// <summary>U2: seconds since the user's last upload (never: since 1970, as a zero time gives).</summary>
	private string CheckSpam(RequestArgs q)
	{
		Account account = Authenticate(q);
		if (account == null)
		{
			return "FALSE#-1";
		}
		DateTime last = account.LastUpload ?? DateTime.UnixEpoch;
		double seconds = Math.Max(0.0, (DateTime.UtcNow - last).TotalSeconds);
		return "TRUE#" + (long)Math.Min(seconds, int.MaxValue);
	}

	/// <summary>S1: may this story (by its local guid) be uploaded?</summary>
	private string HasSubmittedStory(RequestArgs q)
	{
		Account account = Authenticate(q);
		if (account == null)
		{
			return "FALSE#";
		}
		if (AlreadyUploaded(account, STORY, q.Raw("story_guid")))
		{
			return "FALSE#-1#";
		}
		if (ReachedLimit(account))
		{
			return "FALSE#-2#";
		}
		return "TRUE#";
	}

	/// <summary>S3: the story over pages the user uploaded before it; field "thumbupload" is its thumbnail.</summary>
	private string SubmitStory(RequestArgs q)
	{
		Account account = Authenticate(q);
		string guid = q.Raw("story_guid");
		if (account == null || !IsNewGuid(guid))
		{
			return "FALSE#";
		}
		if (AlreadyUploaded(account, STORY, q.Raw("orig_story_guid")))
		{
			return "FALSE#-1#";
		}
		if (ReachedLimit(account))
		{
			return "FALSE#-2#";
		}
		List<string> pages = q.Raw("picture_guidlist").Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
		if (pages.Count == 0 || pages.Any(p => { Item page = FindItem(PICTURE, p); return page == null || !page.PartOfStory || page.AuthorEmail != account.Email; }))
		{
			return "FALSE#";
		}
		byte[] thumb = q.Field("thumbupload");
		if (thumb == null)
		{
			return "FALSE#";
		}
		WriteUserFile(guid + ".jpg", thumb, 0, thumb.Length);

		Item story = NewItem(account, q, STORY, guid, "story_name", "orig_story_guid");
		story.IsChainStory = q.Raw("ischainstory") == "1";
		story.Pages = pages;
		m_Data.Items.Add(story);
		account.LastUpload = story.Uploaded;
		Save();
		return "TRUE#";
	}

	/// <summary>C1: a page the user just uploaded goes on the end of a chained story.</summary>
	private string AppendStory(RequestArgs q)
	{
		Account account = Authenticate(q);
		Item story = FindItem(STORY, q.Raw("story_guid"));
		Item page = FindItem(PICTURE, q.Raw("picture_guid"));
		if (account == null || story == null || page == null || !story.IsChainStory || !page.PartOfStory
			|| page.AuthorEmail != account.Email || story.Pages.Contains(page.Guid))
		{
			return "FALSE#";
		}
		story.Pages.Add(page.Guid);
		Save();
		return "TRUE#";
	}
	#endregion

	#region files and notices
	/// <summary>
	/// userfiles/GUID.jpg, GUID_XL.jpg, GUID.xml as stored; GUID.bin is a story's archive, made from
	/// its pages: page count, then three sizes a page, then the pages' files (little-endian ints).
	/// Null when there is no such file.
	/// </summary>
	public byte[] GetUserFile(string name, out string contentType)
	{
		contentType = "application/octet-stream";
		Match match = Regex.Match(name, "^([0-9A-F]{16})(\\.jpg|_XL\\.jpg|\\.xml|\\.bin)$");
		if (!match.Success)
		{
			return null;
		}
		string guid = match.Groups[1].Value;
		string suffix = match.Groups[2].Value;
		lock (m_Lock)
		{
			if (suffix == ".bin")
			{
				Item story = FindItem(STORY, guid);
				if (story == null)
				{
					return null;
				}
				story.Downloads++;
				Save();
				return StoryArchive(story);
			}

			string path = Path.Combine(m_FilesDir, name);
			if (!File.Exists(path))
			{
				return null;
			}
			contentType = suffix == ".xml" ? "text/xml" : "image/jpeg";
			if (suffix == "_XL.jpg")
			{
				Item picture = FindItem(PICTURE, guid);
				if (picture != null)
				{
					picture.Downloads++;
					Save();
				}
			}
			return File.ReadAllBytes(path);
		}
	}

	private byte[] StoryArchive(Item story)
	{
		List<byte[]> files = new List<byte[]>();
		foreach (string pageGuid in story.Pages)
		{
			foreach (string suffix in new[] { ".jpg", "_XL.jpg", ".xml" })
			{
				string path = Path.Combine(m_FilesDir, pageGuid + suffix);
				files.Add(File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
			}
		}
		MemoryStream archive = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(archive);
		writer.Write(story.Pages.Count);
		foreach (byte[] file in files)
		{
			writer.Write(file.Length);
		}
		foreach (byte[] file in files)
		{
			writer.Write(file);
		}
		writer.Flush();
		return archive.ToArray();
	}

	/// <summary>An unlock notice (its reply is not read): counted.</summary>
	private string UnlockNotice()
	{
		m_Data.UnlockNotices++;
		Save();
		return "TRUE#";
	}
	#endregion
}
