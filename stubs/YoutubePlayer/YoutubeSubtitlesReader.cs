// Stand-in for the YoutubePlayer asset's subtitle reader: no network, so a video has no subtitles and
// the label stays empty.
using UnityEngine;
using UnityEngine.UI;

public class YoutubeSubtitlesReader : MonoBehaviour
{
    public string videoID;
    public string langCode;
    public Text uiSubtitle;

    public void LoadSubtitle()
    {
        if (uiSubtitle != null)
            uiSubtitle.text = string.Empty;
    }
}
