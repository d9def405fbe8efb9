using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends requests to the game server: form fields are posted to ServerUrl + the relative path,
/// and the finished WWW is handed to the callback, if one is given.
/// </summary>
public class TBaseServer : MonoBehaviour
{
	public string ServerUrl;

	public void SendRequest(string RelUrl, Dictionary<string, string> Data, Action<WWW> CallBack = null)
	{
		WWWForm Form = new WWWForm();
		foreach (KeyValuePair<string, string> Field in Data)
			Form.AddField(Field.Key, Field.Value);
		StartCoroutine(FSendRequest(ServerUrl + RelUrl, Form, CallBack));
	}

	/// <summary>
	/// A GET with no fields.
	/// </summary>
	public void SendSimpleRequest(string RelUrl, Action<WWW> CallBack)
	{
		StartCoroutine(FSendRequest(ServerUrl + RelUrl, null, CallBack));
	}

	private IEnumerator FSendRequest(string Url, WWWForm Form, Action<WWW> CallBack)
	{
		WWW www = Form == null ? new WWW(Url) : new WWW(Url, Form);
		yield return www;
		if (CallBack != null)
			CallBack(www);
	}
}
