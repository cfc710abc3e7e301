/*
 * Inspector-set parts and three colors of the Notice view, with the camera, figure base transform
 * and player it keeps.
 */
using EvtaRel;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class Notice
    {
        [SerializeField] Image figureImage;
        [SerializeField] RectTransform billboardTransform;
        [SerializeField] RectTransform figureTransform;
        [SerializeField] Text NoticeCount;
        /// <summary>
        /// White by default, which leaves an Image or Text showing its own colors until the
        /// inspector sets these.
        /// </summary>
        [SerializeField] Color playerColor = Color.white;
        [SerializeField] Color enemyColor = Color.white;
        [SerializeField] Color etbColor = Color.white;

        Camera gameCamera;
        Transform figureBottomTransform;
        PlayerNo playerNo;
        /// <summary>
        /// The slot's back shown under the notice.
        /// </summary>
        GameObject slotObject;
    }
}
