using System.Collections;
using UnityEngine;

/// <summary>
/// One pooled audio player of SoundManager: a voice clip at once, then a sound after a delay.
/// It counts as playing until both have finished, so the pool only reuses idle players.
/// </summary>
public class SoundDetailScript : MonoBehaviour
{
    public AudioSource audio;

    float endTime;

    public bool isPlaying
    {
        get { return Time.time < endTime; }
    }

    void Awake()
    {
        if (audio == null)
        {
            audio = GetComponent<AudioSource>();
        }
    }

    /// <summary>
    /// voice plays at once and clip after timeWait seconds; either may be null.
    /// </summary>
    public void PlaySound(AudioClip voice, AudioClip clip, double timeWait)
    {
        float wait = timeWait > 0 ? (float)timeWait : 0f;
        float end = Time.time;
        if (voice != null)
        {
            audio.PlayOneShot(voice);
            end = Mathf.Max(end, Time.time + voice.length);
        }
        if (clip != null)
        {
            end = Mathf.Max(end, Time.time + wait + clip.length);
            if (wait <= 0f || !gameObject.activeInHierarchy)
            {
                Play(clip);
            }
            else
            {
                StartCoroutine(PlayAfter(clip, wait));
            }
        }
        endTime = end;
    }

    IEnumerator PlayAfter(AudioClip clip, float wait)
    {
        yield return new WaitForSeconds(wait);
        Play(clip);
    }

    void Play(AudioClip clip)
    {
        audio.clip = clip;
        audio.Play();
    }
}
