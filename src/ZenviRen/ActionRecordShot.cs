/*
 * Builds timed presentation shots for duel events. Each class adds messages to the inherited
 * messages collection, keyed by the running duration offset. It then advances duration by how long
 * its animation needs, so later steps are scheduled after earlier ones. The small shots do all
 * their work in the constructor, reading timings from the presentation data repository or fixed
 * constants. The all-out attack shot only stores its inputs in the constructor and does its work
 * in Build. Build resolves options, creates attacker data, dispatches an initialize message,
 * chains sub-shots through Merge and returns the total duration.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen
{
    namespace DuelScene
    {
        //---------------------------------------------------
        // 履歴アクション記録カット
        //---------------------------------------------------
        public class ActionRecordShot : PresentationShotBase
        {
            //---------------------------------------------------
            // コンストラクタ
            //---------------------------------------------------
            public ActionRecordShot(PlayerNo playerNo, List<string> key, int value)
            {
                // The record is dispatched at once in the constructor rather than queued in
                // messages, and duration is left untouched, so this shot takes no time on the
                // presentation timeline.
                HistoryModule.RecordAction action = new HistoryModule.RecordAction();
                action.PlayerNo = playerNo;
                action.Key = key;
                action.Value = value;

                action.Dispatch();
            }
        }

        //----------------------------------------------
        // ライブラリの上に戻されるカードを見せる演出
        //----------------------------------------------
        public class AddCardToLibraryFromUsedZoneShot : PresentationShotBase
        {
            //-------------------------------------------------------
            // 初期化
            //-------------------------------------------------------
            public AddCardToLibraryFromUsedZoneShot(EvtaRel.Duel.Duel duel, PlayerNo playerNo, List<int> cardIds)
            {
                // The deck is looked up once and each id in cardIds is resolved against it, so the
                // ids must belong to that player's deck. An empty list adds no messages and leaves
                // duration unchanged.
                EvtaRel.Duel.Deck deck = duel.GetPlayer(playerNo).GetDeck();
                foreach(int cardInstanceId in cardIds)
                {
                    // Each card's message is stamped with the offset reached so far, so cards are
                    // shown one after another. The four additions below make up one card's slot,
                    // and with two cards the second message sits at the sum of those four
                    // durations.
                    messages.Add(this.duration, new AddCardToLibraryFromUsedZoneMessage { CardToShow = deck.FindCardById(cardInstanceId) });

                    duration += Data.DB.PresentationDataRepository.Data.PlayerHand.CenterPositionDuration;
                    duration += Data.DB.PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration;
                    duration += Data.PresentationTimingConstants.AddCardToLibraryFromUsedZoneDuration;
                    duration += Data.DB.PresentationDataRepository.Data.PlayerHand.ToLibraryMoveDuration;
                }
            }
        }

        //-------------------------------------------------------
        // 自分の手札を増やす演出
        //-------------------------------------------------------
        public class AddMyHandCardShot : PresentationShotBase
        {
            //-------------------------------------------------------
            // 初期化
            //-------------------------------------------------------
            public AddMyHandCardShot(EvtaRel.CardDesc card, bool showAnimation)
            {
                // Single-card overload: the full add duration is always added, whatever
                // showAnimation is.
                AddMyHandCardMessage message = new AddMyHandCardMessage { CardToAdd = card, Level = card.Level, ShowAnimation = showAnimation };
                messages.Add(duration, message);

                duration += Data.DB.PresentationDataRepository.Data.PlayerHand.AddMyHandCardDuration;
            }
            public AddMyHandCardShot(List<CardDesc> cards, bool showAnimation)
            {
                // Every message goes in at the current offset. Without animation, duration never
                // advances, so all cards share one offset.
                foreach (CardDesc card in cards)
                {
                    AddMyHandCardMessage message = new AddMyHandCardMessage { CardToAdd = card, Level = card.Level, ShowAnimation = showAnimation };
                    messages.Add(duration, message);
                    if (showAnimation)
                    {
                        // With animation, each card gets its own slot. For example, three cards
                        // are stamped at 0, d and 2d and the shot ends at 3d, where d is
                        // AddMyHandCardDuration.
                        duration += Data.DB.PresentationDataRepository.Data.PlayerHand.AddMyHandCardDuration;
                    }
                }

                
            }
        }

        //-------------------------------------------------------
        // 相手の手札を増やす演出
        //-------------------------------------------------------
        public class AddEnemyHandCardShot : PresentationShotBase
        {
            //-------------------------------------------------------
            // 初期化
            //-------------------------------------------------------
            public AddEnemyHandCardShot(int count, bool showAnimation)
            {
                // One message covers the whole count rather than one per card.
                messages.Add(this.duration, new AddOpponentHandCardMessage { Count = count });
                if (showAnimation)
                {
                    // The first card needs the full duration and each further card adds one gap,
                    // so with count 3 the shot lasts two gaps plus one duration. Without animation
                    // the message is still sent but the shot takes no time.
                    duration += Data.DB.PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardGap * (count - 1) +
                                Data.DB.PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardDuration;
                }
            }
        }

        //-------------------------------------------------------
        // 演出期間分だけ待機する
        //-------------------------------------------------------
        class AddPresentationDurationShot : PresentationShotBase
        {
            //-------------------------------------------------------
            // 初期化
            //-------------------------------------------------------
            public AddPresentationDurationShot(float duration_)
            {
                // Adds no messages; it only pushes later steps back by duration_, inserting a
                // pause of that length.
                duration += duration_;
            }
        }

        //-------------------------------------------------------
        //  全攻撃演出カット.
        //-------------------------------------------------------
        public class AllOutAttackShot : PresentationShotBase
        {
            /// <summary>
            /// Inputs captured in the constructor and read later by Build. The entries' attacker
            /// slots feed the energy shot, and the list's Count feeds the leader move shot.
            /// </summary>
            private EvtaRel.Duel.Duel duel;
            private PlayerNo playerNo;
            private List<EvtaRel.Duel.CombatPerSlotLeaderResult> combatPerSlotResults;
            /// <summary>
            /// Comes from the leaderDead argument. It selects the finishing speech and voice, gates
            /// the vibration and is passed to option resolution.
            /// </summary>
            private bool isFinish;
            private bool isPerfect;

            /// <summary>
            /// Compares the attacking player with the local player. Almost every sub-shot takes
            /// this flag to pick the side to animate and to look up per-side durations.
            /// </summary>
            private bool isAttackerMyLeader;
            private string attackerLeaderName;
            /// <summary>
            /// Created in Initialize, so it stays null until Build runs.
            /// </summary>
            private AllOutAttackAttackerData attackerData;
            private AllOutAttackOptionModule optionModule;

            /// <summary>
            /// Supplies per-side durations and extra keys from sequence data; every timing lookup
            /// in the helpers below passes isAttackerMyLeader.
            /// </summary>
            private AllOutAttackSequenceDataGetter sequenceDataGetter = new AllOutAttackSequenceDataGetter();

            /// <summary>
            /// Only the scroll-view permission is toggled. The same array is used to revoke and
            /// later restore it for both hands.
            /// </summary>
            static HandModulePermissionType[] handModulePermissions = new HandModulePermissionType[]
            {
                HandModulePermissionType.ScrollView,
            };

            //-------------------------------------------------------
            // コンストラクタ
            //-------------------------------------------------------
            public AllOutAttackShot(EvtaRel.Duel.Duel duel, PlayerNo playerNo, List<EvtaRel.Duel.CombatPerSlotLeaderResult> combatPerSlotResults, bool leaderDead, bool isPerfect)
            {
                this.duel = duel;
                this.playerNo = playerNo;
                this.combatPerSlotResults = combatPerSlotResults;
                isFinish = leaderDead;
                this.isPerfect = isPerfect;
                // Must be set before the next line, because AttackerLeaderName reads it to choose
                // whose name to return.
                isAttackerMyLeader = playerNo == duel.MyPlayerNo;
                attackerLeaderName = AttackerLeaderName();
            }

            //-------------------------------------------------------
            // Building
            //-------------------------------------------------------
            public override float Build()
            {
                // The funnel report is sent only for that one stage ID, and it goes out when Build
                // is called rather than as a timed message.
                if(this.duel.StageID == 100000)
                {
                    new ReportFunnelMessage{ FunnelInfo = "1-0_PlayCard" }.Dispatch();
                }
                // Build is the only entry point. The returned duration is the full length,
                // including the closing half-second.
                BuildShot();
				return duration;
            }

            //-------------------------------------------------------
            // カット構築
            //-------------------------------------------------------
            private void BuildShot()
            {
                Initialize();
                BuildPresentationShots();
            }

            //-------------------------------------------------------
            // 初期化
            //-------------------------------------------------------
            private void Initialize()
            {
                // 処理順序の変更は危険
                InitializeAllOutAttackSettings();
                // Created after the options are settled and before BuildPresentationShots.
                // AddShowInitiation reads its FormationID and AddPlayGroupCutIn its attacker
                // count, so it must exist first.
                attackerData = new AllOutAttackAttackerData(combatPerSlotResults);
                // Dispatched at once during Build rather than added to messages, so it is not tied
                // to the timeline.
                InitializeAllOutAttackProcess();
            }

            //-------------------------------------------------------
            // プレゼンテーションカット追加
            //-------------------------------------------------------
            private void BuildPresentationShots()
            {
                // Steps run in timeline order: each helper either adds messages at the current
                // duration or merges a sub-shot and takes the returned offset, so reordering these
                // calls changes when each part plays.
                AddHoldupUserInput();
                AddVibration();
                // Initiation and group cut-in are optional, leader focus and leader speech are
                // alternatives, and so are the two combat variants; the light pillar, input hold
                // and release are always added.
                if (InitiationEnabled())
                {
                    AddShowInitiation();
                }
                AddShowQuickExitButton();
                if (LeaderPopupEnabled())
                {
                    AddPlayLeaderFocus();
                }
                else
                {
                    AddPlayLeaderSpeech();
                }
                AddPlayLightPillarEffect();
                if (GroupCutInEnabled())
                {
                    AddPlayGroupCutIn();
                }
                if (SideCutInEnabled())
                {
                    AddPlayCombatShotsWithSideCutIn();
                }
                else
                {
                    AddPlayCombatShotsWithoutSideCutIn();
                }
                // Release and end come after the combat merge, so input stays blocked for the
                // whole attack; the end message lands 0.5 seconds after release.
                AddReleaseUserInput();
                AddEndPresentation();
            }

            //-------------------------------------------------------
            // 全攻撃オプション関連初期化
            //-------------------------------------------------------
            private void InitializeAllOutAttackSettings()
            {
                // When LockOption is set, DetermineOptions is skipped and whatever options the
                // module already holds are used for the gating queries below.
                optionModule = Melvezo.GameSystem.FindModule<AllOutAttackOptionModule>();
                if (optionModule.LockOption == false)
                {
                    optionModule.DetermineOptions(duel, playerNo, isFinish);
                }
            }

            //-------------------------------------------------------
            // インタラクション放棄カット追加
            //-------------------------------------------------------
            private void AddHoldupUserInput()
            {
                // UI操作に対して反応できないようにする.
                messages.Add(duration, new DuelSceneMainModule.SetInputBlockMessage { InputBlock = true });
                // 手札のスクロールを禁止する.
                messages.Add(duration, new MyPlayerHandModuleSetPermissionMessage(handModulePermissions, false));
                // Same offset as the input block, so both hands lose scrolling together;
                // AddReleaseUserInput restores it with the same array.
                messages.Add(duration, new OpponentPlayerHandModuleSetPermissionMessage(handModulePermissions, false));
                // 詳細ポップアップを禁止する.
                messages.Add(duration, new DuelSceneMainModule.SetDetailCardPopupPermissionMessage { IsDetailCardPopupPermitted = false });

                // AOAでは一旦オフに.
                messages.Add(duration, new GyroscopeCamera.HoldCall());

                // All of these are stamped at the opening offset, before any sub-shot has advanced
                // duration.
                messages.Add(duration, new HideAllInfoWindow());
            }

            //-------------------------------------------------------
            // クイックexitボタン表示
            //-------------------------------------------------------
            private void AddShowQuickExitButton()
            {
                // Shown only for duel types where the quick exit option is active. It runs after
                // the optional initiation shot, so its offset depends on whether that shot was
                // merged.
                if (Data.DB.QuickExitButtonOptionRepository.IsActive(duel.DuelType))
                {
                    messages.Add(duration, new ShowQuickExitButtonMessage());
                }
            }

            //-------------
            // 全攻撃に入った時の振動
            //-------------
            private void AddVibration()
            {
                // Vibration only for a finishing attack, at the same offset as the input hold,
                // since that step does not advance duration.
                if (isFinish)
                {
                    messages.Add(duration, new VibrateDeviceMsg()
                    {
                        Haptic = MoreMountains.NiceVibrations.HapticTypes.Success,
                        HasCustom = true,
                        CustomVibration = CustomAndroidVibration.Default,
                        VibrationConfig = VibrationModule.VibrationConfig.Duel
                    });
                }
            }

            //-------------------------------------------------------
            // インタラクション開放カット追加.
            //-------------------------------------------------------
            private void AddReleaseUserInput()
            {
                // UI操作に対して反応できるようにする.
                messages.Add(duration, new MyPlayerHandModuleSetPermissionMessage(handModulePermissions, true));
                // Restored at the offset where the combat shots finished, undoing each permission
                // taken in AddHoldupUserInput.
                messages.Add(duration, new OpponentPlayerHandModuleSetPermissionMessage(handModulePermissions, true));
                // 詳細ポップアップを許可する.
                messages.Add(duration, new DuelSceneMainModule.SetDetailCardPopupPermissionMessage { IsDetailCardPopupPermitted = true });

                messages.Add(duration, new DuelSceneMainModule.SetInputBlockMessage { InputBlock = false });

                // OAアタック終了後に戻す.
                messages.Add(duration, new GyroscopeCamera.ResumeCall());
            }

            //-------------------------------------------------------
            // 全攻撃初期化カット追加
            //-------------------------------------------------------
            private void InitializeAllOutAttackProcess()
            {
                new AllOutAttackInitializeMessage().Dispatch();
            }

            //-------------------------------------------------------
            // オノマトペカット追加
            //-------------------------------------------------------
            private void AddShowInitiation()
            {
                // The hold time comes from the sequence data extra key for the attacking side, and
                // attackerData's formation ID selects what the shot shows.
                float addDuration = sequenceDataGetter
                        .GetExtraKey(AllOutAttackExtraKeyType.ShowInitiation, isAttackerMyLeader)
                        .GetFloat();
                ShowInitiationShot cut = new ShowInitiationShot(isAttackerMyLeader, addDuration, attackerData.FormationID);
                // Merge's return value replaces duration, so the next step starts where this shot
                // ends.
                duration = Merge(cut, duration);
            }

            //-------------------------------------------------------
            // リーダーポップアップ追加
            //-------------------------------------------------------
            private void AddPlayLeaderFocus()
            {
                // Leader move, focus and camera move are merged in that order, each starting from
                // the offset the previous merge left.
                float leaderMoveTail = sequenceDataGetter
                    .GetExtraKey(AllOutAttackExtraKeyType.LeaderMove, isAttackerMyLeader)
                    .GetFloat();
                AllOutAttackLeaderMoveShot moveShot = new AllOutAttackLeaderMoveShot(
                    isAttackerMyLeader, leaderMoveTail, combatPerSlotResults.Count);
                AllOutAttackLeaderFocusShot focusShot = new AllOutAttackLeaderFocusShot(
                    isAttackerMyLeader, sequenceDataGetter.GetDuration(AllOutAttackSequencePrefabType.LeaderFocus, isAttackerMyLeader),
                    attackerLeaderName, isFinish, duel.DuelType);
                AllOutAttackCameraMoveShot cameraShot = new AllOutAttackCameraMoveShot(
                    isAttackerMyLeader, sequenceDataGetter.GetDuration(AllOutAttackSequencePrefabType.CameraMove, isAttackerMyLeader));

                // スピーチ終了から爆破演出終了までの間が定数になるようにする.
                // 1-3_AOAのメインウィンドウが表示されるタイミングに合わせた.
                duration = Merge(moveShot, duration) - 0.096f;
                // Because 0.096 seconds was taken off after the move merge, the focus starts that
                // much before the move's tail ends; a move ending at 2.0 puts the focus at 1.904.
                duration = Merge(focusShot, duration);
                duration = Merge(cameraShot, duration);
            }

            //-------------------------------------------------------
            // リーダースピーチ追加
            //-------------------------------------------------------
            private void AddPlayLeaderSpeech()
            {
                // Used when the leader popup option is off; this single speech shot takes the
                // place of the three-part focus sequence.
                AllOutAttackLeaderSpeechShot speechShot = new AllOutAttackLeaderSpeechShot(
                    isAttackerMyLeader, attackerLeaderName, isFinish, duel.DuelType);
                duration = Merge(speechShot, duration);
            }

            //-------------------------------------------------------
            // エネルギー演出追加
            //-------------------------------------------------------
            private void AddPlayLightPillarEffect()
            {
                // Always added; it receives every per-slot result so the energy shot can target
                // each attacker slot.
                EnergyLightDownShot lightDownShot = new EnergyLightDownShot(isAttackerMyLeader, combatPerSlotResults);
                duration = Merge(lightDownShot, duration);
            }

            //-------------------------------------------------------
            // グループパネル演出追加
            //-------------------------------------------------------
            private void AddPlayGroupCutIn()
            {
                // The cut-in length is looked up from the number of attackers and the attacking
                // side.
                AllOutAttackGroupCutInShot groupCutInShot = new AllOutAttackGroupCutInShot(
                    isAttackerMyLeader, attackerData,
                    sequenceDataGetter.GetGroupCutInDuration(attackerData.NumAttackers(), isAttackerMyLeader));
                duration = Merge(groupCutInShot, duration);
            }

            //-------------------------------------------------------
            // サイドカットイン付き戦闘演出追加
            //-------------------------------------------------------
            private void AddPlayCombatShotsWithSideCutIn()
            {
                // The two combat helpers differ only in the side cut-in flag, true here. KO
                // presentation is on unless the duel has the DisableLeaderKO flag.
                AllOutAttackCombatShot combatShot = new AllOutAttackCombatShot(
                    isAttackerMyLeader, attackerData, isFinish, isPerfect,
                    sequenceDataGetter.GetDuration(AllOutAttackSequencePrefabType.RightCutIn, isAttackerMyLeader),
                    sequenceDataGetter.GetDuration(AllOutAttackSequencePrefabType.RightCutIn, isAttackerMyLeader),
                    true, CharacterCutInEnabled(), KOPresentationEnabled());
                duration = Merge(combatShot, duration);
            }

            //-------------------------------------------------------
            // サイドカットイン無し戦闘演出追加
            //-------------------------------------------------------
            private void AddPlayCombatShotsWithoutSideCutIn()
            {
                // Identical to the side cut-in variant except the flag passed is false.
                AllOutAttackCombatShot combatShot = new AllOutAttackCombatShot(
                    isAttackerMyLeader, attackerData, isFinish, isPerfect,
                    sequenceDataGetter.GetDuration(AllOutAttackSequencePrefabType.RightCutIn, isAttackerMyLeader),
                    sequenceDataGetter.GetDuration(AllOutAttackSequencePrefabType.RightCutIn, isAttackerMyLeader),
                    false, CharacterCutInEnabled(), KOPresentationEnabled());
                duration = Merge(combatShot, duration);
            }

            //-------------------------------------------------------
            // 演出終了追加
            //-------------------------------------------------------
            private void AddEndPresentation()
            {
                // The extra half-second comes before the end message and is included in the
                // duration Build returns.
                duration += 0.5f;
                messages.Add(duration, new AllOutAttackEndMessage());
            }

            //-------------------------------------------------------
            // オノマトペ表示判定
            //-------------------------------------------------------
            private bool InitiationEnabled()
            {
                // These option getters read optionModule, so they only give this attack's settings
                // after InitializeAllOutAttackSettings has run.
                return optionModule.GetOption(BattlelineAttackType.UseInitiationOnomatopoeic);
            }

            //-------------------------------------------------------
            // リーダーポップアップ演出判定
            //-------------------------------------------------------
            private bool LeaderPopupEnabled()
            {
                return optionModule.GetOption(BattlelineAttackType.UseLeaderPopup);
            }

            //-------------------------------------------------------
            // グループパネル演出判定
            //-------------------------------------------------------
            private bool GroupCutInEnabled()
            {
                return optionModule.GetOption(BattlelineAttackType.UseGroupPanel);
            }

            //-------------------------------------------------------
            // サイドカットイン演出判定
            //-------------------------------------------------------
            private bool SideCutInEnabled()
            {
                return optionModule.GetOption(BattlelineAttackType.UseSideCutIn);
            }

            //-------------------------------------------------------
            // ラスト演出演出判定
            //-------------------------------------------------------
            private bool CharacterCutInEnabled()
            {
                return optionModule.GetOption(BattlelineAttackType.UseLastCharacterPanel);
            }

            //-------------------------------------------------------
            // KO演出演出判定
            //-------------------------------------------------------
            private bool KOPresentationEnabled()
            {
                // Unlike the other checks, this reads a duel flag rather than optionModule.
                return !duel.HasFlag(EvtaRel.Duel.DuelFlag.DisableLeaderKO);
            }

            //-------------------------------------------------------
            // 攻撃リーダーの名前を返す
            //-------------------------------------------------------
            private string AttackerLeaderName()
            {
                var bf = Melvezo.GameSystem.FindModule<BattlefieldModule>();
                // If BattlefieldModule is not found the name is empty, and that empty name is
                // passed on to the focus and speech shots.
                if (bf != null)
                {
                    // Returns the opponent leader's name when the attacker is not the local
                    // player, otherwise the local leader's name.
                    return !isAttackerMyLeader ? bf.OpponentLeader.Name : bf.MyLeader.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }
}
