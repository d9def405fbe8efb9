/// <summary>
/// A Facebook friend chosen in the invite dialog, sent to the server one at a time; user_name
/// stays empty when Facebook gives no name.
/// </summary>
[System.Serializable]
public class FbFriendInfo
{
    public string soc_userid;
    public string user_name = string.Empty;
    public string photo_url;
}
