// A plain stand-in for the Unity engine: animation, sound, sprites, canvases and Unity UI hold their state and draw nothing.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1;
        /// <summary>The trigger set last, for the host's screen (a dying unit shows Die).</summary>
        public string trigger;

        public void SetBool(string name, bool value) { }
        public void SetTrigger(string name) => trigger = name;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        /// <summary>The clip played last, for the host's screen.</summary>
        public AudioClip played;

        public void PlayOneShot(AudioClip clip) => played = clip;
    }

    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class Canvas : Behaviour
    {
    }

    public static class Debug
    {
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.Advertisements
{
    /// <summary>A plain stand-in for Unity Ads: an ad is always ready here, and showing one only records its placement.</summary>
    public static class Advertisement
    {
        public static readonly List<string> shown = new();

        public static bool IsReady(string placementId) => true;
        public static void Show(string placementId) => shown.Add(placementId);
    }
}
