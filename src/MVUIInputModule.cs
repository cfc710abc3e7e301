/*
 * Receives the Assist input messages through methods marked Melvezo.Handler and re-sends each one
 * as the matching MVUI message through GameSystem.Dispatch, passing the incoming Filter through
 * unchanged. Each outgoing type has one static instance that is reused. A Dispatch method copies
 * GameObject and any vector fields onto that instance, dispatches it, and then clears GameObject.
 * A listener that keeps a reference to a message will see it overwritten by the next input of the
 * same type.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.EventSystems;

using ZenviRen.UI;

/// <summary>
/// 입력에서 생긴 Assist 메시지를 받아 MVUI 메시지로 바꾸고, 같은 Filter로 GameSystem.Dispatch를 통해 전달한다.
/// </summary>
public class MVUIInputModule : Melvezo.Module
{
    /// <summary>
    /// Common base for the messages this module sends, separate from the Assist types, which derive
    /// from MVUIMessage.MVUIMessageBase.
    /// </summary>
    public class MVInputMessageBase : Melvezo.MessageBase { }

    // MVUIInputModule에서 생성하여 보낼 Message Type을 정의합니다.
    public class MVUIClick : MVInputMessageBase { }
    public class MVUIEnter : MVInputMessageBase { }
    public class MVUIExit : MVInputMessageBase { }
    public class MVUIHold : MVInputMessageBase { }
    /// <summary>
    /// Delta and Origin are copied unchanged from the AssistDrag that caused this message.
    /// </summary>
    public class MVUIDrag : MVInputMessageBase { public Vector2 Delta; public Vector2 Origin; }
    public class MVUIBeginDrag : MVInputMessageBase { public Vector2 Origin; }
    public class MVUIDrop : MVInputMessageBase { public Vector2 Position; }
    public class MVUIUp : MVInputMessageBase { }
    public class MVUIDown : MVInputMessageBase { }

    // Message GC를 줄이기 위해 Message instance를 재사용하는 방식
    static MVUIClick click = new MVUIClick();
    /// <summary>
    /// These fields are static, so every MVUIInputModule instance shares the same message objects.
    /// </summary>
    static MVUIEnter enter = new MVUIEnter();
    static MVUIExit exit = new MVUIExit();
    static MVUIHold hold = new MVUIHold();
    static MVUIBeginDrag beginDrag = new MVUIBeginDrag();
    static MVUIDrag drag = new MVUIDrag();
    static MVUIDrop drop = new MVUIDrop();
    static MVUIUp up = new MVUIUp();
    static MVUIDown down = new MVUIDown();

    // Assist 메시지를 받아 MVUI 메시지로 바꾸어 같은 Filter로 전달
    public const string CARDSPRITE_FILTER = "CardSprite";
    /// <summary>
    /// Filter strings that senders can attach to Assist messages. This module never checks them; it
    /// forwards whatever msg.Filter holds.
    /// </summary>
    public const string SLOT_FILTER = "Slot";
    public const string DETAIL_FILTER = "DetailCard";
    public const string LEADER_FILTER = "Leader";

    /// <summary>
    /// Each handler only forwards to the Dispatch method for the same event kind.
    /// </summary>
    [Melvezo.Handler]
    void Handle(MVUIMessage.AssistDown msg) { DispatchDown(msg); }
    [Melvezo.Handler]
    void Handle(MVUIMessage.AssistUp msg) { DispatchUp(msg); }
    [Melvezo.Handler]
    void Handle(MVUIMessage.AssistEnter msg) { DispatchEnter(msg); }
    [Melvezo.Handler]
    void Handle(MVUIMessage.AssistExit msg) { DispatchExit(msg); }
    [Melvezo.Handler]
    void Handle(MVUIMessage.AssistDrop msg) { DispatchDrop(msg); }
    [Melvezo.Handler]
    void Handle(MVUIMessage.AssistDrag msg) { DispatchDrag(msg); }
    [Melvezo.Handler]
    void Handle(MVUIMessage.AssistBeginDrag msg) { DispatchBeginDrag(msg); }
    [Melvezo.Handler]
    void Handle(MVUIMessage.AssistHold msg) { DispatchHold(msg); }
    [Melvezo.Handler]
    void Handle(MVUIMessage.AssistClick msg) { DispatchClick(msg); }

    /// <summary>
    /// The order is fill, dispatch, clear. GameObject is reset afterwards so the shared static
    /// instance does not keep referencing the scene object between events.
    /// </summary>
    void DispatchClick(MVUIMessage.AssistClick msg)
    {
        click.GameObject = msg.GameObject;
        GameSystem.Dispatch(click, msg.Filter);
        click.GameObject = null;
    }
    void DispatchEnter(MVUIMessage.AssistEnter msg)
    {
        enter.GameObject = msg.GameObject;
        GameSystem.Dispatch(enter, msg.Filter);
        enter.GameObject = null;
    }
    void DispatchHold(MVUIMessage.AssistHold msg)
    {
        hold.GameObject = msg.GameObject;
        GameSystem.Dispatch(hold, msg.Filter);
        hold.GameObject = null;
    }
    /// <summary>
    /// Only GameObject is cleared after dispatch. Delta and Origin keep their last values until the
    /// next drag overwrites both.
    /// </summary>
    void DispatchDrag(MVUIMessage.AssistDrag msg)
    {
        drag.GameObject = msg.GameObject;
        drag.Delta = msg.Delta;
        drag.Origin = msg.Origin;
        GameSystem.Dispatch(drag, msg.Filter);
        drag.GameObject = null;
    }
    void DispatchBeginDrag(MVUIMessage.AssistBeginDrag msg)
    {
        beginDrag.GameObject = msg.GameObject;
        beginDrag.Origin = msg.Origin;
        GameSystem.Dispatch(beginDrag, msg.Filter);
        beginDrag.GameObject = null;
    }
    /// <summary>
    /// Position is copied before dispatch and, like the drag vectors, is not cleared afterwards.
    /// </summary>
    void DispatchDrop(MVUIMessage.AssistDrop msg)
    {
        drop.GameObject = msg.GameObject;
        drop.Position = msg.Position;
        GameSystem.Dispatch(drop, msg.Filter);
        drop.GameObject = null;
    }
    void DispatchExit(MVUIMessage.AssistExit msg)
    {
        exit.GameObject = msg.GameObject;
        GameSystem.Dispatch(exit, msg.Filter);
        exit.GameObject = null;
    }
    void DispatchUp(MVUIMessage.AssistUp msg)
    {
        up.GameObject = msg.GameObject;
        GameSystem.Dispatch(up, msg.Filter);
        up.GameObject = null;
    }
    void DispatchDown(MVUIMessage.AssistDown msg)
    {
        down.GameObject = msg.GameObject;
        GameSystem.Dispatch(down, msg.Filter);
        down.GameObject = null;
    }
}
