/*
 * Seeds first-launch PlayerPrefs defaults, resets per-session profile and navigation keys on every
 * start, then loads the MainMenu scene. The first-launch block is keyed on whether
 * FirstTimeUsingApp exists, and it writes that key itself, so later starts skip the block.
 */
using UnityEngine;

public class StartApp : MonoBehaviour {

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start () {
        // Set other PlayerPref defaults here on first time use.
        if (!PlayerPrefs.HasKey("FirstTimeUsingApp")) {
            // These run only on the first launch, before FirstTimeUsingApp is set.
            PlayerPrefs.SetInt("HelpStateNeverActivated", 0);
            PlayerPrefs.SetInt("DoodleTalesEULAAccepted", 0);
            PlayerPrefs.SetInt("SaveImageCountForITunesAppRatingPopup", 0);
            PlayerPrefs.SetInt("ShowITunesAppRatingPopup", 0);
            PlayerPrefs.SetInt("CurrentProfile", -1);
            // HasKey checks only presence, so the stored 1 is never read back; deleting this key
            // reruns the whole block and resets every default in it.
            PlayerPrefs.SetInt("FirstTimeUsingApp", 1);
            PlayerPrefs.SetInt("MessageNotRegisteredDisplayedOK", 0);

            // Content Packs
            PlayerPrefs.SetInt("PackGeneric", 1);
            PlayerPrefs.SetInt("PackFarmyard", 1);
            PlayerPrefs.SetInt("PackKnightsCastles", 1);
            PlayerPrefs.SetInt("PackNumberjacks", 1);
            PlayerPrefs.SetInt("PackSeascape", 1);

            // These three packs start at 0, while the five above start at 1.
            PlayerPrefs.SetInt("PackMrMen", 0);
            PlayerPrefs.SetInt("PackSpace", 0);
            PlayerPrefs.SetInt("PackLazyTown", 0);
        }
        // Profile
        PlayerPrefs.SetInt("ProfileAutoLoginAttempted", 0);
        PlayerPrefs.SetInt("ProfileLoginOK", 0);

        PlayerPrefs.SetString("DisplayThisMenuPanel", "MainMenu");
        PlayerPrefs.SetString("CurrentPictureGUID", string.Empty);
        PlayerPrefs.SetString("CurrentStoryGUID", string.Empty);
        PlayerPrefs.SetString("CommunityPictureGUID", string.Empty);
        PlayerPrefs.SetString("CommunityStoryGUID", string.Empty);
        // Stored as the enum's integer value; NULL is 0.
        PlayerPrefs.SetInt("CurrentCommunitySearch", (int)eCommunitySearch.NULL);

        // Runs last, after all keys are written, so the loaded scene reads the reset values.
        Application.LoadLevel("MainMenu");
    }
}
