/*
 * Sets the voice weight of the dynamic sound groups under this object, and reports how many
 * variations it changed.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using Sirenix.OdinInspector;

namespace ZenviRen.Sound
{
    [RequireComponent(typeof(DynamicSoundGroupCreator))]
    public partial class DynamicSoundGroupCreatorHelper : MonoBehaviour
    {
        /// <summary>
        /// GetComponent is called on every access; RequireComponent keeps the component present.
        /// </summary>
        public DynamicSoundGroupCreator DynamicCreator { get { return GetComponent<DynamicSoundGroupCreator>(); } }

        [Button]
        public void ChangeVoices()
        {
            int targetCount = 0;
            DynamicSoundGroup[] groups = transform.GetComponentsInChildren<DynamicSoundGroup>();
            List<DynamicSoundGroup> list = new List<DynamicSoundGroup>();
            list.AddRange(groups);
            foreach (DynamicSoundGroup group in list)
            {
                // Groups with more than one variation are skipped, so at most one variation per
                // group changes. Groups with no variations add nothing to targetCount.
                if(group.groupVariations.Count > 1)
                {
                    continue;
                }
                foreach (DynamicGroupVariation variation in group.groupVariations)
                {
                    variation.weight = voices;
                    targetCount++;
                }
            }
            Debug.Log(string.Format("{0} 개의 사운드의 보이스 수를 {1}개로 조정했습니다.", targetCount, voices));
        }

        public class SoundToggleGroup
        {

        }
    }
}
