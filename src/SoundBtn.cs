/*
 * Switches sound effects on or off and shows the matching sprite. The choice is stored in
 * PlayerPrefs under SoundMode, where 0 means on, and copied into EftVolume before SoundManager is
 * asked to reapply the effect volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundBtn : MonoBehaviour
{
    Image myImg;
    [SerializeField] Sprite onSpr;
    [SerializeField] Sprite offSpr;

    // Start is called before the first frame update
    void Start()
    {
        myImg = gameObject.GetComponent<Image>();
        // Passing false only reads the stored mode, so the sprite and volume match it without a
        // click sound; an unset key reads as 0, so effects start on.
        ModeSetting(false);
    }

    public void ModeSetting(bool change)
    {
        if (change)
        {
            SoundManager.GetInstance.playEFT(SoundManager.GetInstance.eft_BtnClick);

            // Flips the stored mode before it is read back below, so one click both saves and
            // applies the new state.
            if (PlayerPrefs.GetInt("SoundMode") == 0)
            {
                PlayerPrefs.SetInt("SoundMode", 1);
            }
            else
            {
                PlayerPrefs.SetInt("SoundMode", 0);
            }
        }

        if (PlayerPrefs.GetInt("SoundMode") == 0)
        {
            myImg.sprite = onSpr;

            PlayerPrefs.SetInt("EftVolume", 1);
        }
        else
        {
            myImg.sprite = offSpr;
            PlayerPrefs.SetInt("EftVolume", 0);

        }

        SoundManager.GetInstance.eftVolumeSetting();
    }

}
