using UnityEngine;

/// <summary>
/// The PaintApp scene: the paint surface and page cameras over the page, the GUI camera with the
/// back, menu, menu-background and popup panel managers holding every tool panel under the name the
/// code brings it in by, the resource scripts and the managers, and PaintAppManager last.
/// Objects are made in the order their Start (and Update) must run: the paint surface before
/// UIManager (a stroke's release reaches the surface before UIManager turns its input off) and
/// before the panels, the toolbar background before the tool panels, PaintAppManager after all.
/// </summary>
public static class ScenePaintApp
{
	#region member data
	/// <summary>
	/// The page is 20 world units high (y from -10 to 10) and 20 * 4/3 wide, the view of an
	/// orthographic camera of size 10 on the 1024x768 screen: PaintBrushSurface maps that view onto
	/// the surface (x + 10 * 4/3, then * 51.2 / (4/3): 0..1024; 10 - y, then * 38.4: 0..768).
	/// </summary>
	const float PageOrthoSize = 10f;
	const float PageWidth = 2f * PageOrthoSize * 4f / 3f;

	/// <summary>
	/// The GUI cameras stand beside the page so that no touch on the page meets their objects.
	/// </summary>
	static readonly Vector3 guiPosition = new Vector3(2000f, 0f, 0f);
	static readonly Vector3 iconsPosition = new Vector3(4000f, 0f, 0f);
	#endregion

	#region build
	public static void Build()
	{
		SceneBuilder.Begin();

		// The paint surface and the page: the page camera (MainCamera) drives the surface camera,
		// both looking at the page from z -10. Its collider stands behind its near plane, out of
		// the way of a touch's ray; "background" is the canvas behind all page objects (z 0 to
		// 100): a touch on it paints.
		Camera paintCamera = MakeCamera("PaintSurfaceCamera", PageOrthoSize, new Vector3(0f, 0f, -10f));
		SceneBuilder.AddTo<PaintBrushSurface>(paintCamera.gameObject);
		SceneBuilder.Shared["m_PaintBrushCamera"] = paintCamera;
		SceneBuilder.Shared["paintSurfaceCamera"] = paintCamera;
		Camera pageCamera = MakeCamera("Main Camera", PageOrthoSize, new Vector3(0f, 0f, -10f));
		pageCamera.gameObject.tag = "MainCamera";
		pageCamera.gameObject.AddComponent<BoxCollider>().center = new Vector3(0f, 0f, -1f);
		SceneBuilder.AddTo<MainCamera>(pageCamera.gameObject);
		SceneBuilder.Shared["thisCamera"] = pageCamera;
		SceneBuilder.Shared["pageObjectCamera"] = pageCamera;
		SceneBuilder.Make("PageObjects", null);
		GameObject background = SceneBuilder.Make("background", SceneBuilder.Make("Canvas", null).transform);
		background.transform.position = new Vector3(0f, 0f, 200f);
		background.AddComponent<BoxCollider>().size = new Vector3(PageWidth, 2f * PageOrthoSize, 1f);

		// Managers
		SceneBuilder.Make("UIManager", null).AddComponent<UIManager>();
		SceneBuilder.Add<SharedScripts>("SharedScripts", null);
		SceneBuilder.Add<ServerInfo>("ServerInfo", null);
		SceneBuilder.Add<MainMenuManager>("MainMenuManager", null);
		SceneBuilder.Add<ContentPackManager>("ContentPackManager", null);
		SceneBuilder.Add<PopupManager>("PopupManager", null);

		// The resources: the app's catalogue with its inspector prefabs, and the packs' scripts
		GameObject resources = SceneBuilder.Make("ResourcesPaintApp", null);
		SceneBuilder.AddTo<ResourcesPaintApp>(resources);
		SceneBuilder.Shared["resFarmyard"] = SceneBuilder.AddTo<ResourcesFarmyard>(resources);
		SceneBuilder.Shared["resKnightsCastles"] = SceneBuilder.AddTo<ResourcesKnightsCastles>(resources);
		SceneBuilder.Shared["resSeascape"] = SceneBuilder.AddTo<ResourcesSeascape>(resources);
		SceneBuilder.Shared["resNumberjacks"] = SceneBuilder.AddTo<ResourcesNumberjacks>(resources);
		SceneBuilder.Shared["resSpace"] = SceneBuilder.AddTo<ResourcesSpace>(resources);
		SceneBuilder.AddTo<ResourcesLazyTown>(resources);
		foreach (string prefab in Prefabs.Inspector)
		{
			SceneBuilder.Shared[prefab.Replace("_PaintSurface", "")] = Prefabs.Load(prefab);
		}

		// The GUI camera and its panel managers
		Camera guiCamera = MakeCamera("GUICamera", Screen.height / 2f, guiPosition);
		SceneBuilder.AddTo<GUICamera>(guiCamera.gameObject);
		UIPanelManager back = Manager("BackPanelManager", guiCamera.transform, "backPanelManager", "backPanelContainer");
		UIPanelManager menu = Manager("MenuPanelManager", guiCamera.transform, "menuPanelManager", "menuContainer");
		SceneBuilder.Shared["panelManager"] = menu;
		SceneBuilder.Shared["panelMenuManager"] = menu;
		UIPanelManager menuBg = Manager("MenuBGPanelManager", guiCamera.transform, "menuBgPanelManager", "menuBGContainer");
		SceneBuilder.Shared["panelBGManager"] = menuBg;
		SceneBuilder.Shared["panelMenuBGManager"] = menuBg;
		UIPanelManager popups = Manager("PopupPanelManager", guiCamera.transform, "popupPanelManager", null);
		SceneBuilder.Shared["panelPopupManager"] = popups;

		// The toolbar (the menu background): its buttons are children of the panel, where the tool
		// panels find them by name.
		GUIBackgroundPanel toolbar = Panel<GUIBackgroundPanel>(menuBg, "BackgroundPanel");
		SceneBuilder.Shared["menuBgPanel"] = toolbar;
		Transform bar = toolbar.transform.parent;
		toolbar.btnBack = Button("BtnBack", bar);
		Button("BtnTop", bar);
		toolbar.btnHide = Button("BtnHide", bar);
		toolbar.btnAlignTB = Button("BtnAlignTB", bar);
		toolbar.btnUndo = Button("BtnUndo", bar);
		toolbar.btnRedo = Button("BtnRedo", bar);
		toolbar.btnZoomMode = Button("BtnZoomMode", bar);
		toolbar.btnStamp = Button("BtnStamp", bar);
		toolbar.btnStampAndDestroy = Button("BtnStampAndDestroy", bar);
		Button("BtnExit", bar);
		Button("BtnToolIconOverlay", bar);
		SceneBuilder.Make("BtnHelp", bar).AddComponent<UIStateToggleBtn>();

		// The back panel (viewing a picture or story) and the panels it closes
		Panel<BackPanelPaintApp>(back, "BackPanel");
		SceneBuilder.Shared["editUploadDeletePanel"] = SceneBuilder.Panel<EditUploadDeletePanel>(menu, "EditUploadDelete");
		SceneBuilder.Shared["commentsRatingsPanel"] = SceneBuilder.Panel<CommentsRatingsPanel>(menu, "CommentsRatings");

		// The tool panels, each script on a child of its panel (GUIPanel takes its name from the
		// parent)
		ToolsPanel tools = Panel<ToolsPanel>(menu, "ToolsMenu");
		PensBrushesPanel pensBrushes = Panel<PensBrushesPanel>(menu, "PensBrushes");
		PensBrushesPropertiesPanel pensBrushesProperties = Panel<PensBrushesPropertiesPanel>(menu, "PensBrushesProperties");
		PensBrushesPatternsPanel pensBrushesPatterns = Panel<PensBrushesPatternsPanel>(menu, "PensBrushesPatterns");
		ColoursPanel[] colours = new ColoursPanel[] {
			Colours(menu, "Colours", ePageObjectToolType.PAINTBRUSH),
			Colours(menu, "ColoursPen", ePageObjectToolType.PEN),
			Colours(menu, "ColoursPencil", ePageObjectToolType.PENCIL),
			Colours(menu, "ColoursCrayon", ePageObjectToolType.CRAYON),
			Colours(menu, "ColoursFeltPen", ePageObjectToolType.CHALK),
			Colours(menu, "ColoursFloodFill", ePageObjectToolType.FILL),
			Colours(menu, "ColoursBGColour", ePageObjectToolType.BACKGROUND)
		};
		ErasersPanel erasers = Panel<ErasersPanel>(menu, "Erasers");
		ShapesPanel shapes = Panel<ShapesPanel>(menu, "Shapes");
		ShapesPropertiesPanel shapesProperties = Panel<ShapesPropertiesPanel>(menu, "ShapesProperties");
		StampsGenericPanel stampsGeneric = Panel<StampsGenericPanel>(menu, "StampsGeneric");
		StampsThemeFarmyardPanel stampsFarmyard = Panel<StampsThemeFarmyardPanel>(menu, "StampsFarmyard");
		StampsThemeKnightsPanel stampsKnights = Panel<StampsThemeKnightsPanel>(menu, "StampsKnightsCastles");
		StampsThemeSeascapePanel stampsSeascape = Panel<StampsThemeSeascapePanel>(menu, "StampsSeascape");
		StampsThemeNumberjacksPanel stampsNumberjacks = Panel<StampsThemeNumberjacksPanel>(menu, "StampsNumberjacks");
		StampsThemeSpacePanel stampsSpace = Panel<StampsThemeSpacePanel>(menu, "StampsSpace");
		StampsPropertiesPanel stampsProperties = Panel<StampsPropertiesPanel>(menu, "StampsProperties");
		TextPropertiesPanel textProperties = Panel<TextPropertiesPanel>(menu, "TextProperties");
		TextFontPanel textFont = Panel<TextFontPanel>(menu, "TextFont");
		BackgroundsPanel backgrounds = Panel<BackgroundsPanel>(menu, "Backgrounds");
		BackgroundsPatternPanel backgroundPatterns = Panel<BackgroundsPatternPanel>(menu, "BackgroundPatterns");
		BackgroundsLineArtPanel backgroundLineArt = Panel<BackgroundsLineArtPanel>(menu, "BackgroundLineArt");
		ContentPackSelectPanel contentPackSelect = Panel<ContentPackSelectPanel>(menu, "ContentPackSelect");
		DiskFunctionsPanel diskFunctions = Panel<DiskFunctionsPanel>(menu, "DiskFunctions");
		PlayRecordPanel playRecord = Panel<PlayRecordPanel>(menu, "PlayRecord");
		Panel<RangePanel>(menu, "Range");

		// The popups
		SceneBuilder.MessagePopups(popups);
		SceneBuilder.Without(SceneBuilder.Popup<PopupMessagePanel>(popups, "PopupMsgCancelNoYes", "popupMsgCancelNoYesPanel"), "lblTitleHelp");
		PopupMessagePanel recording = SceneBuilder.Popup<PopupMessagePanel>(popups, "PopupMsgRecording", "popupMsgRecordingPanel");
		SceneBuilder.Without(recording, "btnCancel", "btnNo", "lblTitleHelp");
		SceneBuilder.Popup<PopupFacebookPanel>(popups, "PopupFacebook", "popupMsgFacebookPanel");
		PopupShowMenuPanel showMenu = Panel<PopupShowMenuPanel>(popups, "PopupShowMenu");
		SceneBuilder.Shared["scriptShowMenuPanel"] = showMenu;

		// The icon camera (a selected object's copy beside the toolbar), then the manager
		Camera iconsCamera = MakeCamera("GUICameraIcons", PageOrthoSize, iconsPosition);
		SceneBuilder.AddTo<GUICameraIcons>(iconsCamera.gameObject);
		SceneBuilder.Shared["guiIconsCamera"] = iconsCamera;
		GameObject manager = SceneBuilder.Make("PaintAppManager", null);
		manager.AddComponent<AudioSource>();
		SceneBuilder.AddTo<PaintAppManager>(manager);

		SceneBuilder.Wire();

		// What a tap on a list item or a popup button calls (the inspector's methodToInvoke)
		SceneBuilder.Calls(toolbar.listColourSwatches, toolbar, "SetToolColourFromSwatch");
		SceneBuilder.Calls(tools.listSubMenus, tools, "GoToSubMenu");
		SceneBuilder.Calls(pensBrushes.listSubMenus, pensBrushes, "GotoPenBrush");
		SceneBuilder.Calls(pensBrushesProperties.listSubMenus, pensBrushesProperties, "GoToPropertyPanel");
		SceneBuilder.Calls(pensBrushesPatterns.listPatterns, pensBrushesPatterns, "UpdatePattern");
		foreach (ColoursPanel panel in colours)
		{
			SceneBuilder.Calls(panel.listColours, panel, "UpdateToolColour");
		}
		SceneBuilder.Calls(erasers.listErasers, erasers, "Erase");
		SceneBuilder.Calls(shapes.listSubMenus, shapes, "CreateShape");
		SceneBuilder.Calls(shapesProperties.listShapeTools, shapesProperties, "OnApplyToolEvent");
		SceneBuilder.Calls(stampsGeneric.listStamps, stampsGeneric, "CreateStamp");
		SceneBuilder.Calls(stampsFarmyard.listStamps, stampsFarmyard, "CreateStamp");
		SceneBuilder.Calls(stampsKnights.listStamps, stampsKnights, "CreateStamp");
		SceneBuilder.Calls(stampsSeascape.listStamps, stampsSeascape, "CreateStamp");
		SceneBuilder.Calls(stampsNumberjacks.listStamps, stampsNumberjacks, "CreateStamp");
		SceneBuilder.Calls(stampsSpace.listStamps, stampsSpace, "CreateStamp");
		SceneBuilder.Calls(stampsProperties.listStampTools, stampsProperties, "OnApplyToolEvent");
		SceneBuilder.Calls(textProperties.listSubMenus, textProperties, "GoToPropertyPanel");
		SceneBuilder.Calls(textFont.listFonts, textFont, "UpdateTextLabel");
		SceneBuilder.Calls(backgrounds.listSubMenus, backgrounds, "GoToBackground");
		SceneBuilder.Calls(backgroundPatterns.listBackgrounds, backgroundPatterns, "CreateBackground");
		SceneBuilder.Calls(backgroundLineArt.listLineArtBackgrounds, backgroundLineArt, "CreateBackground");
		SceneBuilder.Calls(contentPackSelect.listSubMenus, contentPackSelect, "SelectContentPack");
		SceneBuilder.Calls(diskFunctions.listSubMenus, diskFunctions, "DiskFunctions");
		SceneBuilder.Calls(playRecord.listAudioControls, playRecord, "PlayRecord");
		SceneBuilder.Calls(showMenu.btnClose, showMenu, "OnCloseAndShowMenuEvent");
		SceneBuilder.Calls(showMenu.btnResetCamera, showMenu, "OnResetCameraEvent");

		// The size slider calls its panel on each change of value; it starts in the middle, where
		// GUIBackgroundPanel's last range value starts.
		toolbar.guiSlider.Value = 0.5f;
		SceneBuilder.Calls(toolbar.guiSlider, toolbar, "UpdateRangeValue");
	}
	#endregion

	#region helpers
	static Camera MakeCamera(string name, float orthographicSize, Vector3 position)
	{
		Camera camera = SceneBuilder.Make(name, null).AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = orthographicSize;
		camera.transform.position = position;
		return camera;
	}

	/// <summary>
	/// A panel manager under the GUI camera, shared under the given field names.
	/// </summary>
	static UIPanelManager Manager(string name, Transform parent, string sharedName, string containerName)
	{
		UIPanelManager manager = SceneBuilder.Make(name, parent).AddComponent<UIPanelManager>();
		SceneBuilder.Shared[sharedName] = manager;
		if (null != containerName)
		{
			SceneBuilder.Shared[containerName] = manager.transform;
		}
		return manager;
	}

	static UIButton Button(string name, Transform parent)
	{
		return SceneBuilder.Make(name, parent).AddComponent<UIButton>();
	}

	/// <summary>
	/// A panel under the manager named as the code brings it in, its script T on a child named
	/// name + "Script" (GUIPanel and the popups take the panel's name from the parent).
	/// </summary>
	static T Panel<T>(UIPanelManager manager, string name) where T : Component
	{
		GameObject panel = SceneBuilder.Make(name, manager.transform);
		panel.AddComponent<UIPanel>();
		return SceneBuilder.Add<T>(name + "Script", panel.transform);
	}

	static ColoursPanel Colours(UIPanelManager menu, string name, ePageObjectToolType toolType)
	{
		ColoursPanel panel = Panel<ColoursPanel>(menu, name);
		panel.toolType = toolType;
		return panel;
	}
	#endregion
}
