/*
 * Keeps the first SoundManager as the shared instance across scene loads, and destroys any later
 * copy.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    public static SoundManager instance;

    // Use this for initialization
    void Start () {

        if (instance == null)
            instance = this;
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }
}
