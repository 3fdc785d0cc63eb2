/*
 * Builds the main menu scene in code through SceneBuilder: cameras, managers, menu panels and
 * popups. Objects that scripts reach by field name are recorded in Shared, then one Wire call
 * gives every script made through SceneBuilder those objects and fresh leaf widgets in its empty
 * fields. Shared entries and Without marks must exist before Wire, and the past-month list's tap
 * is hooked after it, once Wire has made the list.
 */
using UnityEngine;

/// <summary>
/// The MainMenu scene: the cameras, the shared menu panel manager with every menu panel under the
/// name the code brings it in by, the popup panel manager with the shared popups, and the managers.
/// </summary>
public static class SceneMainMenu
{
	#region build
	public static void Build()
	{
		// Clears the previous scene's shared objects, scripts and emptied fields, so none of them
		// are wired into this scene.
		SceneBuilder.Begin();

		// Cameras: the main camera carries the gallery renderers, CarouselCamera the carousel.
		GameObject mainCamera = SceneBuilder.Make("Main Camera", null);
		mainCamera.tag = "MainCamera";
		// The main camera's Camera is not shared; fields named m_ThumbCamera get the carousel
		// camera below.
		mainCamera.AddComponent<Camera>();
		SceneBuilder.AddTo<ThumbnailGalleryRenderer>(mainCamera);
		SceneBuilder.AddTo<ThumbnailGalleryRenderer02>(mainCamera);
		SceneBuilder.AddTo<ThumbGalleryRenderMultSelect>(mainCamera);
		Camera carouselCamera = SceneBuilder.Make("CarouselCamera", null).AddComponent<Camera>();
		SceneBuilder.AddTo<ThumbnailRenderer>(carouselCamera.gameObject);
		SceneBuilder.Shared["m_ThumbCamera"] = carouselCamera;
		Camera guiCamera = SceneBuilder.Make("GUICamera", null).AddComponent<Camera>();
		guiCamera.orthographic = true;
		SceneBuilder.Shared["m_GUICamera"] = guiCamera;

		// Managers
		SceneBuilder.Make("UIManager", null).AddComponent<UIManager>();
		// UIManager above is added with AddComponent, not AddTo, so Wire leaves its fields alone;
		// these managers go through SceneBuilder and are wired.
		SceneBuilder.Add<SharedScripts>("SharedScripts", null);
		SceneBuilder.Add<ServerInfo>("ServerInfo", null);
		SceneBuilder.Add<NewsManager>("NewsManager", null);
		SceneBuilder.Add<PopupManager>("PopupManager", null);
		SceneBuilder.Add<MainMenuManager>("MainMenuManager", null);
		SceneBuilder.Add<GCManager>("GCManager", null);
		SceneBuilder.Add<TransitionManager>("TransitionManager", guiCamera.transform);

		// The menu panels
		UIPanelManager menu = SceneBuilder.Make("MenuPanelManager", guiCamera.transform).AddComponent<UIPanelManager>();
		// One manager under three names, so a field called panelManager, mainPanelManager or
		// menuPanelManager receives it.
		SceneBuilder.Shared["panelManager"] = menu;
		SceneBuilder.Shared["mainPanelManager"] = menu;
		SceneBuilder.Shared["menuPanelManager"] = menu;
		SceneBuilder.Add<GuiConstantsPanel>("GuiConstants", guiCamera.transform);
		// SceneBuilder.Panel puts UIPanel and the panel script on the same child of the menu
		// manager.
		SceneBuilder.Panel<MainMenuPanel>(menu, "MainMenu");
		SceneBuilder.Panel<PicturesPanel>(menu, "Pictures");
		SceneBuilder.Panel<PictureGalleryPanel>(menu, "PictureGallery");
		SceneBuilder.Panel<ViewingGalleryPanel>(menu, "ViewingGallery");
		SceneBuilder.Panel<StoriesPanel>(menu, "Stories");
		SceneBuilder.Panel<StoryGalleryPanel>(menu, "StoryGallery");
		SceneBuilder.Panel<StoryEditorPanel>(menu, "StoryEditor");
		SceneBuilder.Panel<StoryAddPageGalleryPanel>(menu, "StoryAddPageGallery");
		SceneBuilder.Panel<CommunityGalleryPanel>(menu, "CommunityGallery");
		SceneBuilder.Panel<CommunitySearch>(menu, "CommunitySearch");
		SceneBuilder.Panel<OptionsPanel>(menu, "Options");
		SceneBuilder.Panel<TutorialsPanel>(menu, "Tutorials");
		SceneBuilder.Panel<CreditsPanel>(menu, "Credits");
		SceneBuilder.Panel<ProfilesPanel>(menu, "Profiles");
		SceneBuilder.Panel<RegisterPanel>(menu, "Register");
		SceneBuilder.Panel<LoginPanel>(menu, "Login");
		SceneBuilder.Panel<BuyContentPacksPanel>(menu, "BuyContentPacks");

		// The popups
		UIPanelManager popups = SceneBuilder.Make("PopupPanelManager", guiCamera.transform).AddComponent<UIPanelManager>();
		SceneBuilder.Shared["popupPanelManager"] = popups;
		SceneBuilder.MessagePopups(popups);
		// Made outside MessagePopups; Without keeps btnNo and lblTitleHelp empty, so only its
		// other empty widget fields get fresh objects.
		PopupMessagePanel reportOk = SceneBuilder.Popup<PopupMessagePanel>(popups, "PopupMsgReportOk", "popupMsgReportOkPanel");
		SceneBuilder.Without(reportOk, "btnNo", "lblTitleHelp");
		PopupMessageFieldPanel fieldCancelOk = SceneBuilder.Popup<PopupMessageFieldPanel>(popups, "PopupMsgFieldCancelOk", "popupMsgFieldCancelOkPanel");
		SceneBuilder.Without(fieldCancelOk, "lblTitleHelp");
		PopupMessageEULAPanel eula = SceneBuilder.Popup<PopupMessageEULAPanel>(popups, "PopupMsgEULAOk", "popupMsgEULAOkPanel");
		SceneBuilder.Without(eula, "btnNo", "lblTitleHelp");
		SceneBuilder.Popup<PopupChainedStoryPanel>(popups, "PopupChainedStory", "popupChainedStoryPanel");
		PopupSearchPrevMonthPanel prevMonth = SceneBuilder.Popup<PopupSearchPrevMonthPanel>(popups, "PopupSearchPrevMonth", "popupSearchPrevMonthPanel");
		PopupRatingsSearchPanel ratings = SceneBuilder.Popup<PopupRatingsSearchPanel>(popups, "PopupRatingsSearch", "popupRatingsSearchPanel");
		// Shared a second time under popupRatingsPanel, so a field of that name also receives the
		// ratings popup.
		SceneBuilder.Shared["popupRatingsPanel"] = ratings;
		SceneBuilder.Popup<PopupMessageBuyPanel>(popups, "PopupMsgBuy", "popupMsgBuyPanel");

		// Wire reads Shared and the Without marks at this point, so anything added afterwards is
		// not wired.
		SceneBuilder.Wire();

		// What a tap on a month of the past-month popup calls
		SceneBuilder.Calls(prevMonth.listDates, prevMonth, "OnMonthSelectEvent");
	}
	#endregion
}
