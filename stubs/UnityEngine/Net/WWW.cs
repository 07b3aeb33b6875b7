// Stand-in for UnityEngine.WWW and AssetBundle: real HTTP (and file://) requests through HttpClient in the background;
// a request over the network fails while Application.internetReachability is NotReachable. A bundle here is a text
// file that names the assets it holds, one a line (the first is its main asset).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task m_task;
        byte[] m_bytes = new byte[0];
        string m_error;

        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            if (Application.internetReachability == NetworkReachability.NotReachable && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                m_error = "Cannot connect to destination host";
                m_task = Task.CompletedTask;
                return;
            }
            m_task = Task.Run(() => Fetch(url));
        }

        async Task Fetch(string address)
        {
            try
            {
                if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = address.Substring("file://".Length);
                    while (path.StartsWith("//"))
                    {
                        path = path.Substring(1);
                    }
                    m_bytes = File.ReadAllBytes(path);
                    return;
                }
                using (HttpResponseMessage response = await s_client.GetAsync(address))
                {
                    m_bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_error = e.GetBaseException().Message;
            }
        }

        public bool isDone
        {
            get { return m_task.IsCompleted; }
        }

        public string error
        {
            get { return isDone ? m_error : null; }
        }

        public byte[] bytes
        {
            get
            {
                m_task.Wait();
                return m_bytes;
            }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public AssetBundle assetBundle
        {
            get { return new AssetBundle(bytes); }
        }

        /// <summary>
        /// This does nothing, unlike Unity, where Dispose releases the request; here a fetch still
        /// under way keeps running.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AssetBundle : Object
    {
        readonly string[] m_names;

        internal AssetBundle(byte[] bytes)
        {
            m_names = Encoding.UTF8.GetString(bytes).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public Object mainAsset
        {
            get { return m_names.Length == 0 ? null : EngineLoop.BuildAsset(() => new GameObject(m_names[0])); }
        }

        public Object Load(string name)
        {
            // Any listed name gives a fresh Texture2D carrying that name, whatever kind of asset
            // it is, unlike Unity, which loads the stored asset with its own type.
            return Array.IndexOf(m_names, name) < 0 ? null : new Texture2D { name = name };
        }
    }
}
