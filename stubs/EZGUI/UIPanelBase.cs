// Stand-in for the EZ GUI plug-in's UIPanelBase (the base of a panel a UIPanelManager brings in and dismisses).
using UnityEngine;

/// <summary>
/// A panel: the GameObject holding one screen's widgets, a child of a UIPanelManager. Bringing it
/// in activates the object (its scripts get OnEnable each time); dismissing deactivates it.
/// </summary>
public class UIPanelBase : MonoBehaviour
{
}
