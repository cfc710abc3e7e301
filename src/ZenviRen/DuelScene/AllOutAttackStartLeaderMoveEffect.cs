/*
 * Holds the back and front pooled particles shown around the attacking leader during its move. The
 * constructor spawns both under the given container from side-specific prefab paths, hides them
 * and orders them among the container's children. Show activates them and Despawn returns them to
 * the pool, in that order.
 */
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    partial class AllOutAttackStartLeaderMoveEffect
    {
        AllOutAttackSequenceDataGetter sequenceDataGetter = new AllOutAttackSequenceDataGetter();

        Transform particleContainer;

        bool isMyLeaders;

        public AllOutAttackStartLeaderMoveEffect(Transform particleContainer, bool isMyLeaders) 
        {
            this.particleContainer = particleContainer;
            this.isMyLeaders = isMyLeaders;
            
            Initialize();
        }

        void Initialize()
        {
            LoadPrefabs();

            backParticle.transform.SetAsFirstSibling();
            frontParticle.transform.SetAsLastSibling();

            // Only the own leader's particles get these offsets; the opponent's keep the prefab's
            // local position.
            if (isMyLeaders)
            {
                backParticle.transform.localPosition  = new Vector2(-0.397f, -0.323f);
                frontParticle.transform.localPosition = new Vector2(-0.412f, -0.717f);
            }
        }

        void LoadPrefabs()
        {
            backParticle  = EffectPrefabPool.Spawn(sequenceDataGetter.GetPrefabPath( AllOutAttackSequencePrefabType.LeaderMove_BackParticle, isMyLeaders), particleContainer);
            frontParticle = EffectPrefabPool.Spawn(sequenceDataGetter.GetPrefabPath( AllOutAttackSequencePrefabType.LeaderMove_FrontParticle, isMyLeaders), particleContainer); ;

            // Hidden straight after spawning so nothing shows before Show is called.
            backParticle.SetActive(false);
            frontParticle.SetActive(false);
        }

        public void Show()
        {
            backParticle.SetActive(true);
            frontParticle.SetActive(true);
        }

        public void Despawn()
        {
            // Each particle is checked and returned on its own, so one null does not stop the
            // other from despawning.
            if (backParticle != null)  { EffectPrefabPool.Despawn(backParticle); }
            if (frontParticle != null) { EffectPrefabPool.Despawn(frontParticle); }
        }

        
    }
}
