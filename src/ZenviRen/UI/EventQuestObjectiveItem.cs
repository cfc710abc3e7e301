/*
 * Shows one quest objective: its translated description, a progress count and a progress or
 * complete state.
 */
namespace ZenviRen.UI
{
    using ZenviRen.Localization;
    using Melvezo;
    using UnityEngine.UI;

    public class EventQuestObjectiveItem : MVUIPartBehaviour
    {
        [SceneObject("./")]
        private StateSelector.StateSelector_V3 selector;

        [SceneObject("./Text_Comment")]
        private Text commentText;

        [SceneObject("./Text_Status")]
        private Text countText;

        public void SetData(EventQuestObjectiveUIData data)
        {
            int progressCount = data.ProgressCount;
            int maxCount = data.MaxCount;
            commentText.SetTextTranslator(data.DescriptionKey);

            // If translating the key gives no text, the raw key is shown instead.
            if (commentText.text.IsNullOrEmpty())
                commentText.CheckDefaultFont().text = data.DescriptionKey;

            // The "progress/max" count is shown only when more than one step is needed.
            countText.SetActive(maxCount > 1);
            countText.GetComponent<Text>().CheckDefaultFont().text = $"{progressCount}/{maxCount}";
            // Complete once progress reaches or exceeds the maximum, so 3/3 and 4/3 both show
            // complete.
            selector.Set(progressCount < maxCount ? "CheckPointProgress" : "CheckPointComplete");
        }
    }
}
