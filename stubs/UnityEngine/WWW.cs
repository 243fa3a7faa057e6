// A stand-in for the engine's WWW and WWWForm, written from what the project's scripts call: real HTTP
// through HttpClient (GET, or POST of a form), and file:// reads, started in the constructor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Form fields, posted url-encoded.</summary>
    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) { fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? "")); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
    }

    /// <summary>A download running in the background; a coroutine yielding it waits until it is done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        /// <summary>How many WWW are not yet done.</summary>
        internal static int Pending;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        int finished;
        byte[] data;
        string err;
        long got, total;
        AssetBundle bundle;

        readonly string url;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Interlocked.Increment(ref Pending);
            Task.Run(() => Fetch(form));
        }

        async Task Fetch(WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    data = await File.ReadAllBytesAsync(url.Substring(7), cancel.Token);
                }
                else
                {
                    HttpRequestMessage req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (form != null)
                    {
                        req.Content = new ByteArrayContent(form.data);
                        req.Content.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    }
                    using (HttpResponseMessage res = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        total = res.Content.Headers.ContentLength ?? 0;
                        MemoryStream m = new MemoryStream();
                        Stream s = await res.Content.ReadAsStreamAsync(cancel.Token);
                        byte[] buf = new byte[16384];
                        for (int n; (n = await s.ReadAsync(buf, 0, buf.Length, cancel.Token)) > 0; got += n) m.Write(buf, 0, n);
                        data = m.ToArray();
                        if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            Finish();
        }

        void Finish()
        {
            if (Interlocked.Exchange(ref finished, 1) == 1) return;
            done = true;
            Interlocked.Decrement(ref Pending);
        }

        public bool isDone { get { return done; } }

        public override bool keepWaiting { get { return !done; } }

        public float progress { get { return done ? 1 : total > 0 ? (float)Interlocked.Read(ref got) / total : 0; } }

        /// <summary>Null when the download succeeded (or is still running).</summary>
        public string error { get { return done ? err : null; } }

        public byte[] bytes { get { return data ?? new byte[0]; } }

        public string text { get { return Assets.Text(bytes); } }

        string Name { get { return Path.GetFileNameWithoutExtension(url.Split('?')[0]); } }

        /// <summary>A blank texture sized from the PNG header (8x8 when the bytes are no PNG).</summary>
        public Texture2D textureNonReadable
        {
            get
            {
                Texture2D t = Assets.Image(bytes) ?? new Texture2D(8, 8);
                t.name = Name;
                return t;
            }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            AudioClip c = Assets.Wav(bytes);
            if (c) c.name = Name;
            return c;
        }

        /// <summary>The downloaded zip opened as a bundle, or null.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                try
                {
                    return bundle ?? (bundle = new AssetBundle(bytes));
                }
                catch (InvalidDataException)
                {
                    Debug.LogError("The AssetBundle '" + url + "' can't be loaded.");
                    return null;
                }
            }
        }

        /// <summary>Cancels a download still running.</summary>
        public void Dispose()
        {
            cancel.Cancel();
            Finish();
        }
    }
}
