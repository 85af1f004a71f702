/*
 * Settings panel that restores the saved control mode and sound state on Start. It does this by
 * calling its own click handlers, which also write the values back to PlayerPrefs. The Control key
 * uses 0 for buttons, 1 for tilt and 2 for steering, and only the matching green highlight is
 * shown. The Sound key uses 0 for audible and 1 for muted, the same values MainMenu uses.
 */
using UnityEngine;
using SimpleJSON;

public class Setting : MonoBehaviour
{
    
    public GameObject SoundOn;
    public GameObject SoundOf;
    public GameObject WhiteButtons;
    public GameObject GreenButtons;
    public GameObject WhiteTilt;
    public GameObject GreenTilt;
    public GameObject WhiteSterring;
    public GameObject GreenSterring;

    // Use this for initialization
    void Start()
    {
        // A Control value outside 0 to 2 matches no branch, so the highlights stay as they were.
        if (PlayerPrefs.GetInt("Control") == 0)
        {
            OnclickButtons();
        }
        else if (PlayerPrefs.GetInt("Control") == 1)
        {
            OnclickTilt();
        }
        else if (PlayerPrefs.GetInt("Control") == 2)
        {
            OnclickSterring();
        }

        if (PlayerPrefs.GetInt("Sound") == 0)
        {
            OnClickSoundOn();
        }
        else
        {
            OnClickSoundOf();
        }

    }

    void Update()
    {
    }
    public void OnclickCloseSetting(GameObject Target)
    {
        Target.SetActive(false);
    }
    public void OnClickSoundOn()
    {
        // Showing the SoundOf object offers the mute action while sound is on.
        SoundOf.SetActive(true);
        SoundOn.SetActive(false);
        PlayerPrefs.SetInt("Sound", 0);
        AudioListener.volume = 1;
    }
    public void OnClickSoundOf()
    {
        SoundOf.SetActive(false);
        SoundOn.SetActive(true);
        PlayerPrefs.SetInt("Sound", 1);
        AudioListener.volume = 0;
    }
    public void OnclickSterring()
    {
        // Exactly one green highlight is active after each control handler.
        GreenSterring.SetActive(true);
        GreenButtons.SetActive(false);
        GreenTilt.SetActive(false);
        PlayerPrefs.SetInt("Control", 2);
    }
    public void OnclickTilt()
    {
        GreenSterring.SetActive(false);
        GreenButtons.SetActive(false);
        GreenTilt.SetActive(true);
        PlayerPrefs.SetInt("Control", 1);
    }
    public void OnclickButtons()
    {
        GreenSterring.SetActive(false);
        GreenButtons.SetActive(true);
        GreenTilt.SetActive(false);
        PlayerPrefs.SetInt("Control", 0);
    }
}
