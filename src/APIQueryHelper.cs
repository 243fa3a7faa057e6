/*
 * Builds form posts for a backend API and turns their JSON replies into typed callbacks. Each
 * public method fills a string dictionary of fields, often with device data from ConfigHelper and
 * an XXTEA-encrypted device id sent as "salt". It then calls Post, which adds UrlPrefix, or
 * ExternalPost, which uses the URL as given. Both lead to _Post, which sends a WWWForm through
 * HttpRequest and unwraps the QueryResult envelope, decrypting the payload with StorageHelper.Key
 * when the reply is marked encrypted. UrlPrefix must be set before any Post call so that the
 * relative endpoint names resolve.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using com.SoltaTra.Model;

public class APIQueryHelper
{
    private static String urlPrefix;

    public APIQueryHelper()
    {

    }

    public static String UrlPrefix
    {
        get
        {
            return urlPrefix;
        }
        set
        {
            urlPrefix = value.TrimEnd('/') + "/";
        }
    }
    private static String GetFullUrl(String url)
    {
        // If UrlPrefix was never set, urlPrefix is null and the concatenation gives just the bare
        // endpoint name.
        return urlPrefix + url;
    }

    public static void QueryEarlyLearningInfo(Action<EarlyLearningInfo> callback, string flag)
    {
        String url = "get_info";
        // Field names must be distinct, because Dictionary.Add throws on a repeated key, and the
        // exception happens before any request is sent.
        Dictionary<String, String> dic = new Dictionary<string, string>();
        dic.Add("flag", flag);
        dic.Add("deviceid", ConfigHelper.DeviceId);
        dic.Add("platform", ConfigHelper.Platform);
        dic.Add("version", ConfigHelper.Version);
        dic.Add("usagetime", ConfigHelper.UsageTime);
        dic.Add("source", ConfigHelper.Source);
        dic.Add("points", EarlyLearningHelper.Basics.Points.ToString());
        dic.Add("devicemodel", ConfigHelper.DeviceModel);
        dic.Add("clicks", ConfigHelper.Clicks);
        Post(url, callback, dic);
    }

    public static void QueryMusic(int pageIndex,int categoryId,Action<List<Song>> callback)
    {
        String url = "get_music";
        Dictionary<String, String> dic = new Dictionary<string, string>();
        // Callers pass a zero-based page index and the server receives it one-based: pageIndex 0
        // is sent as "1" and 2 as "3". The page size is fixed at 16.
        dic.Add("pageIndex", (pageIndex + 1).ToString());
        dic.Add("pageSize", "16");
        dic.Add("categoryId", categoryId.ToString());
        Post(url, callback, dic);
    }

    public static void QueryMusicByName(string name,int categoryId, Action<List<Song>> callback)
    {
        String url = "get_musicbyname";
        Dictionary<String, String> dic = new Dictionary<string, string>();
        dic.Add("name", name);
        // Uses the same fixed page size as QueryMusic but sends no page index.
        dic.Add("pageSize", "16");
        dic.Add("categoryId", categoryId.ToString());
        Post(url, callback, dic);
    }
    public static void Feedback(string content, string contact, Action<string> callback)
    {
        String url = "feedback";
        Dictionary<String, String> dic = new Dictionary<string, string>();
        dic.Add("deviceid", ConfigHelper.DeviceId);
        dic.Add("content", content);
        dic.Add("contact", contact);
        // The salt is the device id encrypted with the same StorageHelper.Key that _Post uses to
        // decrypt encrypted replies.
        dic.Add("salt", XXTEA.NetEncrypt(ConfigHelper.DeviceId, StorageHelper.Key));
        Post(url, callback, dic);
    }

    public static void AwardPoints(int points,string source,Action<string> callback)
    {
        String url = "awardpoints";
        Dictionary<String, String> dic = new Dictionary<string, string>();
        dic.Add("deviceid", ConfigHelper.DeviceId);
        dic.Add("points", points.ToString());
        dic.Add("source", source);
        dic.Add("salt", XXTEA.NetEncrypt(ConfigHelper.DeviceId, StorageHelper.Key));
        Post(url, callback, dic);
    }

    public static void ContentPurchase(string contentsId, int contentType, Action<List<string>> callback)
    {
        String url = "content_purchase";
        var action = callback;
        Dictionary<String, String> dic = new Dictionary<string, string>();
        dic.Add("deviceid", ConfigHelper.DeviceId);
        dic.Add("contentsId", contentsId);
        dic.Add("contentType", contentType.ToString());
        dic.Add("salt", XXTEA.NetEncrypt(ConfigHelper.DeviceId, StorageHelper.Key));
        Post(url, action, dic);
    }
    /// <summary>
    /// Same endpoint and fields as the overload above, with phone and authcode added.
    /// </summary>
    public static void ContentPurchase(string phone, string authcode, string contentsId, int contentType, Action<List<string>> callback)
    {
        String url = "content_purchase";
        var action = callback;
        Dictionary<String, String> dic = new Dictionary<string, string>();
        dic.Add("deviceid", ConfigHelper.DeviceId);
        dic.Add("phone", phone);
        dic.Add("authcode", authcode);
        dic.Add("contentsId", contentsId);
        dic.Add("contentType", contentType.ToString());
        dic.Add("salt", XXTEA.NetEncrypt(ConfigHelper.DeviceId, StorageHelper.Key));
        Post(url, action, dic);
    }

    public static void QueryRealUrl(string url, Action<Dictionary<string, string>> callback)
    {
        String requestUrl = "get_realdownloadurl";
        Dictionary<String, String> dic = new Dictionary<string, string>();
        dic.Add("url", url);
        Post(requestUrl, callback, dic);
    }

    public static void SengSMS(string phone, Action<string> callback)
    {
        // SmsURL is used as a full URL, so the request goes through ExternalPost and skips
        // UrlPrefix. The reply still has to be a QueryResult envelope, because _Post parses it.
        String url = EarlyLearningHelper.Basics.SmsURL;
        var action = callback;
        Dictionary<String, String> dic = new Dictionary<string, string>();
        dic.Add("mobile", phone);
        ExternalPost(url, action, dic);
    }

    public static void CancelRequest()
    {
        // A stopped request ends without a callback.
        foreach (HttpRequest request in HttpRequest.Running.ToArray())
        {
            request.Stop();
        }
    }

    private static void Post<T>(String url, Action<T> callback, Dictionary<String, String> dic)
    {
        _Post(GetFullUrl(url), callback, dic);
    }

    private static void ExternalPost<T>(String url, Action<T> callback, Dictionary<String, String> dic)
    {
        _Post(url, callback, dic);
    }
    /// <summary>
    /// For every reply that arrives, the callback runs once: with parsed data on success, or with
    /// default(T) (null for reference types) otherwise. For every failure except an empty encrypted
    /// payload, SDKEvents.ErrorHandle is called after the callback.
    /// </summary>
    private static void _Post<T>(String url, Action<T> callback, Dictionary<String, String> dic)
    {
        var form = new WWWForm();
        foreach (String key in dic.Keys)
        {
            form.AddField(key, dic[key]);
        }
        new HttpRequest(url, new Action<string>(result =>
        {
            if (string.IsNullOrEmpty(result))
            {
                // The callback runs before ErrorHandle, so a callback that throws stops the error
                // report.
                callback(default(T));
                SDKEvents.ErrorHandle(-1, "请求的数据为空！");
                return;
            }
            QueryResult<T> obj;

            try
            {
                // Any LitJson exception, including one from a msg field whose shape does not match
                // T, ends in the catch below.
                obj = JsonMapper.ToObject<QueryResult<T>>(result);
            }
            catch
            {
                callback(default(T));
                SDKEvents.ErrorHandle(-1, "数据解析失败！");
                return;
            }
            if (obj.status == 0)
            {
                if (obj.encrypt)
                {
                    if (string.IsNullOrEmpty(obj.encryptmsg))
                    {
                        // An encrypted reply with an empty payload gives default(T) and reports no
                        // error.
                        callback(default(T));
                    }
                    else
                    {
                        // The decrypted text is parsed as T itself, not as another envelope.
                        string jsonData = XXTEA.NetDecrypt(obj.encryptmsg, StorageHelper.Key);
                        T data;
                        try
                        {
                            data = JsonMapper.ToObject<T>(jsonData);
                        }
                        catch
                        {
                            callback(default(T));
                            SDKEvents.ErrorHandle(-1, "数据解析失败！");
                            return;
                        }
                        callback(data);
                    }
                }
                else
                {
                    callback(obj.msg);
                }
            }
            else
            {
                callback(default(T));
                // Server failures pass on the server's own status and error text. HttpRequest's
                // offline envelope also reaches this branch, with status 10000.
                SDKEvents.ErrorHandle(obj.status, obj.error);
            }
        }), form);
    }
}
