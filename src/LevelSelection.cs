/*
 * Level picker for the environment chosen in the main menu. On enable it unlocks buttons up to the
 * saved count for that environment. A click stores the level and loads the matching scene
 * asynchronously, with a progress bar.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
public class LevelSelection : MonoBehaviour
{
    public GameObject envSelection;
    public GameObject loadingPanel;
    public Image progressBar;
    public Button[] levelButtons;
    int env;

    private void OnEnable()
    {
        env = PlayerPrefs.GetInt("Env");
        // The key is per environment. For example, env 1 reads LevelsUnlocked1.
        int levelsUnlocked = PlayerPrefs.GetInt("LevelsUnlocked" + env);

        for (int i = 0; i < levelButtons.Length; i++)
        {
            // The count is inclusive. With levelsUnlocked 2, buttons 0, 1 and 2 open and button 3
            // onward shows its lock child. A missing key gives 0, so only the first button opens.
            if (i > levelsUnlocked)
            {
                levelButtons[i].interactable = false;
                levelButtons[i].transform.GetChild(0).gameObject.SetActive(false);
                levelButtons[i].transform.GetChild(1).gameObject.SetActive(true);
            }
            else
            {
                levelButtons[i].interactable = true;
                levelButtons[i].transform.GetChild(0).gameObject.SetActive(true);
                levelButtons[i].transform.GetChild(1).gameObject.SetActive(false);
            }
        }
    }

    public void OnClickBack()
    {
        gameObject.SetActive(false);
        envSelection.SetActive(true);

        ConsoliAds.Instance.ShowInterstitial(2);
    }

    public void OnClickLevel(int level)
    {
        PlayerPrefs.SetInt("CurrentLevel", level);
        loadingPanel.SetActive(true);
        StartCoroutine(LoadLevel());
    }

    IEnumerator LoadLevel()
    {
        AsyncOperation async;

        // Environment 0 loads militaryEnv, and every other value loads desertEnv.
        if (env == 0)
        {
            async = SceneManager.LoadSceneAsync("militaryEnv");
        }
        else
        {
            async = SceneManager.LoadSceneAsync("desertEnv");
        }

        while (!async.isDone)
        {
            // Updates the bar once per frame until the scene load finishes.
            progressBar.fillAmount = async.progress;
            yield return null;
        }
    }

}
