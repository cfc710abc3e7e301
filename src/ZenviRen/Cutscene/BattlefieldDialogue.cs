using DG.Tweening;
using Melvezo;
using IxmeZa;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using ZenviRen.UI;
using System;
using UnityEngine;

using EvtaRel;


namespace ZenviRen.Cutscene
{
    /// <summary>컷씬에서 사용하는 배틀필드 UI 구현 클래스입니다.</summary>
    public partial class BattlefieldDialogue : DialogueBase
    {
        #region 초기화

        /// <summary>초기화 메소드입니다.</summary>
        public new void Initialize()
        {
            // 기본 구현
            base.Initialize();

            // CharacterBox용 리소스 읽기.
            templates = LoadTemplates("CharacterBox Battlefield");

            // Dimmed 이미지 제거
            UnityEngine.Object.Destroy(dimmedBackgroundImage);

            // 스포트라이트 생성
            InitializeSpotlight();
        }

        /// <summary>스포트라이트를 초기화합니다.</summary>
        void InitializeSpotlight()
        {
            // 프리팹 로드
            var oPrfab = BundleResources.Load<Spotlight>("Prefabs/Cutscene/Spotlight");

            // 클론 생성
            spotlight = UnityEngine.Object.Instantiate<Spotlight>(oPrfab, this.transform);

            // 초기화
            spotlight.Initialize();
        }

        #endregion

        #region 내부 함수

        /// <summary>
        /// Picks the box layout by screen position. Positions 0 and 1 switch to the Trio layout
        /// once a box exists at position 2 or 3. Any index outside 0 to 3 logs an error and returns
        /// null.
        /// </summary>
        public override CharacterBoxTemplateData GetBoxTemplate(int index)
        {
            switch (index)
            {
                // 캐릭로그 1자리
                case 0:
                    // 키 검색
                    if (GetBox(2) != null)
                        return templates[CharacterBoxType.Battlefield1Trio];
                    // Position 0 uses the Duo layout while no box exists at position 2.
                    return templates[CharacterBoxType.Battlefield1Duo];
                // 캐릭로그2  자리
                case 1:
                    // 키 검색
                    if (GetBox(3) != null)
                        return templates[CharacterBoxType.Battlefield2Trio];
                    // Position 1 uses the Duo layout while no box exists at position 3.
                    return templates[CharacterBoxType.Battlefield2Duo];
                // 캐릭로그3 자리
                case 2:
                    return templates[CharacterBoxType.Battlefield3];
                // 캐릭로그4 자리
                case 3:
                    return templates[CharacterBoxType.Battlefield4];
                default:
                    // Callers get null here and must handle it.
                    Debug.LogError("잘못된 인덱스 접근입니다.");
                    return null;
            }
        }

        /// <summary>대상의 월드 포지션을 캔버스 포지션으로 변환해서 반환합니다.</summary>
        Vector3 GetLocalPosition(string key)
        {
            // 캔버스 가져오기
            Canvas parentCanvas = gameObject.GetComponentInParent<Canvas>();

            // 아군 리더
            if (key == "MyLeader")
            {
                // 월드 포지션
                Vector3 worldPosition = battlefield.MyLeader.transform.position;
                return parentCanvas.GetCanvasPosition(worldPosition);
            }
            // 적군 리더
            if (key == "OpponentLeader")
            {
                // 월드 포지션
                Vector3 worldPosition = battlefield.OpponentLeader.transform.position;
                return parentCanvas.GetCanvasPosition(worldPosition);
            }

            // 캐릭로그
            if (IsBoxExist(key))
            {
                // The box test runs before the fixed names below, so a box registered under one of
                // those names takes its position from the box instead.
                CharacterBox box = GetBox(key);
                // The box's own local position plus its center offset, so the target is the middle
                // of the box rather than its pivot.
                return box.transform.localPosition + box.LocalCenterPosition;
            }

            // 턴 엔드
            if (key == "EndTurnButton")
            {
                // 월드 포지션
                RectTransform rectTransform = duelScene.EndTurnButton.Button.GetComponent<RectTransform>();
                // The rect center is taken in the rect's local space and moved to world space, so
                // the point stays on the button's middle whatever its pivot is.
                Vector3 worldPosition = rectTransform.TransformPoint(rectTransform.rect.center);
                // UI elements like this button are converted with this transform, while world
                // objects such as leaders and slots go through the canvas conversion.
                return this.transform.InverseTransformPoint(worldPosition);
            }
            // 내 손패 영역
            if (key == "MyHand")
            {
                // Our hand's spot is taken from the first card position.
                Vector3 worldPosition = myPlayerHand.GetHandCardPosition(0, 1);
                return this.transform.InverseTransformPoint(worldPosition);
            }
            // 손패 카드 n번
            if (key.StartsWith("HandCardDown"))
            {
                // "HandCardDown" is 12 characters and the number after it is 1-based, so
                // "HandCardDown3" gives index 2.
                int index = key.Substring(12).ToInt(1) - 1;
                Vector3 worldPosition = myPlayerHand.GetHandCardPosition(index, null);

                Vector3 localPosition = this.transform.InverseTransformPoint(worldPosition);
                // Moves the point 300 local units below the card's own position.
                localPosition.y -= 300f;   // 위치 조정
                return localPosition;
            }
            // This check must stay below the "HandCardDown" one: "HandCardDown3" also starts with
            // "HandCard", and here Substring(8) would leave "Down3" instead of a number.
            if (key.StartsWith("HandCard"))
            {
                // "HandCard" is 8 characters, so "HandCard2" gives index 1.
                int index = key.Substring(8).ToInt(1) - 1;
                Vector3 worldPosition = myPlayerHand.GetHandCardPosition(index, null);
                return this.transform.InverseTransformPoint(worldPosition);
            }
            // 리더 말풍선
            if (key == "MyLeaderSpeechBubble")
            {
                // The offset comes from cutscene presentation data, so both leaders share the same
                // distance.
                Vector3 bubbleOffset = CutsceneDataRepository.PresentationData.LeaderSpeechBubbleDistance;
                Vector3 worldPosition = battlefield.MyLeader.FacePivot.position;
                // The shared offset is added for our leader here and subtracted for the opponent
                // below, so the two bubbles sit mirrored around the leaders' faces.
                return parentCanvas.GetCanvasPosition(worldPosition) + bubbleOffset;
            }
            if (key == "OpponentLeaderSpeechBubble")
            {
                Vector3 bubbleOffset = CutsceneDataRepository.PresentationData.LeaderSpeechBubbleDistance;
                Vector3 worldPosition = battlefield.OpponentLeader.FacePivot.position;
                return parentCanvas.GetCanvasPosition(worldPosition) - bubbleOffset;
            }
            // 디테일 카드의 버리기 버튼
            if (key == "DiscardButton")
            {
                // 버리기 버튼 구해오기
                var detailCardModule = GameSystem.FindModule<DetailCardModule>();

                // 월드 포지션 구하기
                Vector3 worldPosition = detailCardModule.GetDiscardButtonPosition();

                // 상대 좌표로 변환
                return parentCanvas.GetCanvasPosition(worldPosition);
            }
            // 내 서고
            if (key == "MyLibrary")
            {
                Vector3 worldPosition = battlefield.MyLibrary.transform.position;
                return parentCanvas.GetCanvasPosition(worldPosition);
            }
            if (key == "OpponentLibrary")
            {
                Vector3 worldPosition = battlefield.OpponentLibrary.transform.position;
                return parentCanvas.GetCanvasPosition(worldPosition);
            }
            // 라이프 게이지
            if (key == "MyLifeGauge")
            {
                Vector3 worldPosition = duelScene.MyPlayerHUD.GetLifeGaugeCenterPosition();

                return this.transform.InverseTransformPoint(worldPosition);
            }
            if (key == "OpponentLifeGauge")
            {
                Vector3 worldPosition = duelScene.OpponentPlayerHUD.GetLifeGaugeCenterPosition();
                return this.transform.InverseTransformPoint(worldPosition);
            }

            // 나머지 슬롯과 캐릭터.
            {
                // Every key not matched above must be the exact name of a SlotEnum member.
                // Enum.Parse is case-sensitive here and throws ArgumentException on any other
                // string, so an unknown key fails in this step rather than returning a position.
                SlotEnum type = (EvtaRel.SlotEnum)Enum.Parse(typeof(EvtaRel.SlotEnum), key);
                Slot slot = duelScene.Battlefield.GetSlot(type);
                return parentCanvas.GetCanvasPosition(slot.transform.position);
            }
        }

        /// <summary>월드 좌표를 로컬 좌표로 변환합니다.</summary>
        Vector3 GetLocalPosition(Vector3 worldPosition)
        {
            // 캔버스 가져오기        
            Canvas parentCanvas = gameObject.GetComponentInParent<Canvas>();

            // 캔버스 위치로 변환
            return parentCanvas.GetCanvasPosition(worldPosition);
        }

        #endregion

        #region 스포트라이트

        /// <summary>스캇이 가리키는 대상에 스포트라이트를 표시합니다.</summary>
        public void ShowSpotlight(string key)
        {
            float range;
            // The "HandCard" prefix also covers "HandCardDown" keys, so both use the same range.
            if (key.StartsWith("HandCard"))
            {
                range = 2.75f;
            }
            else if (key.StartsWith("Slot"))
            {
                // Slot keys are SlotEnum names beginning with "Slot". The slot is kept so
                // HideSpotlight can turn its glow off.
                range = 2.5f;

                // 선
                SlotEnum slotType = (SlotEnum)Enum.Parse(typeof(SlotEnum), key);
                // Only the last slot is kept. A second slot spotlight shown without HideSpotlight
                // in between leaves the earlier slot glowing.
                highlightedSlot = duelScene.Battlefield.GetSlot(slotType);
                highlightedSlot.SetGlowState(Slot.GlowState.MoveTarget);
            }
            else if (key == "EndTurnButton")
            {
                // 턴 종료 버튼은 무조건 터치 봉인
                range = 2f;
                // The button takes no input while it is spotlit. HideSpotlight lifts the block
                // whatever key was shown.
                duelScene.EndTurnButton.SetInputBlock(true);
            }
            else if (key == "MyHand")
            {
                range = 5f;
            }
            else if (key == "DiscardButton")
            {
                range = 2f;
            }
            else if (key == "MyLibrary"
                || key == "OpponentLibrary")
            {
                range = 1.5f;
            }
            else if (key == "MyLifeGauge"
                || key == "OpponentLifeGauge")
            {
                range = 2.5f;
            }
            else
            {
                // Range for leaders, boxes and plain slot keys.
                range = 3f;
            }

            // 로컬 포지션
            Vector3 localPosition = GetLocalPosition(key);

            // 포커스
            spotlight.Focus(localPosition, range);
        }

        /// <summary>스포트라이트를 즉시 제거합니다.</summary>
        public void HideSpotlight()
        {
            // 숨기기
            spotlight.QuickHide();

            // 턴 종료 버튼 봉인 해제
            duelScene.EndTurnButton.SetInputBlock(false);

            // 하이라이트 해제
            if (highlightedSlot != null)
            {
                // Glow is reset and the reference cleared, so calling HideSpotlight again leaves
                // the slot alone.
                highlightedSlot.SetGlowState(Slot.GlowState.NoGlow);
                highlightedSlot = null;
            }
        }

        #endregion

        /// <summary>말풍선을 여는 메소드입니다.</summary>
        public override void OpenSpeechBubble(string key, string text)
        {
            // 리더
            if (key == "MyLeader")
            {
                OpenSpeechBubble(key, GetLocalPosition("MyLeaderSpeechBubble"), text, battlefield.MyLeader.FacePivot.gameObject);
            }
            else if (key == "OpponentLeader")
            {
                OpenSpeechBubble(key, GetLocalPosition("OpponentLeaderSpeechBubble"), text, battlefield.OpponentLeader.FacePivot.gameObject);
            }
            // 캐릭로그
            else if (IsBoxExist(key))
            {
                CharacterBox box = GetBox(key);
                OpenSpeechBubble(key, box.transform.localPosition + box.GetSpeechBubbleOffset(), text, box.FacePivot.gameObject);
            }
            // 로그에 들어갈 수 있는 유닛들
            else if (key.StartsWith("My"))
            {
                // 캐릭터 데이터
                string characterID = key.Substring(2);
                // "My" is 2 characters, so "MyX" looks up character "X" with the flag false. The
                // opponent branch passes true. "MyLeader" also starts with "My", which is why the
                // leader keys are tested first.
                Character character = battlefield.FindCharacter(characterID, false);

                // 중심점
                Vector3 GaugeCenterPosition = GetLocalPosition(character.CharacterCenterTransform.position);

                // 말풍선 배치
                Vector3 bubbleOffset = (GaugeCenterPosition.x > 0)
                    ? new Vector3(-200f, 100f)
                    : new Vector3(200f, 100f);

                // 오픈
                OpenSpeechBubble(key, GaugeCenterPosition + bubbleOffset, text, character.CharacterCenterTransform.gameObject);
            }
            else if (key.StartsWith("Opponent"))
            {
                // 캐릭터 데이터
                string characterID = key.Substring(8);
                // "Opponent" is 8 characters. "OpponentLeader" is handled earlier for the same
                // reason as "MyLeader".
                Character character = battlefield.FindCharacter(characterID, true);

                // 중심점
                Vector3 GaugeCenterPosition = GetLocalPosition(character.CharacterCenterTransform.position);

                // 말풍선 배치
                Vector3 bubbleOffset = (GaugeCenterPosition.x > 0)
                    ? new Vector3(-200f, 100f)
                    : new Vector3(200f, 100f);

                // 오픈
                OpenSpeechBubble(key, GaugeCenterPosition + bubbleOffset, text, character.CharacterCenterTransform.gameObject);
            }

            // 그런 거 없음
            else
            {
                // An unknown key only logs an error. No bubble is opened.
                Debug.LogError("알 수 없는 key: " + key);
                return;
            }
        }

        /// <summary>리더를 엽니다.</summary>
        public void ShowLeader(bool isOpponent, bool isDirect)
        {
            // Direct display takes no lock and adds no delay. The timed path below holds the
            // cutscene under a named lock until the appear duration has passed. The name given to
            // Free must match the one given to Lock exactly, or the lock stays held. Every
            // Show/Hide method below uses this same lock, delay and free pattern.
            if (isDirect)
            {
                // 리더 화면 연출 (주의: 비동기적으로 실행되지 않음)
                battlefield.ShowLeader(isOpponent, true);
            }
            else
            {
                // 리더 등장 시간
                float waitTime = PresentationTimingConstants.LeaderAppearDuration;

                // 스탠드 로컬 잠금
                CutsceneController.Lock("BattlefieldDialogue.ShowLeader");

                // 리더 화면 연출 (주의: 비동기적으로 실행되지 않음)
                battlefield.ShowLeader(isOpponent, false);

                // 텀을 주고 스탠드 잠금 해제
                Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
                {
                    // 스탠드 잠금 풀기
                    CutsceneController.Free("BattlefieldDialogue.ShowLeader");
                });

                // 컷씬 해제 시에 함께 제거해줌
                CutsceneController.EasyAddToTweenKeeper(sequence);
            }
        }

        /// <summary>리더를 닫습니다.</summary>
        public void HideLeader(bool isOpponent)
        {
            // 기다리는 시간
            float waitTime = PresentationTimingConstants.LeaderDisappearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.HideLeader");

            // 리더 화면 연출 (주의: 비동기적으로 실행되지 않음)
            battlefield.HideLeader(isOpponent);

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.HideLeader");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>기본 리본 메시지를 출력합니다.</summary>
        public void ShowRibbon(string text)
        {
            // 기다리는 시간
            float waitTime = PresentationTimingConstants.RibbonDefaultDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.ShowRibbon");

            // 충성 리본 연출 (주의: 비동기적으로 실행되지 않음)
            duelScene.ShowRibbonMessage(text, RibbonMessage.Type.RibbonC_1);

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.ShowRibbon");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>HUD를 표시합니다.</summary>
        public void ShowHUD(bool isOpponent, bool isEffect, bool isDirect)
        {
            // 즉시 표시
            if (isDirect)
            {
                // 화면 연출 (주의: 비동기적으로 실행되지 않음)
                duelScene.ShowHUD(isOpponent, isEffect, isDirect);
            }
            else
            {
                // 등장 시간
                float waitTime = PresentationTimingConstants.HudAppearDuration;

                // 스탠드 로컬 잠금
                CutsceneController.Lock("BattlefieldDialogue.ShowHUD");

                // 화면 연출 (주의: 비동기적으로 실행되지 않음)
                duelScene.ShowHUD(isOpponent, isEffect, isDirect);

                // 텀을 주고 스탠드 잠금 해제
                Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
                {
                    // 스탠드 잠금 풀기
                    CutsceneController.Free("BattlefieldDialogue.ShowHUD");
                });

                // 컷씬 해제 시에 함께 제거해줌
                CutsceneController.EasyAddToTweenKeeper(sequence);
            }
        }

        /// <summary>HUD를 닫습니다.</summary>
        public void HideHUD(bool isOpponent, bool isEffect)
        {
            // 기다리는 시간
            float waitTime = PresentationTimingConstants.HudAppearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.HideHUD");

            // 화면 연출 (주의: 비동기적으로 실행되지 않음)
            duelScene.HideHUD(isOpponent, isEffect);

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.HideHUD");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>라이프 게이지를 엽니다.</summary>
        public void ShowLifeGauge(bool isOpponent)
        {
            // 기다릴 시간
            float waitTime = PresentationTimingConstants.HudAppearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.ShowLifeGauge");

            // 라이프 게이지 열기 연출 (주의: 비동기적으로 실행되지 않음)
            duelScene.ShowLifeGauge(isOpponent);

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.ShowLifeGauge");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>라이프 게이지를 닫습니다.</summary>
        public void HideLifeGauge(bool isOpponent)
        {
            // 기다릴 시간
            float waitTime = PresentationTimingConstants.HudAppearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.HideLifeGauge");

            // 라이프 게이지 닫기 연출 (주의: 비동기적으로 실행되지 않음)
            duelScene.HideLifeGauge(isOpponent);

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.HideLifeGauge");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>손을 엽니다.</summary>
        public void ShowHand()
        {
            // 기다릴 시간
            float waitTime = PresentationTimingConstants.HudAppearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.ShowHand");

            // 핸드 열기 연출 요청 (주의: 비동기적으로 실행되지 않음)
            new ShowMyHand().Dispatch();
            // Our hand opens through a dispatched message and the opponent's hand through a direct
            // call. One HUD-length wait covers both.
            duelScene.ShowOpponentHand();

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.ShowHand");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>손을 닫습니다.</summary>
        public void HideHand()
        {
            // 기다릴 시간
            float waitTime = PresentationTimingConstants.HudAppearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.HideHand");

            // 내 핸드 닫기 연출 요청 (주의: 비동기적으로 실행되지 않음)
            new HideMyHand().Dispatch();
            // Closes both hands in the same way as ShowHand, also under one HUD-length wait.
            duelScene.HideOpponentHand();

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.HideHand");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>배틀필드를 엽니다.</summary>
        public void ShowBattlefield(bool isEffect)
        {
            // 기다릴 시간
            float waitTime = PresentationTimingConstants.BattlefieldAppearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.ShowBattlefield");

            // 배틀필드 열기 연출 (주의: 비동기적으로 실행되지 않음)
            var parameter = duelScene.DuelSceneParameter as CampaignDuelSceneParameter;
            // The `as` cast yields null when the scene parameter is not a
            // CampaignDuelSceneParameter, and that null is passed on unchanged.
            duelScene.ShowBattlefield(parameter);

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.ShowBattlefield");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>배틀필드를 닫습니다.</summary>
        public void HideBattlefield(bool direct)
        {
            // 기다릴 시간
            float waitTime = PresentationTimingConstants.BattlefieldAppearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.HideBattlefield");

            // 배틀필드 닫기 연출 (주의: 비동기적으로 실행되지 않음)
            duelScene.HideBattlefield(direct);

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.HideBattlefield");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>서고를 엽니다.</summary>
        public void ShowLibrary()
        {
            // 기다릴 시간
            float waitTime = PresentationTimingConstants.BattlefieldAppearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.ShowLibrary");

            // 서고 열기 연출 (주의: 비동기적으로 실행되지 않음)
            duelScene.ShowLibrary();

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.ShowLibrary");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>서고를 닫습니다.</summary>
        public void HideLibrary(bool direct)
        {
            // 기다릴 시간
            float waitTime = PresentationTimingConstants.BattlefieldAppearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.HideLibrary");

            // 서고 닫기 연출 (주의: 비동기적으로 실행되지 않음)
            duelScene.HideLibrary(direct);

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.HideLibrary");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>디테일 카드를 닫습니다.</summary>
        public void HideDetailCard()
        {
            // 기다릴 시간
            float waitTime = PresentationTimingConstants.HudAppearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.HideDetailCard");

            // 카드 닫기 연출 (주의: 비동기적으로 실행되지 않음)
            duelScene.HideDetailCard();

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.HideDetailCard");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>자원의 HUD를 표시합니다.</summary>
        public void ShowResourceHud(bool isOpponent)
        {
            // 기다릴 시간
            float waitTime = PresentationTimingConstants.HudAppearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.ShowResourceHud");

            // 자원 열기 연출 (주의: 비동기적으로 실행되지 않음)
            duelScene.ShowResourceHud(isOpponent);

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.ShowResourceHud");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        /// <summary>자원 HUD를 닫습니다.</summary>
        public void HideResourceHud(bool isOpponent, bool direct)
        {
            // 기다릴 시간
            float waitTime = PresentationTimingConstants.HudAppearDuration;

            // 스탠드 로컬 잠금
            CutsceneController.Lock("BattlefieldDialogue.HideResourceHud");

            // 자원 닫기 연출 (주의: 비동기적으로 실행되지 않음)
            duelScene.HideResourceHud(isOpponent, direct);

            // 텀을 주고 스탠드 잠금 해제
            Sequence sequence = DOVirtualEx.DelayedCallFix(waitTime, () =>
            {
                // 스탠드 잠금 풀기
                CutsceneController.Free("BattlefieldDialogue.HideResourceHud");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        #region 타겟팅 화살표

        /// <summary>타겟팅 화살표를 표시합니다.</summary>
        public void ShowTargetingArrow(string fromKey, string toKey, bool overrideSorting)
        {
            // 끝 위치
            Vector3 toPosition = GetLocalPosition(toKey);

            Vector3 fromPosition;
            // A null or empty fromKey both take this branch. The arrow then starts directly above
            // the target at its default length and points straight down.
            if (string.IsNullOrEmpty(fromKey))
            {
                // 기본 길이만큼 위에서 시작
                fromPosition = toPosition + Vector3.up * arrowUI.originalArrowLength;
            }
            else
            {
                // Both ends are resolved through the same key rules, so any key accepted by
                // GetLocalPosition works at either end.
                fromPosition = GetLocalPosition(fromKey);
            }

            // 다음으로
            arrowUI.ShowTargetingArrow(fromPosition, toPosition, overrideSorting);
        }

        /// <summary>타겟팅 화살표를 제거합니다.</summary>
        public void HideTargetingArrow()
        {
            // 내부 함수로 제거합니다
            arrowUI.HideTargetingArrow();
        }

        #endregion

        #region 액션

        /// <summary>배틀 필드의 리더 정보를 변경합니다.</summary>
        public void ChangeBattlefieldLeader(bool isOpponent, string leaderName, string leaderDesc)
        {
            // 연출
            battlefield.ChangeBattlefieldLeader(isOpponent, leaderName, leaderDesc);

            // 이름 변경
            duelScene.ShowLeaderInfoButton(isOpponent);
            // The HUD is picked by side so that only that side's name changes.
            var playerHud = isOpponent ? duelScene.OpponentPlayerHUD : duelScene.MyPlayerHUD;
            playerHud.ChangeNames(isOpponent, leaderName);
        }

        /// <summary>리더 최종 일격을 연출합니다.</summary>
        public void FinalBlowLeader(bool isOpponent)
        {
            // 플레이어 넘버
            var player = isOpponent ? duelScene.MyPlayerNo : duelScene.MyPlayerNo.GetOppositePlayerNo();

            // 연출
            var query = new FinalBlowQuery() { Player = player };
            // isOpponent true maps to our own player number and false to the opposite one. The
            // same number goes to both the query and the message.
            query.Query();

            // 메시지 송신
            new ShowFinalBlowMessage()
            {
                // IsSpeech is false, so this finishing blow is sent without a speech flag.
                Player = player,
                IsSpeech = false
            }.Dispatch();
        }

        /// <summary>중앙 카드를 표시합니다.</summary>
        public void ShowCenterCard(bool isOppenent, string cardName, int level = 1, bool showCardText = true)
        {
            // 플레이어 넘버
            var player = isOppenent ? duelScene.OpponentPlayerNo : duelScene.MyPlayerNo;

            // 카드 데이터
            var card = new CardDesc(cardName, -1, level, player, 0, false, false, false);

            // 적군은 손의 위치를 알려줄 필요가 있으므로 카드 사용 연출 함수를 호출합니다.
            if (isOppenent)
            {
                // 메시지 송신
                new ShowCenterCardFromHandMessage()
                {
                    // The opponent's card carries its player so the effect can start from that
                    // player's hand. The showCardText argument has no effect on this path.
                    Player = player,
                    CardToShow = card
                }.Dispatch();
            }
            // 아군은 위치를 알려줄 필요 없이 이펙트가 사라지면서 그 자리에 카드가 등장하게 됩니다.
            else
            {

                // 메시지 송신
                new ShowCenterCardMessage()
                {
                    // Our card has no player field and appears in place as the effect fades.
                    CardToShow = card,
                    ShowCardText = showCardText
                }.Dispatch();
            }

            // 함수가 시작됨으로써 컨트롤을 잠급니다.
            CutsceneController.Lock("BattlefieldDialogue.ShowCenterCard");

            // 연출이 끝나면 컨트롤을 풉니다.
            float duration = 0;
            // The lock lasts for fade in, wait and fade out in total. For example, 0.3 + 1.0 + 0.3
            // gives 1.6 seconds.
            duration += PresentationDataRepository.Data.Common.ShowCenterCardFadeInDuration;
            duration += PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration;
            duration += PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration;
            // The message is dispatched before the lock is taken, and the timer starts only after
            // both.
            Sequence sequence = DOVirtualEx.DelayedCallFix(duration, () =>
            {
                // 컨트롤을 풉니다.
                CutsceneController.Free("BattlefieldDialogue.ShowCenterCard");
            });

            // 컷씬 해제 시에 함께 제거해줌
            CutsceneController.EasyAddToTweenKeeper(sequence);
        }

        #endregion
    }
}
