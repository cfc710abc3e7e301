/*
 * Builds the duel setup for each way the game starts a duel: server-matched PvP and arena matches,
 * scripted story stages, infinity floors, trials, slot-machine and practice duels. Each builder
 * reads leader, deck, HP and resource values from the data repositories and CommonConstants. It
 * orders them into seat arrays indexed Player1/Player2, picks an AI mode per seat, and dispatches
 * an MVStateModule switch message carrying a DuelParameter and a DuelSceneParameter. Story-style
 * entry points first ask a story or event module to start, and build the duel only in that
 * module's success callback. A second group of methods serves the duel scene: CreateDuelModules
 * picks the per-type modules, InitDuel wires the duel (with scenario and dialogues for scenario
 * duels), and StartDuel either starts play or runs the scenario first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DeckEditor;
using ZenviRen.Protocol;
using EvtaRel;
using Melvezo;
using SELRINOR.Network;
using EvtaRel.Duel;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Scenario;
using ZenviRen.Cutscene;
using static Melvezo.ToyModule;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public static partial class DuelFactory {
        
        /// <summary>
        /// Select a deck and start the PvP duel.
        /// </summary>
        /// <param name="roomInfo">The payload of Legacy_HandleMessage.NOTIFY_MATCH_COMPLETE.</param>
        /// <param name="serializedDuel">The payload of Legacy_HandleMessage.NOTIFY_MATCH_COMPLETE.</param>
        public static void CreatePvpDuel(DuelType duelType, PVPRoomInfo roomInfo, string serializedDuel) {
            // A null or empty payload is only logged; execution continues and the same string is
            // still handed to DeserializeServerDuel below.
            if (serializedDuel.IsNullOrEmpty()) Debug.LogError("serializedDuel IsNullOrEmpty");
            // The match-start tracking event goes out before any room data is read, so it is sent
            // even if building the duel fails later on.
            new ZENMETIXTrackingEvent {eventName = "PvP match start"}.Dispatch();
            
            // This stays 0 when the ServerDataModule lookup throws. The seat test below then
            // matches player A only if its userId is also 0, so otherwise the local user is
            // treated as Player2.
            long myUserId = 0;
            ServerDataModule serverData;

            try {
                serverData = GameSystem.FindModule<ServerDataModule>();
                myUserId = serverData.UserId;
            }
            catch (Exception e) {
                Debug.LogException(e);
            }

            // Decks stay in room order (A, then B) whichever side is local; only playerNo, the two
            // names and mine depend on the user id match.
            var deckInfoPlayerA = roomInfo.playerA.deckInfo;
            var deckInfoPlayerB = roomInfo.playerB.deckInfo;

            PlayerNo playerNo;
            string playerName;
            string opponentName;
            PVPUserInfo mine;

            // The local user takes Player1 when player A's id matches and Player2 otherwise; mine
            // keeps that user's PVPUserInfo for the tier lookup below.
            if (roomInfo.playerA.userId == myUserId) {
                playerNo = PlayerNo.Player1;
                playerName = roomInfo.playerA.userName;
                opponentName = roomInfo.playerB.userName;
                mine = roomInfo.playerA;
            }
            else {
                playerNo = PlayerNo.Player2;
                playerName = roomInfo.playerB.userName;
                opponentName = roomInfo.playerA.userName;
                mine = roomInfo.playerB;
            }
            

            // Names go in local-first order (mine, then the opponent's), unlike the seat-ordered
            // arrays later given to DuelParameterFactory.
            DuelSceneParameter duelSceneParameter = new PVPDuelSceneParameter(playerName, opponentName, roomInfo);
            if (duelType == DuelType.RankingPVP || duelType == DuelType.RankingPVE) {
                // A missing record gives an empty tier key. When the repository returns no tier
                // data, the battlefield image is left unchanged.
                var myTier = mine.record == null ? String.Empty : mine.record.tier;
                var tierData = PVPTierDataRepository.Find(myTier);
                
                if (tierData != null) {
                    duelSceneParameter.BattlefieldImage = tierData.BattlefieldBackground;
                }
            }else if (duelType == DuelType.LabArena) // lab arena 는 Bg 고정 
                duelSceneParameter.BattlefieldImage = "Laboratory";
            
            
            // Both values are passed as out arguments, so TryGetValue must assign them on every
            // call: the 1000 and 1 set here are replaced by whatever it writes, hit or miss.
            var userHp = 1000;
            CommonConstants.TryGetValue("LeaderHpDefault", out userHp);

            var resource = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out resource);

            
            // Each seat's leader comes from its own deck's LeaderCard. That leader's
            // DefaultLeaderHp then feeds GetPlayerHp together with the shared base HP and that
            // player's level.
            var playerALeaderData = LeaderDataRepository.Find(deckInfoPlayerA.LeaderCard);
            var playerALeader = LeaderDataRepository.CreateLogicLeader(deckInfoPlayerA.LeaderCard, playerALeaderData.DefaultHp, playerALeaderData.LeaderSkillUsable, null);
            var playerAHp = DuelParameterFactory.GetPlayerHp(userHp, roomInfo.playerA.userLevel, playerALeader.DefaultLeaderHp);

            var playerBLeaderData = LeaderDataRepository.Find(deckInfoPlayerB.LeaderCard);
            var playerBLeader = LeaderDataRepository.CreateLogicLeader(deckInfoPlayerB.LeaderCard, playerBLeaderData.DefaultHp, playerBLeaderData.LeaderSkillUsable, null);
            var playerBHp = DuelParameterFactory.GetPlayerHp(userHp, roomInfo.playerB.userLevel, playerBLeader.DefaultLeaderHp);


            // Seat A never gets an AI here. Only RankingPVE gives seat B AutoDuel, so that mode
            // runs with no AI in seat A and an AI opponent in seat B.
            var aiModeA = AIMode.Disable;
            var aiScoreA = AIDataRepository.GetAIScore(aiModeA);
            var aiModeB = duelType == DuelType.RankingPVE ? AIMode.AutoDuel : AIMode.Disable;
            var aiScoreB = AIDataRepository.GetAIScore(aiModeB);

            // The board state is rebuilt from the server's serialized duel against the local card,
            // trigger, synergy, enhancement and cosmic-fragment tables. MyPlayerNo is then set so
            // the rebuilt duel knows which seat is local.
            var duel = ResumeDuel.DeserializeServerDuel(serializedDuel, 
                CardDataRepository, 
                DB.TriggerDataRepository, 
                SynergyDataRepository, 
                new EvtaRel.Data.CardLevelEnhanceTable(CardLevelEnhanceDataRepository.EnhanceTable), 
                new EvtaRel.Data.TurnByCosmicFragmentTable(CosmicFragmentDropRatioDataRepository.Table));
            duel.MyPlayerNo = playerNo;

            // Every array is seat-ordered: index 0 is Player1 (room player A) and index 1 is
            // Player2. The final argument sits in the position that CreateScriptedDuel fills from
            // InitialFieldResource.
            var duelParameter = DuelParameterFactory.Create(
                duel.DuelType,
                playerNo, 
                new[] { playerALeader, playerBLeader },
                new[] { playerAHp, playerBHp },
                new[] { deckInfoPlayerA, deckInfoPlayerB },
                new[] { aiModeA, aiModeB }, 
                new[] { aiScoreA, aiScoreB }, 
                0, new[]{resource,resource},2 );

            // SwitchToPvP carries the deserialized Duel alongside both parameters. The purely
            // local builders below dispatch SwitchToDuel without one.
            new MVStateModule.SwitchToPvP()
            {
                DuelParameter = duelParameter, 
                DuelSceneParameter = duelSceneParameter, 
                Duel = duel
            }.Dispatch();
        }

        /// <summary>
        /// Falls back to the literal name "Player" when the ServerDataModule lookup or its UserName
        /// access throws; the exception is only logged.
        /// </summary>
        private static String GetUserName() {
            try {
                var serverDataModule = GameSystem.FindModule<ServerDataModule>();
                return serverDataModule.UserName;
            } catch (Exception e) {
                Debug.Log(e);
                return "Player";
            }
        }
        
        

      
        
        /// <summary>
        /// Chooses the scene-parameter subclass that matches the scripted duel type; any other type
        /// gets the base DuelSceneParameter. CreateScriptedDuel always passes null for
        /// opponentName.
        /// </summary>
        private static DuelSceneParameter CreateScriptedDuelSceneParameter(DuelType duelType, 
                    String myName,  String opponentName, StageDataBase stageData)
        {
            switch (duelType) {
                case DuelType.CampaignStage:
                    return new CampaignDuelSceneParameter(myName, opponentName, stageData.ID);
                case DuelType.SpecialMission:
                    return new SpecialMissionDuelSceneParameter(myName, opponentName, stageData.ID);
                case DuelType.OriginalStory:
                    return new EventModeDuelSceneParameter(myName, opponentName, stageData.ID);
                default:
                    return new DuelSceneParameter(myName, opponentName, stageData.ID);
            }
        }
        
        /// <summary>
        /// Gathers the local and opponent leader, deck, HP and AI mode per duel type, then reorders
        /// them into seat arrays by stageData.MeFirst and dispatches a SwitchToDuel. Every case
        /// must assign myDeckInfo, myLeader, oppLeader, oppDeckInfo, myName and oppAIModeValue,
        /// because all of them are read after the switch.
        /// </summary>
        private static void CreateScriptedDuel(DuelType duelType, StageDataBase stageData) {
            
            // Player level feeds GetPlayerHp in most cases. CampaignStage takes HP straight from
            // the stage, and Roguelike takes it from GetRoguelikeStatus instead.
            var user = GameSystem.FindModule<UserLevelDataModule>();

            var userHp = 0;
            DeckInfo myDeckInfo;
            EvtaRel.Duel.Leader myLeader;
            
            DeckInfo oppDeckInfo;
            EvtaRel.Duel.Leader oppLeader;
            
            string oppName;
            string myName;    
            AIMode oppAIModeValue;
            switch (duelType) {
                case DuelType.SpecialMission: {
                    // The deck chosen for scripted play wins. When none is set, the most recently
                    // used SpecialMission deck is loaded.
                    myDeckInfo = GameSystem.FindModule<DeckModule>().ScriptedDeckInfo;
                    if (myDeckInfo == null) {
                        myDeckInfo = RecentDeckHandler.LoadDeck(duelType);
                    }

                    // An empty LeaderCard falls back to the "Me" leader key, which Find then
                    // resolves like any other key.
                    var myLeaderKey = !myDeckInfo.LeaderCard.IsNullOrEmpty() ? myDeckInfo.LeaderCard : "Me";
                    var myLeaderTable = LeaderDataRepository.Find(myLeaderKey);
                    myLeader = LeaderDataRepository.CreateLogicLeader(myLeaderKey, myLeaderTable.DefaultHp, myLeaderTable.LeaderSkillUsable, null);

                    // Without an opponent leader name the default HP is 0 and no Find is
                    // attempted. The empty name still goes to CreateLogicLeader along with the
                    // stage's skill parameters.
                    var oppLeaderDefaultHp = !stageData.OpponentLeader.IsNullOrEmpty() ? LeaderDataRepository.Find(stageData.OpponentLeader).DefaultHp : 0;
                    var oppLeaderSkillParam = stageData.GetOpponentLeaderSkillParam();
                    oppLeader = LeaderDataRepository.CreateLogicLeader(stageData.OpponentLeader, oppLeaderDefaultHp, stageData.OpponentLeaderSkillUsable, oppLeaderSkillParam);

                    myName = GetUserName();
                    
                    oppDeckInfo = stageData.OpponentDeck;

                    // GetOrDefault returns 1000 outright when LeaderHpDefault is absent. The
                    // result is then combined with the user's level and the leader's own HP inside
                    // GetPlayerHp.
                    var userLeaderHp = CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
                    userHp = DuelParameterFactory.GetPlayerHp(userLeaderHp, user.Level, myLeader.DefaultLeaderHp);

                    oppAIModeValue = AIMode.Default;
                    break;
                }
                case DuelType.CampaignStage: {
                    // Deck precedence is: the stage's own MyDeck, then the scripted deck, then the
                    // "Sandbag(Test)" initial deck when both are absent.
                    if (!stageData.MyDeck.IsNullOrEmpty()) {
                        myDeckInfo = new DeckInfo(stageData.MyDeck);
                    }
                    else {
                        myDeckInfo = GameSystem.FindModule<DeckModule>().ScriptedDeckInfo;
                    }
                    
                    
                    if (myDeckInfo == null) {
                        myDeckInfo = (DeckInfo) DB.InitialDeckDataRepository.Get("Sandbag(Test)");
                    }

                    // Leader precedence is: stage MyLeader, then the deck's LeaderCard, then "Me".
                    // For example, an empty MyLeader with a deck leader card set picks the deck's
                    // card.
                    var myLeaderJsonKey = !stageData.MyLeader.IsNullOrEmpty() ? stageData.MyLeader : myDeckInfo.LeaderCard;
                    var myLeaderKey = !myLeaderJsonKey.IsNullOrEmpty() ? myLeaderJsonKey : "Me" ;
                    var myLeaderTable = LeaderDataRepository.Find(myLeaderKey);
                    myLeader = LeaderDataRepository.CreateLogicLeader(myLeaderKey, myLeaderTable.DefaultHp, myLeaderTable.LeaderSkillUsable, null);

                    var oppLeaderDefaultHp = !stageData.OpponentLeader.IsNullOrEmpty() ? LeaderDataRepository.Find(stageData.OpponentLeader).DefaultHp : 0;
                    // The opponent key falls back to "Me" for the logic leader, but its default HP
                    // stays 0 in that case, because the HP lookup above checks the original
                    // OpponentLeader.
                    var oppLeaderKey = !stageData.OpponentLeader.IsNullOrEmpty() ? stageData.OpponentLeader : "Me";
                    
                    var oppLeaderSkillParam = stageData.GetOpponentLeaderSkillParam();
                    oppLeader = LeaderDataRepository.CreateLogicLeader(oppLeaderKey, oppLeaderDefaultHp, stageData.OpponentLeaderSkillUsable, oppLeaderSkillParam);

                    myName = GetUserName();

                    oppDeckInfo = stageData.OpponentDeck;
                    // Campaign stages take the local HP directly from the stage's MyLife, with no
                    // scaling through GetPlayerHp.
                    userHp = stageData.MyLife;
                    
                    oppAIModeValue = AIMode.Default;
                    break;
                }
                case DuelType.OriginalStory: {
                    if (stageData.MyDeck.IsNullOrEmpty()) {
                        var deckModule = GameSystem.FindModule<DeckModule>();
                        myDeckInfo = deckModule.CurrentDeckInfo; // 내가 선택한 덱
                    }
                    else {
                        myDeckInfo = new DeckInfo(stageData.MyDeck, stageData.MyLeader);  // 스테이지 중간에서 시작하는 이벤트일 경우 스테이지 json파일에 지정한 덱 사용
                    }
                    
                    // This uses the same leader precedence as CampaignStage. When MyDeck came from
                    // the stage, that DeckInfo was already built with the stage's MyLeader.
                    var myLeaderJsonKey = !stageData.MyLeader.IsNullOrEmpty() ? stageData.MyLeader : myDeckInfo.LeaderCard;
                    var myLeaderKey = !myLeaderJsonKey.IsNullOrEmpty() ? myLeaderJsonKey : "Me" ;
                    var myLeaderTable = LeaderDataRepository.Find(myLeaderKey);
                    myLeader = LeaderDataRepository.CreateLogicLeader(myLeaderKey, myLeaderTable.DefaultHp, myLeaderTable.LeaderSkillUsable, null);


                    myName = GetUserName();
                    
                    var userLeaderHp = CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
                    userHp = DuelParameterFactory.GetPlayerHp(userLeaderHp, user.Level, myLeader.DefaultLeaderHp);

                    // OpponentLeader is looked up here without an emptiness check, so this case
                    // expects the stage to name an opponent leader that has a table entry.
                    var oppLeaderTable = LeaderDataRepository.Find(stageData.OpponentLeader);
                    var oppLeaderSkillParam = stageData.GetOpponentLeaderSkillParam();
                    oppLeader = LeaderDataRepository.CreateLogicLeader(stageData.OpponentLeader, oppLeaderTable.DefaultHp, stageData.OpponentLeaderSkillUsable, oppLeaderSkillParam);
                    oppDeckInfo = stageData.OpponentDeck;
                    
                    oppAIModeValue = AIMode.Default;
                    
                    // Event-mode stage data can override the opponent's AI mode; any other
                    // StageDataBase keeps AIMode.Default.
                    if (stageData is EventModeStageData eventModeStageData) {
                        oppAIModeValue = eventModeStageData.AIMode;
                    }

                    break;
                }
                case DuelType.Roguelike: {
                    
                    // Pre-assigned because ref arguments must be definitely assigned.
                    // GetRoguelikeStatus then supplies the run's deck and HP through the two refs,
                    // and the deck's LeaderCard is read right after.
                    myDeckInfo = null;
                    GetRoguelikeStatus(ref myDeckInfo, ref userHp);
                    var myLeaderTable = LeaderDataRepository.Find(myDeckInfo.LeaderCard);
                    myLeader = LeaderDataRepository.CreateLogicLeader(myDeckInfo.LeaderCard, myLeaderTable.DefaultHp, myLeaderTable.LeaderSkillUsable, null);
                    
                    myName = GetUserName();

                    // StageData의 LeaderName이 DefaultHp를 결정해서 상대에게 줄수있지만, 기존것을 유지하기위해서 일단 고정.
                    // 게임에서 설정한 LeaderName에 따라 셋팅되도록 수정한다면 StageData.OpponentLeader를 설정. 
                    var oppLeaderDefaultHp = !stageData.OpponentLeader.IsNullOrEmpty() ? LeaderDataRepository.Find(stageData.OpponentLeader).DefaultHp : 0;
                    // Unlike the other cases, this opponent leader receives null instead of the
                    // stage's leader skill parameters.
                    oppLeader = LeaderDataRepository.CreateLogicLeader(stageData.OpponentLeader, oppLeaderDefaultHp, stageData.OpponentLeaderSkillUsable, null);
                    
                    oppDeckInfo = stageData.OpponentDeck;

                    oppAIModeValue = AIMode.Default;
                    break;
                }
                default: {
                    // Generic stages take the leader only from stage MyLeader, falling back to
                    // "Me", and always build the local deck from stage MyDeck.
                    var myLeaderKey = !stageData.MyLeader.IsNullOrEmpty() ? stageData.MyLeader : "Me";
                    var myLeaderKeyKey = !myLeaderKey.IsNullOrEmpty() ? myLeaderKey : "Me";
                    
                    var myLeaderTable = LeaderDataRepository.Find(myLeaderKeyKey);
                    myLeader = LeaderDataRepository.CreateLogicLeader(myLeaderKeyKey, myLeaderTable.DefaultHp, myLeaderTable.LeaderSkillUsable, null);

                    var oppLeaderDefaultHp = !stageData.OpponentLeader.IsNullOrEmpty() ? LeaderDataRepository.Find(stageData.OpponentLeader).DefaultHp : 0;
                    oppLeader = LeaderDataRepository.CreateLogicLeader(stageData.OpponentLeader, oppLeaderDefaultHp, stageData.OpponentLeaderSkillUsable, null);

                    myName = GetUserName();
                    
                    myDeckInfo = new DeckInfo(stageData.MyDeck);
                    
                    oppDeckInfo = stageData.OpponentDeck;

                    // Stage MyLife is the base HP here and is scaled through GetPlayerHp with the
                    // user's level and leader HP, unlike CampaignStage, which uses MyLife as-is.
                    userHp = DuelParameterFactory.GetPlayerHp(stageData.MyLife, user.Level, myLeader.DefaultLeaderHp);
                    
                    oppAIModeValue = AIMode.Default;
                    break;
                }
            }

            
            PlayerNo playerNo;
            EvtaRel.Duel.Leader[] leaders;
            int[] hp;
            DeckInfo[] decks;
            AIMode[] aiModes;
            int[] resource;

            // Same out-argument pattern as in CreatePvpDuel: TryGetValue assigns defaultResource
            // on every call.
            var defaultResource = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out defaultResource);

            var myResource = 0;
            var oppResource = 0;
                
            // A zero per-side value in stage data normally means "use the default":
            // MyInitialResource 0 with a default of 1 gives 1, while 3 gives 3. Campaign stages
            // with ID up to 100002 skip that rule, so both sides really start with 0.
            if (duelType == DuelType.CampaignStage && stageData.ID <= 100002)
            {   //데이터 상 0으로 들어오기 때문에 강제로 덮어씌우기
                myResource = 0;
                oppResource = 0;
            } else
            {
                myResource = stageData.MyInitialResource != 0 ? stageData.MyInitialResource : defaultResource;
                oppResource = stageData.OpponentInitialResource != 0 ? stageData.OpponentInitialResource : defaultResource;
            }

            // The side that goes first sits at index 0. With MeFirst the user is Player1 with
            // [mine, opponent]; otherwise the user is Player2 with [opponent, mine]. The
            // opponent's HP always comes from stage OpponentLife, and only the opponent's seat
            // gets an AI mode.
            if (stageData.MeFirst) {
                playerNo = PlayerNo.Player1;
                leaders = new[] {myLeader, oppLeader};
                hp = new[] { userHp, stageData.OpponentLife };
                decks = new[] { myDeckInfo, oppDeckInfo };
                aiModes = new[] { AIMode.Disable, oppAIModeValue };
                resource = new[]{myResource, oppResource};
            } else {
                playerNo = PlayerNo.Player2;
                leaders = new[] {oppLeader, myLeader};
                hp = new[] { stageData.OpponentLife, userHp };
                decks = new[] { oppDeckInfo, myDeckInfo};
                aiModes = new[] { oppAIModeValue, AIMode.Disable };
                resource = new[] {oppResource, myResource};
            }

            // Scores are looked up from the already seat-ordered modes, so aiScores[i] always
            // matches aiModes[i].
            var aiScores = new[] { AIDataRepository.GetAIScore(aiModes[0]), AIDataRepository.GetAIScore(aiModes[1]) };
            
            // Create takes no stage ID, so it is set on the returned parameter afterwards. The
            // scene parameter receives a null opponent name.
            var duelParameter = DuelParameterFactory.Create(duelType, playerNo, leaders, hp, decks, aiModes, aiScores, 0, resource, stageData.InitialFieldResource);
            duelParameter.stageID = stageData.ID;
            var duelSceneParameter = CreateScriptedDuelSceneParameter(duelType, myName, null, stageData);

            MVStateModule.SwitchToDuel kv = new MVStateModule.SwitchToDuel()
            {
                DuelParameter = duelParameter,
                DuelSceneParameter = duelSceneParameter
            };
            var switchToDuelMessage = kv;

            switchToDuelMessage.Dispatch();
        }
        /// <summary>
        /// Create Infinity PVE
        /// </summary>
        public static MVStateModule.SwitchToDuel CreateInfinityDuel(
                StageDataBase stageData, 
                bool isContinue,
                int? playerMaxHp,
                int? playerHp,
                int? playerResource,
                int? opponentResource = null) {
            
            

            // Builds an Infinity floor duel whose HP and resources can carry over from an earlier
            // floor: each nullable argument that is given overrides the value derived from stage
            // data. With isContinue true the message is built and returned but not dispatched, so
            // sending it is left to the caller.
            var duelType = DuelType.Infinity;
            var deckModule = GameSystem.FindModule<DeckModule>();
            var myDeckInfo = deckModule.CurrentDeckInfo;
            
            // Falls back to the most recently saved Infinity deck when no current deck is
            // selected.
            if (myDeckInfo == null) {
               myDeckInfo   = RecentDeckHandler.LoadDeck(duelType);
            }
            
            // Stage MyLeader overrides the deck's leader. An unknown name is logged and the "Me"
            // table supplies HP and skill usability, while the logic leader is still created under
            // the original name.
            var myLeaderName = stageData.MyLeader.IsNullOrEmpty() ?myDeckInfo.LeaderCard : stageData.MyLeader;
            var myLeaderData = LeaderDataRepository.Find(myLeaderName);
            if ( myLeaderData == null) {
                Trace.Error("Invalid LeaderName {0}", myLeaderName);
                myLeaderData = LeaderDataRepository.Find("Me");
            }
            var myLeader = LeaderDataRepository.CreateLogicLeader(myLeaderName, myLeaderData.DefaultHp, myLeaderData.LeaderSkillUsable, null);

            // The opponent leader is handled as in the SpecialMission case of CreateScriptedDuel:
            // HP 0 without a name, and skill parameters taken from the stage.
            var oppLeaderDefaultHp = !stageData.OpponentLeader.IsNullOrEmpty() ? LeaderDataRepository.Find(stageData.OpponentLeader).DefaultHp : 0;
            var oppLeaderSkillParam = stageData.GetOpponentLeaderSkillParam();
            var oppLeader = LeaderDataRepository.CreateLogicLeader(stageData.OpponentLeader, oppLeaderDefaultHp, stageData.OpponentLeaderSkillUsable, oppLeaderSkillParam);

            var myName = GetUserName();
            
            var oppDeckInfo = stageData.OpponentDeck;

            var userLeaderHp = CommonConstants.GetOrDefault("LeaderHpDefault", 1000);

            
            var user = GameSystem.FindModule<UserLevelDataModule>();
            // Max HP is the level-scaled value unless playerMaxHp is passed, and current HP
            // defaults to max. For example, a null playerMaxHp with playerHp 300 starts the user
            // at 300 out of the computed maximum.
            var myOriginMaxHp = playerMaxHp == null ? DuelParameterFactory.GetPlayerHp(userLeaderHp, user.Level, myLeader.DefaultLeaderHp) : playerMaxHp.Value;
            var myOriginHp = playerHp == null ? myOriginMaxHp : playerHp.Value;
                // default 
            var oppAIModeValue = AIMode.Default;

            PlayerNo playerNo;
            EvtaRel.Duel.Leader[] leaders;
            int[] hp;
            int[]maxHp;
            DeckInfo[] decks;
            AIMode[] aiModes;
            int[] resource;

            var defaultResource = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out defaultResource);

            var myResource = 0;
            var oppResource = 0;

            // Resource precedence is: explicit argument, then a non-zero stage value, then
            // InitialResourceDefault. For example, with stage MyInitialResource 0 and default 1,
            // playerResource 4 gives 4, while a null playerResource gives 1.
            myResource = stageData.MyInitialResource != 0 ? stageData.MyInitialResource : defaultResource;
            oppResource = stageData.OpponentInitialResource != 0 ? stageData.OpponentInitialResource : defaultResource;
            myResource = playerResource == null ? myResource : playerResource.Value;
            oppResource = opponentResource == null ? oppResource : opponentResource.Value;
            if (stageData.MeFirst) {
                playerNo = PlayerNo.Player1;
                leaders = new[] {myLeader, oppLeader};
                hp = new[] { myOriginHp, stageData.OpponentLife };
                // The opponent's max HP equals its starting life, so only the user can begin below
                // maximum.
                maxHp = new[] { myOriginMaxHp, stageData.OpponentLife };
                decks = new[] { myDeckInfo, oppDeckInfo };
                aiModes = new[] { AIMode.Disable, oppAIModeValue };
                resource = new[]{myResource, oppResource};
            } else {
                playerNo = PlayerNo.Player2;
                leaders = new[] {oppLeader, myLeader};
                hp = new[] { stageData.OpponentLife, myOriginHp };
                maxHp = new[] { stageData.OpponentLife, myOriginMaxHp };
                decks = new[] { oppDeckInfo, myDeckInfo};
                aiModes = new[] { oppAIModeValue, AIMode.Disable };
                resource = new[] {oppResource, myResource};
            }

            var aiScores = new[] { AIDataRepository.GetAIScore(aiModes[0]), AIDataRepository.GetAIScore(aiModes[1]) };
            
            // This Create overload also takes the seat-ordered maxHp array alongside current HP.
            var duelParameter = DuelParameterFactory.Create(duelType, playerNo, leaders, hp, maxHp, decks, aiModes, aiScores, 0, resource, stageData.InitialFieldResource);
            duelParameter.stageID = stageData.ID;
            var duelSceneParameter = new InfinityDuelSceneParameter(myName, null, stageData.ID);
            
            MVStateModule.SwitchToDuel kv = new MVStateModule.SwitchToDuel()
            {
                DuelParameter = duelParameter,
                DuelSceneParameter = duelSceneParameter
            };
            var switchToDuelMessage = kv;

            // When isContinue is true nothing is dispatched, but the fully built message is still
            // returned.
            if ( isContinue == false)
                switchToDuelMessage.Dispatch();
            return switchToDuelMessage;
        }
        
        /// <summary>
        /// Create Story PVE
        /// </summary>
        public static void CreateStoryDuel(DuelType duelType, StageDifficulty difficulty, int stageID, Action success) {
            // Passes the current deck index to StoryModule.Start. The duel is built only when that
            // start reports success; the failure callback does nothing.
            var deckModule = GameSystem.FindModule<DeckModule>();
            
            var storyModule = GameSystem.FindModule<StoryModule>();
            storyModule.Start(duelType, difficulty, stageID, deckModule.CurrentDeckIndex, () => success(), () => { });
        }

        /// <summary>
        /// Create Special Mission PVE
        /// </summary>
        public static void CreateDuel(SpecialMissionData smData) {
            // The duel build is deferred into the success callback, so it runs only after the
            // story start succeeds; the difficulty is looked up by mission ID.
            Action success = () => CreateScriptedDuel(DuelType.SpecialMission, smData);
            var difficulty = SpecialMissionDataManager.GetStageDifficultyByID(smData.ID);
            CreateStoryDuel(DuelType.SpecialMission, difficulty, smData.ID, success);
        }

        /// <summary>
        /// Start AIPractice(old CampaignStage)
        /// </summary>
        public static void CreateDuel(CampaignStageData csData) {
            // Campaign stages always start at Normal difficulty.
            Action success = () => CreateScriptedDuel(DuelType.CampaignStage, csData);
            CreateStoryDuel(DuelType.CampaignStage, StageDifficulty.Normal, csData.ID, success);
        }

        /// <summary>
        /// Start Original Story(old EventMode)
        /// </summary>
        public static void CreateDuel(EventModeStageData eventModeStageData, bool isUsingEntranceTicket) {
            // Event mode goes through EventModeModule rather than StoryModule and passes along
            // whether an entrance ticket is used. The duel is built on success, and failure is
            // ignored.
            var storyModule = GameSystem.FindModule<EventModeModule>();
            var deckModule = GameSystem.FindModule<DeckModule>();
            
            storyModule.Start(
                eventModeStageData.ID, 
                deckModule.CurrentDeckIndex, 
                isUsingEntranceTicket,
                () => CreateScriptedDuel(DuelType.OriginalStory, eventModeStageData), 
                () => { });
        }

        /// <summary>
        /// Create Trial PVE
        /// </summary>
        public static void CreateDuel(OperationData opData) {
            // Once the story start succeeds, trial duels are built through CreateTrialDuel rather
            // than CreateScriptedDuel.
            Action success = () => CreateTrialDuel(opData);
            CreateStoryDuel(DuelType.Trial, StageDifficulty.Normal, opData.ID, success);
        }

        
        public static void CreateDuel(InfinityStageData floorData) {
            // isContinue false makes CreateInfinityDuel dispatch at once. All overrides are null,
            // so HP and resources come from stage data and defaults.
            Action success = () => CreateInfinityDuel(floorData, false, null, null, null, null);
            CreateStoryDuel(DuelType.Infinity, StageDifficulty.Normal, floorData.ID, success);
        }
        

        /// <summary>
        /// Builds a trial duel against an operation's named opponent. The user is always Player1
        /// with the scripted deck, and seat B takes that opponent's deck and level from
        /// OperationDataManager. Challenge AI drives seat B unless the OpponentAIMode config names
        /// another mode, and AutoPVE config puts seat A under Challenge AI as well.
        /// </summary>
        public static void CreateTrialDuel(OperationData opData) {
            var duelType = DuelType.Trial;
            
            var aiModeA = GameSystem.IsConfigOn("AutoPVE") ? AIMode.Challenge : AIMode.Disable;
            
            var aiModeB = AIMode.Challenge;
            // An empty OpponentAIMode value is ignored, and seat B keeps its default mode.
            if (GameSystem.Config.Contain("OpponentAIMode")) {
                var value = GameSystem.Config.Get("OpponentAIMode");
                if (!value.IsNullOrEmpty()) {
                    aiModeB = value.ConvertConfigModeString();
                }
            }


            // The scripted deck must already be set here, because its LeaderCard is read a few
            // lines later.
            var deckA = GameSystem.FindModule<DeckModule>().ScriptedDeckInfo;
            var userLevel = GameSystem.FindModule<UserLevelDataModule>();
            var deckB = DB.OperationDataManager.GetDeckInfo(opData.UserName);

            var userLeaderHp = CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
            var playerALeaderData = LeaderDataRepository.Find(deckA.LeaderCard);
            var playerALeader = LeaderDataRepository.CreateLogicLeader(deckA.LeaderCard, playerALeaderData.DefaultHp, playerALeaderData.LeaderSkillUsable, null);
            var playerAHp = DuelParameterFactory.GetPlayerHp(userLeaderHp, userLevel.Level, playerALeader.DefaultLeaderHp);
           
            var playerBLeaderData = LeaderDataRepository.Find(deckB.LeaderCard);
            var playerBLeader = LeaderDataRepository.CreateLogicLeader(deckB.LeaderCard, playerBLeaderData.DefaultHp, playerBLeaderData.LeaderSkillUsable, null);
            var opponentUserLevel = DB.OperationDataManager.GetOpponentLevel(opData.UserName);
            // The opponent's HP scales with the operation opponent's level, not with the user's.
            var playerBHp = DuelParameterFactory.GetPlayerHp(userLeaderHp, opponentUserLevel, playerBLeader.DefaultLeaderHp);
            
            var defaultResource = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out defaultResource);

            // Zero in operation data means "use InitialResourceDefault": OpponentInitialResource 0
            // with a default of 1 gives seat B 1 resource.
            var playerAResource = opData.MyInitialResource != 0 ? opData.MyInitialResource : defaultResource;
            var playerBResource = opData.OpponentInitialResource != 0 ? opData.OpponentInitialResource : defaultResource;

            var duelParameter = DuelParameterFactory.Create(
                duelType,
                PlayerNo.Player1,
                new[] { playerALeader, playerBLeader },
                new[] { playerAHp, playerBHp },
                new[] { deckA, deckB },
                new[] { aiModeA, aiModeB },
                new[] { AIDataRepository.GetAIScore(aiModeA), AIDataRepository.GetAIScore(aiModeB) },
                0, new[] {playerAResource, playerBResource},
                opData.InitialFieldResource);
            duelParameter.stageID = opData.ID;
            
            // Reads the user name directly from ServerDataModule, without the "Player" fallback
            // that GetUserName provides.
            var mvMainModule = GameSystem.FindModule<SELRINOR.Network.ServerDataModule>();

            var duelSceneParameter = new OperationDuelSceneParameter(mvMainModule.UserName, opData.UserName, opData.ID);
            
            MVStateModule.SwitchToDuel kv = new MVStateModule.SwitchToDuel()
            {
                DuelParameter = duelParameter,
                DuelSceneParameter = duelSceneParameter
            };
            var switchToDuelMessage = kv;

            switchToDuelMessage.Dispatch();
        }

        /// <summary>
        /// start a PvE duel with ai practice mode opponent
        /// </summary>
        public static void CreateDuel(ChallengeUserInfo arenaUser, ChallengeSeasonRecordRow myInfo, string serializedDuel) {
            // Starts an arena match against a server-provided opponent. Seat B uses the opponent's
            // deck, level, tier and score with Arena AI (or a config override), and the user is
            // always Player1. The server's serialized duel is rebuilt and sent with SwitchToPvP,
            // and the deck used is then saved as the recent Challenge deck.
            var deckB = arenaUser.deck;
            var oppNameB = arenaUser.userName;

            var duelType = DuelType.Challenge;
            // The AutoPVE config lets RandomPractice AI play the user's seat.
            var aiModeA = GameSystem.IsConfigOn("AutoPVE") ? AIMode.RandomPractice : AIMode.Disable;
            var aiModeB = AIMode.Arena;
            if (GameSystem.Config.Contain("OpponentAIMode")) {
                var value = GameSystem.Config.Get("OpponentAIMode");
                if (!value.IsNullOrEmpty()) {
                    aiModeB = value.ConvertConfigModeString();
                }
            }
            
            // Sent before any deck or leader data is read, so the event goes out even if setup
            // fails afterwards.
            Melvezo.ToyModule.ZENMETIXTrackingEvent start = new ZENMETIXTrackingEvent();
            start.eventName = "PvE match start";
            start.Dispatch();
            
            var deckModule = GameSystem.FindModule<DeckModule>();
            var userLevel = GameSystem.FindModule<UserLevelDataModule>();

            var userLeaderHp = CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
            var deckInfoA = deckModule.CurrentDeckInfo;

            var playerALeaderData = LeaderDataRepository.Find(deckInfoA.LeaderCard);
            var playerALeader = LeaderDataRepository.CreateLogicLeader(deckInfoA.LeaderCard, playerALeaderData.DefaultHp, playerALeaderData.LeaderSkillUsable, null);

            var playerAHp = DuelParameterFactory.GetPlayerHp(userLeaderHp, userLevel.Level, playerALeader.DefaultLeaderHp);
            

            var playerBLeaderData = LeaderDataRepository.Find(deckB.LeaderCard);
            var playerBLeader = LeaderDataRepository.CreateLogicLeader(deckB.LeaderCard, playerBLeaderData.DefaultHp, playerBLeaderData.LeaderSkillUsable, null);

            var playerBHp = DuelParameterFactory.GetPlayerHp(userLeaderHp, arenaUser.userLevel, playerBLeader.DefaultLeaderHp);

            var resource = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out resource);
            
            // Tier precedence is: ChallengeModule.MyTier, then the season record's tier, then the
            // first tier entry's Icon when there is no record. For example, an empty MyTier with a
            // null myInfo shows that first Icon, and the displayed score is 0.
            var tierA = GameSystem.FindModule<ChallengeModule>().MyTier;
            if (tierA.IsNullOrEmpty()) {
                var iconName = AdvancedArenaDataRepository.GetAllTierData().First().Icon;
                tierA = myInfo == null ? iconName : myInfo.tier;
            }

            var duelSceneParameter = new ChallengeDuelSceneParameter(
                GetUserName(), 
                oppNameB,
                new ChallengeDuelSceneParameter.TierInfo
                {
                    Score = myInfo == null ? 0 : myInfo.tierScore,
                    Tier = tierA,  
                },
                new ChallengeDuelSceneParameter.TierInfo
                {
                    Score = arenaUser.score,
                    Tier = arenaUser.tier,  
                }
            );
                
            // Seat-ordered as [user, opponent] with identical starting resources. The final
            // argument matches the one used by the PvP builder.
            var duelParameter = DuelParameterFactory.Create(duelType, PlayerNo.Player1, new[] { playerALeader, playerBLeader },
                new[] { playerAHp, playerBHp }, new[] { deckInfoA, deckB }, 
                new[] { aiModeA, aiModeB },new [] { AIDataRepository.GetAIScore(aiModeA), AIDataRepository.GetAIScore(aiModeB) },0, new []{resource,resource},2  );

            // Rebuilt against the same set of data tables used in CreatePvpDuel.
            var duel = ResumeDuel.DeserializeServerDuel(serializedDuel, 
                            CardDataRepository, 
                            DB.TriggerDataRepository, 
                            SynergyDataRepository, 
                            new EvtaRel.Data.CardLevelEnhanceTable(CardLevelEnhanceDataRepository.EnhanceTable), 
                            new EvtaRel.Data.TurnByCosmicFragmentTable(CosmicFragmentDropRatioDataRepository.Table));
            
            new MVStateModule.SwitchToPvP()
            {
                DuelParameter = duelParameter, 
                DuelSceneParameter = duelSceneParameter, 
                Duel = duel
            }.Dispatch();
            
            // This runs after Dispatch, so the recent deck is recorded only when dispatching
            // returned without throwing.
            RecentDeckHandler.SaveCurrentDuel(deckInfoA, DuelType.Challenge);
        }

        /// <summary>
        /// Builds a local slot-machine duel. The user plays the Laboratory_Roulette deck slot as
        /// Player1 with leader skill turned off. Seat B gets an AI leader derived from the user's
        /// own leader card and a fixed initial deck, played by AIPractice AI unless config
        /// overrides it.
        /// </summary>
        public static void CreateSlotMachineDuel() {
            var duelType = DuelType.SlotPVE;
            var aiModeA = GameSystem.IsConfigOn("AutoPVE") ? AIMode.AutoDuel : AIMode.Disable;
            var aiModeB = AIMode.AIPractice;
            if (GameSystem.Config.Contain("OpponentAIMode")) {
                var value = GameSystem.Config.Get("OpponentAIMode");
                if (!value.IsNullOrEmpty()) {
                    aiModeB = value.ConvertConfigModeString();
                }
            }

            // A parameterless scene parameter: no names or stage ID are supplied for this mode.
            var duelSceneParameter = new DuelSceneParameter();
            
            var userLevel = GameSystem.FindModule<UserLevelDataModule>();
            var deckModule = GameSystem.FindModule<DeckModule>();

            var deckInfoA = deckModule.GetDeckInfo(DeckType.Laboratory_Roulette);


            var userLeaderHp = CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
            var playerALeaderData = LeaderDataRepository.Find(deckInfoA.LeaderCard);
            var playerALeader = LeaderDataRepository.CreateLogicLeader(deckInfoA.LeaderCard, playerALeaderData.DefaultHp, false, null);
            var playerAHp = DuelParameterFactory.GetPlayerHp(userLeaderHp, userLevel.Level, playerALeader.DefaultLeaderHp);

            var playerBLeader = AILeaderFactory.CreateAILeader(deckInfoA.LeaderCard, false, false);

            var deckInfoBArea = (DeckInfo)DB.InitialDeckDataRepository.Get("SampleSlotMachineDeck2");
            // The level used for the opponent's HP has a floor of 5: user level 3 gives 5, while
            // level 12 gives 12.
            var playerBHp = DuelParameterFactory.GetPlayerHp(userLeaderHp, Mathf.Max(userLevel.Level, 5), playerBLeader.DefaultLeaderHp);
            
            var resource = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out resource);

            var duelParameter = DuelParameterFactory.Create(
                duelType,
                PlayerNo.Player1,
                new[] { playerALeader, playerBLeader },
                new[] { playerAHp, playerBHp },
                new[] { deckInfoA, deckInfoBArea },
                new[] { aiModeA, aiModeB },
                new[] { AIDataRepository.GetAIScore(aiModeA), AIDataRepository.GetAIScore(aiModeB) },
                0, new[]{resource,resource},2);
            
            new MVStateModule.SwitchToDuel()
            {
                DuelParameter = duelParameter,
                DuelSceneParameter = duelSceneParameter
            }.Dispatch();
        }
        
        /// <summary>
        /// Create an offline pve duel using json-defined stage data.
        /// </summary>
        /// <param name="stageId">Use JoinBattleLineModule.TUTORIAL_AI_PRACTICE_ID for act1 practice.</param>
        public static void CreateDuel(int stageId) {
            // Ask the server to start practice mode (start a single player duel that is not a ranking mode and not a story mode)
            var deck = GameSystem.FindModule<DeckModule>();
            // Practice duels start only after the server accepts StartAIPracticeAsync with the
            // current deck index. On failure the result message is logged and no duel is built.
            var deckIndex = deck.CurrentDeckIndex;
            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.Story.StartAIPracticeAsync(deckIndex, (result) => {
                CreateDuelInternal(stageId);
            }, (result) => {
                Trace.Error("AIPractice Start is Failed "+result.msg);
            });
        }
        
        private static void CreateDuelInternal(int stageId)
        {
            // The EnableServerPVE config switches the same setup to ServerPVE, which
            // CreateDuelModules pairs with ServerPveModule instead of AIPracticeDuelModule.
            DuelType duelType = GameSystem.IsConfigOn("EnableServerPVE") ? DuelType.ServerPVE : DuelType.PVE;

            AIMode aiModeA = GameSystem.IsConfigOn("AutoPVE") ? AIMode.AutoDuel : AIMode.Disable;
            AIMode aiModeB = AIMode.AIPractice;
            
            if (GameSystem.Config.Contain("OpponentAIMode")) {
                var value = GameSystem.Config.Get("OpponentAIMode");
                if (!value.IsNullOrEmpty()) {
                    aiModeB = value.ConvertConfigModeString();
                }
            }

            // The tracking event is sent before any deck data is read.
            new ZENMETIXTrackingEvent {eventName = "PvE match start"}.Dispatch();
            
            // Stage-specific scene parameters come from the repository; an ID without an entry
            // gets a parameter built from the ID alone.
            var duelSceneParameter = DuelSceneParameterDataRepository.Get(stageId);
            if (duelSceneParameter == null) {
                duelSceneParameter = new DuelSceneParameter(stageId);
            }

            var userLevel = GameSystem.FindModule<UserLevelDataModule>();
            var deckModule = GameSystem.FindModule<DeckModule>();

            var userLeaderHp = CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
            // Player A is the current deck, and its LeaderCard also seeds the AI leader in both
            // branches below.
            DeckInfo deckInfoA = deckModule.CurrentDeckInfo;
            LeaderData playerALeaderData = LeaderDataRepository.Find(deckInfoA.LeaderCard);
            var playerALeader = LeaderDataRepository.CreateLogicLeader(deckInfoA.LeaderCard, playerALeaderData.DefaultHp, playerALeaderData.LeaderSkillUsable, null);
            var playerAHp = DuelParameterFactory.GetPlayerHp(userLeaderHp, userLevel.Level, playerALeader.DefaultLeaderHp);

            EvtaRel.Duel.Leader playerBLeader = null;
            DeckInfo deckInfoB = null;
            
            int playerBHp = 0;
            // The tutorial stage faces the StarterDeck; a missing StarterDeck is only logged, and
            // the null deck still goes into the parameters. Other stages use the practice deck
            // keyed by the generated AI leader's Name. Both branches use a floor of 5 on the level
            // for the opponent's HP.
            if (stageId == JoinBattleLineModule.TUTORIAL_AI_PRACTICE_ID) {
                playerBLeader = AILeaderFactory.CreateAILeader(deckInfoA.LeaderCard, true, false);
                deckInfoB = (DeckInfo) DB.InitialDeckDataRepository.Get("StarterDeck");
                if (deckInfoB == null) {
                    Debug.LogError("StarterDeck is not available");
                }

                playerBHp = DuelParameterFactory.GetPlayerHp(userLeaderHp, Mathf.Max(userLevel.Level, 5), playerBLeader.DefaultLeaderHp);
            } else {
                playerBLeader = AILeaderFactory.CreateAILeader(deckInfoA.LeaderCard, false, true);
                deckInfoB = DB.InitialDeckDataRepository.GetAIPracticeDeck(playerBLeader.Name);
                
                playerBHp = DuelParameterFactory.GetPlayerHp(userLeaderHp, Mathf.Max(userLevel.Level, 5), playerBLeader.DefaultLeaderHp);
            }

            var resource = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out resource);

            var duelParameter = DuelParameterFactory.Create(
                duelType,
                PlayerNo.Player1, 
                new[] { playerALeader, playerBLeader }, 
                new[] { playerAHp, playerBHp }, 
                new[] { deckInfoA, deckInfoB },
                new[] { aiModeA, aiModeB },
                new[] { AIDataRepository.GetAIScore(aiModeA), AIDataRepository.GetAIScore(aiModeB) },
                0, new []{resource,resource},2
            );
            // Create has no stage ID argument, so the ID is attached to the returned parameter
            // here.
            duelParameter.stageID = stageId;
                
            new MVStateModule.SwitchToDuel()
            {
                DuelParameter = duelParameter,
                DuelSceneParameter = duelSceneParameter
            }.Dispatch();
        }

        

        /// <summary>
        /// Duel Module Create.
        /// </summary>
        public static List<IModule> CreateDuelModules(DuelType type) {
            // Assembles the scene modules in three passes: a mode module per duel type (two for
            // the slot types), then an AI module for types with an AI seat, then an
            // ObjectiveController for objective-tracked types. TurnMarkerController is then
            // appended for every type, plus the wait-for-opponent message when IsPvp holds. For
            // example, CampaignStage yields StoryDuelModule, AIModule, ObjectiveController and
            // TurnMarkerController.
            List<IModule> result = new List<IModule>();
            switch (type) {
                case DuelType.RandomPVP:
                    result.Add(new RandomPvpModule());
                    break;
                
                case DuelType.FriendPVP:
                    result.Add(new FriendPvpModule());
                    break;
                
                case DuelType.RankingPVP:
                    result.Add(new RankingPVPModule());
                    break;

                case DuelType.RankingPVE:
                    result.Add(new RankingPVEModule());
                    break;
                case DuelType.LabArena:
                    result.Add(new LabArenaPVPModule());
                    break;
                case DuelType.SpecialMission:
                case DuelType.CampaignStage:
                case DuelType.Trial:
                    result.Add(new StoryDuelModule());
                    break;
                case DuelType.OriginalStory:
                    result.Add(new EventModeDuelModule());
                    break;
                case DuelType.PVE:
                    result.Add(new AIPracticeDuelModule());
                    break;
                case DuelType.ServerPVE:
                    result.Add(new ServerPveModule());
                    break;
                case DuelType.Challenge:
                    result.Add(new ArenaDuelModule());
                    break;
                case DuelType.Roguelike:
                    // Roguelike modules come from the partial method, which appends into this same
                    // list.
                    AddRoguelikeDuelModule(result);
                    break;
                case DuelType.Replay:
                    result.Add(new ObserverDuelModule());
                    break;
                case DuelType.SlotPVP:
                    result.Add(new SlotMachinePvpModule());
                    result.Add(new SlotMachineTimer());
                    break;
                case DuelType.SlotPVE:
                    result.Add(new SlotMachinePveModule());
                    result.Add(new SlotMachineTimer());
                    break;
                case DuelType.Infinity:
                    result.Add(new InfinityDuelModule());
                    break;
                    
                    // Any type without a mode module throws here, before the AI and objective
                    // passes run.
                    default:
                        throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            
            // SlotPVE gets a slot-specific AI fixed to Player2. Types not listed, such as the PvP
            // ones and LabArena, get no AI module.
            switch (type) {
                case DuelType.PVE:
                case DuelType.ServerPVE:
                case DuelType.SpecialMission:
                case DuelType.CampaignStage:
                case DuelType.OriginalStory:
                case DuelType.Trial:
                case DuelType.Challenge:
                case DuelType.Roguelike:
                case DuelType.RankingPVE:
                case DuelType.Infinity:
                    result.Add(new AIModule());
                    break;
                
                case DuelType.SlotPVE:
                    result.Add(new SlotMachineAIModule(PlayerNo.Player2));
                    break;
            }
            
            // Types missing from this list, for example RandomPVP, FriendPVP, PVE or ServerPVE,
            // get no ObjectiveController.
            switch (type) {
                case DuelType.RankingPVP:
                case DuelType.SpecialMission:
                case DuelType.CampaignStage:
                case DuelType.OriginalStory:
                case DuelType.Trial:
                case DuelType.Challenge:
                case DuelType.RankingPVE:
                case DuelType.Infinity:
                case DuelType.LabArena:
                    result.Add(new ObjectiveController(type));
                    break;
            }

            result.Add(new TurnMarkerController());
            // Here IsPvp decides which types get the module, rather than a list of cases.
            if (type.IsPvp()) {
                result.Add(new ShowWaitOpponentMessageModule());
            }

            return result;
        }
        
        /// <summary>
        /// Initializes the scene from a duel that is already built, such as one rebuilt from a
        /// server payload. The duel goes to DuelModule as-is, no scenario is loaded, and the scene
        /// starts for the parameter's local seat. A null duel is only logged and still passed on.
        /// </summary>
        public static void InitDuel(DuelParameter duelParameter, DuelSceneParameter duelSceneParameter, Duel duel)
        {
            if (duel == null) {
                Debug.LogError("Duel == null");
            }
            // AIModes must hold entries for both seats, because the log reads indices 0 and 1.
            Debug.Log("P1 : " + duelParameter.AIModes[0] + ", P2 : " + duelParameter.AIModes[1]);
            
            var duelModule = GameSystem.FindModule<DuelModule>();
            duelModule.SetDuel(duel);
            
            // With SaveObserveData on, the parameter and the duel are also recorded in
            // ObserveDataModule.
            if ( Melvezo.GameSystem.Config.GetBool("SaveObserveData", false ) == true )
                Melvezo.GameSystem.FindModule<ObserveDataModule>().SetDuelParameter(duelParameter, duel);
            
            DuelSceneMainModule duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();
            duelSceneMainModule.StartDuel(duelParameter.MyPlayerNo, duelSceneParameter);
        }

        /// <summary>
        /// Initializes the scene from parameters alone. DuelModule creates the duel, and any
        /// supplied user-side zone or resource count replaces what creation produced. Scenario
        /// duels then get their scenario and dialogues before the scene starts. Null optional
        /// arguments leave the created values untouched.
        /// </summary>
        public static void InitDuel(DuelParameter duelParameter, DuelSceneParameter duelSceneParameter, EvtaRel.Duel.Hand userHand = null, EvtaRel.Duel.Library userLibrary = null, Deck userDeck = null, EvtaRel.Duel.UsedZone userUsedZone = null, int? userResourceCount = null) {
            Debug.Log("P1 : " + duelParameter.AIModes[0] + ", P2 : " + duelParameter.AIModes[1]);
            
            var duelModule = GameSystem.FindModule<DuelModule>();
            duelModule.CreateDuel(duelParameter);
            // Overrides touch only UserPlayer and run before scenario setup, so later steps such
            // as the Infinity draw see the replaced hand and zones.
            if (userHand != null) {
                duelModule.Duel.UserPlayer.SetHand(userHand);
            }

            if (userLibrary != null) {
                duelModule.Duel.UserPlayer.SetLibrary(userLibrary);

            }

            if (userDeck != null) {
                duelModule.Duel.UserPlayer.SetDeck(userDeck);
            }

            if (userUsedZone != null) {
                duelModule.Duel.UserPlayer.SetUsedZone(userUsedZone);
            }

            if (userResourceCount != null) {
                duelModule.Duel.UserPlayer.SetResourceCount(userResourceCount.Value);
            }
            
            // Scenario and dialogues are loaded only when the DuelModule in use is a
            // ScenarioDuelModule. Duel types without a case below get no scenario.
            if (duelModule is ScenarioDuelModule scenarioDuelModule) {
                var duel = duelModule.Duel;

                switch (duel.DuelType) {
                    // Each case parses dialogues and the scenario by stage ID. The second
                    // JsonParse argument is a per-type number: the mission Number here, the
                    // chapter number for campaign stages, the stage Number for event mode, the
                    // roguelike stage number, and 0 for PVE.
                    case DuelType.SpecialMission: {
                        var dialoguesJson = DialougeFactory.DialoguesJsonParse(duel.StageID);
                        var smData = SpecialMissionDataManager.GetMissionDataByID(duel.StageID);
                        var scenario = StageScenarioFactory.JsonParse(duel.StageID, smData.Number, duel.MyPlayerNo, true);

                        scenarioDuelModule.Scenario = scenario;
                        duel.Dialogues = dialoguesJson;
                        break;
                    }
                    case DuelType.CampaignStage: {
                        var dialoguesJson = DialougeFactory.DialoguesJsonParse(duel.StageID);
                        var chapterNum = CampaignStageDataManager.GetChapterNumByStageID(duel.StageID);
                        var scenario = StageScenarioFactory.JsonParse(duel.StageID, chapterNum, duel.MyPlayerNo, true);

                        scenarioDuelModule.Scenario = scenario;
                        duel.Dialogues = dialoguesJson;
                        break;
                    }
                    case DuelType.OriginalStory: {
                        var dialoguesJson = DialougeFactory.DialoguesJsonParse(duel.StageID);
                        var stageData = EventModeDataRepository.GetStageData(duel.StageID);

                        var scenario = StageScenarioFactory.JsonParse(duel.StageID, stageData.Number, duel.MyPlayerNo, true);

                        scenarioDuelModule.Scenario = scenario;
                        duel.Dialogues = dialoguesJson;
                        break;
                    }
                    case DuelType.Roguelike: {
                        var dialoguesJson = DialougeFactory.DialoguesJsonParse(duel.StageID);
                        var stageNumber = 0;
                        // stageNumber stays 0 if GetRoguelikeStageNumber leaves it unchanged.
                        GetRoguelikeStageNumber(duel.StageID, ref stageNumber);
                        var scenario = StageScenarioFactory.JsonParse(duel.StageID, stageNumber, duel.MyPlayerNo, true);

                        scenarioDuelModule.Scenario = scenario;
                        duel.Dialogues = dialoguesJson;
                        break;
                    }
                    case DuelType.PVE: {
                        var id = duel.StageID;
                        var dialoguesJson = DialougeFactory.DialoguesJsonParse(id);
                        var scenario = StageScenarioFactory.JsonParse(id, 0, duel.MyPlayerNo, true);

                        scenarioDuelModule.Scenario = scenario;
                        duel.Dialogues = dialoguesJson;
                        break;
                    }
                    case DuelType.Infinity: {
                         var dialoguesJson = DialougeFactory.DialoguesJsonParse(duel.StageID);
                         var stageData = InfinityModeDataRepository.GetStageData(duel.StageID);

                         // Script loading mode is on only when FeatureMatrix is "Dev" and
                         // Defence_ScriptLoadingMode is true. The other cases pass true outright.
                         bool scriptLoadingMode = false;

                         if (Melvezo.GameSystem.Config.Get("FeatureMatrix") == "Dev")
                         {
                             scriptLoadingMode =
                                 Melvezo.GameSystem.Config.GetBool("Defence_ScriptLoadingMode", false);
                         }

                         
                         var scenario = StageScenarioFactory.JsonParse(duel.StageID, stageData.Number,
                             duel.MyPlayerNo, scriptLoadingMode);
    
                         scenarioDuelModule.Scenario = scenario;
                         duel.Dialogues = dialoguesJson;

                         // Both helpers read scenarioDuelModule.Scenario, so they must run after
                         // it is assigned above.
                         InfinityScenarioHelper.SetStartingEnemy(scenarioDuelModule.Duel, scenarioDuelModule.Scenario);
                         InfinityScenarioHelper.SetAIRecruit(scenarioDuelModule.Duel, scenarioDuelModule.Scenario);

                         // In this method only Infinity duels draw to a full hand up front, after
                         // the starting enemies and AI recruits are placed.
                         duel.UserPlayer.DrawCardsToMaxHand();
                         break;
                    }
                }
            }
            // Recorded after the overrides and scenario setup have been applied to the duel.
            if (Melvezo.GameSystem.Config.GetBool("SaveObserveData", false) == true)
            {
                var duel = duelModule.Duel;
                Melvezo.GameSystem.FindModule<ObserveDataModule>().SetDuelParameter(duelParameter, duel);
            }
            // Starting the scene is the last step in both InitDuel overloads.
            DuelSceneMainModule duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();
            duelSceneMainModule.StartDuel(duelParameter.MyPlayerNo, duelSceneParameter);
        }

        /// <summary>
        /// Runs the scenario, then starts the duel for every type except CampaignStage. Callers
        /// must pass a ScenarioDuelModule, since the as-cast yields null otherwise and the
        /// ProcessScenario call would fail.
        /// </summary>
        private static void StartScenario(DuelModule duelMain) {
            var scenarioDuelModule = duelMain as ScenarioDuelModule;
            
            scenarioDuelModule.ProcessScenario();
            
            // campaign stage 대화를 끝낸후 오퍼레이션으로 가는데, 오퍼레이션에서 내가 후공고, 캠페인에서 선공이면 scenario가 두번씩 실행되서 아래처럼 처리
            if (duelMain.Duel.DuelType != DuelType.CampaignStage) { 
                duelMain.StartDuel();
            }
        }

        /// <summary>
        /// Starts play by duel type. PvP, slot and ServerPVE types start directly, while
        /// scenario-driven types go through StartScenario. BattleTestMode config adds DisableKO for
        /// PVE, Trial, Challenge and RankingPVE. A missing DuelModule only logs a warning.
        /// </summary>
        public static void StartDuel() {
            var duelMain = GameSystem.FindModule<DuelModule>();
            if (duelMain == null) {
                Debug.LogWarning("StartDuel.DuelModule is null");
                return;
            }
            
            var duel = duelMain.Duel;
            switch (duel.DuelType) {
                case DuelType.RandomPVP:
                case DuelType.FriendPVP:
                case DuelType.RankingPVP:
                case DuelType.SlotPVP:
                case DuelType.LabArena:
                    duelMain.StartDuel();
                    break;
                case DuelType.PVE:
                    // In BattleTestMode a PVE duel skips its scenario entirely and starts straight
                    // away with KO disabled.
                    if (Melvezo.GameSystem.Config.GetBool("BattleTestMode", false)) {
                        duelMain.Duel.Flags.AddIfNotExist(DuelFlag.DisableKO);
                        duelMain.StartDuel();
                    }
                    else {
                        StartScenario(duelMain);
                    }
                    break;
                case DuelType.Trial:
                case DuelType.Challenge:
                case DuelType.RankingPVE:
                    // These types never run a scenario; the test flag only adds DisableKO before
                    // the duel starts.
                    if (Melvezo.GameSystem.Config.GetBool("BattleTestMode", false)) {
                        duelMain.Duel.Flags.AddIfNotExist(DuelFlag.DisableKO);
                    }
                    duelMain.StartDuel();
                   
                    break;
                case DuelType.ServerPVE:
                    duelMain.StartDuel();
                    break;
                case DuelType.SpecialMission:
                case DuelType.CampaignStage:
                    StartScenario(duelMain);
                    break;
                case DuelType.OriginalStory:
                    StartScenario(duelMain);
                    break;
                case DuelType.Roguelike:
                    StartScenario(duelMain);
                    break;
                case DuelType.SlotPVE:
                    duelMain.StartDuel();
                    break;
                case DuelType.Infinity:
                    StartScenario(duelMain);
                    break;
                // Types with no case here, for example Replay, are logged and not started.
                default:
                    Debug.LogError("StartDuel : NOT HANDLED DUELTYPE " + duel.DuelType);
                    break;
            }
        }

        /// <summary>
        /// The roguelike mode's half (DuelFactory.Roguelike.cs): the current run's deck and max
        /// HP, a roguelike stage's number, and the roguelike duel's module.
        /// </summary>
        static partial void GetRoguelikeStatus(ref DeckInfo deckInfo, ref int maxHp);
        /// <summary>
        /// InitDuel presets stageNumber to 0 before calling this, so 0 reaches the scenario parser
        /// whenever it is left unchanged.
        /// </summary>
        static partial void GetRoguelikeStageNumber(int stageId, ref int stageNumber);
        /// <summary>
        /// Called from CreateDuelModules for Roguelike, before the AI and objective passes append
        /// to the same list.
        /// </summary>
        static partial void AddRoguelikeDuelModule(List<IModule> modules);
    }
}
