// Stand-in for the EZ GUI plug-in's IUIListObject (an item of a UIScrollList).
/// <summary>
/// An item held by a UIScrollList: its text and its data.
/// </summary>
public interface IUIListObject : IEZDragDrop
{
	string Text { get; set; }
}
