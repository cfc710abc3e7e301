using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenviRen.UI.Friend {
    /// <summary>
    /// Friend is 0, so an unset list type reads as Friend.
    /// </summary>
    public enum FriendListType {
        /// <summary>
        /// 내친구
        /// </summary>
        Friend,
        /// <summary>
        /// 받은 숑당. 
        /// </summary>
        Received,
        /// <summary>
        /// 보낸 숑당. 보냈는데 수락여부 모름
        /// </summary>
        Send,
        /// <summary>
        /// 추천
        /// </summary>
        Recommend
    }

    /// <summary>
    /// User is 0 and the default. Ai is 1 and Test is 2.
    /// </summary>
    public enum FriendType {
        User,
        Ai,
        Test,
    }
}
