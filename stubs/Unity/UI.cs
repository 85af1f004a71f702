// Stand-in of Unity's UI components, Sprite, Texture2D, WWW and JsonUtility, with only the members
// that the scripts call. WWW makes a real HTTP GET with HttpClient, which honours http_proxy.
using System;
using System.Buffers.Binary;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public bool enabled = true;
        public float fillAmount = 1;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine
{
    public class Sprite
    {
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
    }

    /// <summary>Its size is read from the PNG header.</summary>
    public class Texture2D
    {
        public int width, height;

        internal Texture2D(byte[] png)
        {
            width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20));
        }
    }

    /// <summary>The download is done when the constructor returns; a coroutine yielding it goes on the next frame.</summary>
    public class WWW
    {
        public static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly byte[] bytes = Array.Empty<byte>();
        public readonly string error;

        public WWW(string url)
        {
            try
            {
                using var response = client.GetAsync(url).Result;
                bytes = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public string text => Encoding.UTF8.GetString(bytes);

        public Texture2D texture => new Texture2D(bytes);
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }
}
