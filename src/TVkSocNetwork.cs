using UnityEngine;
using System;

[Serializable]
public class VkTokenInfo : EventArgs
{
    public string access_token;
    public int expires_in;
    public string user_id;
    public DateTime tokenRecievedTime;
}

/// <summary>
/// Carries a request and its response to event handlers; FriendsList routes the result to a page.
/// </summary>
[Serializable]
public class TVkResponseArgs : EventArgs
{
    public string request;
    public string response;
    public string Method;
    public EFriendsLists FriendsList;
	public string wwwerror;
}
