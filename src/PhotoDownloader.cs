/*
 * Downloads profile photos in two ways. The uid-keyed path keeps one PhotoDownloadData per uid and
 * records a VK URL and a Facebook URL. It runs at most one coroutine per uid at a time, which
 * tries one network and then falls back to the other. Success is reported through
 * OnDownloadFinishEvent, and the texture is kept for GetTexture. The plain Download path caches
 * nothing and raises DownloadFinished with the finished WWW plus the caller's list, index and
 * validation strings, whatever the result; TSocSystem subscribes to that event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class TPhotoDownloaderArgs : EventArgs
{
    public WWW www;
    public EFriendsLists FriendsList;
    public string Index;
    public string Validation;
}


/// <summary>
/// State for one uid. The Tried flags make each network's URL be requested at most once for the
/// life of the entry, whether it succeeds or not.
/// </summary>
public class PhotoDownloadData
{
    public PhotoDownloadStatus m_Status;
    public Texture m_Texture;

    public bool m_TriedVk = false;
    public bool m_TriedFb = false;

    public string m_VkPhotoUrl;
    public string m_FbPhotoUrl;
}

public class TPhotoDownloader : MonoBehaviour
{    
    /// <summary>
    /// Entries are created on first lookup by GetPhotoData or GetPhotoStatus and are never removed.
    /// </summary>
    private Dictionary<string, PhotoDownloadData> m_Photos = new Dictionary<string, PhotoDownloadData>();

    /// <summary>
    /// {0} takes the Facebook id; the URL asks for a 100 by 100 square picture.
    /// </summary>
    private static string FB_LINK = "https://graph.facebook.com/{0}/picture?type=square&width=100&height=100&redirect=true";

    public event EventHandler<TPhotoDownloaderArgs> DownloadFinished;
    public Action<string, Texture> OnDownloadFinishEvent;

    public PhotoDownloadData GetPhotoData(string uid)
    {
        if (!m_Photos.ContainsKey(uid))
        {
            var data = new PhotoDownloadData();
            m_Photos.Add(uid, data);
            return data;
        }
        else
            return m_Photos[uid];
    }

    /// <summary>
    /// As in GetPhotoData, an unknown uid gets a new entry, and the enum's default status is
    /// returned.
    /// </summary>
    public PhotoDownloadStatus GetPhotoStatus(string uid)
    {
        if (!m_Photos.ContainsKey(uid))
        {
            var data = new PhotoDownloadData();
            m_Photos.Add(uid, data);
            return data.m_Status;
        }
        else
            return m_Photos[uid].m_Status;
    }

    /// <summary>
    /// Creates no entry. It also returns null for a known uid whose download has not succeeded.
    /// </summary>
    public Texture GetTexture(string uid)
    {
        if (!m_Photos.ContainsKey(uid))
        {
            Debug.LogError("No photo texture for needed uid");
            return null;
        }

        return m_Photos[uid].m_Texture;
    }


    /// <summary>
    /// The URL is stored even while a download runs, so FDownload's fallback can pick it up; a new
    /// coroutine starts only when none is InProgress. A socNet other than vk or fb stores nothing,
    /// and FDownload then logs an empty URL.
    /// </summary>
    public void DownloadPhotoByUrl(string uid, string photoUrl, ESocNets socNet)
    {
        var photoData = GetPhotoData(uid);
        if (photoData == null)
        {
            Debug.LogError("photoData is null");
            return;
        }

        if (photoData.m_Status == PhotoDownloadStatus.Downloaded)
            return;

        if (String.IsNullOrEmpty(photoUrl))
        {
            Debug.LogError("Photo download link is null or empty");
            return;
        }

        switch (socNet)
        {
            case ESocNets.vk:
                photoData.m_VkPhotoUrl = photoUrl;
                break;
            case ESocNets.fb:
                photoData.m_FbPhotoUrl = photoUrl;
                break;
        }

        if (photoData.m_Status != PhotoDownloadStatus.InProgress)
            StartCoroutine(FDownload(uid, photoData, socNet));
    }

    /// <summary>
    /// Builds the URL from FB_LINK. Once Facebook has been tried for this uid, whether it worked or
    /// failed, later calls return at once.
    /// </summary>
    public void DownloadPhotoByFbId(string uid, string fbId)
    {
        var photoData = GetPhotoData(uid);
        if (photoData == null)
        {
            Debug.LogError("photoData is null");
            return;
        }

        if (photoData.m_Status == PhotoDownloadStatus.Downloaded)
            return;

        if (String.IsNullOrEmpty(fbId))
        {
            Debug.LogError("fbId is null or empty");
            return;
        }

        if (photoData.m_TriedFb)
            return;

        photoData.m_FbPhotoUrl = String.Format(FB_LINK, fbId);

        if (photoData.m_Status != PhotoDownloadStatus.InProgress)
            StartCoroutine(FDownload(uid, photoData, ESocNets.fb));
    }

    /// <summary>
    /// Makes at most two requests: first the chosen network, then the other network's URL if it is
    /// set and untried. The status is InProgress while a request runs; if both fail, it is None
    /// again and no event fires.
    /// </summary>
    private IEnumerator FDownload(string uid, PhotoDownloadData photoData, ESocNets socNet)
    {
        string _request = string.Empty;
        switch (socNet)
        {
            case ESocNets.vk:
                if (photoData.m_TriedVk)
                {
                    Debug.LogError("This soc net already used");
                    yield break;
                }
                photoData.m_TriedVk = true;
                _request = photoData.m_VkPhotoUrl;
                break;
            case ESocNets.fb:
                if (photoData.m_TriedFb)
                {
                    Debug.LogError("This soc net already used");
                    yield break;
                }
                photoData.m_TriedFb = true;
                _request = photoData.m_FbPhotoUrl;
                break;
        }

        if (String.IsNullOrEmpty(_request))
        {
            Debug.LogError("Request url is empty");
            yield break;
        }
        
        WWW www;
        // InProgress is set just before the request, so calls made in the meantime only record
        // URLs.
        photoData.m_Status = PhotoDownloadStatus.InProgress;
        www = new WWW(System.Uri.EscapeUriString(_request));
        yield return www;

        if (String.IsNullOrEmpty(www.error) && www.texture != null)
        {
            photoData.m_Texture = www.texture;
            photoData.m_Status = PhotoDownloadStatus.Downloaded;
            if (OnDownloadFinishEvent != null)
                OnDownloadFinishEvent(uid, photoData.m_Texture);
            yield break;
        }

        // Fallback: VK is tried first if it is untried and set, otherwise Facebook. For example, a
        // failed fb start with a VK URL present tries VK, and a failed vk start tries Facebook.
        photoData.m_Status = PhotoDownloadStatus.None;
        _request = string.Empty;
        if (!photoData.m_TriedVk && !String.IsNullOrEmpty(photoData.m_VkPhotoUrl))
        {
            photoData.m_TriedVk = true;
            _request = photoData.m_VkPhotoUrl;
        }
        else if (!photoData.m_TriedFb && !String.IsNullOrEmpty(photoData.m_FbPhotoUrl))
        {
            photoData.m_TriedFb = true;
            _request = photoData.m_FbPhotoUrl;
        }
        if (String.IsNullOrEmpty(_request))
            yield break;

        photoData.m_Status = PhotoDownloadStatus.InProgress;
        www = new WWW(System.Uri.EscapeUriString(_request));
        yield return www;
        // The status is reset before the check, so a failed second try leaves it at None.
        photoData.m_Status = PhotoDownloadStatus.None;
        if (String.IsNullOrEmpty(www.error) && www.texture != null)
        {
            photoData.m_Texture = www.texture;
            photoData.m_Status = PhotoDownloadStatus.Downloaded;
            if (OnDownloadFinishEvent != null)
                OnDownloadFinishEvent(uid, photoData.m_Texture);
        }
    }


    /// <summary>
    /// The handler is copied to a local first, so an unsubscribe between the null check and the
    /// call cannot null it.
    /// </summary>
    protected virtual void onDownloadFinished(TPhotoDownloaderArgs PhotoData)
    {
        var handler = DownloadFinished;
        if (handler != null)
        {
            handler(this, PhotoData);
        }
    }

    /// <summary>
    /// Each call starts its own request; nothing is cached or merged by URL.
    /// </summary>
    public void Download(string PhotoUrl, EFriendsLists FriendsList, string Index, string Validation)
    {
        StartCoroutine(FDownload(PhotoUrl, FriendsList, Index, Validation));
    }

    private IEnumerator FDownload(string PhotoUrl, EFriendsLists FriendsList, string Index, string Validation)
    {
        WWW www;
        www = new WWW(System.Uri.EscapeUriString(PhotoUrl));
        yield return www;
        TPhotoDownloaderArgs PhotoData = new TPhotoDownloaderArgs();
        PhotoData.FriendsList = FriendsList;
        PhotoData.Index = Index;
        PhotoData.Validation = Validation;
        PhotoData.www = www;

        onDownloadFinished(PhotoData);
    } 
}
