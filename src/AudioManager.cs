/*
 * Central audio singleton for the game: it owns four AudioSources for background music, stingers,
 * one-shot effects and looping effects, and exposes one method per sound so other code never
 * touches the sources directly. Awake sets up the single instance, then Initialize loads saved
 * volumes from PlayerPrefs and starts the game music. The settings panel's toggles drive the
 * volumes, which are all-or-nothing (max or zero), and those volumes are written back to
 * PlayerPrefs when the panel closes. Music changes either swap the clip at once or fade out and in
 * through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance { get; private set; }
    public AudioListener audioListener;

    [SerializeField] private AudioSource bgmPlayer;
    [SerializeField] private AudioSource stingerPlayer;
    [SerializeField] private AudioSource sfxPlayer;
    [SerializeField] private AudioSource loopSFXPlayer;

    [Header("Audio Settings UI")]
    [SerializeField] private GameObject audioSettingsUI;

    [SerializeField] private Animator audioSettingAnim;
    [SerializeField] private string[] audioSettingsAnimName;
    [SerializeField] private Toggle soundToggle;
    [SerializeField] private Toggle musicToggle;
    [SerializeField] private Text versionText;

    [Header("BGMs")]
    public AudioClip noBGM;

    public AudioClip gameBGM;
    public AudioClip[] mapBGM;

    [Header("Stingers")]
    public AudioClip camIntroStinger;

    public AudioClip loseStinger, winStinger;

    [Header("Outsource SFXs")]
    public AudioClip botBumpSFX;

    public AudioClip botCritSFX, splashSFX, explodeSFX, mushroomBumpSFX;

    [Header("In House SFXs")]
    [SerializeField] private AudioClip[] buttonSFX;

    [SerializeField] private AudioClip[] bumpSFX;
    [SerializeField] private AudioClip buttonCloseSFX;
    [SerializeField] private AudioClip playButtonSFX;
    [SerializeField] private AudioClip countdownSFX, goSFX;
    [SerializeField] private AudioClip critSFX, growSFX, dieSFX;
    [SerializeField] private AudioClip coinSpawnSFX, coinEndSFX;
    [SerializeField] private AudioClip notiSFX;
    [SerializeField] private AudioClip dailyCollectSFX, dailyShakeSFX, dailyTopOpenSFX;
    [SerializeField] private AudioClip rankUpSFX;
    [SerializeField] private AudioClip rateSFX;
    [SerializeField] private AudioClip skinScrollSFX;
    [SerializeField] private AudioClip doubleRewardSFX;
    [SerializeField] private AudioClip buyCatSFX;
    [SerializeField] private AudioClip uiPopSFX;

    public float bgmMaxVol = 1, sfxMaxVol = 1;

    /// <summary>
    /// A second copy destroys its whole GameObject, so only the first instance survives and it
    /// persists across scene loads.
    /// </summary>
    private void Awake()
    {
        //singleton
        if (instance != null)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    /// <summary>
    /// Loading runs before the music starts so the stored volume (possibly zero) applies to it; it
    /// needs GameManager.instance to exist for the version label.
    /// </summary>
    public void Initialize()
    {
        LoadData();
        PlayGameBGM();

        versionText.text = string.Format("v{0} ({1})", Application.version, GameManager.instance.buildNumber);
    }

    #region AUDIO MANAGER LIB

    /// <summary>
    /// Saved as "sfx,bgm", for example "1,0" with music off; invariant culture keeps 0.5 as "0.5"
    /// rather than "0,5", which would clash with the comma separator.
    /// </summary>
    void SaveData()
    {
        string audioStr = sfxPlayer.volume.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + bgmPlayer.volume.ToString(System.Globalization.CultureInfo.InvariantCulture);

        PlayerPrefs.SetString("audio", audioStr);
    }

    void LoadData()
    {
        // GetString returns an empty string when the key is absent, which marks a first run.
        string dataToLoad = PlayerPrefs.GetString("audio");

        if (dataToLoad == string.Empty)
        {
            Debug.Log("PlayerPrefs for [audio] not found");
            // First run: every volume starts at its maximum and is saved immediately, so the key
            // exists from then on.
            sfxPlayer.volume = loopSFXPlayer.volume = sfxMaxVol;
            bgmPlayer.volume = bgmMaxVol;

            SaveData();
            return;
        }

        string[] dataSplitted = dataToLoad.Split(GameManager.spliter_coma, System.StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < dataSplitted.Length; i++)
        {
            // Entry 0 feeds both effect sources and entry 1 the music source, matching the order
            // SaveData writes.
            sfxPlayer.volume = loopSFXPlayer.volume = float.Parse(dataSplitted[0], System.Globalization.CultureInfo.InvariantCulture);
            bgmPlayer.volume = float.Parse(dataSplitted[1], System.Globalization.CultureInfo.InvariantCulture);
        }

        // The toggles are set from the loaded volumes so the panel shows the stored state.
        UpdateToggleUI();
    }

    /// <summary>
    /// Opening shows the panel and plays open animation 0; closing saves first, so volume changes
    /// made with the toggles persist only when the panel is closed this way.
    /// </summary>
    public void ToggleAudioUI(bool _state)
    {
        if (_state)
        {
            GameManager.instance.SetCurrentScene("SETTINGS");
            audioSettingsUI.SetActive(_state);
            audioSettingAnim.Play(audioSettingsAnimName[0]);
        }
        else
        {
            SaveData();
            StartCoroutine(CloseSettingUICorou());
        }
    }

    IEnumerator CloseSettingUICorou()
    {
        GameManager.instance.SetCurrentScene("MAINMENU");
        audioSettingAnim.Play(audioSettingsAnimName[1]);
        // The half-second wait lets close animation 1 play before the panel is deactivated;
        // deactivating at once would cut the animation off.
        yield return new WaitForSeconds(.5f);
        audioSettingsUI.SetActive(false);
    }

    /// <summary>
    /// Reads the toggle's current state, so it must run after the toggle has changed; the looping
    /// effect source is kept at the same volume as the one-shot source.
    /// </summary>
    public void ToggleSound()
    {
        if (soundToggle.isOn)
        {
            sfxPlayer.volume = loopSFXPlayer.volume = sfxMaxVol;
        }
        else
        {
            sfxPlayer.volume = loopSFXPlayer.volume = 0;
        }
    }

    /// <summary>
    /// The stinger source follows the music toggle too, so muting music also silences stingers.
    /// </summary>
    public void ToggleMusic()
    {
        if (musicToggle.isOn)
        {
            bgmPlayer.volume = stingerPlayer.volume = bgmMaxVol;
        }
        else
        {
            bgmPlayer.volume = stingerPlayer.volume = 0;
        }
    }

    public bool GetSoundToggle()
    {
        return soundToggle.isOn;
    }

    public float GetMusicMaxVol()
    {
        return bgmMaxVol;
    }

    public float GetSFXMaxVol()
    {
        return sfxMaxVol;
    }

    /// <summary>
    /// Any volume above zero counts as on.
    /// </summary>
    void UpdateToggleUI()
    {
        if (sfxPlayer.volume > 0)
        {
            soundToggle.isOn = true;
        }
        else
        {
            soundToggle.isOn = false;
        }

        if (bgmPlayer.volume > 0)
        {
            musicToggle.isOn = true;
        }
        else
        {
            musicToggle.isOn = false;
        }
    }

    #endregion



    #region BGMS SFXS

    /// <summary>
    /// The clip is swapped and the source stopped, so nothing plays until another Play call.
    /// </summary>
    public void NoBGM()
    {
        bgmPlayer.clip = noBGM;
        bgmPlayer.Stop();
    }

    public void PlayGameBGM()
    {
        bgmPlayer.clip = gameBGM;
        bgmPlayer.Play();
    }

    /// <summary>
    /// _mapIndex must be a valid index into mapBGM.
    /// </summary>
    public void PlayMapBGM(int _mapIndex)
    {
        bgmPlayer.clip = mapBGM[_mapIndex];
        bgmPlayer.Play();
    }

    public void PlayCamIntroStinger()
    {
        // PlayOneShot layers the clip on the source without replacing its assigned clip, so
        // stingers can overlap the music.
        stingerPlayer.PlayOneShot(camIntroStinger);
    }

    public void PlayLoseStinger()
    {
        stingerPlayer.PlayOneShot(loseStinger);
    }

    public void PlayWinStinger()
    {
        stingerPlayer.PlayOneShot(winStinger);
    }

    public void PlayButtonSFX()
    {
        // The integer Random.Range excludes its upper bound, so the index runs from 0 to Length -
        // 1; the array must not be empty.
        int clipIndex = Random.Range(0, buttonSFX.Length);
        sfxPlayer.PlayOneShot(buttonSFX[clipIndex]);
    }

    public void PlayPlayButtonSFX()
    {
        sfxPlayer.PlayOneShot(playButtonSFX);
    }

    public void PlayCountdownSFX()
    {
        sfxPlayer.PlayOneShot(countdownSFX);
    }

    public void PlayGoSFX()
    {
        sfxPlayer.PlayOneShot(goSFX);
    }

    public void PlayBumpSFX()
    {
        int clipIndex = Random.Range(0, bumpSFX.Length);
        sfxPlayer.PlayOneShot(bumpSFX[clipIndex]);
    }

    /// <summary>
    /// With no argument the first button clip plays.
    /// </summary>
    public void PlaySelectedButtonSFX(int _index = 0)
    {
        sfxPlayer.PlayOneShot(buttonSFX[_index]);
    }

    public void PlayButtonCloseSFX()
    {
        sfxPlayer.PlayOneShot(buttonCloseSFX);
    }

    public void PlayCritSFX()
    {
        sfxPlayer.PlayOneShot(critSFX);
    }

    public void PlayGrowSFX()
    {
        sfxPlayer.PlayOneShot(growSFX);
    }

    public void PlayDieSFX()
    {
        sfxPlayer.PlayOneShot(dieSFX);
    }

    public void PlayCoinSpawnSFX()
    {
        sfxPlayer.PlayOneShot(coinSpawnSFX);
    }

    public void PlayCoinEndSFX()
    {
        sfxPlayer.PlayOneShot(coinEndSFX);
    }

    public void PlayNotiSFX()
    {
        sfxPlayer.PlayOneShot(notiSFX);
    }

    public void PlayDailyCollectSFX()
    {
        sfxPlayer.PlayOneShot(dailyCollectSFX);
    }

    public void PlayDailyShakeSFX()
    {
        sfxPlayer.PlayOneShot(dailyShakeSFX);
    }

    public void PlayDailyTopOpenSFX()
    {
        sfxPlayer.PlayOneShot(dailyTopOpenSFX);
    }

    public void PlayRankUpSFX()
    {
        sfxPlayer.PlayOneShot(rankUpSFX);
    }

    public void PlayRateSFX()
    {
        sfxPlayer.PlayOneShot(rateSFX);
    }

    public void PlaySkinScrollSFX()
    {
        sfxPlayer.PlayOneShot(skinScrollSFX);
    }

    public void PlayDoubleRewardSFX()
    {
        sfxPlayer.PlayOneShot(doubleRewardSFX);
    }

    public void PlayBuyCatSFX()
    {
        sfxPlayer.PlayOneShot(buyCatSFX);
    }

    public void PlayBotBumpSFX()
    {
        sfxPlayer.PlayOneShot(botBumpSFX);
    }

    public void PlayBotCritSFX()
    {
        sfxPlayer.PlayOneShot(botCritSFX);
    }

    public void PlaySplashSFX()
    {
        sfxPlayer.PlayOneShot(splashSFX);
    }

    public void PlayExplodeSFX()
    {
        sfxPlayer.PlayOneShot(explodeSFX);
    }

    public void PlayUIPopSFX()
    {
        sfxPlayer.PlayOneShot(uiPopSFX);
    }

    public void PlayMushroomBumpSFX()
    {
        sfxPlayer.PlayOneShot(mushroomBumpSFX);
    }

    #endregion

    public void StopLoopSFXPlayer()
    {
        // Clearing the clip as well as stopping means a later Play on this source plays nothing
        // until a new clip is assigned.
        loopSFXPlayer.clip = null;
        loopSFXPlayer.Stop();
    }

    /// <summary>
    /// The coroutine runs on this component, so disabling it stops a fade midway. _time must be
    /// above zero.
    /// </summary>
    public void ChangeBgmWithFade(AudioClip _newBGM, float _time)
    {
        StartCoroutine(ChangeBgmWithFadeCorou(_newBGM, _time));
    }

    /// <summary>
    /// Volume is set straight to 0 and to _targetVol after the loops, because deltaTime steps
    /// overshoot. For example, with _time 2 at 60 fps, each frame moves the volume by about 0.0083.
    /// </summary>
    IEnumerator ChangeBgmWithFadeCorou(AudioClip _newBGM, float _time)
    {
        // The fade rate is 1/_time volume per second whatever the target, so with target 0.5 and
        // _time 2 the fade-in takes about one second, and with the music off the fade-in loop is
        // skipped.
        float _targetVol = musicToggle.isOn ? bgmMaxVol : 0;
        // A silent player skips the fade-out and switches at once.
        if (bgmPlayer.volume != 0)
        {
            while (bgmPlayer.volume > 0)
            {
                bgmPlayer.volume -= Time.deltaTime / _time;

                yield return null;
            }
        }

        bgmPlayer.volume = 0;
        bgmPlayer.Stop();
        bgmPlayer.clip = _newBGM;

        // A null clip leaves the player stopped and restores the music toggle's volume, so a later
        // Play is audible unless the music is off.
        if (_newBGM == null)
        {
            bgmPlayer.volume = _targetVol;
            yield break;
        }

        // The fade-in goes up to the music toggle's volume, so muted music stays silent.
        bgmPlayer.Play();

        while (bgmPlayer.volume < _targetVol)
        {
            bgmPlayer.volume += Time.deltaTime / _time;

            yield return null;
        }

        bgmPlayer.volume = _targetVol;
    }
}
