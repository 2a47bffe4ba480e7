/*
 * Offers the ad-removal purchase as a button and removes the button once the "AdOff" PlayerPrefs
 * key exists. A tap starts the "no_ads" purchase, whose callback NoAdsEvent writes the key and
 * destroys the banner. GetNoAdsItemFunc polls for that key and then shrinks and disables the
 * button.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class BuyNoAdsItem : MonoBehaviour
{
    private Coroutine GetItemRoutine;
    
    private void Start()
    {
        if (PlayerPrefs.HasKey("AdOff"))
        {
            this.gameObject.SetActive(false);
        }
    }
    

    public void BuyNoAdsItemBtn()
    {
        // Stops any earlier poll so repeated taps never run two polls at once.
        if (GetItemRoutine != null)
        {
            StopCoroutine(GetItemRoutine);
            GetItemRoutine = null;
        }

        if (PlayerPrefs.HasKey("AdOff"))
        {
            this.gameObject.GetComponent<Button>().interactable = false;
            // The button is made non-interactive first, so no second tap fires while it scales to
            // zero over half a second.
            this.gameObject.transform.DOScale(0.0f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            { this.gameObject.SetActive(false); });
        }
        else
        {
            Singleton<SoundManager>.GetInstance.ButtonClick();
            Singleton<Purchaser>.GetInstance.ItemBuyWithId("no_ads", NoAdsEvent);
            GetItemRoutine = StartCoroutine(GetNoAdsItemFunc());
        }
    }

    public void NoAdsEvent()
    {
        PlayerPrefs.SetInt("AdOff", 1);
        PlayerPrefs.Save();
        Singleton<GPGSMng>.GetInstance.BannerOff();
    }

    public void NoAdsCheck()
    {
        if (PlayerPrefs.HasKey("AdOff"))
        {
            this.gameObject.GetComponent<Button>().interactable = false;
            this.gameObject.transform.DOScale(0.0f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            { this.gameObject.SetActive(false); });
        }
    }

    IEnumerator GetNoAdsItemFunc()
    {
        // Ten checks at 0.5 s each give a five-second window. A key written after that leaves the
        // button visible until the next Start or NoAdsCheck.
        for(int i = 0; i < 10; ++i)
        {
            yield return new WaitForSeconds(0.5f);

            if (PlayerPrefs.HasKey("AdOff"))
            {
                this.gameObject.GetComponent<Button>().interactable = false;
                this.gameObject.transform.DOScale(0.0f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                { this.gameObject.SetActive(false); });
                GetItemRoutine = null;
                yield break;
            }
        }
    }
}
