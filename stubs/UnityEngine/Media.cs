// Stands in for Unity's engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): the
// camera, renderers, blank art and audio placeholders, UI text and scene loading the game's scripts
// call. Nothing is drawn; the audio device is a line printed per clip played or stopped. Not the
// real engine.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect = 16f / 9f;
        public int pixelWidth = 1280;
        public int pixelHeight = 720;

        /// <summary>
        /// The camera on the GameObject tagged "MainCamera".
        /// </summary>
        public static Camera main => Host.Components.OfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");

        /// <summary>
        /// Orthographic: (0, 0) is the bottom left of the view, (1, 1) the top right; z is the
        /// distance in front of the camera.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var p = transform.position;
            return new Vector3(p.x + (v.x * 2 - 1) * orthographicSize * aspect, p.y + (v.y * 2 - 1) * orthographicSize, p.z + v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
        public int sortingOrder;
        public bool enabled = true;
    }

    /// <summary>
    /// Blank art: a name only.
    /// </summary>
    public class Sprite : Object
    {
    }

    /// <summary>
    /// A blank clip: a name only.
    /// </summary>
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
            Console.WriteLine($"sound: plays {clip?.name}");
        }

        public void Stop()
        {
            Console.WriteLine($"sound: stops {clip?.name}");
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>
        /// Takes effect after the current frame, when the host loads it.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Host.SceneToLoad = sceneName;
        }

        public static Scene GetActiveScene() => new Scene { name = Host.ActiveScene };
    }
}
