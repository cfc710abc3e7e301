/*
 * Rebuilds the victory reward row from a RewardData. On each Initialize it clears the group's
 * children, then clones the rewardItem template once per available reward and fills each clone's
 * icon and count.
 */
using ZenviRen.Data;
using Melvezo;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class VictoryRewardGroup : MVUIPartBehaviour
    {
        public class Initialize : MessageBase
        {
            public RewardData RewardData;
        }

        [SceneObject("./RewardGroup")] private Transform rewardGroup;

        [Handler]
        private void Handler(Initialize msg)
        {
            // Clearing first keeps repeated Initialize messages from stacking reward items.
            rewardGroup.ClearChildren();

            foreach (var data in msg.RewardData.ToAvailableList())
            {
                var rewardGo = GameObject.Instantiate(rewardItem, rewardGroup);
                // A clone copies the template's active state, so each one is activated explicitly.
                rewardGo.SetActive(true);
                rewardGo.FindChildByName<RewardIcon>("RewardIcon").SetData(data);
                // The label shows the reward count as a plain number.
                rewardGo.FindChildByName<Text>("Text").text = data.Count.ToString();
            }
        }
    }
}
