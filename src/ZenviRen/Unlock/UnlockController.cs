/*
 * Decides when gated game features unlock. Rules are loaded from encoded JSON keyed by name, and
 * each rule's conditions on player level, story stage progress and sub-quest clear counts are
 * checked. When a rule first passes, an "Unlock:"-prefixed PlayerPrefs flag is set, so it is
 * reported only once, and the indicator, special-mission and change messages go out. The message
 * handlers either re-evaluate the rules (InitCall, UpdateUnlock, ClearStageCall, the level-up
 * query) or only read the stored flags (availability and hide checks). Notices for unlocks that do
 * not depend on player level are held in stageMessageList until the next stage clear, and notice
 * keys are shown as one localized dialog.
 */
namespace ZenviRen.Unlock
{
    using Melvezo;
    using IxmeZa;
    using static ZenviRen.ReddotMessage;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;
    using ZenviRen.Data;
    using static ZenviRen.Data.DB;
    using ZenviRen.Localization;
    using ZenviRen.Protocol;
    using ZenviRen.UI.Modal;
    using Newtonsoft.Json;

    internal class UnlockController : Module
    {
        /// <summary>
        /// Player prefs hold the unlock flags, the story module gives stage and sub-quest progress,
        /// and the level module gives the player level.
        /// </summary>
        [Injection]
        private PlayerPrefsModule playerPrefsModule;
        [Injection]
        private StoryHistoryModule storyModule;
        [Injection]
        private UserLevelDataModule levelModule;

        /// <summary>
        /// Every handler reads unlockData, so the rules are loaded as soon as the module is
        /// registered.
        /// </summary>
        public override void OnRegistered()
        {
            this.unlockData = BundleResources.LoadEncodedJson<Dictionary<string, UnlockData>>(DATA_PATH);
        }

        /// <summary>
        /// True unless the "UnlockSkip" pref is exactly 1; a missing key reads as -1 and still
        /// counts as available.
        /// </summary>
        public static bool IsAvailableUnlcok()
        {
            return PlayerPrefs.GetInt(SKIP, -1) != SKIP_ACTIVATION_VALUE;
        }

        /// <summary>
        /// A rule key is a progress name plus a suffix: progress P is looked up as "P_Enable" or
        /// "P_Show", and its stored flag is "Unlock:P_Enable".
        /// </summary>
        private static readonly string PREFS_KEY = "Unlock:";
        private static readonly string DATA_PATH = "Data/UnlockData";
        private static readonly string CONFIRM_KEY = "Text/Button/Confirm";
        private static readonly string WARNING_MESSAGE = "WarningMessage";
        private static readonly string SHOW = "_Show";
        private static readonly string ENABLE = "_Enable";
        private static readonly string SKIP = "UnlockSkip";
        private static readonly string SPECIAL_MISSION_FEATURE = "SpecialMission";
        private static readonly string HARD_FEATURE = "Hard";
        private const int SKIP_ACTIVATION_VALUE = 1;
        private Dictionary<string, UnlockData> unlockData;
        /// <summary>
        /// Notice keys of newly unlocked rules without a PlayerLevel condition; ClearStageCall
        /// shows them later instead of the level-up popup.
        /// </summary>
        private List<string> stageMessageList = new List<string>();

        [Handler]
        private void OnHandle(UnlockMessage.InitCall msg)
        {
            // Reloads the rules and empties the queue. The update result is dropped, so rules met
            // at this point are flagged without any dialog.
            this.unlockData = BundleResources.LoadEncodedJson<Dictionary<string, UnlockData>>(DATA_PATH);
            stageMessageList.Clear();
            UpdateUnlockData();
        }
        [Handler]
        private bool OnHandle(UnlockMessage.IsAvailableProgressQuery msg)
        {
            // A progress with no _Enable rule is never gated. With a rule, only the stored flag
            // counts, so a condition that is met but not yet recorded by UpdateUnlockData still
            // reads as unavailable.
            string progress = msg.Progress + ENABLE;
            UnlockData unlockDataSin;
            if (unlockData.TryGetValue(progress, out unlockDataSin))
            {
                string key = PREFS_KEY + progress;
                if (playerPrefsModule.GetBool(key) == false)
                {
                    if (msg.IsShowMessage)
                    {
                        // Uses the progress's own _Show notice when there is one; otherwise it
                        // falls back to the WarningMessage rule, which must be present in the data
                        // or the indexer throws.
                        progress = msg.Progress + SHOW;
                        if (unlockData.TryGetValue(progress, out unlockDataSin))
                        {
                            var tempMessageList = new List<string>();
                            tempMessageList.Add(unlockDataSin.NoticeKey);
                            ShowUnlockInformation(tempMessageList);
                        }
                        else
                        {
                            var tempMessageList = new List<string>();
                            tempMessageList.Add(unlockData[WARNING_MESSAGE].NoticeKey);
                            ShowUnlockInformation(tempMessageList);
                        }
                    }
                    msg.IsAvailable = false;

                    return true;
                }
            }

            msg.IsAvailable = true;
            return true;
        }

        [Handler]
        private bool OnHandle(UnlockMessage.IsWillAvailableProgressQuery msg)
        {
            // Checks the conditions right now without reading or writing any flag, so it can
            // report a feature as available before UpdateUnlockData has recorded it.
            string progress = msg.Progress + ENABLE;
            UnlockData unlockDataSin;
            if (unlockData.TryGetValue(progress, out unlockDataSin))
            {
                if (IsClearUnlock(unlockDataSin) == false)
                {
                    msg.IsAvailable = false;
                    return true;
                }
            }

            msg.IsAvailable = true;
            return true;
        }

        [Handler]
        private void OnHandle(UnlockMessage.ClearStageCall msg)
        {
            // Queued notices take priority. In that branch the rules are not re-evaluated, and any
            // newly met rules wait for a later update.
            if (stageMessageList.Any())
            {
                ShowUnlockInformation(this.stageMessageList);
                this.stageMessageList.Clear();
            }
            else
            {
                // Shows only "Enable" rules unlocked in this pass that have a notice key.
                var popUpMessageList = UpdateUnlockData();
                List<string> msgList = popUpMessageList.Where(x => x.Type == "Enable" && !x.NoticeKey.IsNullOrEmpty()).Select(x => x.NoticeKey).ToList();
                ShowUnlockInformation(msgList);
            }
        }

        [Handler]
        private bool OnHandle(UnlockMessage.GetLevelUpUnlockMessage msg)
        {
            // Splits the newly unlocked "Enable" notices: those with a PlayerLevel condition go
            // back to the level-up popup, and the rest are queued for the next stage clear.
            var popUpMessageList = UpdateUnlockData();

            msg.Message = popUpMessageList.Where(x => !x.NoticeKey.IsNullOrEmpty() && x.PlayerLevel != null && x.Type == "Enable").Select(x => x.NoticeKey).ToList();
            this.stageMessageList.AddRange(popUpMessageList.Where(x => !x.NoticeKey.IsNullOrEmpty() && x.PlayerLevel == null && x.Type == "Enable").Select(x => x.NoticeKey));

            return true;
        }

        [Handler]
        public void OnHandle(UnlockMessage.FeatureHideCall msg)
        {
            // Visibility is left alone during the tutorial.
            if (JoinBattleLineModule.IsTutorial) return;
            
            string progress = msg.FeatureKey + SHOW;
            UnlockData unlockDataSin;
            // A feature with no _Show rule, or a call with no object, is left untouched. Otherwise
            // the object is active only once the _Show flag has been recorded.
            if (unlockData.TryGetValue(progress, out unlockDataSin) && msg.FeatureObject != null)
            {
                string key = PREFS_KEY + progress;
                msg.FeatureObject.SetActive(playerPrefsModule.GetBool(key));
            }
        }

        [Handler]
        public void OnHandle(UnlockMessage.UpdateUnlock msg)
        {
            // Emptying the queue first means notices waiting for a stage clear are dropped, and
            // unlocks found here produce no dialog.
            this.stageMessageList.Clear();

            UpdateUnlockData();
        }

        private void ShowUnlockInformation(List<string> messageList)
        {
            // An empty list, or one where no key has a translation in the target language, opens
            // no dialog. Each translated notice gets its own line.
            if (messageList.Any() == false)
                return;

            var language = LocalizationDataRepository.TargetLanguage;
            var builder = new StringBuilder();
            foreach (var msg in messageList)
            {
                if (LocalizationDataRepository.Contains(msg, language))
                {
                    builder.AppendLine(LocalizationDataRepository.TranslateText(msg, language));
                }
            }

            var str = builder.ToString();
            if (str.IsNullOrEmpty() == false)
            {
                new ModalModule.OpenDialogueMessage()
                {
                    Description = str,
                    ConfirmText = LocalizationDataRepository.TranslateText(CONFIRM_KEY)
                }.Dispatch();
            }
        }

        // return <= 각각 획득
        private List<UnlockData> UpdateUnlockData()
        {
            // Returns the rules whose conditions pass in this pass, skipping rules that are
            // already flagged and features that FeatureMatrix disables or hides.
            bool issave = false;

            List<UnlockData> list = new List<UnlockData>();

            foreach (var data in unlockData)
            {
                string key = PREFS_KEY + data.Key;

                if (playerPrefsModule.GetBool(key))
                {
                    continue;
                }

                var option = FeatureMatrix.Get(data.Value.Feature);
                if (option == FeatureOption.Disable || option == FeatureOption.Hide)
                {
                    continue;
                }

                if (IsClearUnlock(data.Value) == false)
                {
                    continue;
                }

                // Flags are written without saving so a single Save and a single UnlockChangedCall
                // cover the whole pass. The indicator and special-mission steps only run when
                // SetBoolWithoutSave returns true, but the rule is added to the result either way.
                if (playerPrefsModule.SetBoolWithoutSave(key, true))
                {
                    issave = true;

                    if (data.Value.Type == "Enable")
                    {
                        var indicatorData = data.Value.Feature.ConvertUnlockFeatureToIndicatorData();
                        new UpdateIndicatorMessage
                        {
                            Type = indicatorData,
                            IsIndicate = true
                        }.Dispatch();

                        if (data.Value.Feature.Contains(SPECIAL_MISSION_FEATURE))
                        {
                            // The feature name is split on both words and the last piece is read
                            // as the mission number: "SpecialMissionHard3" gives "3" and hard,
                            // "SpecialMission2" gives "2" and normal, and a name with no trailing
                            // number falls back to 1.
                            var result = data.Value.Feature.Split(new string[] { SPECIAL_MISSION_FEATURE, HARD_FEATURE }, System.StringSplitOptions.None);
                            var str = result.Last();
                            if (int.TryParse(str, out var number) == false) number = 1;
                            playerPrefsModule.SetSpecialMissionUnlocked(data.Value.Feature.Contains(HARD_FEATURE), number);
                        }
                    }
                }

                list.Add(data.Value);
            }

            if (issave)
            {
                playerPrefsModule.Save();
                new UnlockMessage.UnlockChangedCall().Dispatch();
            }

            return list;
        }
        private bool IsClearUnlock(UnlockData data)
        {
            // Only the conditions a rule sets are checked. With IsAND every checked one must pass,
            // otherwise at least one must. A rule with no conditions therefore passes when IsAND
            // is true and fails when it is false.
            List<bool> flag = new List<bool>();

            if (data.PlayerLevel != null)
            {
                flag.Add(LevelUnlock(data));
            }
            if (data.StageClear != null)
            {
                flag.Add(StageUnlock(data));
            }
            if (data.SubQuestClearCount != null)
            {
                flag.Add(SpecialMissionModeUnlock(data));
            }

            if (data.IsAND)
            {
                if (flag.Exists(x => x == false)) return false;
            }
            if (!data.IsAND)
            {
                if (!flag.Exists(x => x == true)) return false;
            }

            return true;
        }

        /// <summary>
        /// Passes when the player level is at least PlayerLevel; for example, level 9 against 10
        /// fails.
        /// </summary>
        private bool LevelUnlock(UnlockData data)
        {
            if (data.PlayerLevel != null && this.levelModule.Level < data.PlayerLevel)
            {
                return false;
            }
            return true;
        }
        private bool StageUnlock(UnlockData data)
        {
            if (data.StageClear != null)
            {
                // The stage number gives the stage type, and the highest finished stage of that
                // type is compared as a number. For example, StageClear 12 with max "11" fails,
                // and a value that does not parse also fails.
                string type = StoryModeConverter.FindStageType((int)data.StageClear);
                string maxClearIndex = storyModule.GetMaxFinished(type);

                int clearIndex = 0;
                bool intTryParse = int.TryParse(maxClearIndex, out clearIndex);

                if (intTryParse == false || clearIndex < (int)data.StageClear)
                    return false;
            }
            return true;
        }
        private bool SpecialMissionModeUnlock(UnlockData data)
        {
            // Only called when SubQuestClearCount is set, so the cast does not meet null.
            int clearMission = (int)data.SubQuestClearCount;
            int clearedMission = 0;
            if (data.SubQuestChapter != null)
            {
                // With a chapter, clear counts are summed over that Normal-difficulty chapter's
                // mission IDs from MissionIDFrom to MissionIDTo inclusive. If no chapter matches,
                // the count stays 0.
                var difficulty = StageDifficulty.Normal;
                Dictionary<int, Data.SpecialMissionChapterData> chapterDataTable = SpecialMissionDataManager.GetChapterDataTable(difficulty);
                foreach (Data.SpecialMissionChapterData data2 in chapterDataTable.Values)
                {
                    if (data2.ChapterNumber == data.SubQuestChapter && data.SubQuestChapter != null)
                    {
                        for (int i = data2.MissionIDFrom; i <= data2.MissionIDTo; i++)
                        {
                            clearedMission += storyModule.GetSubQuestClearCount(i);
                        }
                        break;
                    }
                }
            }
            else
            {
                // With no chapter, clears are summed over every stage ID in the sub-objective
                // data.
                var missionNumberList = SubObjectiveDataRepository.GetAllStageIDs();
                foreach (var item in missionNumberList)
                {
                    clearedMission += storyModule.GetSubQuestClearCount(item);
                }
            }

            if (clearedMission < clearMission)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Filled from the JSON by field name, including the readonly fields. A null condition field
    /// means that condition is not checked.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    public class UnlockData
    {
        public readonly string Name;
        /// <summary>
        /// Only rules with Type "Enable" raise indicators, special-mission unlocks and notices.
        /// </summary>
        public readonly string Type;
        public readonly string Feature;
        public readonly string NoticeKey;

        // Unlock Method
        public readonly int? PlayerLevel;
        public readonly int? StageClear;
        public readonly int? SubQuestChapter;
        public readonly int? SubQuestClearCount;

        /// <summary>
        /// Selects all-conditions (true) or any-condition (false) matching in IsClearUnlock.
        /// </summary>
        public readonly bool IsAND;
    }
}
