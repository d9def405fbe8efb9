/*
 * Plain [Serializable] record classes for social friend requests, user and friend profiles,
 * request counts and a single rating entry. Every field is a public string, including
 * numeric-looking ones such as level, score_2048 and pos, so callers must parse them before doing
 * arithmetic.
 */
using UnityEngine;
using System;

[Serializable]
public class JsonRequestsToFriends
{
    public string uid;
    public string user_name;
    public string socnet;
    public string soc_userid;
    public string owner_socnet;
    public string owner_soc_userid;
}

[Serializable]
public class JsonFullUserInfo
{
    public string uid;
    public string user_name;
    public string level;
    public string score_2048;
    public string vk_id;
    public string fb_id;
}

[Serializable]
public class JsonFullFriendInfo
{
    public string uid;
    public string user_name;
    public string level;
    public string score_2048;
    public string friend_socnet;
    public string friend_soc_userid;
    public string vk_id;
    public string fb_id;
}

[Serializable]
public class JsonRequestsCount
{
    public string InRequests;
    public string OutRequests;
    public string ConfirmRequests;
}

[Serializable]
public class JsonRatingOneUser
{
    public string rating;
    public string user_name;
    public string uid;
    public string pos;
}
