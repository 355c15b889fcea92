// Stand-in for Unity's UI and audio components (UnityEngine.UI, AudioSource): they hold their
// values and draw nothing; an AudioSource prints what it would play.
using System;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;

        public void Play() => Console.WriteLine($"AudioSource plays {clip?.name} at volume {volume:0.###}");

        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"AudioSource plays {clip?.name} once at volume {volume:0.###}");
    }
}
