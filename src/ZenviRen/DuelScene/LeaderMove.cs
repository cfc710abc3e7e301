/*
 * Plays the attack-start timeline for the local player's leader. Play finds the leader's billboard
 * figure and spawns a back and a front particle under the billboard from the effect pool. It binds
 * the figure and both particles to timeline tracks 0 to 2, and returns the particles to the pool
 * when the timeline completes.
 */
using Melvezo;
using ZenviRen.Presentation;
using UnityEngine;
using Sirenix.OdinInspector;

namespace ZenviRen.DuelScene
{
    public partial class LeaderMove : MonoBehaviour
    {
        private void Awake()
        {
            helper = gameObject.GetOrAddComponent<PlayableDirectorHelper>();
        }

        private void Play()
        {
            //내 리더 선택
            var leader = GameObject.Find("MyLeader");

            //리더 표시
            var billboard = leader.transform.FindChildByName("Billboard");
            var figure = billboard.FindChildByName("Figure");

            //이펙트1    -0.397~-0.323
            var backParticle = EffectPrefabPool.Spawn("Prefabs/FX/Fx_DuelLeader_MyLeader_AttackStart_Back", billboard.transform);
            backParticle.transform.localPosition = new Vector2(-0.397f, -0.323f);
            // Making the back particle the first child and the front particle the last places them
            // before and after the figure in the billboard's hierarchy order.
            backParticle.transform.SetAsFirstSibling();
            //이펙트2    -0.412~-0.717
            var frontParticle = EffectPrefabPool.Spawn("Prefabs/FX/Fx_DuelLeader_MyLeader_AttackStart_Front", billboard.transform);
            frontParticle.transform.localPosition = new Vector2(-0.412f, -0.717f);
            frontParticle.transform.SetAsLastSibling();

            helper.SetGenericBinding(0, figure.gameObject);
            helper.SetGenericBinding(1, backParticle.gameObject);
            helper.SetGenericBinding(2, frontParticle.gameObject);

            // Each Play spawns a fresh pair of particles. Despawning them in the completion
            // callback returns them to the pool only once the timeline has finished with them.
            helper.SetOnComplete(() =>
            {
                EffectPrefabPool.Despawn(backParticle, true);
                EffectPrefabPool.Despawn(frontParticle, true);
            });

            helper.Reset();
            helper.Play();
        }

        [DisableInEditorMode]
        [Button(ButtonSizes.Medium)]
        private void PlayDebug()
        {
            Play();
        }
    }
}
