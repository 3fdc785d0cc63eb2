// Stand-in for the EZ GUI plug-in's UIPanelManager (shows one of its child panels at a time).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds panels: the UIPanelBase components on its child GameObjects (a child without one is given
/// a UIPanel). One panel at a time is current and active; BringIn activates a panel by its object's
/// name (or child index) and deactivates the current one; Dismiss deactivates the current one.
/// The panels start active so that every Start runs; at its first Update the manager hides all
/// but the current panel, the one brought in before then (if any).
/// </summary>
public class UIPanelManager : MonoBehaviour
{
	#region Fields
	protected UIPanelBase m_CurrentPanel;
	protected bool m_IsSetUp;
	#endregion

	#region Properties
	public UIPanelBase CurrentPanel
	{
		get { return m_CurrentPanel; }
	}
	#endregion

	#region Unity messages
	void Update()
	{
		if (!m_IsSetUp)
		{
			SetUp();
		}
	}
	#endregion

	#region Panels
	/// <summary>The panels, in child order.</summary>
	List<UIPanelBase> Panels
	{
		get
		{
			List<UIPanelBase> panels = new List<UIPanelBase>();
			foreach (Transform child in transform)
			{
				UIPanelBase panel = child.GetComponent<UIPanelBase>();
				if (null == panel)
				{
					panel = child.gameObject.AddComponent<UIPanel>();
				}
				panels.Add(panel);
			}
			return panels;
		}
	}

	UIPanelBase FindPanel(string panelName)
	{
		foreach (UIPanelBase panel in Panels)
		{
			if (panel.name == panelName)
			{
				return panel;
			}
		}
		return null;
	}

	/// <summary>Hides all panels but the current one (the one brought in already, if any).</summary>
	void SetUp()
	{
		m_IsSetUp = true;
		foreach (UIPanelBase panel in Panels)
		{
			if (panel != m_CurrentPanel)
			{
				panel.gameObject.SetActive(false);
			}
		}
		if (null != m_CurrentPanel)
		{
			m_CurrentPanel.gameObject.SetActive(true);
		}
	}
	#endregion

	#region Bringing in and dismissing
	/// <summary>Shows the panel of that name and hides the current one; an unknown name does nothing.</summary>
	public void BringIn(string panelName)
	{
		UIPanelBase panel = FindPanel(panelName);
		if (null == panel)
		{
			Debug.Log("UIPanelManager " + name + ": no panel " + panelName);
			return;
		}
		BringIn(panel);
	}

	/// <summary>Shows the panel at that child index and hides the current one.</summary>
	public void BringIn(int index)
	{
		List<UIPanelBase> panels = Panels;
		if (0 <= index && index < panels.Count)
		{
			BringIn(panels[index]);
		}
	}

	public void BringIn(UIPanelBase panel)
	{
		if (panel == m_CurrentPanel && panel.gameObject.activeSelf)
		{
			return;
		}
		if (null != m_CurrentPanel && panel != m_CurrentPanel)
		{
			m_CurrentPanel.gameObject.SetActive(false);
		}
		m_CurrentPanel = panel;
		panel.gameObject.SetActive(true);
	}

	/// <summary>Hides the current panel; then there is none.</summary>
	public void Dismiss()
	{
		if (null != m_CurrentPanel)
		{
			m_CurrentPanel.gameObject.SetActive(false);
		}
		m_CurrentPanel = null;
	}
	#endregion
}
