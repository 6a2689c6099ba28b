/*
 * Central audio hub reached through the static instance: background music on two sources, one-shot
 * and 3D effects, voice lines, and mute flags saved in PlayerPrefs. Each FixedUpdate copies the
 * inspector volume fields into the static VOLUME_ values and onto the sources. Start plays the
 * Normal theme, then loads and applies the saved mute flags in the same frame. Music is an intro
 * played once followed by a looping clip.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class CustomMusicController : MonoBehaviour
{
    private const string MUTE_MUSIC = "MuteMusic";
    private const string MUTE_SFX = "MuteSFX";
    public static bool MuteMusic;
    public static bool MuteSFX;
    public static float VOLUME_SFX = 0.5f;
    public static float VOLUME_ENGINE = 0.5f;
    public static float VOLUME_DRIFT = 0.5f;
    public static float VOLUME_MUSIC = 0.7f;
    public static float VOLUME_VOICE = 1;
    public static float VOLUME_GET_ITEM = 1;
    public static CustomMusicController instance;
    [Header("Volumes")] public float musicVolume;
    public float sfxVolume;
    public float engineVolume;
    public float driftVolume;
    public float voiceVolume;
    public float getItemVolume;
    [Header("Sound Track")] public AudioSource audioSourceMusic1;

    public AudioSource audioSourceMusic2;

    public AudioClip[] AudioClips_Normal;

    [HideInInspector] public AudioClip[] AudioClips_Battle;

    [Header("3D SFX")] public AudioSource audioSource_3D_SFX;

    public AudioSource audioSourceVoice;

    private Coroutine musicCoroutine;
    private Coroutine voicePriorityCoroutine;

    private void Awake()
    {
        // GetComponent returns this component, so instance holds whichever controller woke last.
        instance = GetComponent<CustomMusicController>();
    }

    private void Start()
    {
        PlayMusicTheme(MusicTheme.Normal);
        LoadMute();
    }

    private void FixedUpdate()
    {
        UpdateVolume();
    }

    /// <summary>
    /// Overwrites the statics from the fields each step, so a static set elsewhere lasts only until
    /// the next step unless its field changes too.
    /// </summary>
    private void UpdateVolume()
    {
        VOLUME_MUSIC = musicVolume;
        VOLUME_SFX = sfxVolume;
        VOLUME_ENGINE = engineVolume;
        VOLUME_VOICE = voiceVolume;
        VOLUME_DRIFT = driftVolume;
        VOLUME_GET_ITEM = getItemVolume;

        audioSource_3D_SFX.volume = VOLUME_SFX;
        audioSourceVoice.volume = VOLUME_VOICE;
        audioSourceMusic1.volume = VOLUME_MUSIC;
        audioSourceMusic2.volume = VOLUME_MUSIC;
    }

    public void Play3DSFX(AudioClip clip, Vector3 position, float delay = 0, bool isVoice = false, float volume = 1)
    {
        StartCoroutine(Play3DSFXCoroutine(clip, position, delay, isVoice, volume));
    }

    public void PlaySFX(string path, float delay = 0, float volume = 1)
    {
        var clip = Resources.Load<AudioClip>(path);
        // A path that loads no clip plays nothing.
        if (clip)
            PlaySFX(clip, delay, volume);
    }

    public void PlaySFX(AudioClip clip, float delay = 0, float volume = 1)
    {
        StartCoroutine(PlaySFXCoroutine(clip, delay, volume));
    }

    private IEnumerator PlaySFXCoroutine(AudioClip clip, float delay, float volume)
    {
        yield return new WaitForSeconds(delay);
        audioSource_3D_SFX.PlayOneShot(clip, volume);
    }

    private IEnumerator Play3DSFXCoroutine(AudioClip clip, Vector3 position, float delay, bool isVoice, float volume)
    {
        yield return new WaitForSeconds(delay);
        // Effects share one source and can overlap via PlayOneShot, at that source's current
        // volume.
        if (!isVoice)
        {
            audioSource_3D_SFX.transform.position = position;
            audioSource_3D_SFX.PlayOneShot(clip, audioSource_3D_SFX.volume);
        }
        else
        {
            // A voice line that arrives while another is playing is dropped, not queued.
            if (!audioSourceVoice.isPlaying)
            {
                audioSourceVoice.transform.position = position;
                audioSourceVoice.clip = clip;

                audioSourceVoice.Play();
            }
        }
    }

    public void PlayMusicTheme(MusicTheme theme)
    {
        // Only the coroutine is stopped; the sources keep playing until the new coroutine assigns
        // and plays new clips.
        if (musicCoroutine != null) StopCoroutine(musicCoroutine);
        musicCoroutine = StartCoroutine(PlayMusicCoroutine(theme));
    }

    public void PlayMusicTheme(int theme)
    {
        if (musicCoroutine != null) StopCoroutine(musicCoroutine);
        // The int is cast without a range check; any value other than Battle's falls through to
        // the Normal clips in GetThemeClips.
        musicCoroutine = StartCoroutine(PlayMusicCoroutine((MusicTheme) theme));
    }

    public void ToggleMuteMusic()
    {
        MuteMusic = !MuteMusic;
        SaveMute();
    }

    public void ToggleMuteSFX()
    {
        MuteSFX = !MuteSFX;
        SaveMute();
    }

    public void SaveMute()
    {
        audioSourceMusic1.mute = MuteMusic;
        audioSourceMusic2.mute = MuteMusic;
        audioSource_3D_SFX.mute = MuteSFX;
        audioSourceVoice.mute = MuteSFX;

        PlayerPrefs.SetInt(MUTE_MUSIC, !MuteMusic ? 0 : 1);
        PlayerPrefs.SetInt(MUTE_SFX, !MuteSFX ? 0 : 1);

        PlayerPrefs.Save();
    }

    public void LoadMute()
    {
        // Missing keys leave a flag false; SaveMute then applies the flags to the sources and
        // writes both keys back.
        MuteMusic = false;
        MuteSFX = false;
        if (PlayerPrefs.HasKey(MUTE_MUSIC))
            MuteMusic = PlayerPrefs.GetInt(MUTE_MUSIC) == 1;
        if (PlayerPrefs.HasKey(MUTE_SFX))
            MuteSFX = PlayerPrefs.GetInt(MUTE_SFX) == 1;

        SaveMute();
    }

    private IEnumerator PlayMusicCoroutine(MusicTheme theme)
    {
        audioSourceMusic1.loop = false;
        audioSourceMusic2.loop = true;
        // Loads scene-specific clips into AudioClips_Normal before they are read.
        GetMusicTheme();

        var clips = GetThemeClips(theme);

        // An empty clip array throws here; with a single clip, that clip plays once and then loops
        // on the second source.
        audioSourceMusic1.clip = clips[0];
        audioSourceMusic1.Play();

        audioSourceMusic2.clip = clips[clips.Length - 1];
        // Starting the loop after the intro's length makes it follow the intro without a gap, e.g.
        // a 12 s intro delays the loop by 12 s.
        audioSourceMusic2.PlayDelayed(clips[0].length);
        yield return null;
    }

    public void OnSFXValueChange(float value)
    {
        sfxVolume = value;
        VOLUME_SFX = value;
    }

    public void OnMinEngineValueChange(float value)
    {
        VOLUME_ENGINE = 0.25f;
    }

    public void OnMaxEngineValueChange(float value)
    {
        VOLUME_ENGINE = 0.25f;
    }

    public void GetMusicTheme()
    {
        // Scene names are matched by case-sensitive substring, and the checks are independent, so
        // a name holding two keywords ends with the later one's clips; a name with none keeps the
        // current clips. AudioClips_Normal needs at least two slots.
        var scene = SceneManager.GetActiveScene().name;
        if (scene.Contains("city"))
        {
            AudioClips_Normal[0] = Resources.Load<AudioClip>("Audio/Music/City_Battle_01_03_A");
            AudioClips_Normal[1] = Resources.Load<AudioClip>("Audio/Music/City_Battle_01_03_B");
        }

        if (scene.Contains("desert"))
        {
            AudioClips_Normal[0] = Resources.Load<AudioClip>("Audio/Music/Desert_Battle_01_02_A");
            AudioClips_Normal[1] = Resources.Load<AudioClip>("Audio/Music/Desert_Battle_01_02_B");
        }

        if (scene.Contains("colosseum"))
        {
            AudioClips_Normal[0] = Resources.Load<AudioClip>("Audio/Music/Japan_A");
            AudioClips_Normal[1] = Resources.Load<AudioClip>("Audio/Music/Japan_B");
        }

        if (scene.Contains("garage"))
        {
            AudioClips_Normal[0] = Resources.Load<AudioClip>("Audio/Music/Garage_01_A");
            AudioClips_Normal[1] = Resources.Load<AudioClip>("Audio/Music/Garage_01_B");
        }

        if (scene.Contains("login"))
        {
            AudioClips_Normal[0] = Resources.Load<AudioClip>("Audio/Music/Main_Title_A");
            AudioClips_Normal[1] = Resources.Load<AudioClip>("Audio/Music/Main_Title_B");
        }
    }

    public AudioClip[] GetThemeClips(MusicTheme theme)
    {
        // Battle selects the battle clips; every other value selects the normal ones.
        switch (theme)
        {
            case MusicTheme.Battle:
                return AudioClips_Battle;
            default:
                return AudioClips_Normal;
        }
    }
}
