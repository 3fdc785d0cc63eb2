// Stand-in for the EZ GUI plug-in's IEZDragDrop (an object carrying user data).
/// <summary>
/// An object that carries a piece of user data.
/// </summary>
public interface IEZDragDrop
{
	object Data { get; set; }
}
