/*
 * Declares the common interface of the social networks. TBaseSocNetwork gives each operation an
 * empty default, so a call made through TSocSystem.SelNet does nothing on a network that doesn't
 * override it, and GetUserID returns an empty string there. SocUserCoord holds two id strings.
 */
using UnityEngine;
using System;

public class SocUserCoord : MonoBehaviour
{
    public string SocID;
    public string SocUserID;
}

public class TBaseSocNetwork : MonoBehaviour
{
    public string SocNetID;

    public virtual void Login() { }
    public virtual string GetUserID() { return String.Empty; }
    public virtual void SendInviteToWall(string UserID) {}
    public virtual void SendRequestFindFriends(string NamePart="") { }

    public virtual void SendRequestGetPhotoForFriend(string IDs) { }
    public virtual void SendRequestGetPhotosForFriends(string IDs) { }
    public virtual void SendRequestGetPhotosForConfirmRequests(string IDs) { }
    public virtual void SendRequestGetPhotosForInRequests(string IDs) { }
    public virtual void SendRequestGetPhotosForOutRequests(string IDs) { }

    public virtual void Share() { }
}
