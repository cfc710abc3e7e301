/*
 * Chat list data: a ChatType enum, an IChatData scroll item with type, text and a long index, and
 * IHeight for a float height.
 */
using UnityEngine;

namespace ZenviRen.UI.Guild {
    public enum ChatType {
        Chat,
        Chat_Me,
        Notice,
        Request_Card,
    }

    public interface IChatData : IScrollItemData {
        ChatType ChatType { get; set; }
        string ChatText { get; set; }
        long ChatIndex { get; set; }
    }

    public interface IHeight {
        float Height { get; }
    }
}
