/*
 * Awards achievement flags in PlayerPrefs from server-side user stats, using a stage machine that
 * Update advances once per frame. Stage 0 sets a 3.5 second delay. Stage 1 counts it down and, if
 * ProfileLoginOK is 1, starts an FSItemList stats request. Stage 2 polls that request and splits
 * its '#'-separated reply into eight counters, and stage 3 compares them to thresholds, calling
 * SetTrophyAchieved for each one that is met. Stage 4 does nothing and nothing resets the stage,
 * so the check completes at most once per component. Awake publishes the component through the
 * static instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class GCManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake to the most recently awakened GCManager, so other code can reach the component
	/// through it.
	/// </summary>
	public static GCManager instance;

	public GameObject achievementPanel;
	public SpriteText achievementText;
	
	private int GCStage;
	private float GCTimer;
	
	
	private int	GCAchievementIndex, GCLeaderboardIndex;
	private bool GCLeaderboardsRetrieved;

	/// <summary>
	/// Both the finished and the failed report callbacks set this to true, so it marks that a
	/// report ended, not that it succeeded.
	/// </summary>
	private bool GCScoreReported;
	private bool GCAchievementReported;


	/// <summary>
	/// Writes 1 when the key is missing or holds 0, and leaves any other stored value unchanged, so
	/// repeated calls do not overwrite an existing award.
	/// </summary>
	void SetTrophyAchieved(string TrophyName)
	{
		if (PlayerPrefs.HasKey(TrophyName))
		{
			if (PlayerPrefs.GetInt(TrophyName) == 0)
			{
				PlayerPrefs.SetInt(TrophyName, 1);
			}
		}
		else
		{
			PlayerPrefs.SetInt(TrophyName, 1);
		}
	}
	
	/// <summary>
	/// Maps indexes 1 to 16 to the same keys that stage 3 of CheckNewAchievements writes; any other
	/// index yields INVALID.
	/// </summary>
	private string GetGCTrophyID(int Index)
	{
		switch(Index)
		{
			case 1:		return "DTID_0001";		// My First Picture
			case 2:		return "DTID_0002";		// Student
			case 3:		return "DTID_0003";		// Artist
			case 4:		return "DTID_0004";		// Master Artist
			case 5:		return "DTID_0005";		// Old Master
			
			case 6:		return "DTID_0006";		// First Novel
			case 7:		return "DTID_0007";		// Apprentice Writer
			case 8:		return "DTID_0008";		// Reporter
			case 9:		return "DTID_0009";		// Author
			case 10:	return "DTID_0010";		// Prolific
			
			case 11:	return "DTID_0011";		// Picture Prize Winner
			case 12:	return "DTID_0012";		// Story Prize Winner
			case 13:	return "DTID_0013";		// Almost Famous
			case 14:	return "DTID_0014";		// Storyteller
			
			case 15:	return "DTID_0015";		// Art Skills
			case 16:	return "DTID_0016";		// Bestseller
		}
		return "INVALID";
	}

	/// <summary>
	/// Display names for the same indexes 1 to 16; any other index yields INVALID.
	/// </summary>
	private string GetGCTrophyName(int Index)
	{
		switch(Index)
		{
			case 1:		return "My First Picture";			// My First Picture
			case 2:		return "Student";					// Student
			case 3:		return "Artist";					// Artist
			case 4:		return "Master Artist";				// Master Artist
			case 5:		return "Old Master";				// Old Master
			
			case 6:		return "Debut Novel";				// First Novel
			case 7:		return "Apprentice Writer";			// Apprentice Writer
			case 8:		return "Reporter";					// Reporter
			case 9:		return "Author";					// Author
			case 10:	return "Prolific";					// Prolific
			
			case 11:	return "Picture Prize Winner";		// Picture Prize Winner
			case 12:	return "Story Prize Winner";		// Story Prize Winner
			case 13:	return "Almost Famous";				// Almost Famous
			case 14:	return "Storyteller";				// Storyteller
			
			case 15:	return "Art Skills";				// Art Skills
			case 16:	return "Bestseller";				// Bestseller
		}
		
		return "INVALID";
	}

	
	public bool IsGameCenterValid()
	{
		// Always reports that Game Center is unavailable.
		return false;
	}
	
	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	void OnDisable () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		CheckNewAchievements();
	}
	
	private bool IsUserLoggedIn()
	{
		// GetInt returns 0 for a missing key, so only a stored 1 counts as logged in.
		return PlayerPrefs.GetInt("ProfileLoginOK") == 1;
	}
	
	private float AchievementCheckTimer;
	private int	AchievementCheckStage;
	private FSItemList	AchievementUserStatsList;
	
	private int		Stat_NumPicturesUploaded;
	private int		Stat_NumStoriesUploaded;
	private int		Stat_WonPicturePrize;
	private int		Stat_WonStoryPrize;
	private int		Stat_PictureRatingOver35;
	private int		Stat_StoryRatingOver35;
	private int		Stat_PictureRatingOver45;
	private int		Stat_StoryRatingOver45;
	
	
	private void CheckNewAchievements()
	{
		switch(AchievementCheckStage)
		{
			case 0:	
				AchievementCheckTimer = 3.5f;
				AchievementCheckStage = 1;
				break;
			
			case 1:	
				AchievementCheckTimer -= Time.deltaTime;
				if (AchievementCheckTimer < 0f)
				{
					// Clamped at zero so that, while no user is logged in, the next frame's
					// subtraction drops it below zero again and login is rechecked every frame.
					AchievementCheckTimer = 0f;
					
					if (IsUserLoggedIn())
					{
						AchievementCheckStage = 2;
						
						AchievementUserStatsList = new FSItemList();
						AchievementUserStatsList.StartCheckingUserStats();
					}
				}
				break;
				
			case 2:
				AchievementUserStatsList.UpdateLoad();
			    
			    if (AchievementUserStatsList.IsLoadComplete())
	            {	
					// On error the machine goes straight to the idle stage 4 and awards nothing.
					if (AchievementUserStatsList.IsLoadCompleteWithError())
			     	{
						AchievementCheckStage = 4;
					} 
					else
					{
						// Stage 3 runs next even if the reply is malformed; the counters then keep
						// their previous values, which are zero on a first run.
						AchievementCheckStage = 3;
						
						// Get the list strings and break them up
						string[] strings = AchievementUserStatsList.GetReturnString1().Split('#');
						
						// A reply such as 12#3#0#1#2#0#1#0 splits into eight fields in the order
						// assigned below, and any other field count skips parsing. int.Parse
						// throws on a non-numeric field, leaving stage 3 set with only the earlier
						// fields updated.
						if (strings.Length == 8)					// make sure we got the String array we expect
						{
							Debug.Log("Separating stats");
							Stat_NumPicturesUploaded = int.Parse(strings[0]);
							Stat_NumStoriesUploaded = int.Parse(strings[1]);
							Stat_WonPicturePrize = int.Parse(strings[2]);
							Stat_WonStoryPrize = int.Parse(strings[3]);
							Stat_PictureRatingOver35 = int.Parse(strings[4]);
							Stat_StoryRatingOver35 = int.Parse(strings[5]);
							Stat_PictureRatingOver45 = int.Parse(strings[6]);
							Stat_StoryRatingOver45 = int.Parse(strings[7]);
						}
					}	
				}
				break;
				
			case 3:	
				// Thresholds are cumulative: with 12 pictures, DTID_0001 to DTID_0003 are set,
				// while DTID_0004 and DTID_0005 are not.
				if (Stat_NumPicturesUploaded >= 1)
				{
					SetTrophyAchieved("DTID_0001");
				}
				
				if (Stat_NumPicturesUploaded >= 5)
				{
					SetTrophyAchieved("DTID_0002");
				}

				if (Stat_NumPicturesUploaded >= 10)
				{
					SetTrophyAchieved("DTID_0003");
				}

				if (Stat_NumPicturesUploaded >= 25)
				{
					SetTrophyAchieved("DTID_0004");
				}

				if (Stat_NumPicturesUploaded >= 50)
				{
					SetTrophyAchieved("DTID_0005");
				}
				
				// Story - Uploading
				if (Stat_NumStoriesUploaded >= 1)
				{
					// With 5 stories uploaded, DTID_0006 to DTID_0008 are set.
					SetTrophyAchieved("DTID_0006");
				}

				if (Stat_NumStoriesUploaded >= 3)
				{
					SetTrophyAchieved("DTID_0007");
				}

				if (Stat_NumStoriesUploaded >= 5)
				{
					SetTrophyAchieved("DTID_0008");
				}

				if (Stat_NumStoriesUploaded >= 10)
				{
					SetTrophyAchieved("DTID_0009");
				}

				if (Stat_NumStoriesUploaded >= 20)
				{
					SetTrophyAchieved("DTID_0010");
				}
				
				// Online Contests
				if (Stat_WonPicturePrize >= 1)
				{
					SetTrophyAchieved("DTID_0011");
				}
				
				if (Stat_WonStoryPrize >= 1)
				{
					SetTrophyAchieved("DTID_0012");
				}

				// Public Participation - Traffic Count
				if (Stat_PictureRatingOver35 >= 1)
				{
					SetTrophyAchieved("DTID_0013");
				}
				
				if (Stat_StoryRatingOver35 >= 1)
				{
					SetTrophyAchieved("DTID_0014");
				}

				if (Stat_PictureRatingOver45 >= 1)
				{
					SetTrophyAchieved("DTID_0015");
				}
				
				if (Stat_StoryRatingOver45 >= 1)
				{
					SetTrophyAchieved("DTID_0016");
				}
				
				// Stage 4 is idle, so these awards are written once.
				AchievementCheckStage = 4;
				break;
				
			case 4:	
				break;
		}
	}
	
	void UpdateAchievementsDisplay()
	{
	}
	
	void UpdateAchievements()
	{
	}


	/// <summary>
	/// Each callback logs its result, and both outcomes set the same flag to true.
	/// </summary>
	void reportScoreFinished(string category)
	{
		Debug.Log( "reportScoreFinished for category: " + category );
		GCScoreReported = true;
	}

	void reportScoreFailed(string error)
	{
		Debug.Log( "reportScoreFailed: " + error );
		GCScoreReported = true;
	}

	void reportAchievementFinished(string identifier)
	{
		Debug.Log( "reportAchievementFinished: " + identifier );
		GCAchievementReported = true;
	}

	void reportAchievementFailed(string error)
	{
		Debug.Log( "reportAchievementFailed: " + error );
		GCAchievementReported = true;
	}


	void retrieveScoresForPlayerIdFailed( string error )
	{
		Debug.Log( "retrieveScoresForPlayerIdFailed: " + error);
		GCLeaderboardsRetrieved = true;
	}
	
	/// <summary>
	/// Logs each returned score, then marks leaderboard retrieval as finished.
	/// </summary>
	void scoresForPlayerIdLoaded( List<GameCenterScore> scores )
	{
		Debug.Log( "scoresForPlayerIdLoaded" );
		foreach( GameCenterScore score in scores )
		{
			Debug.Log( score );
		}
		GCLeaderboardsRetrieved = true;
	}	
}
