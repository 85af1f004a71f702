/*
 * Main menu controller. Start applies the saved sound state, initialises ads from stored consent
 * or shows the privacy popup, and writes first-run defaults for coins, weapons, locks, controls
 * and sound. The button handlers swap panels behind a fading black screen. Popups grow in with
 * LeanTween, and SetSize hides them and resets their scales for the next opening. The Sound key
 * uses 0 for audible and 1 for muted, and Setting uses the same values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class MainMenu : MonoBehaviour
{
    public GameObject exitPanel;
    public GameObject levelSelection;
    public GameObject weaponSelection;
    public GameObject envSelection;
    public GameObject BlackScreen;
    public GameObject settingPanel;
    public GameObject soundOnButton;
    public GameObject soundOffButton;
    public GameObject privacyPopup;

    public int sound;

    private void OnEnable()
    {
        LeanTween.alpha(BlackScreen.GetComponent<RectTransform>(), 0, 0.2f);
        // The method is found by this string name, so renaming disableblackScreen breaks it
        // without any error. The 0.3 s delay lets the 0.2 s fade finish first.
        Invoke("disableblackScreen", 0.3f);
    }

    void disableblackScreen()
    {
        BlackScreen.SetActive(false);
    }

    void Start()
    {
        Time.timeScale = 1;
        gameObject.SetActive(true);
        weaponSelection.SetActive(false);
        // On a first run the key is not written yet, and GetInt returns 0, which means sound on.
        sound = PlayerPrefs.GetInt("Sound");
        if (sound == 0)
        {
            AudioListener.volume = 1;
            soundOnButton.SetActive(true);
        }
        else
        {
            AudioListener.volume = 0;
            soundOffButton.SetActive(true);
        }

        // With no stored consent, ads stay uninitialised until SetUserConsent is called from the
        // popup.
        if (PlayerPrefs.HasKey("UserConsent"))
        {
            int userConsent = PlayerPrefs.GetInt("UserConsent");

            if (userConsent == 0)
            {
                //user give consent to personalize ads
                ConsoliAds.Instance.initialize(true);
            }
            else
            {
                ConsoliAds.Instance.initialize(false);
            }
        }
        else
        {
            privacyPopup.SetActive(true);
        }
        // Each default below is written only when its key is absent, so saved progress is never
        // overwritten.
        if (PlayerPrefs.HasKey("PlayerCoin"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("PlayerCoin", 100);
        }

        //all weapon 1st activate  and 2nd not activate
        if (PlayerPrefs.HasKey("V1M"))
        {

        }
        else
        {
            // Only V1M starts at 1, while V2M through V7M start at 0.
            PlayerPrefs.SetInt("V1M", 1);
        }
        if (PlayerPrefs.HasKey("V2M"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V2M", 0);
        }
        if (PlayerPrefs.HasKey("V3M"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V3M", 0);
        }
        if (PlayerPrefs.HasKey("V4M"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V4M", 0);
        }
        if (PlayerPrefs.HasKey("V5M"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V5M", 0);
        }
        if (PlayerPrefs.HasKey("V6M"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V6M", 0);
        }
        if (PlayerPrefs.HasKey("V7M"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V7M", 0);
        }


        // 1st key screen
        if (PlayerPrefs.HasKey("lock"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("lock", 0);
        }


        if (PlayerPrefs.HasKey("V0L"))
        {

        }
        else
        {
            // Only V0L starts at 1, while V1L through V7L start at 0.
            PlayerPrefs.SetInt("V0L", 1);
        }


        if (PlayerPrefs.HasKey("V1L"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V1L", 0);
        }
        if (PlayerPrefs.HasKey("V2L"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V2L", 0);
        }
        if (PlayerPrefs.HasKey("V3L"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V3L", 0);
        }
        if (PlayerPrefs.HasKey("V4L"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V4L", 0);
        }
        if (PlayerPrefs.HasKey("V5L"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V5L", 0);
        }
        if (PlayerPrefs.HasKey("V6L"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V6L", 0);
        }
        if (PlayerPrefs.HasKey("V7L"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("V7L", 0);
        }



        // 2nd key
        if (PlayerPrefs.HasKey("SM"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("SM", 0);
        }

        if (PlayerPrefs.HasKey("SV"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("SV", 0);
        }

        // 3rd key
        if (PlayerPrefs.HasKey("Control"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("Control", 0);
        }

        //4th key
        if (PlayerPrefs.HasKey("Sound"))
        {

        }
        else
        {
            PlayerPrefs.SetInt("Sound", 0);
        }
        // Applies the volume again now that the Sound key is sure to exist.
        if (PlayerPrefs.GetInt("Sound") == 0)
        {
            AudioListener.volume = 1;
        }
        else if (PlayerPrefs.GetInt("Sound") == 1)
            AudioListener.volume = 0;

    }


    public void OnClickPlay()
    {
        ConsoliAds.Instance.ShowInterstitial(2);
        BlackScreen.SetActive(true);
        LeanTween.alpha(BlackScreen.GetComponent<RectTransform>(), 1, 0.1f);
        // The 0.2 s wait outlasts the 0.1 s fade, so the swap happens behind a fully black screen.
        StartCoroutine(ShowNext(gameObject, weaponSelection));
    }

    IEnumerator ShowNext(GameObject current, GameObject next)
    {
        yield return new WaitForSeconds(0.2f);
        current.SetActive(false);
        next.SetActive(true);
    }

    public void OnClickExit()
    {
        ConsoliAds.Instance.ShowInterstitial(2);        
        exitPanel.SetActive(true);
        // SetSize leaves this child at scale 2, so each opening animates it from 2 down to 1.
        LeanTween.scale(exitPanel.transform.GetChild(0).gameObject, Vector3.one, .2f);
    }

    public void OnClickRateUs()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    public void OnClickMoreGames()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=RendaTec+Studios");
    }

    public void OnClickFacebook()
    {
        Application.OpenURL("https://www.facebook.com/prirara/");
    }

    public void OnClickYes()
    {
        Application.Quit();
    }

    public void OnClickNo()
    {
        // Shrinks the whole panel. SetSize then deactivates it after 0.3 s and restores its scale.
        LeanTween.scale(exitPanel, Vector3.zero, .2f);
        StartCoroutine(SetSize(exitPanel));
        
    }

    public void OnClickSetting()
    {
        settingPanel.SetActive(true);
        LeanTween.scale(settingPanel.transform.GetChild(0).gameObject, Vector3.one, .2f);
    }

    public void OnClickSelectEnv(int env)
    {
        // LevelSelection reads this value when it is enabled.
        PlayerPrefs.SetInt("Env", env);
        LeanTween.alpha(BlackScreen.GetComponent<RectTransform>(), 0, 0.2f);
        levelSelection.SetActive(true);
        envSelection.SetActive(false);
    }

    public void OnClickBack()
    {
        envSelection.SetActive(false);
        weaponSelection.SetActive(true);        
    }

    public void onClickSoundOn()
    {
        // Stores 1, which mutes audio, and swaps to the off button.
        sound = 1;
        PlayerPrefs.SetInt("Sound", 1);
        AudioListener.volume = 0;
        soundOnButton.SetActive(false);
        soundOffButton.SetActive(true);
    }

    public void onClickSoundOff()
    {
        // Stores 0, which restores full volume, and swaps to the on button.
        sound = 0;
        PlayerPrefs.SetInt("Sound", 0);
        AudioListener.volume = 1;
        soundOnButton.SetActive(true);
        soundOffButton.SetActive(false);
    }

    public void OnClickSettingClose()
    {
        LeanTween.scale(settingPanel, Vector3.zero, .2f);
        StartCoroutine(SetSize(settingPanel));
    }

    IEnumerator SetSize(GameObject obj)
    {
        yield return new WaitForSeconds(.3f);
        obj.SetActive(false);
        obj.transform.localScale = Vector3.one;
        // Resets the outer panel to 1 and the inner child to 2, which the opening tween expects.
        obj.transform.GetChild(0).localScale = new Vector3(2, 2, 2);
    }

    public void SetUserConsent(int consent)
    {
        // Once stored, later launches initialise ads in Start and skip the popup.
        PlayerPrefs.SetInt("UserConsent",consent);
        // A consent of 0 means the user agreed to personalised ads and is passed as true.
        if(consent==0)
        {
            ConsoliAds.Instance.initialize(true);
        }
        else
        {
            ConsoliAds.Instance.initialize(false);
        }
        privacyPopup.SetActive(false);

    }
}
