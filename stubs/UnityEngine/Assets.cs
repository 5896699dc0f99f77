// Stand-in for Unity's assets and the components that show or play them: Texture2D, TextAsset,
// Sprite, SpriteRenderer, BoxCollider2D, AudioClip, AudioSource, Animator, and Resources.Load,
// which reads the Resources folder that ships beside the program. Nothing is drawn: the renderer
// is not rebuilt. Audio prints one line per event instead of sounding.
using System.IO;

namespace UnityEngine
{
    public enum TextAlignment { Left, Center, Right }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// In this stub the texture, rect, pivot and pixelsPerUnit are ignored and an empty sprite
        /// is returned, whereas Unity builds the sprite from them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite();
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset = Vector2.zero;

        /// <summary>
        /// This stub's test ignores the transform's rotation, unlike a Unity collider, which turns
        /// with its object.
        /// </summary>
        internal bool Contains(Vector3 point)
        {
            Vector3 scale = transform.lossyScale, centre = transform.position + offset;
            return Mathf.Abs(point.x - centre.x) <= Mathf.Abs(size.x * scale.x) / 2 && Mathf.Abs(point.y - centre.y) <= Mathf.Abs(size.y * scale.y) / 2;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; Print("play"); }
        public void Pause() { isPlaying = false; Print("pause"); }
        public void Stop() { isPlaying = false; Print("stop"); }

        private void Print(string what) { System.Console.WriteLine("audio: music " + what + " " + (clip != null ? clip.name : "")); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            System.Console.WriteLine("audio: sound " + (clip != null ? clip.name : "(no clip)"));
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// In this stub nothing happens, whereas Unity's Animator switches to the named state.
        /// </summary>
        public void Play(string stateName) { }
    }

    public static class Resources
    {
        /// <summary>Where the Resources folder is; by default the one copied beside the program.</summary>
        public static string Root = Path.Combine(System.AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? ""), stem = Path.GetFileName(path);
            if (!Directory.Exists(dir))
                return null;
            foreach (var file in Directory.GetFiles(dir, stem + ".*"))
            {
                Object asset = null;
                if (typeof(T) == typeof(AudioClip) && file.EndsWith(".wav"))
                    asset = new AudioClip();
                else if (typeof(T) == typeof(Texture2D) && file.EndsWith(".png"))
                {
                    byte[] png = File.ReadAllBytes(file);
                    asset = new Texture2D(BigEndian(png, 16), BigEndian(png, 20));
                }
                else if (typeof(T) == typeof(TextAsset) && !file.EndsWith(".wav") && !file.EndsWith(".png"))
                    asset = new TextAsset(File.ReadAllText(file));
                if (asset != null)
                {
                    asset.name = stem;
                    return (T)asset;
                }
            }
            return null;
        }

        private static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
    }
}
