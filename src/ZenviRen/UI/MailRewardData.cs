/*
 * Serializable mail reward record holding a product type string, product name and count, and a
 * card subclass that adds a RandomName property.
 */
using UnityEngine;

namespace ZenviRen.UI
{
    [System.Serializable]
    public class MailRewardData
    {
        public string ProductType;
        public string ProductName;
        public int Count;
    }
    
    public class MailCardRewardData : MailRewardData
    {
        public string RandomName { get; set; }
    }
}
