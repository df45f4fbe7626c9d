using UnityEngine;

/// <summary>
/// A messenger user as read from the profile and friend list replies.
/// </summary>
public class KakaoUser
{
	public string userID = string.Empty;
	public string nickname = string.Empty;
	/// <summary>
	/// The friend nickname, or nickname when that is empty.
	/// </summary>
	public string f_Nick = string.Empty;
	public string image_url = string.Empty;
	public bool messageBlock;
}
