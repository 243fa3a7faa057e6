/*
 * Runs one form POST per instance as a coroutine on the MiniMonoBehaviour singleton. It counts the
 * requests in flight and lists them in Running so that they can be stopped. The callback gets the
 * response text, or a fixed JSON error envelope when the device is offline or the transfer fails.
 * It gets nothing if Stop disposed the request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class HttpRequest
{
    private WWW www;
    /// <summary>
    /// Has the QueryResult envelope's shape with a nonzero status, so _Post handles it in its error
    /// branch.
    /// </summary>
    private readonly string CON_ERROR_TEXT_WWW = "{\"status\":10000,\"error\":\"连接网络失败，请确保您的设备已连接网络！\\nConnect to the network fails, make sure your device is connected to the network!\",\"encrypt\":false,\"msg\":null}";

    public HttpRequest(string url, Action<String> callback, WWWForm form)
    {
        // StartCoroutine runs StartQuery up to its first yield before it returns, so a reachable
        // request is already counted and listed in Running when the constructor ends.
        Singleton<MiniMonoBehaviour>.Instance.StartCoroutine(StartQuery(url, callback, form));
    }

    public static bool APIQuerying
    {
        get
        {
            return queryCount > 0;
        }
    }

    private static int queryCount
    {
        get;
        set;
    }

    /// <summary>
    /// The requests between being sent and finishing, for APIQueryHelper.CancelRequest.
    /// </summary>
    internal static readonly List<HttpRequest> Running = new List<HttpRequest>();

    private IEnumerator StartQuery(String url, Action<String> callback, WWWForm form)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Offline requests never touch queryCount or Running, and they call back synchronously
            // from inside the constructor.
            callback(CON_ERROR_TEXT_WWW);
            yield break;
        }
        www = new WWW(url, form);
        queryCount++;
        Running.Add(this);
        // Stop sets www to null, which ends this wait on the next frame.
        while (www != null && !www.isDone)
        {
            yield return null;
        }
        queryCount--;
        Running.Remove(this);
        String result = string.Empty;
        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                result = www.text;
            }
            else
            {
                result = CON_ERROR_TEXT_WWW;
            }
            www.Dispose();
            www = null;
        }
        else
        {
            yield break;
        }
        callback(result);
    }

    public void Stop()
    {
        if (www != null)
        {
            www.Dispose();
            www = null;
        }
    }
}
