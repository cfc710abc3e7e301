/*
 * Drives the player's profile header: name, level and exp bar, gold and gem counters, and the
 * activity-point bar with its reward claim button. It starts hidden with zeroed values and then
 * reacts to messages. Login fills the values at once, server table updates animate them, and
 * history, panel and info messages switch the layout through one status selector.
 * InitProductReward rewinds the counters by a reward's amounts, so a later update can animate them
 * up to the real totals.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvezo;
using DG.Tweening;
using ZenviRen.Sound;
using SELRINOR.Network;
using UnityEngine.UI;
using EvtaRel.Data;
using EvtaRel;
using ZenviRen;
using ZenviRen.Data;
using static ZenviRen.UI.Modal.ModalModule;
using static ZenviRen.UI.UIHistoryModule;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using System;
using static ZenviRen.MoneyModule;

namespace ZenviRen.UI
{
    public class UserProfile : MVUIPartBehaviour
    {
        /// <summary>
        /// Toggles the whole header; the handler both records the flag and activates or deactivates
        /// the GameObject.
        /// </summary>
        public class Show : MessageBase
        {
            public bool IsShow;
        }
        public class ShowResourcesGroup : MessageBase
        {
            public bool IsShow;
        }
        public class ChangePanelState : MessageBase
        {
            public PanelState State;

        }
        public class ChangeInfoState : MessageBase
        {
            public InfoState State;
        }
        public class SetMenuButtonVisible : MessageBase
        {
            public bool IsVisible;
        }
        /// <summary>
        /// Returns every shown value to the blank state Init sets up, for example after the account
        /// changes.
        /// </summary>
        public class ResetUserProfileMessage : MessageBase
        {
        }
        /// <summary>
        /// The root object's selector drives both the panel-frame states and the info states, so
        /// the two enums share one set of state names.
        /// </summary>
        [SceneObject("./")]
        StatusSelector statusSelector;
        [SceneObject("./ExpBarGroup")]
        GameObject expBarGroup;
        [SceneObject("./ExpBarGroup/BarFill")]
        MVProgressBar expBar;
        [SceneObject("./ExpText")]
        Text expText;
        [SceneObject("./ExpValueUpdater")]
        ValueTextUpdater expUpdater;
        [SceneObject("./ActivityPointBarGroup")]
        StateSelector.StateSelector_V3 activityPointBarGroup;
        [SceneObject("./ActivityPointBarGroup/ReceiveGroup/Button")]
        Button activityPointButton;
        [SceneObject("./ActivityPointBarGroup/BarFill")]
        MVProgressBar avtivityPointBar;
        [SceneObject("./ActivityPointText")]
        Text activityPointText;
        [SceneObject("./ActivityPointValueUpdater")]
        ValueTextUpdater activityUpdater;
        [SceneObject("./GuildEmblem")]
        Image guildEmblem;
        [SceneObject("./GuildText")]
        Text guildNameText;
        [SceneObject("./CharNameText")]
        Text userNameText;
        [SceneObject("./CharLevelText")]
        Text levelText;
        [SceneObject("./MenuText")]
        Text menuNameText;
        [SceneObject("./Button_Back")]
        Button backButton;
        [SceneObject("./ResourcesGroup")]
        GameObject resourcesGroup;
        /// <summary>
        /// The gem and gold groups hold both a counter and a button on the same object, so one
        /// click target shows the value.
        /// </summary>
        [SceneObject("./GemGroup")]
        ValueTextUpdater gemUpdater;
        [SceneObject("./GoldGroup")]
        ValueTextUpdater goldUpdater;
        [SceneObject("./GemGroup")]
        Button gemButton;
        [SceneObject("./GoldGroup")]
        Button goldButton;
        [SceneObject("./Button_Menu")]
        Button menuButton;

        [Injection]
        ServerDataModule serverDataModule;
        [Injection]
        UserLevelDataModule levelDataModule;

        /// <summary>
        /// When true, UpdateProfile writes values immediately instead of animating them.
        /// </summary>
        bool isSkip = false;
        bool isShow = false;
        /// <summary>
        /// Set while a claim request for the activity reward is in flight; both RPC callbacks reset
        /// it.
        /// </summary>
        bool isReceiveExtraExp = false;

        /// <summary>
        /// Setting this to true also makes the exp, gem and gold counters jump to their targets.
        /// Setting it to false only stores the flag, and setting the same value again does nothing.
        /// </summary>
        public bool IsSkip
        {
            get { return isSkip; }
            set
            {
                if (isSkip == value)
                    return;
                isSkip = value;

                if (isSkip == true)
                {
                    expUpdater.Skip();
                    gemUpdater.Skip();
                    goldUpdater.Skip();
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Each button gets two listeners, one for the action and one for the sound; Unity
            // calls them in the order they were added.
            backButton.onClick.AddListener(() => new PopHistory().Dispatch());
            backButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Cancel, backButton.gameObject));
            menuButton.onClick.AddListener(() => new OpenOptionMenu().Dispatch());
            menuButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, menuButton.gameObject));
            gemButton.onClick.AddListener(() =>
            {
                MVStateModule stateModule = GameSystem.FindModule<MVStateModule>();
                // Clicking a currency while already in the shop does nothing, so no second shop
                // switch or sound is dispatched.
                if (stateModule.CurrentState != MVStateModule.State.Shop)
                {
                    SoundModule.PlayUISound(UISound.Click, menuButton.gameObject);
                    new MVStateModule.SwitchToShop()
                    {
                        ShopType = ShopType.GemRecharge
                    }.Dispatch();
                }
            });
            goldButton.onClick.AddListener(() =>
            {
                MVStateModule stateModule = GameSystem.FindModule<MVStateModule>();
                if (stateModule.CurrentState != MVStateModule.State.Shop)
                {
                    SoundModule.PlayUISound(UISound.Click, menuButton.gameObject);
                    new MVStateModule.SwitchToShop()
                    {
                        ShopType = ShopType.GoldRecharge
                    }.Dispatch();
                }
            });
            //경험치 획득버튼 함수
            activityPointButton.onClick.AddListener(() =>
            {
                // Blocks further claim requests while one is pending. Both the success and the
                // failure callbacks clear the flag.
                if(this.isReceiveExtraExp == true)
                {
                    return;
                }

                this.isReceiveExtraExp = true;

                var rpcModule = GameSystem.FindModule<RPCModule>();
                rpcModule.Account.ReceiveExtraExpRewardAsync(result =>
                {
                    var playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
                    // Clears every stored preference whose key contains "ActivityPointMaxAt" once
                    // the reward is granted.
                    playerPrefsModule.DeleteAll(x => x.Contains("ActivityPointMaxAt"));

                    this.isReceiveExtraExp = false;

                    var dataList = new List<MailRewardData>();

                    // A result without a parcel still opens the reward popup, just with an empty
                    // list.
                    if (result.parcel != null)
                    {
                        dataList.AddRange(MailParser.Parse(result.parcel.Data));
                    }

                    new OpenMailRewardCall()
                    {
                        RewardKey = "EXTRA_EXP_REWARD",
                        RewardDataList = dataList
                    }.Dispatch();

                }, (LogicError result) =>
                {
                    this.isReceiveExtraExp = false;
                    Trace.Error($"ReceiveExtraExpRewardAsync is Failed: {result.msg}");
                });
            });

            // Init runs before the object is hidden, so the header shows level 1 and zeros until
            // login or a table update arrives.
            Init();

            gameObject.SetActive(false);
        }

        void Update()
        {
        }

        [Handler]
        void Handler(ResetUserProfileMessage msg)
        {
            Init();
        }

        [Handler]
        void Handler(LoginModule.LoginSuccessMessage msg)
        {
            // Login passes skip = true, so the first real values appear without counting
            // animations.
            UpdateProfile(true);
        }

        [Handler]
        void Handler(Show msg)
        {
            isShow = msg.IsShow;
            gameObject.SetActive(msg.IsShow);
        }

        [Handler]
        void Handler(SetMenuButtonVisible msg)
        {
            menuButton.SetActive(msg.IsVisible);
        }

        /// <summary>
        /// These four handlers react to server table updates by name and re-read everything,
        /// animating the change.
        /// </summary>
        [Handler(name: "update_account")]
        void OnUpdateAccount(ServerDataModule.TableUpdated msg)
        {
            UpdateProfile();
        }

        [Handler(name: "update_levelAndExp")]
        void OnUpdateLevelAndExp(ServerDataModule.TableUpdated msg)
        {
            UpdateProfile();
        }

        [Handler(name: "update_money")]
        void OnUpdateMoney(ServerDataModule.TableUpdated msg)
        {
            UpdateProfile();
        }

        [Handler(name: "update_progressReward")]
        void OnUpdateProgressReward(ServerDataModule.TableUpdated msg)
        {
            UpdateProfile();
        }



        public enum PanelState
        {
            DefaultFrame,

            NoShadow,

            NoFrame
        }
        public enum InfoState
        {
            Top,
            Sub,
            Sub_TitleOnly
        }

        /// <summary>
        /// Clearing the navigation history returns the header to its top-level layout.
        /// </summary>
        [Handler]
        void Handler(ClearHistory msg)
        {
            SetInfoState(InfoState.Top);
        }

        [Handler]
        void Handler(UpdateHistory msg)
        {
            // Entries without a name key leave the title and layout unchanged.
            if (msg.NameKey != null)
            {
                TextTranslatorEx.SetTextTranslator(menuNameText, msg.NameKey);
                if (msg.IsHideBackButton)
                    SetInfoState(InfoState.Sub_TitleOnly);
                else
                    SetInfoState(InfoState.Sub);
            }
        }

        [Handler]
        void Handler(ShowResourcesGroup msg)
        {
            resourcesGroup.SetActive(msg.IsShow);
        }

        [Handler]
        void Handler(ChangePanelState msg)
        {
            SetPanelState(msg.State);
        }

        [Handler]
        void Handler(ChangeInfoState msg)
        {
            SetInfoState(msg.State);
        }



        /////////////////////////////////////////////////////////////////////////////////
        ////////////////////// UI CONTROL /////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////

        public void InitProductReward(int addedExp, int addedGold, int addedGem)
        {
            int level = levelDataModule.Level;
            int exp = levelDataModule.Exp - addedExp;

            if (exp < 0)
            {
                level -= 1;
                if (level == 0) level = 1;
                var levelTable = LevelTableData.GetLevelTableData();
                LevelData levelData = levelTable.levelTable[level];
                exp = levelData.requiredExp + exp; // -값이니까 이렇게!
            }

            UpdateExp(level, exp, true);
            UpdateGold(GameSystem.FindModule<TestingModule>().Gold - addedGold, true);
            GetMoneyQuery gemQuery = new GetMoneyQuery(EvtaRel.MoneyType.Gem.RawValue);
            // A failed gem query counts as 0 gems before the reward is subtracted.
            int gem = gemQuery.Query(null) ? gemQuery.Money : 0;
            UpdateGem(gem - addedGem, true);
        }

        public void SkipProduct()
        {
            expUpdater.Skip();
            goldUpdater.Skip();
            gemUpdater.Skip();
        }

        /// <summary>
        /// Null arguments fall back to the level module's current values. Levels found in the level
        /// table show the exp bar; any other level shows the activity-point bar instead, with exp
        /// pinned at 100%.
        /// </summary>
        public void UpdateExp(int? level = null, int? exp = null, bool immediatly = false)
        {
            if (IsDestroyed())
                return;

            if (level == null)
                level = levelDataModule.Level;

            if (exp == null)
                exp = levelDataModule.Exp;

            var levelTable = LevelTableData.GetLevelTableData();
            if (levelTable.levelTable.ContainsKey(level.Value))
            {
                expBarGroup.SetActive(true);
                activityPointBarGroup.SetActive(false);

                var levelData = levelTable.levelTable[level.Value];

                float requiredExp = levelData.requiredExp;

                levelText.CheckDefaultFont().text = $"LV.{level.Value}";
                // The percent is truncated, not rounded: 45 exp of 200 required gives 0.225, which
                // shows as 22%.
                expText.CheckDefaultFont().text = $"{(int)((exp.Value / requiredExp) * 100)}%";
                             
                if (immediatly)
                {
                    expBar.Value = exp.Value / requiredExp;
                    expUpdater.InitValue(exp.Value);
                }
                else
                {
                    //tween 값만 계속 쌓이고 반드시 해제해줘야 함
                    ActiveTweenPool.Instance.Kill(expBar.GetHashCode());

                    Sequence mySequence = DOTween.Sequence();

                    // Moves the bar from its current value to the new ratio linearly over 0.3
                    // seconds, while the text counter counts up with the money sound.
                    mySequence.Append(DOTween.To(() => expBar.Value, (float v) =>
                    {
                        expBar.Value = v;
                    }, exp.Value / requiredExp, 0.3f).SetEase(Ease.Linear))
                    .Play();

                    ActiveTweenPool.Instance.Add(expBar.GetHashCode(), mySequence);
                    expUpdater.UpdateValue(exp.Value, UISound.MoneyCount);
                }
            }
            else
            {
                expBarGroup.SetActive(false);
                activityPointBarGroup.SetActive(true);
                levelText.CheckDefaultFont().text = $"LV.{level.Value}";
                expText.CheckDefaultFont().text = $"100%";
                expBar.Value = 1;
                expUpdater.InitValue(exp.Value);
            }
        }

        /// <summary>
        /// A null gold value is read by a "Gold" money query and treated as 0 if the query fails;
        /// immediate mode sets the counter, otherwise it counts with sound.
        /// </summary>
        public void UpdateGold(int? gold = null, bool immediatly = false)
        {
            if (IsDestroyed())
                return;

            if (gold == null)
            {
                GetMoneyQuery query = new GetMoneyQuery("Gold");
                if (query.Query(null))
                    gold = query.Money;
                else
                    gold = 0;
            }

            if (immediatly)
                goldUpdater.InitValue(gold.Value);
            else
                goldUpdater.UpdateValue(gold.Value, UISound.MoneyCount);
        }

        /// <summary>
        /// Same flow as UpdateGold, using the "Gem" money query.
        /// </summary>
        public void UpdateGem(int? gem = null, bool immediately = false)
        {
            if (IsDestroyed())
                return;
            
            if (gem == null)
            {
                GetMoneyQuery query = new GetMoneyQuery("Gem");
                if(query.Query(null))
                    gem = query.Money;
                else
                    gem = 0;
            }

            if (immediately)
                gemUpdater.InitValue(gem.Value);
            else
                gemUpdater.UpdateValue(gem.Value, UISound.MoneyCount);
        }

        /// <summary>
        /// A null value reads progress from the user's "ExtraExp" progress-reward row, or 0 without
        /// one. The bar shows progress against the "ExtraExp" common constant.
        /// </summary>
        public void UpdateActivityPoint(int? activityPoint = null, bool immediately = false)
        {
            if (IsDestroyed())
                return;
            
            if (activityPoint == null)
            {
                string key = "ExtraExp";
                ProgressRewardRow progressRewardRow = serverDataModule.User.ProgressRewardRow.ReadByKey(key);
                if (progressRewardRow != null)
                    activityPoint = progressRewardRow.progress;
                else
                    activityPoint = 0;
            }

            int max = DB.CommonConstants["ExtraExp"];
            float count = activityPoint.Value;
			// With progress 30 and a maximum of 120, the bar is set to 0.25 and the text to "25%";
			// the percent is floored.
			avtivityPointBar.Value = count / max;
			activityPointText.CheckDefaultFont().text = $"{Mathf.Floor(count / max * 100)}%";
           
            // A full bar, including progress past the maximum, switches the group to its
            // "FullLevel" state; otherwise it uses "Default".
            if (avtivityPointBar.Value >= 1)
            {
                activityPointBarGroup.Set("FullLevel");
            }
            else
            {
                activityPointBarGroup.Set("Default");
            }

            if(immediately)
                activityUpdater.InitValue(activityPoint.Value);
            else
                activityUpdater.UpdateValue(activityPoint.Value, UISound.MoneyCount);
        }

        /// <summary>
        /// Clears name and guild display and sets every value immediately to its starting point:
        /// level 1 with 0 exp, 0 gold, 0 gem and 0 activity points.
        /// </summary>
        private void Init()
        {
            userNameText.CheckDefaultFont().text = string.Empty;
            guildNameText.CheckDefaultFont().text = string.Empty;
            guildEmblem.SetActive(false);

            UpdateExp(1, 0, true);
            UpdateGold(0, true);
            UpdateGem(0, true);
            UpdateActivityPoint(0, true);
        }
        /// <summary>
        /// Sets IsSkip first, so the updates below follow the same immediate-or-animated choice. A
        /// "UserNameOverride" config entry replaces the server's user name on screen.
        /// </summary>
        private void UpdateProfile(bool skip = false)
        {
            IsSkip = skip;

            string userName = serverDataModule.UserName;
            if (GameSystem.Config.Contain("UserNameOverride"))
                userName = GameSystem.Config.Get("UserNameOverride");

            userNameText.CheckDefaultFont().text = userName;

			UpdateExp(immediatly: IsSkip);
			UpdateGold(immediatly: IsSkip);
			UpdateGem(immediately: IsSkip);
			UpdateActivityPoint(immediately: isSkip);
		}

        void SetPanelState(PanelState state)
        {
            // Repeating the current state is ignored, so the selector and log are touched only on
            // a real change.
            if (panelState == state)
                return;
            switch (state)
            {
                case PanelState.DefaultFrame:
                case PanelState.NoFrame:
                case PanelState.NoShadow:
                    Debug.Log($"<UI> {GetType().Name} {name} : SetPanelState {state}");
                    statusSelector.Set(state.ToString());
                    panelState = state;
                    break;
            }
        }

        void SetInfoState(InfoState state)
        {
            // Both fields start at their enum's first value, Top and DefaultFrame, so a first
            // request for those states returns here without touching the selector.
            if (infoState == state)
                return;
            switch (state)
            {
                case InfoState.Top:
                    Debug.Log($"<UI> {GetType().Name} {name} : SetInfoState {state}");
                    statusSelector.Set(state.ToString());
                    infoState = state;
                    break;
                case InfoState.Sub:
                case InfoState.Sub_TitleOnly:
                    Debug.Log($"<UI> {GetType().Name} {name} : SetInfoState {state}");
                    statusSelector.Set(state.ToString());
                    infoState = state;
                    break;
            }
        }

        PanelState panelState;
        InfoState infoState;
    }

}
