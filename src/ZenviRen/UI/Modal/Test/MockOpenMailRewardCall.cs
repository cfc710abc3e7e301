/*
 * Inspector test helper that dispatches an OpenMailRewardCall with the entered reward key and
 * list. Send first rewrites the list, turning each Card entry into a MailCardRewardData with a
 * fixed random name when WithRandomBox is on, then wraps the list in the message and dispatches
 * it.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;

namespace ZenviRen.UI.Modal.Test
{
  [Serializable]
  public class MockOpenMailRewardCall
  {
    [LabelText("랜덤박스 연출 붙이기")]
    public bool WithRandomBox;
    public string RewardKey;
    public List<MailRewardData> RewardData;

    [Button("메시지 디스패치")]
    public void Send()
    {
      RedefineMailRewardData();
      OpenPopupMessage().Dispatch();
    }

    private void RedefineMailRewardData()
    {
      var redefinedMailRewardData = new List<MailRewardData>();
      // Rebuilt in order and stored back, so a later Send works on entries already converted.
      for (int i = 0; i < RewardData.Count; i++)
      {
        var rewardData = RewardData[i];

        // Exact, case-sensitive match on the type string.
        if (rewardData.ProductType.Equals("Card") && WithRandomBox)
        {
          ReplaceAsMailCardRewardData(ref rewardData);
        }
        
        redefinedMailRewardData.Add(rewardData);
      }

      RewardData = redefinedMailRewardData;
    }

    /// <summary>
    /// Only the count, product name and product type carry over into the card entry.
    /// </summary>
    private void ReplaceAsMailCardRewardData(ref MailRewardData data)
    {
      data = new MailCardRewardData {
        Count = data.Count,
        RandomName = "G1_Single",
        ProductName = data.ProductName,
        ProductType = data.ProductType
      };
    }

    private ModalModule.OpenMailRewardCall OpenPopupMessage()
    {
      return new ModalModule.OpenMailRewardCall
      {
        RewardDataList = RewardData,
        RewardKey = RewardKey
      };
    }
  }
}
