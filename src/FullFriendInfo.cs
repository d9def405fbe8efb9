/*
 * Serializable leaderboard entry for a friend, the player or a bot; unset IDs default to "0".
 */
using UnityEngine;

[System.Serializable]
public class FullFriendInfo
{
    public string UID = "0";
    public int Level;
    public int Score2048;
    public string Name = "";
    public string SocNet = "0";
    public string SocNetID = "0";
    public string vk_id = "0";
    public string fb_id = "0";
    public Texture Photo;
}
