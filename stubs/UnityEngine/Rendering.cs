// Stand-in for Unity's rendering and IMGUI types (Renderer, SpriteRenderer, TextMesh, Camera,
// Texture2D, WWW, GUILayout): nothing is drawn; they hold what the scripts set, and GUILayout.Label
// records its texts for the host to show. PNG files are written and read with BigGustave.
using System.IO;
using System.Linq;
using System.Text;
using BigGustave;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public enum SpriteDrawMode { Simple, Sliced }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public SpriteDrawMode drawMode;
        public Vector2 size = new Vector2(1, 1);
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Camera : Component
    {
        public bool orthographic;
        public float orthographicSize = 5;
        public float fieldOfView = 60;

        /// <summary>The first camera of the loaded scene.</summary>
        public static Camera main => PlayerLoop.sceneObjects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>
        /// Orthographic projection: the screen's height spans twice orthographicSize around the
        /// camera's position.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            Vector3 camera = transform.position;
            return new Vector3(camera.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                camera.y + (position.y - Screen.height / 2f) * unitsPerPixel, camera.z + position.z);
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { RGB24, RGBA32 }

    /// <summary>Pixels are indexed with y running upward, as in Unity.</summary>
    public class Texture2D : Texture
    {
        private readonly Color[] _pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => _pixels[y * width + x] = color;

        /// <summary>Unity uploads the pixels to the GPU here; there is none.</summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(width, height, true);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    Color c = _pixels[y * width + x];
                    builder.SetPixel(new Pixel(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a), false), x, height - 1 - y);
                }
            }
            return builder.Save();
        }

        internal static Texture2D Decode(byte[] bytes)
        {
            Png png = Png.Open(bytes);
            var texture = new Texture2D(png.Width, png.Height, TextureFormat.RGBA32, false);
            for (int x = 0; x < png.Width; x++)
            {
                for (int y = 0; y < png.Height; y++)
                {
                    Pixel p = png.GetPixel(x, png.Height - 1 - y);
                    texture.SetPixel(x, y, new Color32(p.R, p.G, p.B, p.A));
                }
            }
            return texture;
        }

        private static byte Byte(float value) => (byte)System.Math.Round(System.Math.Clamp(value, 0, 1) * 255);
    }

    /// <summary>Loads a file:// URL at once.</summary>
    public class WWW : System.IDisposable
    {
        private readonly byte[] _bytes;

        public WWW(string url)
        {
            _bytes = File.ReadAllBytes(new System.Uri(url).LocalPath);
        }

        public string text => Encoding.UTF8.GetString(_bytes);

        public Texture2D texture => Texture2D.Decode(_bytes);

        /// <summary>The file is read whole at the start, so there is nothing left to release.</summary>
        public void Dispose() { }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }

        public static void EndArea() { }

        public static void Label(string text, GUIStyle style) => PlayerLoop.labels.Add(text);
    }
}
