using UnityEngine;

/// <summary>
/// Short-hand for Debug.Log, with string.Format style arguments.
/// </summary>
public static class Dbug
{
	#region public methods
	
	public static void log(string message)
	{
		Debug.Log(message);
	}
	
	public static void log(string format, params object[] args)
	{
		Debug.Log(string.Format(format, args));
	}
	
	#endregion
}
