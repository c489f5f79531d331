/*
 * Stand-in for UnityEngine's downloads and assets: WWW (a real HTTP fetch with HttpClient, so a
 * proxy setting reaches it), AssetBundle (no bundle format is rebuilt: a bundle file's content is
 * what the host registered for its file name), textures (a real JPEG through StbImageWriteSharp),
 * Material, Shader, Sprite, Mesh and AudioClip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true, because every operation here finishes before it is returned, while Unity's
        /// operations report false until they are done.
        /// </summary>
        public bool isDone { get { return true; } }
    }

    public sealed class WWW : IDisposable
    {
        private AssetBundle bundle;

        /// <summary>
        /// The download completes inside the constructor and blocks the caller, whereas Unity's WWW
        /// downloads in the background; progress is therefore always 1.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            bytes = new byte[0];
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult())
                {
                    if (response.IsSuccessStatusCode) bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    else error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (HttpRequestException e)
            {
                error = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host"
                    : e.HttpRequestError == HttpRequestError.ConnectionError ? "Cannot connect to destination host"
                    : e.Message;
            }
            catch (TaskCanceledException)
            {
                error = "Request timeout";
            }
        }

        public string url { get; }
        public byte[] bytes { get; }
        public string error { get; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public float progress { get { return 1; } }
        public bool isDone { get { return true; } }
        // As in Unity: null when the download failed, and the same bundle on every read.
        public AssetBundle assetBundle { get { return error != null ? null : bundle ?? (bundle = AssetBundle.Open(new Uri(url).Segments.Last())); } }
        public void Dispose() { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        private readonly string[] bundles;
        public AssetBundleManifest(params string[] bundles) { this.bundles = bundles; name = "AssetBundleManifest"; }
        /// <summary>
        /// The hash comes from the bundle name, not from the bundle's content as in Unity.
        /// </summary>
        public Hash128 GetAssetBundleHash(string assetBundleName) { return bundles.Contains(assetBundleName) ? Hash128.Compute(assetBundleName) : default(Hash128); }
    }

    public class AssetBundle : Object
    {
        internal static readonly Dictionary<string, (string name, Object[] assets)> registry = new Dictionary<string, (string, Object[])>();
        private static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        private Object[] assets;

        internal static void Reset()
        {
            registry.Clear();
            loaded.Clear();
        }

        internal static AssetBundle Open(string fileName)
        {
            if (!registry.TryGetValue(fileName, out var content))
            {
                Debug.LogError("Unable to read header from archive file: " + fileName);
                return null;
            }
            var bundle = new AssetBundle { name = content.name, assets = content.assets };
            loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            if (File.Exists(path)) return new AssetBundleCreateRequest { assetBundle = Open(Path.GetFileName(path)) };
            Debug.LogError("Unable to open archive file: " + path);
            return new AssetBundleCreateRequest();
        }

        public Object LoadAsset(string name) { return Find(name, typeof(Object)); }

        public AssetBundleRequest LoadAssetAsync<T>(string name) { return new AssetBundleRequest { asset = Find(name, typeof(T)) }; }

        public T[] LoadAllAssets<T>() where T : Object { return m_destroyed ? new T[0] : assets.OfType<T>().ToArray(); }

        private Object Find(string name, Type type)
        {
            Object asset = m_destroyed ? null : assets.FirstOrDefault(a => type.IsInstanceOfType(a) && string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
            if (asset == null) Debug.LogError("Asset '" + name + "' not found in bundle " + this.name);
            return asset;
        }

        /// <summary>
        /// unloadAllLoadedObjects is ignored; Unity destroys the loaded assets when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            m_destroyed = true;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle bundle in loaded.ToArray()) bundle.Unload(unloadAllObjects);
        }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        private readonly byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = Enumerable.Repeat((byte)255, width * height * 4).ToArray();
        }

        // Nothing is drawn here: the screen and every render texture read as blank (black) pixels.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
                for (int x = destX; x < Math.Min(width, destX + (int)source.width); x++)
                    Array.Clear(pixels, (y * width + x) * 4, 3);
        }

        /// <summary>
        /// Does nothing, whereas Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToJPG()
        {
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(pixels, width, height, ColorComponents.RedGreenBlueAlpha, stream, 75);
                return stream.ToArray();
            }
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Ignores the texture, rect and pivot; Unity builds the sprite from that area of the
        /// texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
    }

    public class Mesh : Object { }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name yields a shader, whereas Unity returns null for one it cannot find.
            if (!shaders.TryGetValue(name, out Shader shader)) shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; name = shader.name; }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            foreach (var t in source.textures) textures[t.Key] = t.Value;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }
}
