/*
 * Plays the presentation of trigger shot card effects: it spawns particle or timeline effect
 * prefabs on slots, characters and leaders, measures pivot positions, and schedules blink and
 * groggy effects. PlayPrefab first resolves an anchor transform with GetEffectPositionTransform,
 * then plays the effect with PlayOnceInternal, applies the colour set, and finishes with a
 * per-position post-process that sets sorting order or parent. Pivot positions are measured by
 * spawning a pivot prefab from the pool, reading its world position and returning it to the pool
 * at once. The start-effect handlers schedule three timed blink passes from the message. The
 * groggy handler may register a one-time DynamicHandler that OnUnregistering clears.
 */
using System.Collections.Generic;
using EvtaRel;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Rendering;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// トリガーショットのカード効果を行うModule。
    /// </summary>
    internal class TriggerShotModuleBase : Module
    {
        /// <summary>
        /// Root is the parent that world-position effects are moved under in PostProcessObject, and
        /// one of the anchors GetUiPosition can return.
        /// </summary>
        [SceneObject("Root")]                 protected Transform Root;
        [SceneObject("Root/UILayers")]        protected Transform UiLayers;
        [SceneObject("Root/CharacterLayer")]  protected Transform CharacterLayer;

        [SceneObject("Root/Front Layers")]    protected Canvas FrontLayerCanvas;

        /// <summary>
        /// GetUiPosition searches these layers for LifeGauge: the front layer for my player and the
        /// back layer for the opponent.
        /// </summary>
        [SceneObject("Root/Front UI Layer")]  protected Transform FrontUILayer;
        [SceneObject("Root/Back UI Layer")]   protected Transform BackUILayer;

        /// <summary>
        /// SlotLayer holds the card stacks that GetUiPosition searches by name for the Library
        /// anchor.
        /// </summary>
        [SceneObject("Root/Battlefield/SlotLayer")]    protected Transform SlotLayer;
        [SceneObject("Root/GameCamera")]               protected Camera GameCamera;

        [SceneObject("Root/MyPlayerHandLayer/RemoveRoot")] protected Transform RemoveRoot;

        /// <summary>
        /// The main module decides which player is mine and supplies the HUD boards. The two hand
        /// modules are searched in FindCardTransform, my hand first.
        /// </summary>
        [Injection] protected DuelSceneMainModule DuelSceneMainModule;
        [Injection] protected MyPlayerHandModule MyPlayerHandModule;
        [Injection] protected OpponentPlayerHandModule OpponentPlayerHandModule;

        /// <summary>
        /// One query instance is reused for every card, and IsDamageShakeIgnored overwrites its
        /// CardID before each query. Each result therefore depends on the CardID set just before
        /// that call.
        /// </summary>
        private readonly IgnoreDamageShakeRequestQuery ignoreDamageShakeRequestQuery = new IgnoreDamageShakeRequestQuery();

        /// <summary>
        /// Drops any one-time handlers still waiting, such as the groggy effect's removal handler.
        /// </summary>
        public override void OnUnregistering()
        {
            DynamicHandler.Clear();
        }

        /// <summary>
        /// Broadcasts the hit for the character's card first. It then plays the damage reaction
        /// unless the shake query says to ignore it, and last plays the optional prefab on the
        /// character's slot. The prefab plays even when the reaction is skipped. A null character
        /// does nothing.
        /// </summary>
        protected void PlayDamaged(Character character, CharacterHitData hitData, TriggerPrefab prefab = null)
        {
            if (character != null)
            {
                // カードIDを繁栄
                int cardId = character.Card.CardId;
                // カードのヒット通知
                BroadcastCharacterHitByTrigger(cardId);
                // 震え設定に「画面の震え解除」が含まれないかチェック
                bool isIgnoreShake = IsDamageShakeIgnored(cardId);
                // ダメージ演出適用
                if (!isIgnoreShake)
                {
                    // トリガーによるもの
                    character.PlayDamaged(hitData, 0);
                }

                if (prefab != null)
                {
                    PlayPrefab(character, prefab);
                }
            }
        }

        //-------------------------------------------------------

        // pivot エフェクトの位置を取得する。UIBattleFieldで毎回位置を取得したいので、キャラクターを引数にとる。
        protected Vector3 GetPivotPositionAt(Character character, TriggerPrefab pivot)
        {
            // The billboard is used only as the fallback for character-bound positions when the
            // slot reports no character.
            Transform t = GetEffectPositionTransform(character.Slot, pivot.EffectLocation, character.BillboardTransform);
            return GetPivotPositionAt(t, pivot.Prefab);
        }

        protected Vector3 GetPivotPositionAt(Leader leader, TriggerPrefab pivot)
        {
            // GetEffectPositionTransform ignores the default transform for leaders, so the pivot's
            // EffectLocation alone picks the anchor.
            Transform t = GetEffectPositionTransform(leader, pivot.EffectLocation, leader.BillboardTransform);
            return GetPivotPositionAt(t, pivot.Prefab);
        }

        /// <summary>
        /// The result is a snapshot of where the pivot sits at the moment of the call. An anchor
        /// that moves later needs a fresh call.
        /// </summary>
        private Vector3 GetPivotPositionAt(Transform transform, string prefabPath)
        {
            GameObject pivotPrefab = EffectPrefabPool.Spawn(prefabPath, transform);
            Vector3 returnValue = pivotPrefab.transform.position;
            EffectPrefabPool.Despawn(pivotPrefab);

            return returnValue;
        }

        /// <summary>
        /// If the position needs a character and the slot is empty, the slot's own transform is
        /// used instead.
        /// </summary>
        protected List<Vector3> GetChildPivotPosition(Slot target, TriggerPrefab pivot)
        {
            Transform t = GetEffectPositionTransform(target, pivot.EffectLocation, target.transform);
            return GetChildPivotPosition(t, pivot.Prefab);
        }

        protected List<Vector3> GetChildPivotPosition(Leader target, TriggerPrefab pivot)
        {
            Transform t = GetEffectPositionTransform(target, pivot.EffectLocation, target.FigureTransform);
            return GetChildPivotPosition(t, pivot.Prefab);
        }
        /// <summary>
        /// Returns the world positions of the spawned pivot's direct children in child order. For
        /// example, a pivot with three child markers gives three positions. Grandchildren are not
        /// read, and a pivot with no children yields an empty list.
        /// </summary>
        protected List<Vector3> GetChildPivotPosition(Transform target, string pivotPath)
        {
            GameObject pivotPrefab = EffectPrefabPool.Spawn(pivotPath, target);
            List<Vector3> returnValue = new List<Vector3>();
            int childCount = pivotPrefab.transform.childCount;
            if (childCount == 0)
            {
                EffectPrefabPool.Despawn(pivotPrefab);
                return returnValue;
            }
            for (int i = 0; i < childCount; i++)
            {
                Transform test = pivotPrefab.transform.GetChild(i);
                returnValue.Add(test.transform.position);
            }
            EffectPrefabPool.Despawn(pivotPrefab);
            return returnValue;
        }

        /// <summary>
        /// A null character returns null before its slot is touched.
        /// </summary>
        protected GameObject PlayPrefabAt(Character character, TriggerPrefab prefab, TriggerPrefab pivot)
        {
            if (character == null)
            {
                return null;
            }
            return PlayPrefabAt(character.Slot, prefab, pivot);
        }

        /// <summary>
        /// The given world position replaces the anchor placement after post-processing, so it wins
        /// over where PlayPrefab put the effect.
        /// </summary>
        protected GameObject PlayPrefabAt(Slot slot, TriggerPrefab prefab, Vector3 position)
        {
            GameObject obj = PlayPrefab(slot, prefab);
            if (obj != null)
            {
                obj.transform.position = position;
            }
            return obj;
        }

        /// <summary>
        /// The pivot is measured against the slot's current character after the effect has been
        /// spawned and post-processed, and that position overrides the anchor placement.
        /// </summary>
        protected GameObject PlayPrefabAt(Slot slot, TriggerPrefab prefab, TriggerPrefab pivot)
        {
            GameObject obj = PlayPrefab(slot, prefab);
            if (obj != null)
            {
                obj.transform.position = GetPivotPositionAt(slot.Character, pivot);
            }
            return obj;
        }

		/// <summary>
		/// Chooses the leader or slot path to match the target, both for playing and for measuring
		/// the pivot. forcePlay lets the effect play even when the target's PlayEffect flag is off.
		/// </summary>
		protected GameObject PlayPrefabAt(CombatTargetData target, TriggerPrefab prefab, TriggerPrefab pivot, bool forcePlay = false)
		{
			GameObject obj = PlayPrefab(target, prefab, forcePlay);
			if (obj != null)
			{
				obj.transform.position = target.IsLeader ?
					GetPivotPositionAt(target.GetLeader(), pivot) :
					GetPivotPositionAt(target.GetSlot().Character, pivot);
			}
			return obj;
		}

        /// <summary>
        /// Returns null without playing when the target's PlayEffect is off, unless forcePlay is
        /// set.
        /// </summary>
        protected GameObject PlayPrefab(CombatTargetData target, TriggerPrefab prefab, bool forcePlay = false)
        {
            if (!forcePlay && !target.PlayEffect)
            {
                return null;
            }
            if(target.IsLeader)
            {
                return PlayPrefab(target.GetLeader(), prefab);
            }
            else
            {
                return PlayPrefab(target.GetSlot(), prefab);
            }
        }

        protected GameObject PlayPrefab(Character character, TriggerPrefab prefab)
        {
            if (character == null)
            {
                return null;
            }
            return PlayPrefab(character.Slot, prefab);
        }

        /// <summary>
        /// Returns null for a null slot, an EffectType of None, an empty prefab path, a missing
        /// anchor or a failed play. Otherwise the effect is spawned at the resolved anchor,
        /// recoloured, then post-processed according to its position.
        /// </summary>
        protected GameObject PlayPrefab(Slot slot, TriggerPrefab prefab)
        {
            GameObject obj = null;
            if (slot == null)
            {
                return null;
            }
            // The EffectType check runs before the prefab path is read, so a None entry needs no
            // path.
            if (prefab.EffectType == EffectType.None)
            {
                return null;
            }

            string prefabPath    = prefab.Prefab;
            EffectPosition pos   = prefab.EffectLocation;
            EffectType type      = prefab.EffectType;
            if (!prefabPath.IsNullOrEmpty())
            {
                // No default transform is passed here, so a character-bound position on an empty
                // slot resolves to null and nothing is played.
                Transform effectPositionTransform = GetEffectPositionTransform(slot, pos);
                if (effectPositionTransform == null)
                {
                    return null;
                }
                // No completion callback is passed, so callers only receive the spawned
                // GameObject.
                obj = PlayOnceInternal(prefabPath, effectPositionTransform, null, type, pos);
                if (obj == null)
                {
                    return null;
                }

                obj = ProcessColorVariation(obj, prefab);
                obj = PostProcessObject(obj, pos);
            }

            return obj;
        }

        /// <summary>
        /// Follows the same steps as the slot overload, but finishes with the leader post-process,
        /// which raises the sorting order and adjusts billboard rotation.
        /// </summary>
        protected GameObject PlayPrefab(Leader leader, TriggerPrefab prefab)
        {
            GameObject obj = null;
            if (leader == null)
            {
                return null;
            }
            if (prefab.EffectType == EffectType.None)
            {
                return null;
            }

            string prefabPath    = prefab.Prefab;
            EffectPosition pos   = prefab.EffectLocation;
            EffectType type      = prefab.EffectType;
            if (!prefabPath.IsNullOrEmpty())
            {
                Transform effectPositionTransform = GetEffectPositionTransform(leader, pos);
                if (effectPositionTransform == null)
                {
                    return null;
                }
                obj = PlayOnceInternal(prefabPath, effectPositionTransform, null, type, pos);
                if (obj == null)
                {
                    return null;
                }

                obj = ProcessColorVariation(obj, prefab);
                obj = PostProcessObject_Leader(obj, pos, leader, type);
            }

            return obj;
        }

        /// <summary>
        /// Maps an EffectPosition to the transform an effect attaches to. The five character-bound
        /// positions return defaultTransform, which may be null, when the slot has no character.
        /// </summary>
        protected Transform GetEffectPositionTransform(Slot slot, EffectPosition position, Transform defaultTransform = null)
        {
            Character character = slot.Character;

            if ((position == EffectPosition.Billboard ||
                position == EffectPosition.Figure ||
                position == EffectPosition.CharacterCenter ||
                position == EffectPosition.FigureImage ||
                position == EffectPosition.CharacterRoot) &&
                character == null)
            {
                // キャラクターを指定する場合は、キャラクターのスロットに指定する必要がある。
                // キャラクターがいない場合はデフォルトを返す。
                return defaultTransform; 
            }

            switch (position)
            {
                // When used with a slot, the leader positions map to the character's matching
                // transforms.
                case EffectPosition.Billboard:               return character.BillboardTransform;
                case EffectPosition.LeaderBillboard:         return character.BillboardTransform;
                case EffectPosition.CharacterCenter:         return character.FigureTransform;
                case EffectPosition.Figure:                  return character.FigureTransform;
                case EffectPosition.LeaderFigure:            return character.FigureTransform;
                case EffectPosition.FigureImage:             return character.FigureImageTransform;
                case EffectPosition.LeaderFigureImage:       return character.FigureImageTransform;
                // WorldPosition is the only position in this switch that handles an empty slot
                // itself, by falling back to the slot transform.
                case EffectPosition.WorldPosition:           return character == null ? slot.transform : character.CharacterCenterTransform;
                case EffectPosition.SlotTransform:           return slot.transform;
                case EffectPosition.SlotWorldPosition:       return slot.transform;  
                case EffectPosition.SlotBack:                return slot.Back;
                case EffectPosition.CharacterRoot:           return character.transform;
                // Any position not listed above anchors to the slot.
                default:                                     return slot.transform;
            }
        }

        /// <summary>
        /// Only the three leader positions get their own transforms. Every other position goes to
        /// the leader's own transform, and defaultTransform is not used.
        /// </summary>
        protected Transform GetEffectPositionTransform(Leader leader, EffectPosition position, Transform defaultTransform = null)
        {
            switch (position)
            {
                default:                                     return leader.transform;
                case EffectPosition.LeaderBillboard:         return leader.BillboardTransform;
                case EffectPosition.LeaderFigure:            return leader.FigureTransform;
                case EffectPosition.LeaderFigureImage:       return leader.FigureImage.transform;
            }
        }

        /// <summary>
        /// For any position other than WorldPosition, the effect is spawned as a child of the
        /// transform. For WorldPosition it only copies the transform's position and rotation. An
        /// effect type other than the two listed leaves the result null, which PlayPrefab treats as
        /// a failed play.
        /// </summary>
        protected GameObject PlayOnceInternal(string prefabPath, Transform transform, System.Action onComplete, EffectType effectType, EffectPosition effectPosition)
        {
            GameObject obj = null;
            if (effectPosition != EffectPosition.WorldPosition)
            {
                switch (effectType)
                {
                    case EffectType.ParticleSystem:
                        obj = EffectTool.PlayOnce(prefabPath, transform, true, null, onComplete, false);
                        break;

                    case EffectType.Timeline:
                        PlayableDirectorHelper helper = DirectorTool.PlayOnce(prefabPath, transform, null, onComplete, true);
                        obj = helper.gameObject;
                        break;
                }
            }
            else
            {
                switch (effectType)
                {
                    case EffectType.ParticleSystem:
                        obj = EffectTool.PlayOnce(prefabPath, transform.position, transform.rotation, true, null, onComplete);
                        break;

                    case EffectType.Timeline:
                        PlayableDirectorHelper helper = DirectorTool.PlayOnce(prefabPath, transform.position, transform.rotation, null, onComplete, true);
                        obj = helper.gameObject;
                        break;
                }
            }
            return obj;
        }

        /// <summary>
        /// Applies the colour set named by the prefab entry to the spawned object, then returns the
        /// same object.
        /// </summary>
        protected GameObject ProcessColorVariation(GameObject obj, TriggerPrefab prefab)
        {
            ColorSelector.Set(obj, prefab.ColorSetName);
            return obj;
        }

        /// <summary>
        /// For SlotTransform, a SortingGroup is fetched or added and set to order -1. For
        /// WorldPosition and SlotWorldPosition, the effect is reset to unit scale and moved under
        /// Root, so it no longer follows the anchor. SetParent keeps the world position, so a
        /// SlotWorldPosition effect spawned under the slot stays where it appeared. Character-bound
        /// positions are left as spawned.
        /// </summary>
        protected GameObject PostProcessObject(GameObject obj, EffectPosition effectPosition)
        {
            switch (effectPosition)
            {
                case EffectPosition.SlotTransform:
                    // シートであるプレイフィールドの上に見えるように instance を上げる
                    SortingGroup sortingGroup = obj.gameObject.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>();
                    sortingGroup.sortingOrder = -1;
                    break;
                case EffectPosition.WorldPosition:
                case EffectPosition.SlotWorldPosition:
                    obj.transform.localScale = Vector3.one;
                    obj.transform.SetParent(Root);
                    break;

                case EffectPosition.Billboard:
                case EffectPosition.CharacterCenter:
                case EffectPosition.Figure:
                case EffectPosition.FigureImage:
                case EffectPosition.CharacterRoot:
                    break;
            }

            return obj;
        }


        /// <summary>
        /// An existing SortingGroup below order 5 is raised to 5 while the effect plays and put
        /// back when it completes. For example, order 2 becomes 5 and then returns to 2. A group
        /// already at 5 or above, or a missing group, is left alone.
        /// </summary>
        protected GameObject PostProcessObject_Leader(GameObject obj, EffectPosition effectPosition, Leader leader, EffectType effectType)
        {
            // Back と同じようにさわることにした SortingGroup
            SortingGroup sortingGroup = obj.GetComponent<SortingGroup>();
            if (sortingGroup != null &&
                sortingGroup.sortingOrder< 5)
            {
                // The old order is captured before it is overwritten, so the completion callback
                // can restore it.
                int formerOrder = sortingGroup.sortingOrder;
                switch (effectType)
                {
                    case EffectType.ParticleSystem:
                        EffectController effectController = obj.GetComponent<EffectController>();
                        effectController.OnComplete += () =>
                        {
                            sortingGroup.sortingOrder = formerOrder;
                        };
                        break;
                    case EffectType.Timeline:
                        PlayableDirectorHelper effectHelper = obj.GetComponent<PlayableDirectorHelper>();
                        effectHelper.AddOnComplete(()=> 
                        {
                            sortingGroup.sortingOrder = formerOrder;
                        });
                        break;
                }
                // Raised only after the restore callback is attached. An effect type other than
                // the two listed is raised with no restore.
                sortingGroup.sortingOrder = 5;
            }
            switch (effectPosition)
            {
                case EffectPosition.LeaderBillboard:
                    // The effect's local rotation is set to the negated local Euler angles of the
                    // leader figure.
                    obj.transform.localEulerAngles = -leader.FigureTransform.localEulerAngles;
                    break;
                case EffectPosition.LeaderFigure:
                case EffectPosition.LeaderFigureImage:
                    break;
            }
            return obj;
        }

        /// <summary>
        /// The delayed-call tween is added to Holder.
        /// </summary>
        protected void DelayedCall(float delay, TweenCallback action)
        {
            Holder.Add(DOVirtualEx.DelayedCallFix(delay, action));
        }

        /// <summary>
        /// Empty slots are skipped, and the result keeps the order of the slot list.
        /// </summary>
        protected List<Character> GetCharacterFromTargetSlots(List<Slot> targetSlots)
        {
            List<Character> returnValue = new List<Character>();
            foreach (Slot slot in targetSlots)
            {
                returnValue.AddIfNotNull(slot.Character);
            }
            return returnValue;
        }

        /// <summary>
        /// Returns my HUD when playerNo is mine, otherwise the opponent's.
        /// </summary>
        protected BattlefieldBoard GetBattlefieldBoard(PlayerNo playerNo)
        {
            BattlefieldBoard board = DuelSceneMainModule.MyPlayerNo == playerNo ? DuelSceneMainModule.MyPlayerHUD : DuelSceneMainModule.OpponentPlayerHUD; ;
            return board;
        }

        /// <summary>
        /// ResourcesIcon, LifeGauge and Library depend on the player and return null when no player
        /// is given. Positions the switch does not list also return null.
        /// </summary>
        protected Transform GetUiPosition(EffectUIPosition position, PlayerNo? playerNo)
        {
            bool needPlayerNo  = position == EffectUIPosition.ResourcesIcon ||
                                 position == EffectUIPosition.LifeGauge ||
                                 position == EffectUIPosition.Library;
            if (needPlayerNo && playerNo == null)
            {
                return null;
            }
            switch(position)
            {
                case EffectUIPosition.ResourcesIcon:
                    return GetBattlefieldBoard(playerNo.Value).ResourcesIcon;

                case EffectUIPosition.LifeGauge:
                    Transform lifeGauge = DuelSceneMainModule.MyPlayerNo == playerNo ? FrontUILayer.FindChildByName("LifeGauge") : BackUILayer.FindChildByName("LifeGauge");
                    return lifeGauge;

                case EffectUIPosition.Library:
                    // For my player, Library is looked up under MyCardstack; for any other player,
                    // under OpponentCardstack.
                    Transform slot = DuelSceneMainModule.MyPlayerNo == playerNo ? SlotLayer.FindChildByName("MyCardstack").FindChildByName("Library") : SlotLayer.FindChildByName("OpponentCardstack").FindChildByName("Library");
                    return slot;

                case EffectUIPosition.FrontLayer:
                    return FrontLayerCanvas.transform;

                case EffectUIPosition.Root:
                    return Root;

                case EffectUIPosition.SlotLayer:
                    return SlotLayer;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Keeps only the IDs found in either hand, in input order. Unknown IDs are dropped, so the
        /// result can be shorter than the input.
        /// </summary>
        public List<Transform> FindCardTransforms(List<int> cardIDList)
        {
            List<Transform> cardList = new List<Transform>();
            foreach (int id in cardIDList)
            {
                Transform t = FindCardTransform(id);
                if (t != null)
                {
                    cardList.Add(t);
                }
            }
            return cardList;
        }

        /// <summary>
        /// My hand is checked before the opponent's, so an ID present in both resolves to my card.
        /// </summary>
        public Transform FindCardTransform(int cardID)
        {
            GameObject obj = MyPlayerHandModule.GetCardObject(cardID);
            if (obj != null)
            {
                return (obj.transform);
            }
            obj = OpponentPlayerHandModule.GetCardObject(cardID);
            if(obj != null)
            {
                return(obj.transform);
            }
            return null;
        }

        /// <summary>
        /// Both start-effect messages stamp their timing, then share StartEffectInner with their
        /// source slot.
        /// </summary>
        [Handler]
        private void CombatStartEffectHandle(CombatStartEffect msg)
        {
            msg.SetTiming();
            StartEffectInner(msg, msg.From);
        }
        [Handler]
        private void TriggerStartEffectHandle(TriggerStartEffect msg)
        {
            msg.SetTiming();
            StartEffectInner(msg, msg.From);
        }

        /// <summary>
        /// Schedules three leader blink passes from the message times: white at the trigger time,
        /// red at the hit time, and white again at the effect time.
        /// </summary>
        [Handler]
        private void TriggerStartEffectHandle(TriggerStartLeaderEffect msg)
        {
            DOVirtualEx.DelayedCallFix(msg.TriggerBlinkStartTime, () => ForEachLeader(msg.WhiteBlinkList, EffectFactory.WhiteBlinkLeader));
            DOVirtualEx.DelayedCallFix(msg.HitBlinkStartTime, () => ForEachLeader(msg.HitBlinkList, EffectFactory.RedBlinkLeader));
            DOVirtualEx.DelayedCallFix(msg.EffectBlinkStartTime, () => ForEachLeader(msg.EffectBlinkList, EffectFactory.WhiteBlinkLeader));
        }

        /// <summary>
        /// At the groggy start time, plays the groggy timeline on the character's figure with the
        /// card's billboard sprite as its main texture. When SelfDestroy is set, a one-time handler
        /// destroys the effect on the first RemoveCharacterMessage for that card.
        /// </summary>
        [Handler]
        private void TriggerStartEffectHandle(TriggerGroggyEffect msg)
        {
            DOVirtualEx.DelayedCallFix(msg.TriggerGroggyStartTime, () => 
            {
                // The character is read when the delay fires, not when the message arrives, so a
                // slot emptied in between plays nothing.
                Character c = msg.From.Character;
                if(c == null)
                {
                    return;
                }
                // アセットロード
                Sprite sprite = AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(c.Card.Name, "billboard");
                PlayableDirectorHelper helper = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_Groggy_TypeA", c.FigureTransform, null, null, false);
                helper.GetComponent<MainTextureTargetContainer>().Apply(sprite);
                if (msg.SelfDestroy)
                {
                    DynamicHandler.SetOneTimeHandler<RemoveCharacterMessage>((rMsg) => { return c.Card.CardId == rMsg.CardID; }, (rMsg) => { DirectorTool.Destroy(helper.gameObject); });
                }
            }); 
        }
        /// <summary>
        /// Returns the query's answer for this card, which decides whether PlayDamaged skips the
        /// damage reaction.
        /// </summary>
        private bool IsDamageShakeIgnored(int cardID)
        {
            // 設定、ゲーム初期化を1回のみとしたQueryを利用
            ignoreDamageShakeRequestQuery.CardID = cardID;
            return ignoreDamageShakeRequestQuery.Query(null);
        }

        /// <summary>
        /// Dispatches OnTriggerHit for the card. PlayDamaged calls this before the damage reaction.
        /// </summary>
        private void BroadcastCharacterHitByTrigger(int cardId)
        {
            OnTriggerHit message = new OnTriggerHit(cardId);
            message.Dispatch(null);
        }

        /// <summary>
        /// Adds the source slot to the message's own white blink list, unless it is null, so the
        /// source blinks with the others at the trigger time. It then schedules the white, red and
        /// white passes at the three times from the message.
        /// </summary>
        private void StartEffectInner(BaseStartEffect msg, Slot from)
        {
            msg.WhiteBlinkList.AddIfNotNull(from);
            DOVirtualEx.DelayedCallFix(msg.TriggerBlinkStartTime, () => ForEachSlot(msg.WhiteBlinkList, EffectFactory.WhiteBlink));
            DOVirtualEx.DelayedCallFix(msg.HitBlinkStartTime, () => ForEachSlot(msg.HitBlinkList, EffectFactory.RedBlink));
            DOVirtualEx.DelayedCallFix(msg.EffectBlinkStartTime, () => ForEachSlot(msg.EffectBlinkList, EffectFactory.WhiteBlink));
        }

        /// <summary>
        /// A null or empty list does nothing. Slots are checked when the pass runs, and any slot
        /// without a character is skipped.
        /// </summary>
        private void ForEachSlot(List<Slot> list, System.Action<Character> func)
        {
            if(list == null || list.Count == 0)
            {
                return;
            }
            foreach(Slot slot in list)
            {
                Character character = slot.Character;
                if(character == null)
                {
                    continue;
                }
                func.Invoke(character);
            }
        }
        /// <summary>
        /// Passes each leader to func in list order. A null or empty list does nothing.
        /// </summary>
        private void ForEachLeader(List<Leader> list, System.Action<Leader> func)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }
            foreach (Leader leader in list)
            {
                func.Invoke(leader);
            }
        }
    }
}
