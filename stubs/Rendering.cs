// Stand-in for Unity's rendering, animation and audio: nothing is drawn or played. Renderers keep
// their material and enabled flag, the animator its flags, and a sound played is written to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material;
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Animator : Behaviour
    {
        internal readonly SortedDictionary<string, bool> flags = new SortedDictionary<string, bool>();
        public void SetBool(string name, bool value) => flags[name] = value;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("[AudioSource] PlayOneShot " + clip.name);
    }

    public class Camera : Behaviour
    {
        const float PixelsPerUnit = 40f;

        public static Camera main =>
            GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>A plain projection: the screen centre plus the offset from the camera in pixels.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(Screen.width / 2f + offset.x * PixelsPerUnit, Screen.height / 2f + offset.y * PixelsPerUnit, offset.z);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
