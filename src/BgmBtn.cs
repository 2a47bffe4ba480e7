/*
 * Switches background music on or off and shows the matching sprite. The choice is stored in
 * PlayerPrefs under BgmMode, where 0 means on, and copied into BgmVolume before SoundManager is
 * asked to reapply the music volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class BgmBtn : MonoBehaviour
{
    Image myImg;
    [SerializeField] Sprite onSpr;
    [SerializeField] Sprite offSpr;

    // Start is called before the first frame update
    void Start()
    {
        myImg = gameObject.GetComponent<Image>();
        // Passing false only reads the stored mode, so the sprite and volume match it without a
        // click sound; an unset key reads as 0, so music starts on.
        ModeSetting(false);
    }

    public void ModeSetting(bool change)
    {
        if (change)
        {
            SoundManager.GetInstance.playEFT(SoundManager.GetInstance.eft_BtnClick);

            // Flips the stored mode before it is read back below, so one click both saves and
            // applies the new state.
            if (PlayerPrefs.GetInt("BgmMode") == 0)
            {
                PlayerPrefs.SetInt("BgmMode", 1);
            }
            else
            {
                PlayerPrefs.SetInt("BgmMode", 0);
            }
        }

        if (PlayerPrefs.GetInt("BgmMode") == 0)
        {
            myImg.sprite = onSpr;

            PlayerPrefs.SetInt("BgmVolume", 1);
        }
        else
        {
            myImg.sprite = offSpr;
            PlayerPrefs.SetInt("BgmVolume", 0);

        }

        SoundManager.GetInstance.bgmVolumeSetting();
    }

}
