/*
 * Per-object audio helper: when its GameObject is enabled it can play the splash or explosion clip
 * through its own AudioSource, with that source's volume taken from the central sound toggle. Its
 * other methods forward to the central audio singleton, which must already exist.
 */
using UnityEngine;

public class AudioManagerChild : MonoBehaviour
{
    public AudioSource childAS;
    public bool playSFXOnEnable;
    public string SFXString;

    void OnEnable()
    {
        if (playSFXOnEnable)
        {
            if (AudioManager.instance.GetSoundToggle())
            {
                // This source is not managed by the central volume logic, so it copies the sound
                // toggle here: full effect volume when on, silence when off.
                childAS.volume = AudioManager.instance.GetSFXMaxVol();
            }
            else
            {
                childAS.volume = 0;
            }

            // Any other SFXString plays nothing.
            switch (SFXString)
            {
                case "SPLASH":
                    childAS.PlayOneShot(AudioManager.instance.splashSFX);
                    break;
                case "EXPLODE":
                    childAS.PlayOneShot(AudioManager.instance.explodeSFX);
                    break;
            }
        }
    }

    public void ChildPlayCountdownSFX()
    {
        AudioManager.instance.PlayCountdownSFX();
    }

    public void ChildPlayGoSFX()
    {
        AudioManager.instance.PlayGoSFX();
    }

    public void ChildPlayCoinSpawnSFX()
    {
        AudioManager.instance.PlayCoinSpawnSFX();
    }

    public void ChildPlayDailyShakeSFX()
    {
        AudioManager.instance.PlayDailyShakeSFX();
    }

    public void ChildPlayDailyOpenSFX()
    {
        AudioManager.instance.PlayDailyTopOpenSFX();
    }
}
