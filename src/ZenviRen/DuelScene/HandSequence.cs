/*
 * Builds DOTween sequences that move a card between the player's library, the screen centre and
 * the hand, and returns each sequence to the caller. The holder is a card whose child 0 is a back
 * image and child 1 a detail face. The dummy is a second transform that copies the holder's pose
 * on each update so it travels with the card. LibraryToCenter and HandToCenter send the holder
 * along PathToCenter, a cubic Bézier that ends in front of the game camera. CenterToMyHand and
 * LibraryToHand tween the holder to a hand position, and ChangingEffect swaps two objects partway
 * through an effect. All timings and eases are read from PresentationDataRepository.Data.
 */
using UnityEngine;
using DG.Tweening;

using Sirenix.OdinInspector;

using Melvezo;
using ZenviRen.Sound;
using static ZenviRen.Data.DB;
using IxmeZa;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene {
    /// <summary>
    /// 패 등장 연출
    /// </summary>
    static internal class HandSequence {
        /// <summary>
        /// 덱에서 사용자에게 맞게 카드가 도트는 연출
        /// 등장 연출 마지막 부분에 들어가는 연출
        /// </summary>
        static public DG.Tweening.Sequence LibraryToCenter(Transform holder, Transform dummy, Transform parent) {
            DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();

            BattlefieldModule bfModule = GameSystem.FindModule<BattlefieldModule>();
            // If no BattlefieldModule or library is found, the sequence comes back empty and the
            // holder is left as it was.
            if (bfModule == null) {
                return seq;
            }

            Library library = GameSystem.FindModule<BattlefieldModule>().MyLibrary;
            if(library == null) {
                return seq;
            }
            Transform card = library.GetTopTransform();
            // The holder starts under the library with the top card's local pose, at 1% of that
            // card's scale, so a top card of scale 1 gives a holder scale of 0.01.
            holder.SetParent(library.transform);
            holder.localPosition = card.localPosition;
            holder.localRotation = card.localRotation;
            holder.localScale = card.localScale * 0.01f;

            Transform backImage = holder.GetChild(0);
            backImage.localPosition = Vector3.zero;
            // Both faces start turned 180° about Y, and the later -180° LocalAxisAdd tweens bring
            // each back to a zero rotation.
            backImage.localRotation = Quaternion.Euler(0, 180f, 0);

            Transform detailCard = holder.GetChild(1);
            detailCard.localPosition = Vector3.zero;
            detailCard.localRotation = Quaternion.Euler(0, 180f, 0);

            bool isActivated = false;

            dummy.SetAsFirstSibling();
            dummy.GetChild(0).localPosition = Vector3.zero;

            float positionDuration = PresentationDataRepository.Data.PlayerHand.CenterPositionDuration;
            Ease positionEase = PresentationDataRepository.Data.PlayerHand.CenterPositionEase;
            float rotationDuration = PresentationDataRepository.Data.PlayerHand.CenterRotationDuration;
            Ease rotationEase = PresentationDataRepository.Data.PlayerHand.CenterRotationEase;
            float rotationStartDelay = PresentationDataRepository.Data.PlayerHand.CenterRotationStartDelay;

            // The back image stays hidden for this whole sequence, and the dummy stays hidden
            // until the first update.
            backImage.gameObject.SetActive(false);
            dummy.gameObject.SetActive(false);

            // SetParent with one argument keeps the world pose, so the start pose worked out under
            // the library survives the move under parent.
            holder.SetParent(parent);

            // The four tweens are joined, so they start together and the sequence lasts as long as
            // the longest of them; the two face flips wait rotationStartDelay before they begin.
            seq.Join(PathToCenter(holder));
            seq.Join(holder.transform.DOLocalRotate(Vector3.zero, positionDuration).SetEase(positionEase));
            seq.Join(backImage.DOLocalRotate(new Vector3(0,-180f,0), rotationDuration, RotateMode.LocalAxisAdd)
                .SetEase(rotationEase)
                .SetDelay(rotationStartDelay));
            seq.Join(detailCard.DOLocalRotate(new Vector3(0, -180f, 0), rotationDuration, RotateMode.LocalAxisAdd)
                .SetEase(rotationEase)
                .SetDelay(rotationStartDelay));
            // The first update shows the holder and the dummy, so neither appears before the
            // sequence runs. Every update then copies the holder's pose, plus the detail face's
            // rotation and scale, onto the dummy and its first child.
            seq.OnUpdate(() => {
                if(!isActivated) {
                    holder.gameObject.SetActive(true);
                    dummy.gameObject.SetActive(true);
                    isActivated = true;
                }

                if(dummy == null) {
                    return;
                }
                dummy.localPosition = holder.localPosition;
                dummy.localRotation = holder.localRotation;
                dummy.localScale = holder.localScale;
                dummy.GetChild(0).localRotation = detailCard.localRotation;
                dummy.GetChild(0).localScale = detailCard.localScale;
            });

            return seq;
        }

        /// <summary>
        /// 센터 카드가 손패로 가는 연출
        /// 손패로 이동, 액션 카드의 경우 앞면 카드로 전환
        /// </summary>
        static public DG.Tweening.Sequence CenterToMyHand(Transform holder, Transform dummy, Vector3 targetPosition) {
            DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();

            float durX = PresentationDataRepository.Data.PlayerHand.HandPositionDurationX;
            float durY = PresentationDataRepository.Data.PlayerHand.HandPositionDurationY;
            float durZ = PresentationDataRepository.Data.PlayerHand.HandPositionDurationZ;
            Ease easeX = PresentationDataRepository.Data.PlayerHand.HandPositionEaseX;
            Ease easeY = PresentationDataRepository.Data.PlayerHand.HandPositionEaseY;
            Ease easeZ = PresentationDataRepository.Data.PlayerHand.HandPositionEaseZ;
            float cardScale = PresentationDataRepository.Data.PlayerHand.CardScale;
            float scaleDuration = PresentationDataRepository.Data.PlayerHand.HandScaleDuration;
            Ease scaleEase = PresentationDataRepository.Data.PlayerHand.HandScaleEase;

            // Each axis is a separate tween with its own duration and ease, so unequal settings
            // make the card follow a curved path instead of a straight line.
            DG.Tweening.Tweener xTween = holder.DOLocalMoveX(targetPosition.x, durX).SetEase(easeX);
            DG.Tweening.Tweener yTween = holder.DOLocalMoveY(targetPosition.y, durY).SetEase(easeY);
            DG.Tweening.Tweener zTween = holder.DOLocalMoveZ(targetPosition.z, durZ).SetEase(easeZ);
            seq.Join(xTween);
            seq.Join(yTween);
            seq.Join(zTween);

            // Only X and Y go to CardScale; Z scale stays at 1.
            DG.Tweening.Tweener scaleTween = holder.DOScale(new Vector3(cardScale, cardScale, 1f), scaleDuration)
                .SetEase(scaleEase);
            seq.Join(scaleTween);

            seq.OnUpdate(() => {
                dummy.localPosition = holder.localPosition;
                dummy.localRotation = holder.localRotation;
                dummy.localScale = holder.localScale;
               
                // Once more than half the sequence has elapsed, the holder's child 0 is shown and
                // the dummy is hidden, and the activeSelf check makes this swap happen only once.
                // If the longest joined tween is 0.6 s, the swap happens just after 0.3 s.
                if(seq.ElapsedPercentage() > 0.5f && dummy.gameObject.activeSelf) {
                    holder.GetChild(0).gameObject.SetActive(true);
                    dummy.gameObject.SetActive(false);
                }
            });

            return seq;
        }

        /// <summary>
        /// 센터카드 등장 이후에 손패로 복귀하는 카드 연출
        /// </summary>
        static public DG.Tweening.Sequence LibraryToHand(Transform holder, Transform dummy, Transform parent, Vector3 targetPosition) {
            DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();

            BattlefieldModule bfModule = GameSystem.FindModule<BattlefieldModule>();
            if (bfModule == null) {
                return seq;
            }

            Library library = GameSystem.FindModule<BattlefieldModule>().MyLibrary;
            if(library == null) {
                return seq;
            }
            Transform card = library.GetTopTransform();
            holder.SetParent(library.transform);
            holder.localPosition = card.localPosition;
            holder.localRotation = card.localRotation;
            holder.localScale = card.localScale * 0.01f;

            Transform backImage = holder.GetChild(0);
            backImage.localPosition = Vector3.zero;
            backImage.localRotation = Quaternion.Euler(0, 180f, 0);

            // Unlike LibraryToCenter, the holder and back image are visible from the start and the
            // dummy stays hidden, so no per-update copying is needed.
            holder.gameObject.SetActive(true);
            holder.GetChild(0).gameObject.SetActive(true);
            dummy.gameObject.SetActive(false);

            holder.SetParent(parent);

            float durX = PresentationDataRepository.Data.PlayerHand.HandPositionDurationX;
            float durY = PresentationDataRepository.Data.PlayerHand.HandPositionDurationY;
            float durZ = PresentationDataRepository.Data.PlayerHand.HandPositionDurationZ;
            float rotationDuration = PresentationDataRepository.Data.PlayerHand.CenterRotationDuration;
            float cardScale = PresentationDataRepository.Data.PlayerHand.CardScale;
            float scaleDuration = PresentationDataRepository.Data.PlayerHand.HandScaleDuration;
            Ease scaleEase = PresentationDataRepository.Data.PlayerHand.HandScaleEase;

            // No ease is set on these moves, so they use DOTween's default ease rather than the
            // HandPosition eases that CenterToMyHand applies.
            DG.Tweening.Tweener xTween = holder.DOLocalMoveX(targetPosition.x, durX);
            DG.Tweening.Tweener yTween = holder.DOLocalMoveY(targetPosition.y, durY);
            DG.Tweening.Tweener zTween = holder.DOLocalMoveZ(targetPosition.z, durZ);
            seq.Join(xTween);
            seq.Join(yTween);
            seq.Join(zTween);

            // Over CenterRotationDuration the holder turns to 180° about Y, while the back image,
            // which starts at 180°, turns to zero.
            DG.Tweening.Tweener rotationTween = holder.DOLocalRotate(new Vector3(0f,180f,0f), rotationDuration);
            DG.Tweening.Tweener cardRotationTween = backImage.DOLocalRotate(new Vector3(0f, 0f, 0f), rotationDuration);
            seq.Join(rotationTween);
            seq.Join(cardRotationTween);

            DG.Tweening.Tweener scaleTween = holder.DOScale(new Vector3(cardScale, cardScale, 1f), scaleDuration)
                .SetEase(scaleEase);
            seq.Join(scaleTween);

            return seq;
        }

        /// <summary>
        /// 중앙으로 카드 오게 만드는 연출
        /// 손패에서 사용한 카드가 이 연출을 거쳐서 사라지게 됨
        /// </summary>
        static public DG.Tweening.Sequence HandToCenter(Transform holder) {
            DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();

            // The Bézier path and an additive -180° turn about Y run together over
            // CenterPositionDuration, with the turn eased by OutQuad.
            DG.Tweening.Tween pathTween = PathToCenter(holder);
            pathTween.SetEase(PresentationDataRepository.Data.PlayerHand.CenterPositionEase);

            DG.Tweening.Tweener rotationTween = holder.DOLocalRotate(new Vector3(0f, -180f, 0f), PresentationDataRepository.Data.PlayerHand.CenterPositionDuration, RotateMode.LocalAxisAdd);
            rotationTween.SetEase(Ease.OutQuad);

            seq.Join(pathTween);
            seq.Join(rotationTween);

            // 카드 fadeOut
            CanvasGroup canvasGroup = holder.GetOrAddComponent<CanvasGroup>();
            // Appended steps start only after the joined path and turn have ended: first a wait of
            // ShowCenterCardWaitDuration, then a fade to alpha 0.
            seq.AppendIntervalFix(PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration);
            seq.Append(canvasGroup.DOFade(0f, PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration));

            // The holder's GameObject is destroyed when the sequence completes, so callers must
            // not reuse it afterwards. If the sequence is killed without completing, the holder is
            // not destroyed.
            seq.OnComplete(() => {
                Object.Destroy(holder.gameObject);
            });

            return seq;
        }

        /// <summary>
        /// Shows the effect, swaps detail for hand after ChangeToHandCardDelay, then waits the rest
        /// of ChangeToHandCardEffectDuration before calling onComplete, which may be null. With an
        /// effect duration of 1.0 and a delay of 0.3, the swap happens at 0.3, the remaining wait
        /// is 0.7, and onComplete runs at 1.0.
        /// </summary>
        static public DG.Tweening.Sequence ChangingEffect(GameObject detail, GameObject hand, GameObject effect, System.Action onComplete) {
            DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();

            seq.AppendCallbackFix(() => {
                effect.SetActive(true);
            });
            seq.AppendIntervalFix(PresentationDataRepository.Data.PlayerHand.ChangeToHandCardDelay);

            seq.AppendCallbackFix(() => {
                detail.SetActive(false);
                hand.SetActive(true);
            });

            seq.AppendIntervalFix(PresentationDataRepository.Data.PlayerHand.ChangeToHandCardEffectDuration - PresentationDataRepository.Data.PlayerHand.ChangeToHandCardDelay);

            seq.OnComplete(() => {
                onComplete?.Invoke();
            });

            return seq;
        }

        /// <summary>
        /// Returns a float tween that drives t from 0 to 1 over CenterPositionDuration and, in its
        /// setter, places the holder's world position on a cubic Bézier from its start point to a
        /// point in front of the camera. It needs a camera at Root/GameCamera and a CardView with a
        /// RectTransform under the holder; an inactive CardView is also found.
        /// </summary>
        static private DG.Tweening.Tween PathToCenter(Transform holder) {
            Camera gameCamera = GameObjectEx.Find<Camera>("Root/GameCamera");
            CardView cv = holder.GetComponentInChildren<CardView>(true);

            RectTransform rectTr = cv.GetComponent<RectTransform>();
            float cardHeight = rectTr.GetWorldSize().y;
            float verticalFOV = gameCamera.fieldOfView * 0.5f;
            // Unity's fieldOfView is vertical, so half of it is the half-angle, and the visible
            // half-height at distance d is d·tan(half). Setting d to cardHeight / tan(half)
            // therefore makes the card fill half the screen height. With a 60° FOV, tan 30° ≈
            // 0.577, so a card 1 unit high gives a distance of about 1.73.
            float distanceToPathEnd = cardHeight / Mathf.Tan(Mathf.Deg2Rad * verticalFOV);
            // The start position and right vector are captured once, while the camera transform is
            // read fresh on every update, so the path follows a moving camera.
            Vector3 initialPosition = holder.position;
            Vector3 initialRightVector = holder.right;

            Vector3[] controlPoints = { initialPosition, Vector3.zero, Vector3.zero, Vector3.zero };

            float t = 0;
            bool playedSound = false;
            // The tween's ease is applied before the setter runs, so the setter receives eased t
            // values.
            DG.Tweening.Core.TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> tween = DG.Tweening.DOTween.To(() => t, (float t_) => {
                t = t_;

                // The draw sound plays once, the first time t passes 0.4, unless the duel has the
                // DisableDrawSound flag.
                if (t > 0.4f && !playedSound) {
                    DuelModule duelModule = GameSystem.FindModule<DuelModule>();

                    if (!duelModule.Duel.HasFlag(DuelFlag.DisableDrawSound)) {
                        SoundModule.PlaySoundGroup("Bf_Card_Draw_1");
                    }

                    playedSound = true;
                }

                Vector3 cameraToStart = (gameCamera.transform.position - initialPosition);
                // D1 is the start point's depth along the camera's forward axis.
                float D1 = Vector3.Dot(gameCamera.transform.forward, -cameraToStart);
                // D2 is chosen so that the first control point has zero offset along camera right.
                // Tracing it: dot(P1 − cam, camRight) = −dot(cam − start, camRight) +
                // D2·dot(−right, camRight) = 0.
                float D2 = Vector3.Dot(gameCamera.transform.position - initialPosition, gameCamera.transform.right)
                           / Vector3.Dot(-initialRightVector, gameCamera.transform.right);

                controlPoints[1] = initialPosition - initialRightVector * D2; // 기존 오른쪽으로 가는 세밀화
                // This point lies on the camera's forward axis at the same depth as the start
                // point.
                controlPoints[2] = gameCamera.transform.position + gameCamera.transform.forward * D1; // 기존 카메라 위치로 같이 가다가,
                // The end point sits distanceToPathEnd in front of the camera, raised by
                // cardHeight/8 along camera up.
                controlPoints[3] = gameCamera.transform.position + gameCamera.transform.forward * distanceToPathEnd + gameCamera.transform.up * cardHeight / 8;

                // 베지에 곡석 계산
                float oneMinusT = 1f - t;
                float oneMinusTSquared = oneMinusT * oneMinusT;
                float oneMinusTCubed = oneMinusTSquared * oneMinusT;

                float TSquared = t * t;
                float TCubed = t * t * t;

                // These are the cubic Bernstein weights and they sum to 1. At t=0 the card is at
                // the start, at t=1 it is at controlPoints[3], and at t=0.5 the weights are 0.125,
                // 0.375, 0.375 and 0.125.
                float preCalc_0 = oneMinusTCubed;
                float preCalc_1 = 3 * oneMinusTSquared * t;
                float preCalc_2 = 3 * oneMinusT * TSquared;
                float preCalc_3 = TCubed;

                holder.position = preCalc_0 * controlPoints[0] + preCalc_1 * controlPoints[1] + preCalc_2 * controlPoints[2] + preCalc_3 * controlPoints[3];

            }, 1f, PresentationDataRepository.Data.PlayerHand.CenterPositionDuration)
                .SetEase(PresentationDataRepository.Data.PlayerHand.CenterPositionEase);
            return tween;
        }
    }
}
