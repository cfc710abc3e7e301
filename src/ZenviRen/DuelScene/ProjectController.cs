/*
 * Drives two pooled projectile effects. When its projectile arrives, ProjectileController hides
 * the OnArriveOff objects, then after DespawnDelay shows them again and returns itself to
 * EffectPrefabPool, so a reused instance starts with them active. Initialize resets a
 * WebLineController. FireHead then shows it, plays the lane sound and moves the head, and FireTail
 * moves the tail and despawns the line once the tail tween ends, leaving head and tail back at the
 * origin.
 */
using System.Linq;

using DG.Tweening;

using UnityEngine;

using Melvezo;
using IxmeZa;

using ZenviRen;
using ZenviRen.Presentation;
using ZenviRen.UI;
using ZenviRen.Sound;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 구체 발사 완전체.
    /// 사실상 이펙트와 소리를 한꺼번에 다루는 투사 전용의 컨트롤러.
    /// </summary>
    [DisallowMultipleComponent]
    public partial class ProjectileController : MonoBehaviour
    {
        /// <summary>
        /// 투사 이펙트가 목표점에 도착했을 경우 완료 (도착)
        /// </summary>
        public void CompleteAction()
        {
            var sequence = DOTween.Sequence();
            sequence.AppendCallbackFix(() => { this.SetActiveOnArriveObjects(false); });
            sequence.AppendDelayedCallback(DespawnDelay, () => { this.SetActiveOnArriveObjects(true); EffectPrefabPool.Despawn(gameObject); });
        }

        public void SetActiveOnArriveObjects(bool active)
        {
            foreach (var go in this.OnArriveOff)
            {
                go.SetActive(active);
            }
        }
    }

    /// <summary>
    /// 구체 라인 폭발 이펙트 관리 객체
    /// </summary>
	[DisallowMultipleComponent]
	partial class WebLineController : MonoBehaviour
	{
		[Melvezo.UnityHandler]
		private void OnDestroy()
		{
			// The flag pairs each unregister with an earlier register, so an instance that was
			// never registered is left alone.
			if (this.isRegistered)
			{
				GameSystem.UnregisterObject(this);
				this.isRegistered = false;
			}
		}

        public void Initialize(Vector3 startPos, Slot startSlot = null)
        {
            // When GameSystem is not yet initialized, registration is skipped and tried again on
            // the next Initialize.
            if (!this.isRegistered && GameSystem.IsInitialized)
            {
                GameSystem.RegisterObject(this);
                this.isRegistered = true;
            }

            // The line stays hidden until FireHead turns it on.
            this.gameObject.SetActive(false);
            this.transform.position = startPos;
            this.Head.localPosition = Vector3.zero; this.Tail.localPosition = Vector3.zero;

            // The sound lane follows the start slot's column, or the centre when there is no slot.
            this.musicLane = startSlot != null ? (MusicLane)startSlot.Column : MusicLane.Center;

            this.SetActiveEffects(false);
        }

        public Tween FireHead(Vector3 targetPos, float duration, Ease easing)
		{
			this.gameObject.SetActive(true);

			this.PlayFireSound();

			var result = this.Head.transform.DOMove(targetPos, duration);
			result.SetEase(easing);

            return result;
		}

		public Tween FireTail(Vector3 targetPos, float duration, Ease easing)
		{
			var sequence = DOTween.Sequence();

            // The despawn callback comes after the tail move, so it fires only once the tail
            // reaches targetPos.
            sequence.Append(this.Tail.transform.DOMove(targetPos, duration).SetEase(easing));
			sequence.AppendCallbackFix(() => { this.DespawnSelf(); });

			return sequence;
		}

		public void DespawnSelf()
		{
			SetActiveEffects(false);

			// Head and tail return to the root so the next Initialize and fire start from a
			// collapsed line.
			this.Head.localPosition = Vector3.zero; this.Tail.localPosition = Vector3.zero;
			EffectPrefabPool.Despawn(this);
		}

		public void PlayFireSound()
		{
			this.soundTag.PlaySoundGroup(SoundType.Particle, musicLane);
		}

		private void SetActiveEffects(bool flag)
		{
			this.WebHit.SetActive(flag);
			this.LensGlow.SetActive(flag);
			this.ResourceImage.SetActive(flag);
		}
	}
}
