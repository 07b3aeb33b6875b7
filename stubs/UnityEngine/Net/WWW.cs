// Stand-in for UnityEngine.WWW and AssetBundle: real HTTP (and file://) requests through HttpClient in the background.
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

        public void Dispose()
        {
        }
    }

    public class AssetBundle : Object
    {
        readonly byte[] m_bytes;

        internal AssetBundle(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public Object mainAsset
        {
            get { return EngineLoop.BuildAsset(() => new GameObject("AssetBundle")); }
        }

        public Object Load(string name)
        {
            return Load(name, typeof(Texture2D));
        }

        public Object Load(string name, Type type)
        {
            Object asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
    }
}
