using UnityEngine;
using System;

/// <summary>
/// The prefab table handed to the host: for each Resources path the code loads a prefab from, a
/// builder of its template carrying the components the code reads from it. The art is not here, so
/// a template is its components only. The names are those of the resource scripts' lists and of
/// ContentPacks' folders.
/// </summary>
public static class Prefabs
{
	#region member data
	/// <summary>
	/// The app's own prefabs: ResourcesPaintApp's inspector prefabs, the shapes and the tool icons
	/// (ResourcesPaintApp.GetPrefab finds the shapes and the other tool icons here).
	/// </summary>
	public const string Folder = "Prefabs/";

	/// <summary>
	/// ResourcesPaintApp's inspector prefabs, by the name GetPrefab matches them by.
	/// </summary>
	public static readonly string[] Inspector = new string[] {
		"pfbBackground_PaintSurface", "pfbForeground_PaintSurface", "pfbTextLabel",
		"pfbToolIconEraser", "pfbToolIconFeltPen", "pfbToolIconPaintBrush", "pfbToolIconPatternBrush",
		"pfbToolIconPen", "pfbToolIconPencil", "pfbToolIconCrayon", "pfbToolIconStamp", "pfbToolIconTextLabel"
	};

	/// <summary>
	/// The shapes ShapesPanel creates (pfbShape + name).
	/// </summary>
	static readonly string[] shapes = new string[] {
		"Circle", "Ellipse", "Pill", "Rectangle", "RectRounded", "Square", "SquareRounded", "Star", "StarAlt", "Triangle"
	};

	/// <summary>
	/// The stamps of each pack as its resource script lists them: the pack (its folder is that of
	/// its stamp list items), the stem of the names (pfbStamp + stem + number) and how many.
	/// </summary>
	static readonly object[,] stamps = new object[,] {
		{ eContentPack.GENERIC, "Family", 30 },				// ResourcesPaintApp
		{ eContentPack.FARMYARD, "School", 29 },			// ResourcesFarmyard
		{ eContentPack.KNIGHTS_CASTLES, "Creatures", 19 },	// ResourcesKnightsCastles
		{ eContentPack.SEASCAPE, "Decorative", 13 },		// ResourcesSeascape
		{ eContentPack.SEASCAPE, "Logo", 7 },
		{ eContentPack.SEASCAPE, "Panels", 7 },
		{ eContentPack.SEASCAPE, "Speech", 3 },
		{ eContentPack.NUMBERJACKS, "Prop", 22 },			// ResourcesNumberjacks
		{ eContentPack.SPACE, "WBD", 30 },					// ResourcesSpace
		{ eContentPack.LAZYTOWN, "LazyChar", 24 },			// ResourcesLazyTown
		{ eContentPack.LAZYTOWN, "LazyLogo", 4 },
		{ eContentPack.LAZYTOWN, "LazyProp", 22 }
	};
	#endregion

	#region registration
	public static void Register()
	{
		// Page objects: the page background and line art, the text label (SpriteText before
		// PageText, which reads it in Awake), shapes and stamps.
		Add(Folder + "pfbBackground_PaintSurface", typeof(PageBackground));
		Add(Folder + "pfbForeground_PaintSurface", typeof(PageForeground));
		Add(Folder + "pfbTextLabel", typeof(SpriteText), typeof(PageText), typeof(BoxCollider));
		foreach (string shape in shapes)
		{
			Add(Folder + "pfbShape" + shape, typeof(MeshRenderer), typeof(PageShape), typeof(BoxCollider));
		}
		for (int i = 0; i < stamps.GetLength(0); i++)
		{
			// The LazyTown pack's list items have no folder in ContentPacks; its resource script names it.
			string folder = ContentPacks.GetStampListItemDirectory((eContentPack)stamps[i, 0]).Replace("MenuListItems/", "");
			if (string.Empty == folder)
			{
				folder = "ContentPacks/LazyTown/Prefabs/Stamps/";
			}
			for (int n = 1; n <= (int)stamps[i, 2]; n++)
			{
				Add(folder + "pfbStamp" + stamps[i, 1] + n.ToString("00"), typeof(MeshRenderer), typeof(PageStamp), typeof(BoxCollider));
			}
		}

		// Tool icons beside the toolbar (tinted through their renderer).
		foreach (string name in Inspector)
		{
			if (name.StartsWith("pfbToolIcon"))
			{
				Add(Folder + name, typeof(MeshRenderer));
			}
		}
		Add(Folder + "pfbToolIconShape", typeof(MeshRenderer));
		Add(Folder + "pfbToolIconFloodFill", typeof(MeshRenderer));

		// The list items (pfbListItem...) and the pattern brush icons (.../ToolIcons/...) of the
		// resource scripts' lists are known by the form of their path.
		Host.PrefabRule = delegate(string path)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (name.StartsWith("pfbListItem"))
			{
				return Builder(path, typeof(UIListItem));
			}
			if (path.Contains("/ToolIcons/"))
			{
				return Builder(path, typeof(MeshRenderer));
			}
			return null;
		};
	}

	/// <summary>
	/// The template of one of the app's own prefabs (Folder), as the code holds it.
	/// </summary>
	public static Transform Load(string name)
	{
		return (Transform)Resources.Load(Folder + name, typeof(Transform));
	}

	/// <summary>
	/// A prefab at path: a GameObject named as the path's last part with the components, in order
	/// (a renderer with a material of its own).
	/// </summary>
	static void Add(string path, params Type[] components)
	{
		Host.Prefabs[path] = Builder(path, components);
	}

	static Func<GameObject> Builder(string path, params Type[] components)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		return delegate()
		{
			GameObject go = new GameObject(name);
			foreach (Type component in components)
			{
				Component added = go.AddComponent(component);
				Renderer renderer = added as Renderer;
				BoxCollider collider = added as BoxCollider;
				if (null != collider)
				{
					// The art is flat: its collider has no depth, so a touch finds the object drawn in front.
					collider.size = new Vector3(1f, 1f, 0f);
				}
				if (null != renderer)
				{
					// The art's material: the code tints and textures the renderer's copy of it.
					renderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
					renderer.sharedMaterial.name = name;
				}
			}
			return go;
		};
	}
	#endregion
}
