/*
 * Drives a single tile that downloads a JSON list from a fixed address each time it is enabled,
 * until one load succeeds. It picks entry number num, downloads that entry's image into the
 * attached Image, and then shows child 0. ButtonClick opens the entry's description as a link. The
 * flag field records success, so later enables skip the download.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class JSONDemo : MonoBehaviour {

    /// <summary>
    /// Index into the downloaded list. It must be less than the number of pieces that the parse in
    /// LoadGameData produces.
    /// </summary>
    public int num;
    Image img;
    string gameLink;
    public bool flag;
    /// <summary>
    /// Stays null until the first download is parsed, which is why ButtonClick checks it.
    /// </summary>
    public JsonData data;
    #region Json Data Class
    // Json variables
    [System.Serializable]
    public class JsonData
    {
        /// <summary>
        /// JsonUtility matches these fields to JSON keys by exact name, so renaming one stops it
        /// from being filled.
        /// </summary>
        public string id;
        public string name;
        public string description;        
        public string app_img;
        public string service_id;
        public string parnet_id;
    }

    [System.Serializable]
    public class JsonDataArray
    {
        public System.Collections.Generic.List<JsonData> jsonData;
    }
    #endregion

    void Awake()
    {
        img = GetComponent<Image>();
        flag = false;
    }

    void OnEnable()
    {
        if(!flag)
        StartCoroutine(LoadGameData());
    }

    public void ButtonClick()
    {
        if (data != null && IsOpenableLink(data.description))
            Application.OpenURL(data.description);
    }

    private static bool IsOpenableLink(string link)
    {
        System.Uri uri;
        if (string.IsNullOrEmpty(link) || !System.Uri.TryCreate(link, System.UriKind.Absolute, out uri))
            return false;
        // Allows only web links and store links with the market scheme. Any other scheme, or a
        // relative link, is ignored.
        return uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps || uri.Scheme == "market";
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    IEnumerator LoadGameData()
    {
        string url = "http://www.talleno.com/sandbox/mobileapps/apps/getCategory/?id=1024";
        WWW www = new WWW(url);
        yield return www;
        // A failed request ends the load; enabling the tile again retries it.
        if (www.error != null)
            yield break;
        // Strips the outer brackets and cuts at each '}'. For example, [{"a":1},{"a":2}] gives
        // {"a":1 , ,{"a":2 and an empty last piece. The lines below rebuild these into {"a":1} and
        // {"a":2}.
        string[] entries = www.text.Substring(1, www.text.Length-2).Split('}');
        entries[0] = entries[0] + '}';
        for (int i = 1; i < entries.Length-1; i++)
        {
            entries[i] = entries[i].Substring(1);
            entries[i] = entries[i] + '}';
        }
        data = JsonUtility.FromJson<JsonData>(entries[num]);
        www = new WWW(data.app_img);
        yield return www;
        if (www.error == null)
        {
            Texture2D tex = www.texture;
            img.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            img.enabled = true;
        }
        // Runs even when the image download failed, so the tile still shows child 0.
        transform.GetChild(0).gameObject.SetActive(true);
        flag = true;
    }
}
