// Stand-in for the social networking plug-in's SocialNetworkingManager (plain: no sign-in service here, so facebookLogin is never raised).
using System;

public static class SocialNetworkingManager
{
	#region Events
	public static event Action facebookLogin;
	#endregion
}
