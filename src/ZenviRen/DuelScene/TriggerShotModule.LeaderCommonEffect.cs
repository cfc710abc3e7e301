/*
 * Plays an effect on a leader slot after an optional start delay, then shakes the leader's figure
 * image. Values this trigger does not supply are read from the shared CommonLeaderStartEffect
 * presentation data. When the spawned effect carries a MainTextureTargetContainer, it gets the
 * leader's current sprite, and each of its UI particles is sized to the leader image.
 */
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;
using UiParticles;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    //ANN: 도전모드에서 리더 공격 시 주기적으로 리더 이미지에 붙는 이펙트 때문에 작성한 연출
    //ANN: 용도에 맞게 일부 파라미터 값을 재할당하여 사용
    partial class TriggerShotModule
    {
        [Melvezo.Handler]
        void OnHandle(LeaderCommonEffectTriggerMessage msg)
        {
            var originTriggerData = CardDataRepository.GetTriggerPresentationData("CommonLeaderStartEffect");
            var originTiming = originTriggerData.TriggerTiming;
            var originPrefab = originTriggerData.TriggerPrefab;

            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            // A trigger with no LeaderCommonEffectStartTime entry plays at a delay of 0.
            var startT = timing.ContainsKey("LeaderCommonEffectStartTime") ? timing["LeaderCommonEffectStartTime"] : 0f;

            DelayedCall(startT, () =>
            {
                // The asset name falls back to the CommonLeaderStartEffect entry only when this
                // trigger lacks its own. The shake below always uses the CommonLeaderStartEffect
                // timings, whatever this trigger holds.
                var commonAssetName = !prefab.ContainsKey("LeaderCommonEffect")
                    ? originPrefab["LeaderCommonEffect"]
                    : prefab["LeaderCommonEffect"];

                var commonGo = PlayPrefab(msg.Leader, commonAssetName);

                var mainTextureTarget = commonGo.GetComponent<MainTextureTargetContainer>();
                if (mainTextureTarget != null)
                {
                    var leaderImage = msg.Leader.FigureImage;
                    mainTextureTarget.Apply(leaderImage.sprite);

                    foreach (var particle in mainTextureTarget.UiParticleTargets)
                    {
                        var main = particle.ParticleSystem.main;
                        main.startSize3D = true;
                        var leaderRect = leaderImage.rectTransform.rect;
                        // Each UI particle is sized to the leader image's rect: a 300x400 rect
                        // gives particles of 300x400x1, matching the sprite applied above.
                        main.startSizeX = leaderRect.width;
                        main.startSizeY = leaderImage.rectTransform.rect.height;
                        main.startSizeZ = 1;
                    }
                }

                msg.Leader.FigureImage.transform.DOShakePosition(originTiming["LeaderShakeDuration"],
                    originTiming["LeaderShakeStrength"],
                    (int)originTiming["LeaderShakeVibrato"], 90, false, true);
            });
        }
    }
}
