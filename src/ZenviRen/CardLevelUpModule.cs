/*
 * Handles card level-up requests sent as messages. Each handler locks popup closing, asks
 * CardModule to level the card up, and unlocks popup closing again when the server answers. The
 * plain request first records the user's level and experience, or the ExtraExp progress once the
 * user is at max level. On success it plays the level-up presentation through LoadLevelUp and
 * announces the new level with UpdateCardLevel. The custom request skips the presentation and
 * passes the reward experience to the caller's callbacks instead, while IsUpgradable is a static
 * check of gold, card copies or particles, and max level.
 */
using System;
using Melvezo;
using ZenviRen.UI;
using ZenviRen.UI.DeckEditor;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using EvtaRel;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using IxmeZa;
using SELRINOR.Network;
using UnityEngine;


namespace ZenviRen
{
    public class CardLevelUpModule : Module
    {
        /// <summary>
        /// Looked up on first use in LoadLevelUp and read again when the level-up animation
        /// completes.
        /// </summary>
        private MVStateModule mvStateModule;
        #region StateQueries

        #endregion

        #region Messages

        /// <summary>
        /// Level carries the card's level before the upgrade and becomes the presentation's
        /// starting level.
        /// </summary>
        public class RequestCardLevelUp : MessageBase
        {
            public string CardName;
            public int Level;
        }

        [Handler]
        private void OnRequestCardLevelUp(RequestCardLevelUp msg)
        {
            // Popup closing stays locked from here until one of the two LevelUp callbacks
            // dispatches an unlocking SetBackButton, so the popup cannot be closed while the
            // server request is pending.
            var backButtonSetter = new UIHistoryModule.SetBackButton();
            backButtonSetter.LockPopupClose = true;
            backButtonSetter.Dispatch();

            // 우선은 보여줄 Exp Bar 정보를 Level Up전에 들고온다.
            LevelTableData levelData = LevelTableData.GetLevelTableData();
            // These values are read before LevelUp is called, so the presentation can animate the
            // user experience bar from the state it had before this request.
            UserLevelDataModule userLevelModule = GameSystem.FindModule<UserLevelDataModule>();
            var beforeUserLevel = userLevelModule.Level;
            int beforeUserValue = 0;
            // At the maximum user level the bar uses the ExtraExp progress row instead of Exp, and
            // a missing row counts as 0.
            if (beforeUserLevel == levelData.MaxUserLevel)
            {
                int beforeExtraExp = 0;
                var serverDataModule = GameSystem.FindModule<ServerDataModule>();
                var extraExpName = "ExtraExp";
                var expRow = serverDataModule.User.ProgressRewardRow.ReadByKey(extraExpName);
                if (expRow == null)
                {
                    beforeExtraExp = 0;
                }
                else
                {
                    beforeExtraExp = expRow.progress;
                }
                beforeUserValue = beforeExtraExp;
            }
            else
            {
                beforeUserValue = userLevelModule.Exp;
            }

            // Taken from the message rather than from CardModule, so the starting level is
            // whatever the sender passed in.
            var beforeLevel = msg.Level;

            var cardModule = GameSystem.FindModule<CardModule>();
            cardModule.LevelUp(
                msg.CardName,
                rewardExp =>
                {
                    // Read inside the success callback, so it is the card's level as CardModule
                    // holds it after the server answered.
                    var afterLevel = cardModule.GetCard(msg.CardName).level;

                    // Level Up Page를 띄워준다. 업데이트는 하지 않는다.
                    LoadLevelUp(msg.CardName,
                                beforeLevel,
                                afterLevel,
                                beforeUserLevel,
                                beforeUserValue,
                                rewardExp);

                    // backButtonSetter를 다시 push해준다.
                    backButtonSetter = new UIHistoryModule.SetBackButton();
                    // A new SetBackButton is dispatched rather than the locked one being reused;
                    // the captured variable is simply replaced.
                    backButtonSetter.LockPopupClose = false;
                    backButtonSetter.Dispatch();

                    // 애니메이션 끝나고 갱신해야할 정보들을 알려준다.
                    var updateCardLevel = new UpdateCardLevel();
                    updateCardLevel.CardName = msg.CardName;
                    updateCardLevel.Level = afterLevel;
                    updateCardLevel.Dispatch();
                },
                () =>
                {
                    Debug.Log("Level up has been failed by server");

                    // On failure only the lock is lifted; no presentation is shown and no
                    // UpdateCardLevel is sent.
                    backButtonSetter = new UIHistoryModule.SetBackButton();
                    backButtonSetter.LockPopupClose = false;
                    backButtonSetter.Dispatch();
                }
            );
        }




        public class UpdateCardLevel : MessageBase
        {
            public string CardName;
            public int Level;
        }

        /// <summary>
        /// Makes the same server call as RequestCardLevelUp but without the presentation. OnSuccess
        /// receives the server's reward experience, OnFailure runs after the lock is lifted, and
        /// both callbacks are optional.
        /// </summary>
        public class RequestCustomCardLevelUp : MessageBase
        {
            public string CardName;
            public int Level;
            public Action<int> OnSuccess;
            public Action OnFailure;
        }

        [Handler]
        private void OnRequestCustomCardLevelUp(RequestCustomCardLevelUp msg)
        {
            var backButtonSetter = new UIHistoryModule.SetBackButton();
            backButtonSetter.LockPopupClose = true;
            backButtonSetter.Dispatch();

            var cardModule = GameSystem.FindModule<CardModule>();
            cardModule.LevelUp(
                msg.CardName,
                rewardExp =>
                {
                    // backButtonSetter를 다시 push해준다.
                    backButtonSetter = new UIHistoryModule.SetBackButton();
                    backButtonSetter.LockPopupClose = false;
                    backButtonSetter.Dispatch();

                    // The popup-close lock is already lifted when the caller's callback runs.
                    if (msg.OnSuccess != null)
                    {
                        msg.OnSuccess.Invoke(rewardExp);
                    }
                },
                () =>
                {
                    Debug.Log("Level up has been failed by server");

                    backButtonSetter = new UIHistoryModule.SetBackButton();
                    backButtonSetter.LockPopupClose = false;
                    backButtonSetter.Dispatch();

                    if (msg.OnFailure != null)
                    {
                        msg.OnFailure.Invoke();
                    }
                }
            );
        }


        #endregion




        /// <summary>
        /// Shows the level-up presentation with both card levels and the user's values from before
        /// the request, and decides what happens after its animation finishes.
        /// </summary>
        private void LoadLevelUp(string cardName, int beforeLevel, int afterLevel, int beforeUserLevel, int beforeUserValue, int rewardExp)
        {
            if (mvStateModule == null)
            {
                mvStateModule = GameSystem.FindModule<MVStateModule>();
            }
            Action onCompleteAnimation = () =>
            {
                // The state is checked when the animation completes, not when LoadLevelUp runs. In
                // the deck editor the editor refreshes the card and opens its detail popup;
                // anywhere else a detail popup opens at afterLevel.
                if (mvStateModule.CurrentState == MVStateModule.State.DeckEditor)
                {
                    var updateCardRequest = new DeckEditorMessage.UpdateCardAndOpenDetailPopup();
                    updateCardRequest.CardName = cardName;
                    updateCardRequest.Dispatch();
                }
                else
                {
                    var openPopupMsg = new ModalModule.OpenDetailCardPopup();
                    openPopupMsg.CardData = CardDataRepository.GetCardData(cardName);
                    openPopupMsg.Level = afterLevel;
                    openPopupMsg.Dispatch();
                }

                // Runs on both branches and switches from the level-up music back to the menu
                // playlist.
                SoundModule.ReturnToMenuPlaylist(true);
            };

            var levelUpModulePresentation = new Presentation.ShowCardLevelUp();
            levelUpModulePresentation.CardName = cardName;
            levelUpModulePresentation.BeforeLevel = beforeLevel;
            levelUpModulePresentation.AfterLevel = afterLevel;
            levelUpModulePresentation.OnComplete = onCompleteAnimation;
            levelUpModulePresentation.BeforeUserLevel = beforeUserLevel;
            levelUpModulePresentation.BeforeUserValue = beforeUserValue;
            levelUpModulePresentation.RewardExp = rewardExp;
            levelUpModulePresentation.Dispatch();
        }

        /// <summary>
        /// Returns true only when the gold query succeeds, the player owns the card, it is not at
        /// its maximum level, gold covers the cost, and copies (extra) or particles cover the
        /// required count. A requiredExtraCount of 0 or less leaves particleEnough false, so the
        /// result is then false.
        /// </summary>
        public static bool IsUpgradable(string cardName)
        {
            /////////////////
            // Card It Self
            /////////////////
            var moneyQuery = new MoneyModule.GetMoneyQuery(MoneyType.Gold.RawValue);
            var moneySucceed = moneyQuery.Query();

            if (moneySucceed == true)
            {
                var cardModule = GameSystem.FindModule<CardModule>();
                EvtaRel.Data.CardData cardData = CardDataRepository.GetCardData(cardName);
                Protocol.CardRow cardRow = cardModule.GetCard(cardName);
                // A card that is not owned is looked up at level 1, but the check below still
                // returns false for it.
                int level = (cardRow == null) ? 1 : cardRow.level;
                int requiredExtraCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, level);
                if (cardRow != null)
                {
                    bool particleEnough = false;
                    if (requiredExtraCount > 0)
                    {
                        particleEnough = cardRow.extra >= requiredExtraCount;
                        if (particleEnough == false)
                        {
                            var rarityData = CardRarityDataRepository.Data[cardData.rarity];
                            var query = new MoneyModule.GetMoneyQuery(rarityData.ParticleName);
                            var succeed = query.Query();
                            if (succeed == true)
                            {
                                var haveParticleCount = query.Money;
                                // Example: 10 required, 6 owned and a ratio of 5 give a shortfall
                                // of 4 and a need for 20 particles.
                                var lackExtraCount = requiredExtraCount - cardRow.extra;
                                var requiredParticleCount = lackExtraCount * rarityData.RatioOfExtraToParticle;
                                particleEnough = haveParticleCount >= requiredParticleCount;
                            }
                        }
                    }

                    // Gold is compared against the balance read by the query at the top of this
                    // method.
                    var requiredGold = CardLevelUpRepository.GetRequiredGold(cardData.rarity, level);
                    var goldEnough = moneyQuery.Money >= requiredGold;
                    var maxlevel = cardData.maxCardLevel == level;

                    return particleEnough && goldEnough && (!maxlevel);
                }

                return false;
            }
            else
            {
                return false;
            }
        }
    }
}
