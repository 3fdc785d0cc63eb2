/*
 * Lets the user record, play and delete one voice clip per picture or story page, kept as a WAV
 * file named by the paint mode. Recording runs PreRecord, a confirm popup, ShowMessageRecording
 * and, on the next OK, KillRecording; currentAction tells OnPopupOkEvent which step a popup answer
 * belongs to. isAudioSessionActive blocks taps for the whole recording, and KillRecording waits
 * for the recorder's finish event to set isAudioSessionComplete. Update counts down the remaining
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class PlayRecordPanel : GUIPanel, IPopupPanel
{
	// constants
	const float MAX_RECORD_DURATION = 10;
	
	// replacable popups (panels)
	public PopupMessagePanel popupMsgCancelOkPanel;	
	public PopupMessagePanel popupMsgOkPanel;	
	public PopupMessagePanel popupMsgRecordingPanel;	
	
	/// <summary>
	/// Which confirmation the open popup is for; OnPopupOkEvent switches on it, and NULL means an
	/// OK needs no follow-up.
	/// </summary>
	private enum eUserAction {
		NULL,
		TURN_SOUND_ON,
		PRE_RECORD,
		RECORD,
		DELETE
	};
	
	
	// these are referenced in the editor
	public UIScrollList listAudioControls;
	
	public GameObject pfbListItemDelete;
	
	public GameObject pfbListItemPlay;
	
	public GameObject pfbListItemRecord;
	
	
	// private
	private string clipFileName = string.Empty;
	
	private eUserAction currentAction;
	
	private bool isAudioSessionActive;
	
	private bool isAudioSessionComplete = true;
	
	/// <summary>
	/// Set while one of this panel's popups is open; every ShowMessage method returns early while
	/// it is set, so only one popup shows at a time.
	/// </summary>
	private bool isPopupPanelActive;
	
	private bool isRecordTimeExceeded;
	
	/// <summary>
	/// Makes Update write the recording-complete message only once after the time limit is passed;
	/// KillRecording clears it.
	/// </summary>
	private bool isDelayedOkEventActive;
	
	private string txtSeconds = string.Empty;
		
		
	public void OnPopupOkEvent ()
	{
		switch (currentAction)
		{
			case eUserAction.TURN_SOUND_ON :
				AudioListener.volume = 1;
				PlayerPrefs.SetInt("SoundOn", 1);
				break;
			
			// The flag is cleared before the delayed call because ShowMessageRecording returns
			// early while a popup is marked active; returning here keeps currentAction at
			// PRE_RECORD until recording starts.
			case eUserAction.PRE_RECORD :
				isPopupPanelActive = false;
				Invoke("ShowMessageRecording", 0.5f);
				return;
			
			case eUserAction.RECORD :
				popupMsgRecordingPanel.SetMessage(TextManager.GetText("MSG_AUDIO_PROCESSING_WAIT"));
				// Leaves the recording popup showing a wait message; KillRecording closes it once
				// the recorder has finished.
				StartCoroutine(KillRecording("null: OnPopupOkEvent"));
				break;
			
			case eUserAction.DELETE :
				string filePath = SharedScripts.instance.GetiPhoneDocumentsPath() + "/" + clipFileName;
				System.IO.File.Delete(filePath);
				ResetScrollListItems();
				break;
		}
		
		isPopupPanelActive = false;
		
		currentAction = eUserAction.NULL;
	}


	public void OnPopupNoEvent ()
	{
	}
	
	
	public void OnPopupCancelEvent ()
	{
		isPopupPanelActive = false;
		
		currentAction = eUserAction.NULL;
	}
	
	
	private void ShowMessageOk (string message)
	{
		if (isPopupPanelActive)
		{
			return;
		}
		
		if (string.Empty == message)
		{
			return;
		}
		
		isPopupPanelActive = true;
		
		currentAction = eUserAction.NULL;
		
		popupMsgOkPanel.OnShowPanelEvent(this, message);
	}
	
	
	private void ShowMessageSoundOffTurnOnOk ()
	{
		if (isPopupPanelActive)
		{
			return;
		}
		
		isPopupPanelActive = true;
		
		currentAction = eUserAction.TURN_SOUND_ON;
				
		popupMsgCancelOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_AUDIO_SOUND_OFF_TURN_ON"));
	}
	
	
	private void ShowMessageRecordOk ()
	{
		if (isPopupPanelActive)
		{
			return;
		}
			
		isPopupPanelActive = true;
		
		currentAction = eUserAction.PRE_RECORD;
		
		popupMsgOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_AUDIO_START_RECORD_OK"));
	}
	
	
	private void ShowMessageRecording ()
	{
		if (isPopupPanelActive)
		{
			return;
		}
			
		// Recording starts only after the user confirmed the PRE_RECORD popup; on failure the
		// session flags are reset so taps are accepted again.
		bool isRecordingStarted = AudioRecorderBinding.record();
		
		Debug.Log("Recording started: " + isRecordingStarted);
		
		if (isRecordingStarted)
		{
			isPopupPanelActive = true;
		
			currentAction = eUserAction.RECORD;
					
			popupMsgRecordingPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_AUDIO_RECORDING"));
		}
		else
		{
			popupMsgOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_AUDIO_RECORDING_FAILED"));
				
			currentAction = eUserAction.NULL;
		
			isAudioSessionActive = false;
	
			isAudioSessionComplete = true;
		}
	}
	
	
	private void ShowMessageDeleteOk ()
	{
		if (isPopupPanelActive)
		{
			return;
		}
		
		isPopupPanelActive = true;
		
		currentAction = eUserAction.DELETE;
		
		popupMsgCancelOkPanel.OnShowPanelEvent(this, TextManager.GetText("MSG_AUDIO_DELETE_RECORDING"));
	}
	
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		if (isStartEventComplete) {
			backBtnTargetPanel = "ToolsMenu";
			
			// Subscribed on each enable after Start and removed in OnDisable, so showing the panel
			// again does not add a duplicate handler.
			AudioRecorderManager.audioRecorderDidFinish += OnAudioSessionCompleteEvent;
	
			// Editing a saved picture or story page names the clip after that item's stored GUID;
			// viewing, a new picture and any other mode use temp.wav.
			switch (PlayerPrefs.GetInt("PaintAppMode"))
			{
				case (int)ePaintMode.VIEW_PICTURE:
				case (int)ePaintMode.EDIT_NEW_PICTURE:
					clipFileName = "temp.wav";
					break;
				case (int)ePaintMode.EDIT_CURRENT_PICTURE:
					clipFileName = PlayerPrefs.GetString("CurrentPictureGUID") + ".wav";
					break;
				case (int)ePaintMode.EDIT_STORY_PAGE:
					clipFileName = PlayerPrefs.GetString("StoryEditorPageGUID") + ".wav";
					break;
				default:
					clipFileName = "temp.wav";
					break;
			}
			
			ResetScrollListItems();
			
			txtSeconds = TextManager.GetText("MSG_AUDIO_SECONDS");
			
		}
	}
	
	
	private void ResetScrollListItems ()
	{
		if (string.Empty == clipFileName)
		{
			clipFileName = "temp.wav";
		}
			
		string filePath = SharedScripts.instance.GetiPhoneDocumentsPath() + "/" + clipFileName;
			
		UIListItem temp = null;
			
		if (null != listAudioControls)
		{
			listAudioControls.ClearList(true);
		}
		
		// With an existing clip Play, Record and Delete are offered; otherwise only Record, as
		// there is nothing to play or delete.
		if (System.IO.File.Exists(filePath))
		{
			Debug.Log("ADD ALL BUTTONS");
			
			temp = (UIListItem) listAudioControls.CreateItem(pfbListItemPlay);
			temp.Data = "Play";

			temp = (UIListItem) listAudioControls.CreateItem(pfbListItemRecord);
			temp.Data = "Record";

			temp = (UIListItem) listAudioControls.CreateItem(pfbListItemDelete);
			temp.Data = "Delete";
		}
		else
		{
			Debug.Log("ADD RECORD BUTTON ONLY");
			
			temp = (UIListItem) listAudioControls.CreateItem(pfbListItemRecord);
			temp.Data = "Record";
		}
	}
	
	
	protected override void Start ()
	{
		
		base.Start ();
	}
	
		
	
	private void OnDisable ()
	{
		AudioRecorderManager.audioRecorderDidFinish -= OnAudioSessionCompleteEvent;
	}

	
	
	private void PlayRecord ()
	{
		// While a clip is playing, any tap, even Delete or a help-mode tap, just stops playback.
		if (audio.isPlaying)
		{
			Debug.Log("STOPPED - AUDIO WAS PLAYING ...");
			audio.Stop();
			return;
		}
		
		string item = (string) listAudioControls.SelectedItem.Data;
	
		if (eGUIButtonState.HELP == PaintAppManager.instance.CurrentGUIState)
		{
			switch (item)
			{
				case "Play" :
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_AUDIO_PLAY_LAST_RECORDED"));
					break;
				
				case "Record" :
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_AUDIO_RECORD"));
					break;
				
				case "Delete" :
					PaintAppManager.instance.OnShowHelpOkEvent(TextManager.GetText("HELP_AUDIO_DELETE_LAST_RECORDED"));
					break;
			}
			
			return;
		}
		else if (eGUIButtonState.ZOOM == PaintAppManager.instance.CurrentGUIState)
		{
			PaintAppManager.instance.OnZoomModeEvent();
			GUIBackgroundPanel.instance.OnZoomOffEvent();
		}
		
		
		if ("Play" == item || "Record" == item)
		{
			// A SoundOn value of -1 means sound is off; Play and Record then ask to turn it back
			// on, while Delete goes ahead.
			if (PlayerPrefs.GetInt("SoundOn") == -1)
			{
				ShowMessageSoundOffTurnOnOk();
				return;
			}
		}
		
		
		// Actions run only on iPhone; elsewhere a tap that passes the checks above does nothing.
		if (RuntimePlatform.IPhonePlayer == Application.platform)
		{
			if (isPopupPanelActive)
			{
				return;
			}

			if (isAudioSessionActive)
			{
				return;
			}
			
			switch (item)
			{
				case "Play" :
		
					System.Action<string> clipLoadingError = (string error) => {
						Debug.Log(error);
					};
				
					System.Action<AudioClip> clipLoadingComplete = (AudioClip clip) => {
						audio.clip = clip;
						audio.Play();
						Debug.Log("PLAYING CLIP ...");
					};
		
					// The clip is loaded asynchronously by URL and played in the completion
					// callback; load errors are only logged.
					string url = "file://" + Application.persistentDataPath + "/" + clipFileName;
			
			        StartCoroutine(AudioRecorderBinding.loadAudioFileAtPath(url, clipLoadingError, clipLoadingComplete));
					break;
					
				case "Record" :

					StartCoroutine(PreRecord());
					break;
				
				case "Delete" :
				
					ShowMessageDeleteOk();
					break;
			}
		}
	}
		
	
	private IEnumerator PreRecord ()
	{
		isAudioSessionActive = true;
		
		isAudioSessionComplete = false;
		
		yield return new WaitForSeconds(0.3f);
		
		// stop any current audio
		audio.Stop();
		
		// prepare audio
		audio.clip = null;
			
		// check that our file does NOT exist
		string filePath = SharedScripts.instance.GetiPhoneDocumentsPath() + "/" + clipFileName;
		
		// Any earlier clip with this name is removed before a new one is prepared, so Record
		// replaces the existing recording.
		if (System.IO.File.Exists(filePath))
		{
			Debug.Log("Delete " + clipFileName + " before recording starts.");
			
			System.IO.File.Delete(filePath);
		}
		
		// initialize recording
		string error = AudioRecorderBinding.prepareToRecordFile(clipFileName);			
		
		if (error.Length > 0)
		{
			Debug.Log("Failed to prepare audio recorder: " + error);
		}
		
		yield return new WaitForSeconds(0.4f);
				
		ShowMessageRecordOk();
	}
	
	
	
		
	
	private IEnumerator KillRecording (string origin)
	{
		if (false == isAudioSessionActive)
		{
			Debug.Log("*************************** KILL RECORDING EXITED EARLY ****************************");
			
			yield break;
		}
		
		
		if (true == isAudioSessionActive)
		{
			isAudioSessionComplete = false;
			
			AudioRecorderBinding.stop(true);
			
			Debug.Log("KillRecordingPre: " + origin + " : " + Time.time);
					
			
			// wait till audio recording finishes
			while (!isAudioSessionComplete)
			{
				yield return null;
			}
			
			isDelayedOkEventActive = false;
			
			Debug.Log("KillRecordingPost: " + origin + " : " + Time.time);
			
			// After a one-second pause the popup is closed if still enabled and the list is
			// rebuilt, so Play and Delete appear for the new file; taps stay blocked until
			// isAudioSessionActive is cleared last.
			yield return new WaitForSeconds(1);
			
			// close the processing popup
			if (popupMsgRecordingPanel.enabled)
			{
				OnPopupCancelEvent();
			}

			// update buttons
			ResetScrollListItems();
			
			isAudioSessionActive = false;

		}
	}
	
	
	
	private void OnAudioSessionCompleteEvent(string filePath)
	{
		isAudioSessionComplete = true;
	}
	
	
	protected override void Update()
	{
		// While recording, past MAX_RECORD_DURATION the popup switches once to the complete
		// message with 0.00 seconds and waits for OK; before that it shows the time left.
		if (isAudioSessionActive && AudioRecorderBinding.isRecording())
		{
			// max record time exceeded
			if (AudioRecorderBinding.getCurrentTime() > MAX_RECORD_DURATION)
			{
				if (null != popupMsgRecordingPanel)
				{
					Debug.Log("MAX_RECORD_DURATION - EXCEEDED");
				
						if (false == isDelayedOkEventActive)
						{
							Debug.Log("DELAYED OK SWITCHING TO ACTIVE");
							
							isDelayedOkEventActive = true;
							
							popupMsgRecordingPanel.SetMessage(TextManager.GetText("MSG_AUDIO_RECORDING_COMPLETE"));
							popupMsgRecordingPanel.SetMessage02("0.00");
							popupMsgRecordingPanel.SetMessage03(txtSeconds);
							
							Debug.Log("RECORDING PANEL DELAYED BEFORE KILL");
						}

				}
				else
				{
					Debug.Log("Warning: null reference for popupPanel.");
					// Without the popup there is no OK to wait for, so recording is stopped right
					// away.
					StartCoroutine(KillRecording("null : Update"));
				}
			}
			else
			{
				// Time left is the limit minus elapsed recording time, e.g. 10 - 3.25 gives 6.75,
				// shown as "6.75".
				float currentTime = MAX_RECORD_DURATION - AudioRecorderBinding.getCurrentTime();
				popupMsgRecordingPanel.SetMessage02(currentTime.ToString("0.00"));
				popupMsgRecordingPanel.SetMessage03(txtSeconds);
			}
		}
		
		base.Update();
	}
	
}
