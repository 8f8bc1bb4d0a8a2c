/*
 * Plays game audio through one AudioSource, kept as a scene-wide singleton. PlayStartSound plays
 * the start clip and enables a background sequence that Update advances whenever the source is
 * idle, cycling through normalSounds in order. PlayHappySound and PlayMissedSound add a random
 * clip from their list as one-shots. PlayEndSound stops the sequence and replays the start clip
 * three times, half a second apart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    [SerializeField] AudioSource audioSource;
    [SerializeField] List<AudioClip> happySounds;
    [SerializeField] List<AudioClip> missedSounds;
    [SerializeField] List<AudioClip> normalSounds;
    [SerializeField] AudioClip sootClip;
    bool allowNormalSound;

    void Reset()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void Awake()
    {
        // A later instance destroys its own GameObject, so Instance keeps the first one.
        if (Instance != null)
        {
            Debug.LogWarning("there are two sound manager in the scene");
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    public void PlayStartSound()
    {
        audioSource.PlayOneShot(sootClip);
        allowNormalSound = true;
    }

    public void PlayHappySound()
    {
        PlayFromList(happySounds);
    }

    public void PlayMissedSound()
    {
        PlayFromList(missedSounds);
    }

    public void PlayEndSound()
    {
        // Cleared first so Update does not start a normal clip once the coroutine stops the
        // source.
        allowNormalSound = false;
        StartCoroutine(_PlayEndSound());
    }

    void PlayFromList(List<AudioClip> clips)
    {
        if(clips.Count <= 0)
        {
            return;
        }

        // The integer overload excludes the maximum, so with three clips the index is 0, 1 or 2.
        int randomIndex = Random.Range(0, clips.Count);
        audioSource.PlayOneShot(clips[randomIndex]);
    }

    IEnumerator _PlayEndSound()
    {
        audioSource.Stop();
        audioSource.clip = sootClip;

        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForSeconds(.5f);
            audioSource.Stop();
            yield return null;
            audioSource.Play();
        }
    }

    /// <summary>
    /// Starts at -1 so the first PlaySound call plays clip 0; after the last clip it wraps back to
    /// 0.
    /// </summary>
    int index = -1;
    private void Update()
    {
        if(!audioSource.isPlaying && allowNormalSound)
        {
            PlaySound();
        }
    }

    void PlaySound()
    {
        if(normalSounds.Count <= 0)
        {
            return;
        }

        index++;

        if(index >= normalSounds.Count)
        {
            index = 0;
        }

        audioSource.clip = normalSounds[index];
        audioSource.Play();
    }
}
