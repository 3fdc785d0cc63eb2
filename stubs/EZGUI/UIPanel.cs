// Stand-in for the EZ GUI plug-in's UIPanel (the ordinary panel, a UIPanelBase).
/// <summary>
/// The ordinary panel (see UIPanelBase).
/// </summary>
public class UIPanel : UIPanelBase
{
}
