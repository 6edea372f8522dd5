/*
 * Plays named sound effects and applies the saved mute settings for music and effects. Awake
 * registers the first instance as main and takes its first three AudioSources as two effect
 * channels and a music channel. It then fills a static table that maps each name to an array of
 * clips. The static Shot plays a random clip from that array. A static list keeps the same name
 * from replaying until a coroutine clears it about every 0.05 s, so a burst of identical calls
 * sounds once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioAssistant : MonoBehaviour
{
    public static AudioAssistant main;

    public AudioClip[] clack;
    public AudioClip[] click;
    public AudioClip[] removed;
    public AudioClip[] select;
    public AudioClip[] win;
    public AudioClip[] wrong;
    public AudioClip[] opponentWord;

    AudioSource sfx, sfx2, music;
    string currentTrack;

    [Header("Adjust SFX")]
    public float sfxVolume = 1;

    static Dictionary<string, AudioClip[]> data = new Dictionary<string, AudioClip[]>();

    //limiter in case of tons of shots in a frame
    static List<string> mixBuffer = new List<string>();
    static float mixBufferClearDelay = 0.05f;

    private void Awake()
    {
        // A later instance leaves the existing one in place and sets nothing up.
        if (main != null) return;

        main = this;
        // The sources are indexed as 0, 1 and 2, so the object needs at least three AudioSource
        // components.
        var audios = GetComponents<AudioSource>();
        sfx = audios[0];
        sfx2 = audios[1];
        music = audios[2];

        if(PlayerPrefs.GetInt("Music", 1) == 0)
        {
            music.mute = true;
        }

        if (PlayerPrefs.GetInt("Sfx", 1) == 0)
        {
            sfx.mute = true;
            sfx2.mute = true;
        }

        // The table is static and Add throws on duplicate keys, so it is cleared before being
        // refilled.
        data.Clear();
        data.Add("clack", clack);
        data.Add("click", click);
        data.Add("removed", removed);
        data.Add("select", select);
        data.Add("win", win);
        data.Add("wrong", wrong);
        data.Add("opponentWord", opponentWord);

        StartCoroutine(MixBufferRoutine());
    }

    IEnumerator MixBufferRoutine()
    {
        float time = 0;
        while(true)
        {
            // Unscaled time keeps the limiter clearing on schedule while the game's time scale is
            // changed.
            time += Time.unscaledDeltaTime;
            yield return null;
            if(time >= mixBufferClearDelay)
            {
                mixBuffer.Clear();
                time = 0;
            }
        }
    }

    public void Shot2(string clip)
    {
        Shot(clip);
    }

    public static void Shot(string clip, int combo = -1)
    {
        // Unknown names, empty arrays and names already played in the current window are ignored.
        if(data.ContainsKey(clip) && !mixBuffer.Contains(clip))
        {
            if(data[clip].Length == 0)
            {
                return;
            }

            float pitch = 1;

            //pitch
            if (combo >= 0)
            {
                pitch += 0.1f * combo;

                mixBuffer.Add(clip);
                main.sfx2.pitch = pitch;
                main.sfx2.PlayOneShot(data[clip][Random.Range(0, data[clip].Length)]);
            }
            else
            {
                mixBuffer.Add(clip);
                main.sfx.PlayOneShot(data[clip][Random.Range(0, data[clip].Length)]);
            }
        }
    }

    /// <summary>
    /// Rereads the saved settings after they change; a missing key defaults to 1, which means
    /// unmuted.
    /// </summary>
    public void UpdateSfx()
    {
        sfx.mute = PlayerPrefs.GetInt("Sfx", 1) == 0;
        sfx2.mute = PlayerPrefs.GetInt("Sfx", 1) == 0;
    }

    public void UpdateMusic()
    {
        music.mute = PlayerPrefs.GetInt("Music", 1) == 0;
    }
}
