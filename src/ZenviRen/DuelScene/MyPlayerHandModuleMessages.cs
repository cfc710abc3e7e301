/*
 * Message, presentation-message and query types passed between the hand module and other duel
 * code, plus a table of hand permissions. Query types mark the fields a handler fills in with
 * [QueryReply]. HandModulePermissionStatus starts with every permission type allowed and treats
 * any type it has no entry for as allowed. The two SetPermission messages each carry one or more
 * permission types with a single flag that applies to all of them.
 */
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine.EventSystems;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene {
    public class InputLock : PresentationMessageBase {
        public bool Value;
    }

    public class DisableReplace : MessageBase {
        public bool Value;
    }

    public class DisableSwap : MessageBase {
        public bool Value;
    }

    public class DisableMark : MessageBase {
        public bool Value;
    }

    public class UpdateSynergy : MessageBase {
        public int CardId;
        public bool HasSynergy;
        public string EmblemPath;
        public string Synergy;
        public bool IsMyTurnAndPhase;
    }

    /// <summary>
    /// Carries one card's inputs for deciding whether it is disabled: script overrides, turn and
    /// phase, valid slot count, glow time and backcycle state.
    /// </summary>
    public class UpdateDisable : MessageBase {
        public bool IsForcedByScript;
        public bool IsBlockedByScript; 
        public bool IsMyTurnAndPhase;
        public int ValidSlotCount;
        public HandCard Card;
        public float CurrentGlowTime;
        public bool IsAtBackcycle;
    }
    
    public class PlayOutlineGlow : MessageBase { }

    public class UseCard : MessageBase {
        public int CardID; // 사용한 카드만을 구분하기 위한 ID
    }
    
    public class RemoveCard:MessageBase {
        public int CardID;
        public bool IsDiscard;
        public bool IsMultiple;
    }
    
    public class HideMyHand : PresentationMessageBase {
    }
    public class ShowMyHand : PresentationMessageBase {
    }

    /// <summary>
    /// The card to query about is identified by CardId.
    /// </summary>
    public class ReplaceCardQuery : QueryBase {
        public int CardId;
    }

    public class ReleaseCard : MessageBase {
        public int CardId;
    }
    
    public class DiscardFailed : QueryBase {
        public int CardId;
    }
    
    public class RearrangeCards : MessageBase {
    }

    public class BlockAnotherAction : PresentationMessageBase {
    }

    public class PlayDisappearCard : PresentationMessageBase {
        public int CardId;
    }

    public class PlayReusableCard : PresentationMessageBase {
        public int CardId;
    }

    public class PlayReuseableCardPresentation : PresentationMessageBase {
        public Transform TargetTransform;
        /// <summary>
        /// Places the effect object once it is made.
        /// </summary>
        public System.Action<GameObject> InitAction;
    }

    /// <summary>
    /// HasFlag is filled by whichever handler answers the query, and it stays false if none does.
    /// </summary>
    public class AskFlag : QueryBase {
        public DuelFlag DuelFlag;
        [QueryReply] public bool HasFlag;
    }

    public class AskPlayerFlag : QueryBase {
        public PlayerFlag PlayerFlag;
        [QueryReply] public bool HasFlag;
    }

    public class AskPlayerSynergy : QueryBase {
        public string Synergy;
        [QueryReply] public bool HasSynergy;
    }
    
    public class SetNeutral : MessageBase {
        public int CardId;
    }

    public class DragByDetail: MessageBase {
    }

    public class HandModulePermissionStatus {
        /// <summary>
        /// Holds one flag per permission type, where true means permitted.
        /// </summary>
        Dictionary<HandModulePermissionType, bool> permssionStatusDictionary = new Dictionary<HandModulePermissionType, bool>();

        public HandModulePermissionStatus() {
            // Every enum value is added as permitted, so from construction on the dictionary has a
            // key for each type.
            HandModulePermissionType[] types = (HandModulePermissionType[]) System.Enum.GetValues(
                typeof(HandModulePermissionType));
            foreach (HandModulePermissionType type in types) {
                Permit(type);
            }
        }

        public void PermitAll() {
            // The keys are copied into a list first, so the loop does not enumerate the dictionary
            // while its values are being written.
            new List<HandModulePermissionType>(permssionStatusDictionary.Keys).ForEach(key => { Permit(key); });
        }

        public void ForbidAll() {
            new List<HandModulePermissionType>(permssionStatusDictionary.Keys).ForEach(key => { Forbid(key); });
        }

        public bool IsPermitted(HandModulePermissionType permissionType) {
            // A missing key counts as permitted; only an explicit false entry forbids.
            return !permssionStatusDictionary.ContainsKey(permissionType) ||
                   permssionStatusDictionary[permissionType];
        }

        public void Permit(HandModulePermissionType permissionType) {
            permssionStatusDictionary[permissionType] = true;
        }

        public void Forbid(HandModulePermissionType permissionType) {
            permssionStatusDictionary[permissionType] = false;
        }
    }

    public class MyPlayerHandModuleSetPermissionMessage : PresentationMessageBase {
        public MyPlayerHandModuleSetPermissionMessage(HandModulePermissionType permissionType, bool permission) {
            // A single type is wrapped in a one-element array, so handlers read PopupTypes the
            // same way for both constructors.
            PopupTypes = new []{permissionType};
            Permission = permission;
        }

        public MyPlayerHandModuleSetPermissionMessage(HandModulePermissionType[] permissionTypes, bool permission) {
            PopupTypes = permissionTypes;
            Permission = permission;
        }

        /// <summary>
        /// Holds the permission types to change, and Permission applies to each of them.
        /// </summary>
        public HandModulePermissionType[] PopupTypes { get; private set; }
        public bool Permission { get; private set; }
    }

    /// <summary>
    /// Has the same shape as the local player's message, but targets the opponent's hand module.
    /// </summary>
    public class OpponentPlayerHandModuleSetPermissionMessage : PresentationMessageBase {
        public OpponentPlayerHandModuleSetPermissionMessage(HandModulePermissionType permissionType, bool permission) {
            PopupTypes = new[] { permissionType };
            Permission = permission;
        }

        public OpponentPlayerHandModuleSetPermissionMessage(HandModulePermissionType[] permissionTypes, bool permission) {
            PopupTypes = permissionTypes;
            Permission = permission;
        }

        public HandModulePermissionType[] PopupTypes { get; private set; }
        public bool Permission { get; private set; }
    }
}
