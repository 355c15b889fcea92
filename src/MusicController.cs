/*
 * Plays a track, chosen by index, on its AudioSource at the given volume; the index must lie
 * within tracks.
 */
using UnityEngine;

public class MusicController : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip[] tracks;

    public void ChangeTrack(int track, float volume)
    {
        audioSource.clip = tracks[track];
        audioSource.volume = volume;
        audioSource.Play();
    }
}
