using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// What the scene builders share: making GameObjects with their scripts, panels under a panel
/// manager, and the one generic step that sets the shared references by field name and fills the
/// leaf widgets that no job shares with fresh objects.
/// </summary>
public static class SceneBuilder
{
	#region member data
	/// <summary>
	/// Objects shared by field name: a script's empty field of that name gets the object.
	/// </summary>
	public static Dictionary<string, object> Shared = new Dictionary<string, object>();

	/// <summary>
	/// Leaf widgets: an empty field of one of these types gets a fresh child object of its own.
	/// </summary>
	static readonly Type[] leafTypes = new Type[] {
		typeof(UIButton), typeof(UIStateToggleBtn), typeof(SpriteText), typeof(SimpleSprite),
		typeof(PackedSprite), typeof(UITextField), typeof(UISlider), typeof(UIScrollList),
		typeof(ToolTip), typeof(Transform), typeof(GameObject), typeof(Material), typeof(Texture2D),
		typeof(TextAsset)
	};

	static List<MonoBehaviour> scripts = new List<MonoBehaviour>();
	static HashSet<string> leftEmpty = new HashSet<string>();
	#endregion

	#region making objects
	/// <summary>
	/// Starts a scene: forgets the previous scene's shared objects.
	/// </summary>
	public static void Begin()
	{
		Shared.Clear();
		scripts.Clear();
		leftEmpty.Clear();
	}

	/// <summary>
	/// Leaves the named fields of a script empty (a popup without a Cancel or No button).
	/// </summary>
	public static void Without(MonoBehaviour script, params string[] fields)
	{
		foreach (string field in fields)
		{
			leftEmpty.Add(script.GetInstanceID() + "." + field);
		}
	}

	public static GameObject Make(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (null != parent)
		{
			go.transform.parent = parent;
		}
		return go;
	}

	public static T Add<T>(string name, Transform parent) where T : Component
	{
		return AddTo<T>(Make(name, parent));
	}

	/// <summary>
	/// Adds one of the project's scripts; the generic step fills its fields.
	/// </summary>
	public static T AddTo<T>(GameObject go) where T : Component
	{
		T component = go.AddComponent<T>();
		if (component is MonoBehaviour)
		{
			scripts.Add(component as MonoBehaviour);
		}
		return component;
	}

	/// <summary>
	/// A panel named name under the manager, carrying the panel script T.
	/// </summary>
	public static T Panel<T>(UIPanelManager manager, string name) where T : Component
	{
		GameObject go = Make(name, manager.transform);
		go.AddComponent<UIPanel>();
		return AddTo<T>(go);
	}

	/// <summary>
	/// A popup: a panel under the popup manager, with the popup script T on a child named name (the
	/// popups bring in their parent's name), shared under the field name sharedName.
	/// </summary>
	public static T Popup<T>(UIPanelManager manager, string name, string sharedName) where T : Component
	{
		GameObject panel = Make(name + "Panel", manager.transform);
		panel.AddComponent<UIPanel>();
		T popup = Add<T>(name, panel.transform);
		if (null != sharedName)
		{
			Shared[sharedName] = popup;
		}
		return popup;
	}

	/// <summary>
	/// The message popups both menus use: OK, help, Cancel/OK, a field with OK and the comment.
	/// </summary>
	public static void MessagePopups(UIPanelManager popups)
	{
		Without(Popup<PopupMessagePanel>(popups, "PopupMsgOk", "popupMsgOkPanel"), "btnCancel", "btnNo", "lblTitleHelp");
		Without(Popup<PopupMessagePanel>(popups, "PopupHelpOk", "popupHelpOkPanel"), "btnCancel", "btnNo");
		Without(Popup<PopupMessagePanel>(popups, "PopupMsgCancelOk", "popupMsgCancelOkPanel"), "btnNo", "lblTitleHelp");
		Without(Popup<PopupMessageFieldPanel>(popups, "PopupMsgFieldOk", "popupMsgFieldOkPanel"), "btnCancel", "btnNo", "lblTitleHelp");
		Without(Popup<PopupCommentPanel>(popups, "PopupComment", "popupCommentPanel"), "btnNo", "lblTitleHelp");
	}

	/// <summary>
	/// What a tap on the list's items calls (the inspector's methodToInvoke).
	/// </summary>
	public static void Calls(UIScrollList list, MonoBehaviour script, string method)
	{
		list.scriptWithMethodToInvoke = script;
		list.methodToInvoke = method;
	}

	public static void Calls(AutoSpriteControlBase control, MonoBehaviour script, string method)
	{
		control.scriptWithMethodToInvoke = script;
		control.methodToInvoke = method;
	}
	#endregion

	#region the generic step
	/// <summary>
	/// For every script made by this builder: an empty field named as a shared object gets it; an
	/// empty leaf widget field gets a fresh child object named after the field.
	/// </summary>
	public static void Wire()
	{
		for (int i = 0; i < scripts.Count; i++)
		{
			MonoBehaviour script = scripts[i];
			for (Type t = script.GetType(); null != t && typeof(MonoBehaviour) != t; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (leftEmpty.Contains(script.GetInstanceID() + "." + field.Name))
					{
						continue;
					}
					object value = field.GetValue(script);
					if (null != value && !(value is UnityEngine.Object && !(UnityEngine.Object)value))
					{
						continue;
					}
					object shared;
					if (Shared.TryGetValue(field.Name, out shared) && field.FieldType.IsInstanceOfType(shared))
					{
						field.SetValue(script, shared);
					}
					else if (IsLeaf(field.FieldType))
					{
						field.SetValue(script, MakeLeaf(field.FieldType, field.Name, script.transform));
					}
					else if (field.FieldType.IsArray && IsLeaf(field.FieldType.GetElementType()))
					{
						// An array of widgets gets five, as many as the rating stars need.
						Array array = Array.CreateInstance(field.FieldType.GetElementType(), 5);
						for (int n = 0; n < array.Length; n++)
						{
							array.SetValue(MakeLeaf(field.FieldType.GetElementType(), field.Name + n, script.transform), n);
						}
						field.SetValue(script, array);
					}
				}
			}
		}
	}

	static bool IsLeaf(Type type)
	{
		foreach (Type leaf in leafTypes)
		{
			if (leaf.IsAssignableFrom(type) && !type.IsAbstract)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Art gives a blank placeholder; a button or list item prefab field gets an object carrying
	/// its widget.
	/// </summary>
	static object MakeLeaf(Type type, string name, Transform parent)
	{
		if (!typeof(Component).IsAssignableFrom(type) && typeof(GameObject) != type)
		{
			return Resources.Load(name, type);
		}
		GameObject go = Make(name, parent);
		if (typeof(GameObject) == type)
		{
			if (name.StartsWith("pfbBtn"))
			{
				go.AddComponent<UIButton>();
			}
			else if (name.StartsWith("pfbListItem"))
			{
				go.AddComponent<UIListItem>();
			}
			return go;
		}
		if (typeof(Transform) == type)
		{
			return go.transform;
		}
		return go.AddComponent(type);
	}
	#endregion
}
