/*
 * Plays music and sound effects through two AudioSources added at Awake: one loops background
 * music, the other plays overlapping one-shot effects. Volumes are integers read from the
 * "BgmVolume" and "EftVolume" PlayerPrefs keys and default to 1 when a key is missing.
 */
using UnityEngine;

public class SoundManager : Singleton<SoundManager> {
    
    private AudioSource bgmOutput;
    private AudioSource eftOutput;

    public AudioClip bgm_Game;
    public AudioClip bgm_List;
    public AudioClip eft_BtnClick;
    public AudioClip eft_NextStage;
    public AudioClip eft_GetCoin;
    public AudioClip eft_Game_Clear;

    //Store variables
    public float eftVolume;
    public float bgmVolume;

    /// <summary>
    /// Setup goes through Singleton&lt;SoundManager&gt;.GetInstance; once that instance has a
    /// bgmOutput, later Awake calls return early so sources are added only once.
    /// </summary>
    void Awake () {

        if (Singleton<SoundManager>.GetInstance.bgmOutput != null) {
            return;
        }

        //Add audio-source-component
        Singleton<SoundManager>.GetInstance.bgmOutput = gameObject.AddComponent<AudioSource>();
        Singleton<SoundManager>.GetInstance.eftOutput = gameObject.AddComponent<AudioSource>();

        Singleton<SoundManager>.GetInstance.bgmOutput.loop = true;


        // Runs after AddComponent because both settings write to the new sources.
        Singleton<SoundManager>.GetInstance.bgmVolumeSetting();
        Singleton<SoundManager>.GetInstance.eftVolumeSetting();
    }

    /* Actual play functions */
    public void playBGM(AudioClip source) {
        //specify audio-source + play
        if (bgmOutput.clip != source) {
            // Requesting the clip already assigned does nothing, so the current track keeps
            // playing without restarting.
            bgmOutput.volume = bgmVolume;
            bgmOutput.clip = source;
            bgmOutput.Play();
        }
    }

    public void playEFT(AudioClip source) {
        //specify audio-source + play
        eftOutput.volume = eftVolume;
        eftOutput.PlayOneShot(source);
    }


    public void bgmVolumeSetting() {
        // A missing key is first written as 1, so both branches then read the same stored value.
        if (PlayerPrefs.HasKey("BgmVolume") == false) {
            PlayerPrefs.SetInt("BgmVolume", 1);

            bgmVolume = PlayerPrefs.GetInt("BgmVolume");
            bgmOutput.volume = bgmVolume;
        }
        else {
            bgmVolume = PlayerPrefs.GetInt("BgmVolume");
            bgmOutput.volume = bgmVolume;
        }
    }

    public void eftVolumeSetting() {
        if (PlayerPrefs.HasKey("EftVolume") == false) {
            PlayerPrefs.SetInt("EftVolume", 1);

            eftVolume = PlayerPrefs.GetInt("EftVolume");
            eftOutput.volume = eftVolume;
        }
        else {
            eftVolume = PlayerPrefs.GetInt("EftVolume");
            eftOutput.volume = eftVolume;
        }
    }

    /// <summary>
    /// Used by UI buttons such as BuyNoAdsItem for the click effect.
    /// </summary>
    public void ButtonClick() {
        playEFT(eft_BtnClick);
    }
}
