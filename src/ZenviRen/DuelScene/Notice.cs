/*
 * Marks a battlefield slot for a card with three parts: a half-transparent billboard of the card
 * art placed near the slot and turned to face the game camera, a pulsing highlight on the slot's
 * Back2 child, and a count label. The colours depend on whether the owner is the local player and
 * whether the card is entering. Slot must be assigned before SetupNotice, because placing the
 * billboard reads its size. UpdateCount with zero tears the whole notice down.
 */
using ZenviRen.AssetBundle;
using ZenviRen.Localization;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class Notice : MonoBehaviour
    {
        public Slot Slot { get; set; }
        public CardDesc Card { get; set; }
        public RecruitOption Option { get; set; }

        private void InitializeFigureImage(string cardName)
        {
            this.figureImage.SetActive(true);
            var sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard");
            this.figureImage.sprite = sprite;
            var color = this.figureImage.color;
            color.a = .5f;
            this.figureImage.color = color;
        }

        private void InitializeBillboards()
        {
            Vector2 slotSize = Slot.GetSize();

            Vector3[] corners = new Vector3[4];
            this.figureImage.rectTransform.GetWorldCorners(corners);
            // GetWorldCorners fills corners clockwise from bottom-left, so corner 1 minus corner 0
            // gives the image's world-space height.
            float billboardHieght = (corners[1] - corners[0]).magnitude;

            if (this.gameCamera == null)
                this.gameCamera = GameObjectEx.Find<Camera>("Root/GameCamera");

            // Aims the billboard along the camera's forward with the camera's up, keeping it
            // parallel to the view plane.
            this.billboardTransform.transform.LookAt(this.billboardTransform.transform.position + this.gameCamera.transform.forward, this.gameCamera.transform.up);
            this.billboardTransform.transform.Translate(new Vector3(0f, billboardHieght * .5f));
            // Shifts in world space by a tenth of the slot width sideways and four tenths of its
            // height back along -Z.
            this.billboardTransform.transform.Translate(new Vector3(slotSize.x / 10, 0, -slotSize.y * 4 / 10), Space.World);

            this.figureBottomTransform = new GameObject("Figure Bottom Transform").transform;
            this.figureBottomTransform.SetParent(this.figureTransform.transform);
            this.figureBottomTransform.position = this.figureTransform.transform.position;
            this.figureBottomTransform.rotation = this.figureTransform.transform.rotation;
            // Moved down half the billboard height along its own axes, this child marks the
            // figure's bottom edge.
            this.figureBottomTransform.Translate(0f, -billboardHieght * .5f, 0f);
        }

        public void SetupNotice(PlayerNo playerNo_, CardDesc card, Slot slot, bool isEtb)
        {
            this.InitializeFigureImage(card.Name);
            this.InitializeBillboards();

            this.playerNo = playerNo_;
            this.slotObject = slot.gameObject.FindChildByName("Back2");
            this.slotObject.SetActive(true);
            var image = this.slotObject.GetComponentInChildren<Image>();

            // Entering cards pulse twice as fast: 0.5 s per fade, against 1 s otherwise.
            float duration = .5f;
            this.Card = card;
            if (isEtb == false)
            {
                duration = 1f;
            }
            this.NoticeCount.color = GetPlayerColor(isEtb);
            image.color = GetPlayerColor(isEtb);
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);
            // Alpha rises from 0 to 1 and back without end; the tween is stored under this
            // object's hash code so UpdateCount can kill it.
            var sequence = image.DOFade(1f, duration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);

            ActiveTweenPool.Instance.Add(this.GetHashCode(), sequence);
        }

        private Color GetPlayerColor(bool isEtb)
        {
            var myNo = GameSystem.FindModule<DuelModule>().Duel.MyPlayerNo;

            if (this.playerNo == myNo)
                return this.playerColor;
            else if (this.playerNo == myNo.GetOppositePlayerNo())
            {
                if (isEtb)
                    return this.etbColor;
            }

            // Opponent notices get etbColor only when isEtb is true; otherwise, and for any other
            // player number, enemyColor is used.
            return this.enemyColor;
        }

        public void UpdateCount(int count)
        {
            FontManager.CheckDefaultFont(this.NoticeCount).text = count.ToString();

            if (count == 0)
            {
                ActiveTweenPool.Instance.Kill(this.GetHashCode());
                this.slotObject.SetActive(false);
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// Blanks the label but keeps the tween, the highlight and the object alive.
        /// </summary>
        public void RemoveCount()
        {
            FontManager.CheckDefaultFont(this.NoticeCount).text = string.Empty;
        }
    }
}
