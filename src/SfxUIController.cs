using UnityEngine;

/// <summary>
/// Plays the UI's sounds: one clip for each SfxUI value, in its order.
/// </summary>
public class SfxUIController : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip[] clips;

    public void PlaySound(SfxUI sound)
    {
        audioSource.PlayOneShot(clips[(int)sound]);
    }
}
