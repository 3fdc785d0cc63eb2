// Stand-in for the EZ GUI plug-in's UIScrollList (a scrolling list of items made from prefabs).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of items, each a clone of a prefab made a child of the list. A tapped item becomes the
/// selected item; the list's input delegates get the TAP and then its methodToInvoke runs on
/// scriptWithMethodToInvoke.
/// </summary>
public class UIScrollList : MonoBehaviour
{
	#region Fields
	/// <summary>A disabled list ignores taps.</summary>
	public bool controlIsEnabled = true;
	/// <summary>The script whose method named methodToInvoke a tapped item calls.</summary>
	public MonoBehaviour scriptWithMethodToInvoke;
	/// <summary>The name of the method (no arguments, any access) a tapped item calls.</summary>
	public string methodToInvoke = "";

	protected List<IUIListObject> m_Items;
	protected IUIListObject m_SelectedItem;
	protected float m_ScrollPosition;
	protected EZInputDelegate m_InputDelegate;
	#endregion

	#region Layout
	/// <summary>
	/// The list lays out its items each frame and shows them (there is no clipping here).
	/// </summary>
	void LateUpdate()
	{
		foreach (IUIListObject item in Items)
		{
			Component control = item as Component;
			if (null != control && !control.gameObject.activeSelf)
			{
				control.gameObject.SetActive(true);
			}
		}
	}
	#endregion

	#region Items
	protected List<IUIListObject> Items
	{
		get
		{
			if (null == m_Items)
			{
				m_Items = new List<IUIListObject>();
			}
			return m_Items;
		}
	}

	public int Count
	{
		get { return Items.Count; }
	}

	public IUIListObject SelectedItem
	{
		get { return m_SelectedItem; }
	}

	/// <summary>
	/// Clones the prefab as the last item, a child of the list. The clone's list-item control (a
	/// UIListItem or UIListItemContainer) is the item; a prefab without one gets a UIListItem.
	/// </summary>
	public IUIListObject CreateItem(GameObject prefab)
	{
		return CreateItem(prefab, null);
	}

	public IUIListObject CreateItem(GameObject prefab, string text)
	{
		GameObject go = (GameObject)Instantiate(prefab);
		go.transform.parent = transform;
		AutoSpriteControlBase item = go.GetComponent<AutoSpriteControlBase>();
		if (null == item)
		{
			item = go.AddComponent<UIListItem>();
		}
		if (null != text)
		{
			item.Text = text;
		}
		Items.Add(item);
		return item;
	}

	public IUIListObject GetItem(int index)
	{
		if (index < 0 || index >= Items.Count)
		{
			return null;
		}
		return Items[index];
	}

	public void ClearList(bool destroy)
	{
		if (destroy)
		{
			foreach (IUIListObject item in Items)
			{
				AutoSpriteControlBase control = item as AutoSpriteControlBase;
				if (null != control)
				{
					Destroy(control.gameObject);
				}
			}
		}
		Items.Clear();
		m_SelectedItem = null;
		m_ScrollPosition = 0f;
	}

	/// <summary>Selects the item without acting on it.</summary>
	public void SetSelectedItem(int index)
	{
		IUIListObject item = GetItem(index);
		if (null != item)
		{
			m_SelectedItem = item;
		}
	}
	#endregion

	#region Scrolling
	/// <summary>Scrolls so the item shows (the position is kept: nothing is drawn here).</summary>
	public void ScrollToItem(int index, float scrollTime)
	{
		if (0 < Items.Count)
		{
			ScrollListTo((float)index / Items.Count);
		}
	}

	/// <summary>Scrolls to a position from 0 (top) to 1 (bottom).</summary>
	public void ScrollListTo(float position)
	{
		m_ScrollPosition = (position < 0f) ? 0f : ((position > 1f) ? 1f : position);
	}
	#endregion

	#region Input
	public void AddInputDelegate(EZInputDelegate del)
	{
		m_InputDelegate += del;
	}

	/// <summary>
	/// A tap on item INDEX: it becomes the selected item and gets the tap itself, the list's input
	/// delegates get TAP and, unless one set NO_CHANGE, methodToInvoke runs. Returns why it could
	/// not be tapped, or null.
	/// </summary>
	public string TapItem(int index)
	{
		if (!controlIsEnabled || !enabled || !gameObject.activeInHierarchy)
		{
			return "the list is not enabled";
		}
		AutoSpriteControlBase item = GetItem(index) as AutoSpriteControlBase;
		if (null == item)
		{
			return "no item " + index + " (the list holds " + Items.Count + ")";
		}
		if (!item.IsTappable())
		{
			return "item " + index + " is hidden or disabled";
		}
		m_SelectedItem = item;
		item.Tap();
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		if (null != m_InputDelegate)
		{
			m_InputDelegate(ref ptr);
		}
		if (POINTER_INFO.INPUT_EVENT.NO_CHANGE != ptr.evt)
		{
			AutoSpriteControlBase.InvokeByName(scriptWithMethodToInvoke, methodToInvoke);
		}
		return null;
	}
	#endregion
}
