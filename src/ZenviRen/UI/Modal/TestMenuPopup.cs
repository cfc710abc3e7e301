/*
 * Builds a debug test menu: a main grid of buttons, each of which runs an action at once or fills
 * a shared sub-menu panel with buttons, forms and status text for one feature area. Every sub-menu
 * is rebuilt from scratch by ResetSubMenu each time it opens, so lists such as stage IDs, missions
 * or owned cards reflect the state at that moment, not later changes. Most cheats go through the
 * injected testingModule or through dispatched module calls and messages, and FlashResultText
 * shows a short-lived confirmation. A separate language picker keeps a cyclic index into a list
 * built once in Initialize, which the click handlers step through and finally apply to PlayerPrefs
 * and LocalizationDataRepository. Initialize must run before the language handlers, since they
 * index into that list.
 */
using Melvezo;
using Sirenix.Utilities;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DailyMission;
using ZenviRen.DuelScene;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Protocol;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.Modal.TestMenu;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using DG.Tweening;
using IxmeZa;
using MoreMountains.NiceVibrations;
using static MVStateModule;
using SELRINOR.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
    public partial class TestMenuPopup : MVUIPartBehaviour
    {
        /// <summary>
        /// Injected module that the sub-menus' server-side cheats go through: money, exp, guild,
        /// attendance, missions, shop, arena and story progress.
        /// </summary>
        [Injection] TestingModule testingModule;

        /// <summary>
        /// The SceneObject paths are relative to this behaviour's object; these texts are the
        /// sub-menu title, the flashing result label and the caption of the language button.
        /// </summary>
        [SceneObject("./SubMenu/TitleText")]
        Text subMenuTitle;
        [SceneObject("./ApplyText")]
        Text applyText;
        [SceneObject("./Change Language Button/Text")]
        Text changeLanguageText;

        /// <summary>
        /// Languages the picker cycles through, filled by SetLanguageButton from config or from
        /// every known language when config yields none.
        /// </summary>
        readonly List<Language> languageList = new List<Language>();
        /// <summary>
        /// Position in languageList; the left and right handlers wrap it, so after
        /// SetLanguageButton it stays within 0 to languageList.Count - 1.
        /// </summary>
        int languageListIndex;

        public TestMenuPopup()
        {
        }

        //- Interface
        public void Initialize()
        {
            // The main menu and the language list are both rebuilt here; calling Initialize again
            // clears the old buttons and the old language entries first.
            SetMainMenu();
            SetLanguageButton();
        }

        //- Main Menu
        void SetMainMenu()
        {
            // Old buttons are removed first so that repeated calls do not stack a second copy of
            // the grid.
            buttonGroup.transform.ClearChildren();

            // Plain buttons run their action directly, while popup buttons open a sub-menu; "AI
            // Practice" and "Vibration Test" use plain buttons even though their actions open a
            // deck popup or a sub-menu.
            List<TestMenuItemButton> testMenuButtons = new List<TestMenuItemButton>
            {
                TestMenuItemButton.CreateButton("Delete Player", Color.red, DeletePlayer),
                TestMenuItemButton.CreateButton("Restart Game", Color.red, RestartGame),
                TestMenuItemButton.CreateButton("Remove HQ Bundles", Color.red, RemoveHQBundles),
                TestMenuItemButton.CreatePopupButton("Logs", new Color(1f, 0.4f, 0f), PopupLogSubMenu),
                TestMenuItemButton.CreatePopupButton("Stage", Color.green, PopupStageSubMenu),
                TestMenuItemButton.CreatePopupButton("Tutorial", Color.green, PopupTutorialSubMenu),
                TestMenuItemButton.CreatePopupButton("Challenge", Color.green, PopupChallengeSubMenu),
                TestMenuItemButton.CreatePopupButton("Arena", Color.green, PopupArenaSubMenu),
                TestMenuItemButton.CreatePopupButton("Guild", Color.yellow, PopupGuildSubMenu),
                TestMenuItemButton.CreatePopupButton("Deck Code", Color.yellow, PopupDeckCodeSubMenu),
                TestMenuItemButton.CreatePopupButton("Attendance", Color.magenta, PopupAttendanceSubMenu),
                TestMenuItemButton.CreatePopupButton("Daily Mission", Color.magenta, PopupDailyMissionSubMenu),
                TestMenuItemButton.CreatePopupButton("Event Quest", Color.magenta, PopupEventQuestSubMenu),
                TestMenuItemButton.CreatePopupButton("Money", Color.yellow, PopupMoneySubMenu),
                TestMenuItemButton.CreatePopupButton("Exp/Level", Color.yellow, PopupExpLevelSubMenu),
                TestMenuItemButton.CreatePopupButton("Card/Leader", Color.yellow, PopupCardSubMenu),
                TestMenuItemButton.CreatePopupButton("Replay Duel", Color.cyan, PopupReplaySubMenu),
                TestMenuItemButton.CreatePopupButton("Enter Dev Mode", Color.cyan, PopupDevModeSubMenu),
                TestMenuItemButton.CreatePopupButton("Infinity Mode", Color.cyan, PopupInfinityModeSubMenu),
                TestMenuItemButton.CreateButton("AI Practice", Color.cyan, PopupAIPracticeSubMenu),
                TestMenuItemButton.CreateButton("Vibration Test", Color.cyan, PopupVibrationSubMenu),
                TestMenuItemButton.CreateButton("Clear Mail List", Color.grey, ClearMailList),
                TestMenuItemButton.CreateButton("Reset Shop", Color.grey, ResetShop),
            };

            // Buttons are attached in list order, so the order of this list is the layout order in
            // the grid.
            foreach (TestMenuItemButton testMenuButton in testMenuButtons)
            {
                buttonGroup.AttachChild(testMenuButton.GameObject, false);
            }
        }

        //- LanguageList
        void SetLanguageButton()
        {
            // Cleared so a second call does not append duplicates to the picker.
            languageList.Clear();

            // The config value is split on commas and spaces with empty entries dropped, so
            // "Korean, English" and "Korean,English" give the same two tokens.
            if (GameSystem.Config.Contain("LanguageList"))
            {
                var tempArray = GameSystem.Config.Get("LanguageList").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var temp in tempArray)
                {
                    // Names that do not parse as a Language (case-insensitive) are skipped without
                    // a message, so a typo only shortens the list.
                    if (EnumEx.IsParsable(typeof(Language), temp, true))
                    {
                        languageList.Add((Language)EnumEx.Parse(typeof(Language), temp, true));
                    }
                }
            }

            // Fallback: when config is missing or every token was invalid, every value in
            // LanguageEx.Values is offered instead.
            if (languageList.Count <= 0)
            {
                foreach (var language in LanguageEx.Values)
                {
                    languageList.Add(language);
                }
            }

            // The picker starts on the language in use when it is in the list, otherwise on the
            // first entry; the caption below shows the language in use, not necessarily the entry
            // at that index.
            languageListIndex = 0;
            if (languageList.Contains(LocalizationDataRepository.TargetLanguage))
            {
                languageListIndex = languageList.IndexOf(LocalizationDataRepository.TargetLanguage);
            }

            // CheckDefaultFont is applied before setting text, as elsewhere here, so the label
            // gets a font that can render the language name.
            FontManager.CheckDefaultFont(changeLanguageText).text =
                $"{LocalizationDataRepository.TargetLanguage}\nChange Language";
        }

        //- Popup
        void ResetSubMenu(string title, IEnumerable<TestMenuItemBase> items)
        {
            // Shared by every sub-menu: the title and contents are replaced, and the panel itself
            // is shown by the caller afterwards.
            subMenuTitle.text = title;

            // Previous sub-menu items are destroyed first, so each popup shows only its own items.
            subMenuContents.transform.ClearChildren();
            foreach (var item in items)
            {
                subMenuContents.AttachChild(item.GameObject, false);
            }

            // Forces the vertical layout pass right away so the content height fits the new items
            // in the same frame rather than after the next layout rebuild.
            subMenuContents.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        }

        void FlashResultText(string text = "APPLIED!", float time = .5f)
        {
            // The default "APPLIED!" with half a second is the usual success signal; error paths
            // pass their own text and one second.
            FontManager.CheckDefaultFont(applyText).text = text;
            applyText.SetActive(true);
            // The label is hidden again by a delayed tween call after the given number of seconds;
            // nothing else hides it.
            DOVirtualEx.DelayedCallFix(time, () => { applyText.SetActive(false); });
        }

        //-- Log
        void PopupLogSubMenu()
        {
            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemButton.CreateButton("Toggle DebugInfo", Color.yellow, () =>
                {
                    GameSystem.FindModule<DebugInfoCanvasController>().ToggleDisplay();
                }),
                TestMenuItemButton.CreateButton("Toggle Log", Color.yellow, () =>
                {
                    LogCanvasController.ToggleDisplay();
                }),
                TestMenuItemButton.CreateButton("Toggle SoundLog", Color.yellow, () =>
                {
                    // Flips the static sound debugging flag and logs its new state, so pressing
                    // twice restores the original setting.
                    Sound.SoundModule.IsDebugging = !Sound.SoundModule.IsDebugging;
                    Debug.LogFormat("Sound log is {0}", 
                        !Sound.SoundModule.IsDebugging ? "disabled." : "enabled.");
                })
            };

            ResetSubMenu("Dev Mode", testMenuItems);
            subMenu.SetActive(true);
        }

        //-- Stage
        void PopupStageSubMenu()
        {
            // The three dropdowns are filled from data tables as strings; the form callbacks parse
            // them back to integers.
            List<string> campaignStageIdList = new List<string>();
            List<string> specialOpsStageIdList = new List<string>();
            List<string> trialStageIdList = new List<string>();

            foreach (var id in CampaignStageDataManager.stageDataTable.Keys)
            {
                campaignStageIdList.Add(id.ToString());
            }

            foreach (var id in SpecialMissionDataManager.MissionDataTable.Keys)
            {
                specialOpsStageIdList.Add(id.ToString());
            }

            // Stays 0 when the query fails, so every trial stage is then listed.
            var lastFinished = 0;
            // Finds the highest finished trial stage on normal difficulty; only later trial stages
            // are offered, since earlier ones are already cleared.
            var qry = new StoryHistoryModule.GetMaxFinishedQuery(DuelType.Trial, StageDifficulty.Normal);
            if (qry.Query(null))
            {
                lastFinished = qry.LastID;
            }

            // Example: with trial IDs 1 to 6 and stage 3 finished, the dropdown lists 4, 5, 6 in
            // ascending order.
            var list = DB.OperationDataManager.OperationDataTable.Values
                .Where(x => x.ID > lastFinished)
                .OrderBy(x => x.ID)
                .ToList();

            foreach (var x in list)
            {
                trialStageIdList.Add(x.ID.ToString());
            }

            // Campaign and special-ops forms set progress directly, while the trial form hands the
            // chosen ID to ClearOperationStages, which plays and finishes each stage in turn.
            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemButton.CreateButton("Clear All Stages", Color.green, ClearAllStages),
                TestMenuItemButton.CreateButton("Reset All Stages", Color.green, ResetAllStages),
                TestMenuItemSeparator.CreateSeparator(),
                TestMenuItemForm.CreateFormWithDropdown("Campaign Stages", campaignStageIdList, "Clear", Color.green,
                    stageId => { ClearCampaignStages(stageId); }),
                TestMenuItemButton.CreateButton("Reset All", Color.red, ResetCampaignStages),
                TestMenuItemForm.CreateFormWithDropdown("Special Ops Stages", specialOpsStageIdList, "Clear",
                    Color.green, stageId => { ClearSpecialOpsStages(stageId); }),
                TestMenuItemButton.CreateButton("Reset All", Color.red, ResetSpecialOpsStages),
                TestMenuItemForm.CreateFormWithDropdown("Trial Stages", trialStageIdList, "Clear", Color.green,
                    ClearOperationStages),
                TestMenuItemButton.CreateButton("Reset All", Color.red, ResetOperationStages),
                TestMenuItemSeparator.CreateSeparator(),
                TestMenuItemButton.CreateButton("Reset All Event Stages", Color.red, ResetEventMode),
                TestMenuItemButton.CreateButton("Reset All Infinity Stages", Color.red, ResetInfinityMode),
            };

            ResetSubMenu("Stage", testMenuItems);
            subMenu.SetActive(true);
        }

        //-- Tutorial
        void PopupTutorialSubMenu()
        {
            // The tutorial module is registered on demand so the debug calls below have a receiver
            // even when it is not running.
            var tutorialModule = GameSystem.FindModule<TutorialModule>();
            if (tutorialModule == null)
            {
                GameSystem.RegisterModule(new TutorialModule());
            }

            // Every tutorial key feeds the dropdown; the first key is used for the initial status
            // line, so the list must not be empty.
            var tutorialKeyList = TutorialDataRepository.GetAllKeys();

            // Status text item created first so both the form callback and the dropdown listener
            // can update it.
            var tutorialStatusText = TestMenuItemText.CreateText(string.Empty);
            // Writes "key : Cleared" or "key : Not Cleared" from the repository at the moment it
            // is called.
            var setTextBySelectedTutorial = new Action<string>(tutorialKey =>
            {
                tutorialStatusText.SetText(
                    $"{tutorialKey} : {(TutorialDataRepository.Cleared(tutorialKey) ? "Cleared" : "Not Cleared")}");
            });
            // Shows the status of the first key, which matches the dropdown's initial selection.
            setTextBySelectedTutorial.Invoke(tutorialKeyList[0]);

            // One button toggles the selected tutorial: an uncleared key is cleared and a cleared
            // key is reset, then the status and result text are refreshed.
            var tutorialSetForm = TestMenuItemForm.CreateFormWithDropdown("Clear/Reset Target Tutorial",
                tutorialKeyList, "Clear/Reset", Color.cyan, tutorialKey =>
                {
                    if (!TutorialDataRepository.Cleared(tutorialKey))
                    {
                        TutorialModule.DebugClearCall call = new TutorialModule.DebugClearCall();
                        call.Key = tutorialKey;
                        call.Dispatch();
                    }
                    else
                    {
                        TutorialModule.DebugResetCall call = new TutorialModule.DebugResetCall();
                        call.Key = tutorialKey;
                        call.Dispatch();
                    }

                    setTextBySelectedTutorial.Invoke(tutorialKey);
                    FlashResultText();
                });
            // Keeps the status line in sync when the selection changes, reading the option text at
            // the new index as the tutorial key.
            tutorialSetForm.Dropdown.onValueChanged.AddListener(index =>
            {
                setTextBySelectedTutorial.Invoke(tutorialSetForm.Dropdown.options[index].text);
            });

            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemButton.CreateButton("Reset Tutorial Progress", Color.green, () =>
                {
                    new TutorialModule.DebugResetAllCall().Dispatch();
                    FlashResultText();
                }),
                TestMenuItemButton.CreateButton("Clear All Tutorial", Color.green, () =>
                {
                    new TutorialModule.DebugClearAllCall().Dispatch();
                    FlashResultText();
                }),
                TestMenuItemButton.CreateButton("Reset Tutorial Shop Product", Color.green, ResetTutorialShopProduct),
                TestMenuItemButton.CreateButton("Regist Unlock Controller", Color.green, RegistUnlockController),
                TestMenuItemButton.CreateButton("Clear Unlock", Color.green, ClearUnlock),
                TestMenuItemButton.CreateButton("Register Tutorial Module", Color.green, RegisterTutorialModule),
                TestMenuItemButton.CreateButton("Unlock All", Color.yellow, UnlockAll),
                tutorialSetForm,
                tutorialStatusText
            };

            ResetSubMenu("Tutorial", testMenuItems);
            subMenu.SetActive(true);
        }

        //- Challenge
        void PopupChallengeSubMenu()
        {
            // Both forms pass the raw input string on; SetChallengeScore and SetChallengeWinCount
            // check playability, tier and parsing before sending anything.
            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemForm.CreateFormWithInputField("Challenge Score", "Score", "Set", Color.green,
                    (score) => { SetChallengeScore(score); }),
                TestMenuItemForm.CreateFormWithInputField("Challenge Win Count", "Win Count", "Set", Color.green,
                    (count) => { SetChallengeWinCount(count); })
            };

            ResetSubMenu("Challenge", testMenuItems);
            subMenu.SetActive(true);
        }

        //- Arena
        void PopupArenaSubMenu()
        {
            List<string> arenaTierNameList = new List<string>();
            // Each tier contributes one dropdown entry per star count from 0 up to its Trophy
            // value; tiers whose data is missing are skipped.
            var tierKeyList = PVPTierDataRepository.GetAllKeys();
            foreach (var tierKey in tierKeyList)
            {
                var tierData = PVPTierDataRepository.Find(tierKey);
                if (tierData == null) continue;

                var maxStar = tierData.Trophy;
                // Inclusive bound: a tier with Trophy 3 yields four entries, stars 0, 1, 2 and 3.
                for (var star = 0; star <= maxStar; star++)
                {
                    // Format is "tierKey/star/displayName - star"; SetArenaTier uses only the
                    // first two slash-separated fields, so the display part is for reading.
                    var arenaInfoString = $"{tierKey}/{star}/{tierData.DisplayName} - {star}";
                    arenaTierNameList.Add(arenaInfoString);
                }
            }

            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemButton.CreateButton("Arena PVP Win +1", Color.green, IncreaseArenaWin),
                TestMenuItemButton.CreateButton("Arena PVP Lose +1", Color.green, IncreaseArenaLose),
                TestMenuItemButton.CreateButton("Clear Arena Record", Color.cyan, ClearArenaRecord),
                TestMenuItemButton.CreateButton("Reset Recent Match", Color.cyan, ResetArenaRecentMatch),
                TestMenuItemForm.CreateFormWithDropdown("Arena Tier and Star", arenaTierNameList, "Set", Color.yellow,
                    (value) => { SetArenaTier(value); })
            };

            ResetSubMenu("Arena", testMenuItems);
            subMenu.SetActive(true);
        }

        //- Guild
        void PopupGuildSubMenu()
        {
            // Each form parses its input, rejects bad values with "Invalid Value!" for one second,
            // and only then calls the testing module.
            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemForm.CreateFormWithInputField("Set Guild Level", "level", "Set", Color.yellow, levelString =>
                {
                    // Guild level must be at least 1; experience and donation count may be 0,
                    // while dummy user count must be at least 1.
                    if (!int.TryParse(levelString, out var level) || level <= 0)
                    {
                        FlashResultText("Invalid Value!", 1f);
                        return;
                    }

                    testingModule.SetGuildLevel(level);
                    FlashResultText();
                }),
                TestMenuItemForm.CreateFormWithInputField("Add Guild Exp", "exp", "Add", Color.yellow, expString =>
                {
                    if (!int.TryParse(expString, out var exp) || exp < 0)
                    {
                        FlashResultText("Invalid Value!", 1f);
                        return;
                    }

                    testingModule.AddGuildExp(exp);
                    FlashResultText();
                }),
                TestMenuItemForm.CreateFormWithInputField("Add Dummy Users", "count", "Add", Color.yellow, countString =>
                {
                    if (!int.TryParse(countString, out var count) || count <= 0)
                    {
                        FlashResultText("Invalid Value!", 1f);
                        return;
                    }

                    testingModule.JoinDummyUserToGuild(count);
                    FlashResultText();
                }),
                TestMenuItemForm.CreateFormWithInputField("Set Donation Count", "count", "Set", Color.yellow, countString =>
                {
                    if (!int.TryParse(countString, out var count) || count < 0)
                    {
                        FlashResultText("Invalid Value!", 1f);
                        return;
                    }

                    testingModule.SetDailyCardDonationCount(count);
                    FlashResultText();
                }),
                TestMenuItemButton.CreateButton("Remove Card Request", Color.green, () =>
                {
                    testingModule.RemoveGuildCardRequest();
                    FlashResultText();
                })
            };

            ResetSubMenu("Guild", testMenuItems);
            subMenu.SetActive(true);
        }

        //- DeckCode
        void PopupDeckCodeSubMenu()
        {
            // Text item that displays the last encoded deck code; the create button writes into
            // it.
            var encodedDeckCode = TestMenuItemText.CreateText(string.Empty);

            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemForm.CreateFormWithInputField("Apply Deck Code", "Deck Code", "Apply", Color.yellow, deckCode =>
                {
                    // A null or empty ID list means the code could not be decoded, and nothing is
                    // dispatched.
                    var idList = DeckCodeHelper.Decode(deckCode);
                    if (idList.IsNullOrEmpty())
                    {
                        FlashResultText("Decode Failed!", 1f);
                        return;
                    }

                    // The decoded card IDs are sent as a message for the deck editor to add a deck
                    // from them.
                    var message = new DeckEditorMessage.AddDeckByDeckCode();
                    message.CardIDList = idList;
                    message.Dispatch();

                    FlashResultText();
                }),
                TestMenuItemButton.CreateButton("Create Deck Code", Color.green, () =>
                {
                    // Encodes the deck currently selected in DeckModule.
                    var deckModule = GameSystem.FindModule<DeckModule>();
                    var cardInfos = deckModule.CurrentDeckInfo.Cards;
                    var cardDatas = new List<CardData>();
                    // Cards whose names are not found in CardDataRepository are left out of the
                    // code rather than failing the whole encode.
                    foreach (var cardInfo in cardInfos)
                    {
                        var cardData = CardDataRepository.GetCardData(cardInfo.CardName);
                        if (cardData != null)
                        {
                            cardDatas.Add(cardData);
                        }
                    }

                    // An empty result is reported as "Encode Failed!" and leaves the shown text
                    // and clipboard unchanged.
                    var deckCode = DeckCodeHelper.Encode(cardDatas);
                    if (deckCode.IsNullOrEmpty())
                    {
                        FlashResultText("Encode Failed!", 1f);
                        return;
                    }

                    encodedDeckCode.SetText(deckCode);
                    // On success the code is both displayed and copied, and a longer "Copied to
                    // Clipboard!" message replaces the default.
                    UniClipboard.SetText(deckCode);
                    FlashResultText("Copied to Clipboard!", 1f);
                }),
                encodedDeckCode
            };

            ResetSubMenu("Deck", testMenuItems);
            subMenu.SetActive(true);
        }

        //- Attendance
        void PopupAttendanceSubMenu()
        {
            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemButton.CreateButton("Reset All", Color.green, () =>
                {
                    // Passing true resets the whole attendance record; the call without an
                    // argument resets only today's entry.
                    testingModule.ResetAttendance(true);
                    FlashResultText();
                }),
                TestMenuItemButton.CreateButton("Reset Today", Color.green, () =>
                {
                    testingModule.ResetAttendance();
                    FlashResultText();
                }),
                TestMenuItemButton.CreateButton("Add Attendance +1", Color.green, () =>
                {
                    testingModule.AddAttendance(1);
                    FlashResultText();
                }),
                TestMenuItemButton.CreateButton("Add Attendance +5", Color.green, () =>
                {
                    testingModule.AddAttendance(5);
                    FlashResultText();
                }),
                TestMenuItemButton.CreateButton("Add Attendance +10", Color.green, () =>
                {
                    testingModule.AddAttendance(10);
                    FlashResultText();
                }),
            };

            ResetSubMenu("Attendance", testMenuItems);
            subMenu.SetActive(true);
        }

        //- DailyMission
        void PopupDailyMissionSubMenu()
        {
            // Daily missions are read from the running module; the dropdown holds only missions
            // that are enabled and not yet completed.
            var module = GameSystem.FindModule<DailyMissionMainModule>();
            var missions = module.Missions;

            List<string> missionNameList = new List<string>();
            foreach (var mission in missions.Values)
            {
                if (mission.IsDisable) continue;

                if (!mission.IsCompleted())
                {
                    var missionTitle = LocalizationDataRepository.TranslateText(mission.Data.TitleKey);
                    // Each option is "translated title*mission name"; the name after the last '*'
                    // is what the server call needs.
                    var data = missionTitle + "*" + mission.Data.Name;
                    missionNameList.Add(data);
                }
            }

            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemForm.CreateFormWithDropdownAndInputField("Clear Daily Mission", missionNameList, "count",
                    "Clear", Color.yellow, (value, countString) =>
                    {
                        // The count must be a whole number of at least 1.
                        if (!int.TryParse(countString, out var count) || count < 1)
                        {
                            FlashResultText("Invalid Count!", 1f);
                            return;
                        }

                        // Taking the last '*' field keeps the name correct even if a translated
                        // title itself contains '*'.
                        string optionText = value.Split('*').Last();
                        // The completion callback reopens this sub-menu, rebuilding the dropdown
                        // so missions finished by this call drop out.
                        testingModule.AddDailyMissionObjectiveCount(optionText, count,
                            () => { PopupDailyMissionSubMenu(); });
                        FlashResultText();
                    }),
                TestMenuItemButton.CreateButton("Reset Daily Mission", Color.cyan, () =>
                {
                    testingModule.ResetDailyMission();
                    FlashResultText();
                }),
                TestMenuItemButton.CreateButton("Show Achievement", Color.cyan, () =>
                {
                    // Toggles the log canvas so the achievement dump written below to the trace
                    // log can be seen.
                    LogCanvasController.ToggleDisplay();

                    var serverDataModule = GameSystem.FindModule<ServerDataModule>();
                    // Each achievement record is written as a brace-delimited block with its name
                    // and value.
                    var records = serverDataModule.User.AchievementRecord.ReadAll();

                    StringBuilder log = new StringBuilder();
                    foreach (var record in records)
                    {
                        log.AppendLine("{");
                        log.AppendLine("Name: " + record.name);
                        log.AppendLine("Value: " + record.value);
                        log.AppendLine("}");
                    }

                    Trace.Info(log.ToString());
                    FlashResultText();
                }),
                TestMenuItemButton.CreateButton("Receive Daily Reward", Color.green, () =>
                {
                    testingModule.ReceiveDailyReward();
                    FlashResultText();
                }),
            };

            ResetSubMenu("Daily Mission", testMenuItems);
            subMenu.SetActive(true);
        }

        //- EventQuest
        void PopupEventQuestSubMenu()
        {
            // Without the event news module there is no list of running events, so the sub-menu is
            // not opened and a one-second message is shown instead.
            var eventNewsModule = GameSystem.FindModule<EventNewsModule>();
            if (eventNewsModule == null)
            {
                FlashResultText("Event News Module Not Exists", 1f);
                return;
            }

            var newsList = eventNewsModule.GetEventNewsItems();
            List<string> questStringList = new List<string>();

            // Only news items whose link target names an event quest group are used; others are
            // skipped.
            foreach (var news in newsList)
            {
                if (!EventQuestDataRepository.EventQuestGroupDatas.TryGetValue(news.LinkTarget,
                    out EventQuestGroupData group)) continue;

                var groupTitle = LocalizationDataRepository.TranslateText(group.TitleKey);
                // Every quest in the group, and every objective of each quest, becomes one
                // dropdown option.
                var missions = EventQuestDataRepository.EventQuestDatas.Values.Where(x => x.Group == group.Name);
                foreach (var mission in missions)
                {
                    var missionTitle = LocalizationDataRepository.TranslateText(mission.TitleKey);
                    foreach (var missionObjective in mission.ObjectiveDatas)
                    {
                        var objectiveTitle = DB.MissionObjectiveDataRepository.GetObjectiveDesc(missionObjective.Type);
                        var targetDesc = DB.MissionTargetDataRepository.GetTargetDesc(missionObjective.Type, missionObjective.Target);
                        var conditionDesc = DB.MissionTargetDataRepository.GetConditionDesc(missionObjective.Type, missionObjective.Condition);
                        // The objective description is a format string filled with count, target
                        // description and condition description in that order.
                        var desc = string.Format(objectiveTitle, missionObjective.Count, targetDesc, conditionDesc);

                        // Seven '*'-separated fields: group title, quest title, objective text,
                        // group, quest name, objective type, objective target. The clear callback
                        // reads fields 3 to 6 by index, so the indices assume the first three
                        // display texts contain no '*'.
                        var data = groupTitle + "*" + missionTitle + "*" + desc + "*" + mission.Group + "*" +
                                   mission.Name + "*" + missionObjective.Type + "*" + missionObjective.Target;
                        questStringList.Add(data);
                    }
                }
            }

            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemForm.CreateFormWithDropdownAndInputField("Clear Event Quest", questStringList, "count",
                    "Clear", Color.yellow, (value, countString) =>
                    {
                        if (!int.TryParse(countString, out var count) || count < 1)
                        {
                            FlashResultText("Invalid Count!", 1f);
                            return;
                        }

                        // data[3] and data[4] are group and quest name, data[5] is the
                        // ObjectiveType name and data[6] the target.
                        var data = value.Split('*');
                        // An empty target field is passed on as null.
                        var objectiveTarget = !data[6].IsNullOrEmpty() ? data[6] : null;
                        // The type name is parsed back to ObjectiveType because it was written
                        // with its enum ToString; the callback reopens this sub-menu to refresh
                        // the list.
                        testingModule.AddQuestObjectiveCount(data[3], data[4], 
                            (ObjectiveType)Enum.Parse(typeof(ObjectiveType), data[5]), objectiveTarget, count,
                            () => { PopupEventQuestSubMenu(); });
                        FlashResultText();
                    }),
                TestMenuItemButton.CreateButton("Reset Event Quest", Color.cyan, () =>
                {
                    testingModule.ResetEventQuest();
                    FlashResultText();
                })
            };

            ResetSubMenu("Event Quest", testMenuItems);
            subMenu.SetActive(true);
        }

        //- Money
        void PopupMoneySubMenu()
        {
            // Names of the currencies that the set form and "Clear All Money" work on;
            // InfinityEntranceTicket, granted by a button below, is not among them.
            List<string> moneyTypes = new List<string>
            {
                MoneyType.Gold.ToString(),
                MoneyType.Gem.ToString(),
                MoneyType.SpecialMission.ToString(),
                MoneyType.RChallenge.ToString(),
                MoneyType.Arena.ToString(),
                MoneyType.Trial.ToString(),
                MoneyType.InstantCompleteTicket.ToString(),
                MoneyType.CommonParticle.ToString(),
                MoneyType.UncommonParticle.ToString(),
                MoneyType.RareParticle.ToString(),
                MoneyType.EpicParticle.ToString()
            };

            // Sets an absolute balance by changing it by the difference from the current amount.
            var moneySetForm = TestMenuItemForm.CreateFormWithDropdownAndInputField("Money Amount", moneyTypes,
                "Amount", "Set", Color.green, (moneyType, amountString) =>
                {
                    // A negative or non-numeric amount shows "Invalid Amount" for the default half
                    // second.
                    if (!int.TryParse(amountString, out var amount) || amount < 0)
                    {
                        FlashResultText("Invalid Amount");
                        return;
                    }

                    // Current balance of the chosen currency; the form works only when this query
                    // succeeds.
                    var qry = new MoneyModule.GetMoneyQuery(moneyType);
                    if (qry.Query(null))
                    {
                        var money = qry.Money;
                        // Example: holding 500 and entering 200 consumes 300; entering 800 adds
                        // 300; entering 500 returns without any message.
                        if (amount < money)
                        {
                            testingModule.ConsumeMoney(moneyType, money - amount);
                        }
                        else if (amount > money)
                        { 
                            testingModule.AddMoney(moneyType, amount - money);
                        }
                        else
                        {
                            return;
                        }
                    }

                    FlashResultText();
                });
            // On a new selection the input field is filled with that currency's current balance,
            // read using the dropdown caption text as the money type.
            moneySetForm.Dropdown.onValueChanged.AddListener((index) =>
            {
                var moneyType = moneySetForm.Dropdown.captionText.text;
                var qry = new MoneyModule.GetMoneyQuery(moneyType);
                if (qry.Query(null))
                {
                    moneySetForm.InputField.text = qry.Money.ToString();
                }
            });

            // Shared helper for the fixed-amount buttons, converting the enum to the string the
            // testing module takes.
            Action<MoneyType, int> addMoneyAndFlashResult = (moneyType, amount) =>
            {
                testingModule.AddMoney(moneyType.ToString(), amount);
                FlashResultText();
            };

            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                moneySetForm,
                TestMenuItemSeparator.CreateSeparator(),
                TestMenuItemButton.CreateButton("+10000 Gold", Color.yellow, () =>
                {
                    addMoneyAndFlashResult(MoneyType.Gold, 10000);
                }),
                TestMenuItemButton.CreateButton("+1000 Gem", Color.yellow, () =>
                {
                    addMoneyAndFlashResult(MoneyType.Gem, 1000);
                }),
                TestMenuItemButton.CreateButton("+5000 SpecialOps", Color.yellow, () =>
                {
                    addMoneyAndFlashResult(MoneyType.SpecialMission, 5000);
                }),
                TestMenuItemButton.CreateButton("+4000 Challenge", Color.yellow, () =>
                {
                    addMoneyAndFlashResult(MoneyType.RChallenge, 4000);
                }),
                TestMenuItemButton.CreateButton("+3000 Arena", Color.yellow, () =>
                {
                    addMoneyAndFlashResult(MoneyType.Arena, 3000);
                }),
                TestMenuItemButton.CreateButton("+2000 Trial", Color.yellow, () =>
                {
                    addMoneyAndFlashResult(MoneyType.Trial, 2000);
                }),
                TestMenuItemButton.CreateButton("+5 Instant Complete Ticket", Color.yellow, () =>
                {
                    addMoneyAndFlashResult(MoneyType.InstantCompleteTicket, 5);
                }),
                TestMenuItemButton.CreateButton("+5 Infinity Entrance Ticket", Color.yellow, () =>
                {
                    addMoneyAndFlashResult(MoneyType.InfinityEntranceTicket, 5);
                }),
                TestMenuItemButton.CreateButton("+5 All Particles", Color.yellow, () =>
                {
                    // The four particle types are each increased by 5, with one result flash at
                    // the end.
                    testingModule.AddMoney(MoneyType.CommonParticle.ToString(), 5);
                    testingModule.AddMoney(MoneyType.UncommonParticle.ToString(), 5);
                    testingModule.AddMoney(MoneyType.RareParticle.ToString(), 5);
                    testingModule.AddMoney(MoneyType.EpicParticle.ToString(), 5);
                    FlashResultText();
                }),
                TestMenuItemButton.CreateButton("Clear All Money", Color.red, () =>
                {
                    // For each listed currency with a positive balance, consumes exactly that
                    // balance so it ends at 0.
                    foreach (var moneyType in moneyTypes)
                    {
                        var qry = new MoneyModule.GetMoneyQuery(moneyType);
                        if (qry.Query(null) && qry.Money > 0)
                        {
                            testingModule.ConsumeMoney(moneyType, qry.Money);
                        }
                    }
                    FlashResultText();
                })
            };

            ResetSubMenu("Money", testMenuItems);
            subMenu.SetActive(true);
        }

        //- ExpAndLevel
        void PopupExpLevelSubMenu()
        {
            // Each button adds a fixed amount of experience on top of the current total.
            Action<int> addExpAndFlashResult = (amount) =>
            {
                testingModule.AddUserExp(amount);
                FlashResultText();
            };

            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemButton.CreateButton("+5 exp", Color.yellow, () =>
                {
                    addExpAndFlashResult(5);
                }),
                TestMenuItemButton.CreateButton("+20 exp", Color.yellow, () =>
                {
                    addExpAndFlashResult(20);
                }),
                TestMenuItemButton.CreateButton("+100 exp", Color.yellow, () =>
                {
                    addExpAndFlashResult(100);
                }),
                TestMenuItemButton.CreateButton("+1000 exp", Color.yellow, () =>
                {
                    addExpAndFlashResult(1000);
                }),
                TestMenuItemButton.CreateButton("+5000 exp", Color.yellow, () =>
                {
                    addExpAndFlashResult(5000);
                }),
                TestMenuItemForm.CreateFormWithInputField("Set Level", "Level...", "Set", Color.yellow, (value) =>
                {
                    // Level 0 and up pass this check; the repository maximum is checked next.
                    if (!int.TryParse(value, out int level) || level < 0)
                    {
                        FlashResultText("Invalid Value!", 1f);
                        return;
                    }

                    // Levels above MaxUserLevel are refused with a message naming the maximum.
                    var levelTable = LevelTableData.GetLevelTableData();
                    if (level > levelTable.MaxUserLevel)
                    {
                        FlashResultText("Max Level : " + levelTable.MaxUserLevel, 1f);
                        return;
                    }

                    // Raising the level is done by adding the needed experience, while lowering it
                    // or keeping it uses SetUserLevel directly.
                    var module = GameSystem.FindModule<UserLevelDataModule>();
                    var currentLevel = module.Level;
                    if (level > currentLevel)
                    {
                        // Starts with what remains to leave the current level: that level's
                        // requiredExp minus the experience already held.
                        var currentLevelData = levelTable.levelTable[currentLevel];
                        var requiredExp = currentLevelData.requiredExp - module.Exp;
                        // Adds requiredExp for each level strictly between current and target.
                        // Example: at level 3 with 40 exp, level 3 needing 100 and level 4 needing
                        // 150, target 5 adds 60 + 150 = 210. A missing table entry stops the sum
                        // early.
                        for (int i = currentLevel + 1; i < level; i++)
                        {
                            if (levelTable.levelTable.ContainsKey(i))
                            {
                                requiredExp += levelTable.levelTable[i].requiredExp;
                            }
                            else
                            {
                                break;
                            }
                        }

                        // When the sum is 0 or less, nothing is sent and no result text appears.
                        if (requiredExp > 0)
                        {
                            testingModule.AddUserExp(requiredExp);
                            FlashResultText();
                        }
                    }
                    else
                    {
                        testingModule.SetUserLevel(level);
                        FlashResultText();
                    }
                })
            };

            ResetSubMenu("Exp & Level", testMenuItems);
            subMenu.SetActive(true);
        }

        //- Card/Leader
        void PopupCardSubMenu()
        {
            // Dropdown sources are read once when the sub-menu opens; cards added afterwards
            // appear in "Set My Card Level" only after reopening.
            var cardNames = CardDataRepository.GetAllCardNames();
            var cardModule = GameSystem.FindModule<CardModule>();
            var myCards = cardModule.GetAllCards();
            // Owned cards are listed by their raw name value, which is what SetCardLevel receives.
            var myCardNames = myCards.Select(card => card.cardName.RawValue).ToList();

            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemForm.CreateFormWithFilterDropdown("Add Card", cardNames, "Add", Color.yellow,
                    (cardName) =>
                    {
                        testingModule.AddSortedCards(new List<string> { cardName });
                        FlashResultText();
                    }),
                TestMenuItemForm.CreateFormWithInputField("Add All Cards", "amount", "Add", Color.yellow, 
                    (amountString) =>
                    {
                        if (!int.TryParse(amountString, out var count) || count <= 0)
                        {
                            FlashResultText("Invalid amount!", 1f);
                            return;
                        }

                        // Adds every card whose progress is Completed, count copies each; the next
                        // form does the same for cards marked Testing.
                        var names = CardDataRepository.GetAllCardNamesbyProgress(Progress.Completed);
                        if (names.IsEmpty())
                        {
                            FlashResultText("No Cards To Add!", 1f);
                            return;
                        }

                        testingModule.AddSortedCards(names, count);
                        FlashResultText();
                    }),
                TestMenuItemForm.CreateFormWithInputField("Add Test All Cards", "amount", "Add", Color.yellow, 
                    (amountString) =>
                    {
                        if (!int.TryParse(amountString, out var count) || count <= 0)
                        {
                            FlashResultText("Invalid amount!", 1f);
                            return;
                        }

                        var names = CardDataRepository.GetAllCardNamesbyProgress(Progress.Testing);
                        if (names.IsEmpty())
                        {
                            FlashResultText("No Cards To Add!", 1f);
                            return;
                        }

                        testingModule.AddSortedCards(names, count);
                        FlashResultText();
                    }),
                TestMenuItemButton.CreateButton("Get Complete Leaders", Color.yellow, () =>
                    {
                        testingModule.AddCompletedLeader();
                        FlashResultText();
                    }),
                TestMenuItemButton.CreateButton("Card Renewal Cheat", Color.yellow, () =>
                    {
                        testingModule.ClearCardGrind();
                        FlashResultText();
                    }),
                TestMenuItemForm.CreateFormWithDropdownAndInputField("Set My Card Level",
                    myCardNames, "level", "Set", Color.yellow, (cardName, levelString) =>
                    {
                        if (!int.TryParse(levelString, out var level) || level <= 0)
                        {
                            FlashResultText("Invalid level!", 1f);
                            return;
                        }

                        testingModule.SetCardLevel(cardName, level);
                        FlashResultText();
                    })
            };

            ResetSubMenu("Card & Leader", testMenuItems);
            subMenu.SetActive(true);
        }

        //- ReplayDuel
        void PopupReplaySubMenu()
        {
            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemButton.CreateButton("Replay Duel(P1)", Color.yellow, () =>
                {
                    // Replays the saved JSON duel snapshot from the chosen player's side.
                    DuelSnapshot.ReplayJsonDuel(PlayerNo.Player1);
                }),
                TestMenuItemButton.CreateButton("Replay Duel(P2)", Color.yellow, () =>
                {
                    DuelSnapshot.ReplayJsonDuel(PlayerNo.Player2);
                })
            };

            ResetSubMenu("Dev Mode", testMenuItems);
            subMenu.SetActive(true);
        }

        //- DevMode
        void PopupDevModeSubMenu()
        {
            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemButton.CreateButton("SlotMachine PVE", Color.cyan, () =>
                {
                    DuelFactory.CreateSlotMachineDuel();
                }),
                TestMenuItemButton.CreateButton("Enter Roguelike Mode", Color.cyan, () =>
                {
                    new SwitchToRoguelike().Dispatch();
                })
            };

            ResetSubMenu("Dev Mode", testMenuItems);
            subMenu.SetActive(true);
        }

        //- AI Practice
        void PopupAIPracticeSubMenu()
        {
            // Opens the deck select popup; the duel starts only when a deck is confirmed there.
            ModalModule.OpenDeckSelectPopup modalMsg = new ModalModule.OpenDeckSelectPopup();
            modalMsg.OnClickSelect = () =>
            {
                var deckModule = GameSystem.FindModule<DeckModule>();
                // The chosen deck is copied into the scripted deck slot before it is saved as the
                // recent PVE deck.
                deckModule.ScriptedDeckInfo = deckModule.CurrentDeckInfo;

                RecentDeckHandler.SaveCurrentDuel(deckModule.ScriptedDeckInfo, DuelType.PVE);
                // Starts the duel with the fixed AI practice ID.
                DuelFactory.CreateDuel(JoinBattleLineModule.TUTORIAL_AI_PRACTICE_ID);
            };
            modalMsg.Dispatch();
        }

        //- InfinityMode
        void PopupInfinityModeSubMenu()
        {
            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>
            {
                TestMenuItemForm.CreateFormWithDropdown("Infinity Stages", 
                    InfinityModeDataRepository.GetStageDatas().Select(x => x.ID.ToString()).ToList(), "Start", Color.green, 
                    (stageId) =>
                    {
                        // Infinity rewards in mail are cleaned first, then the server's infinity
                        // progress is reset before any stage is started.
                        MailModule.GetInstance().CleanUpInfinityRewards();
                        var rpc = GameSystem.FindModule<RPCModule>();
                        // Runs asynchronously; both the stage lookup and the duel start happen in
                        // the success callback, and failures are only written to the error trace.
                        rpc.Testing.ForceResetInfinityAsync(result =>
                        {
                            var stageIdToStage = int.Parse(stageId);
                            var chapter = InfinityModeDataRepository.GetChapterDataByStageId(stageIdToStage);
                            // The first stage of a chapter starts directly after the reset; any
                            // later stage first needs progress set to the stage before it.
                            if (stageIdToStage == chapter.StageIDFrom)
                            {
                                var stage = InfinityModeDataRepository.GetStageData( int.Parse(stageId));
                                DuelFactory.CreateDuel(stage);
                            }
                            else
                            {
                                // Example: picking stage 12 in a chapter that starts at 10 sets
                                // infinity progress to 11 and then starts stage 12 after the
                                // server confirms.
                                var setStoryStage = stageIdToStage - 1;
                                rpc.Testing.SetStoryProgressAsync("infinity", setStoryStage.ToString(), result2 =>
                                {
                                    var stage = InfinityModeDataRepository.GetStageData(int.Parse(stageId));
                                    DuelFactory.CreateDuel(stage);
                                }, result2 =>
                                {
                                    Trace.Error("SetStoryProgressAsync is Failed:" + result2.msg);
                                });
                            }
                        }, result =>
                        {
                            Trace.Error("ForceResetInfinityAsync is Failed:" + result.msg);
                        });
                    }),
                TestMenuItemSeparator.CreateSeparator(),
                TestMenuItemButton.CreateButton("Toggle RefreshMode", Color.yellow, () =>
                {
                    // Only acts when the FeatureMatrix config is "Dev"; in other setups the button
                    // does nothing and shows no text.
                    if (GameSystem.Config.Get("FeatureMatrix") == "Dev")
                    {
                        // Reads the script loading flag with false as the default, stores the
                        // inverted value and reports the new state as "On" or "Off".
                        var scriptLoadingMode = GameSystem.Config.GetBool("Defence_ScriptLoadingMode", false);
                        var mode = !scriptLoadingMode;

                        GameSystem.Config.SetBool("Defence_ScriptLoadingMode", mode);
                        FlashResultText(!mode ? "Off" : "On", 0.5f);
                    }
                }),
                TestMenuItemText.CreateText("해당 기능을 켜면 수정한 스크립트를 즉각 반영합니다.\n대신 스테이지를 시작할 때 로딩시간이 발생합니다.\n시연할 때는 기능을 꺼주세요."),
                TestMenuItemButton.CreateButton("Go To InfinityMode Scene", Color.yellow, () =>
                {
                    new SwitchToState(MVStateModule.State.Infinity).Dispatch();
                })
            };

            ResetSubMenu("InfinityMode", testMenuItems);
            subMenu.SetActive(true);
        }

        //- VibrationTest
        void PopupVibrationSubMenu()
        {
            List<TestMenuItemBase> testMenuItems = new List<TestMenuItemBase>();
            // One button per HapticTypes value, in enum order, each vibrating with the Etc config.
            var enumerator = Enum.GetValues(typeof(HapticTypes)).GetEnumerator();

            while (enumerator.MoveNext())
            {
                object hapticTypes = enumerator.Current;
                {
                    // targetHaptic is declared inside the loop, so each button's lambda captures
                    // its own value rather than the last one.
                    var targetHaptic = (HapticTypes) hapticTypes;
                    testMenuItems.Add(TestMenuItemButton.CreateButton(targetHaptic.ToString(), Color.yellow, () =>
                    {
                        VibrationModule.VibrateDevice(targetHaptic, VibrationModule.VibrationConfig.Etc);
                    })
                    );
                }
            }

            ResetSubMenu("VibrationTest", testMenuItems);
            subMenu.SetActive(true);
        }

        //- Logic
        [Handler("Test/Change Language Left")]
        void OnChangeLanguageLeftButton(MVUIInputModule.MVUIClick msg)
        {
            // Steps back one entry, wrapping from the first to the last; with three languages,
            // index 0 becomes 2. Only the caption changes until the apply button is pressed.
            languageListIndex--;
            if (languageListIndex < 0)
            {
                languageListIndex = languageList.Count - 1;
            }

            var language = languageList[languageListIndex];
            FontManager.CheckDefaultFont(changeLanguageText).text = $"{language}\nChange Language";
        }

        [Handler("Test/Change Language Right")]
        void OnChangeLanguageRightButton(MVUIInputModule.MVUIClick msg)
        {
            // Steps forward one entry, wrapping from the last back to 0.
            languageListIndex++;
            if (languageListIndex >= languageList.Count)
            {
                languageListIndex = 0;
            }

            var language = languageList[languageListIndex];
            FontManager.CheckDefaultFont(changeLanguageText).text = $"{language}\nChange Language";
        }

        [Handler("Test/Change Language")]
        void OnChangeLanguageButton(MVUIInputModule.MVUIClick msg)
        {
            // Applies the entry the picker points at: it is stored as an int under
            // "TargetLanguage", saved at once, and then set on the repository.
            var language = languageList[languageListIndex];

            PlayerPrefs.SetInt("TargetLanguage", (int)language);
            PlayerPrefs.Save();

            LocalizationDataRepository.TargetLanguage = language;
            FlashResultText();
            Debug.Log("언어 변경: " + language);
        }

        [Handler("Test/Close Test Menu")]
        void OnCloseTestMenu(MVUIInputModule.MVUIClick msg)
        {
            // Closes the whole menu by asking the modal module to destroy this instance's game
            // object.
            ModalModule.DestroyModalInstanceMessage closeModalMsg = new ModalModule.DestroyModalInstanceMessage();
            closeModalMsg.Target = gameObject;
            GameSystem.Dispatch(closeModalMsg);
        }

        [Handler("Test/Close Test Sub Menu")]
        void OnCloseTestSubMenu(MVUIInputModule.MVUIClick msg)
        {
            // Only hides the sub-menu panel; its items stay until the next ResetSubMenu replaces
            // them.
            subMenu.SetActive(false);
        }

        //- Features
        void DeletePlayer()
        {
            Sound.SoundModule.PlayUISound(Sound.UISound.Click);

            // Deletion is behind a red confirm dialog; cancel does nothing.
            ModalModule.OpenDialogueMessage dialogueMessage = new ModalModule.OpenDialogueMessage();
            dialogueMessage.Color = FrameColor.Red;
            dialogueMessage.Description = "DELETE PLAYER?";
            dialogueMessage.ConfirmText = "OK";
            dialogueMessage.CancelText = "Cancel";
            dialogueMessage.OnConfirmAction = () =>
            {
                // On confirm, the dev registration is removed, all PlayerPrefs and the duel
                // snapshot data are deleted, and the application quits.
                new ToyModule.UnRegisterToyDev().Dispatch();

                PlayerPrefs.DeleteAll();
                DuelSnapshot.DeleteData();

                Application.Quit();
            };
            GameSystem.Dispatch(dialogueMessage);
        }

        void RestartGame()
        {
            // The result text is flashed after RestartManager.Restart returns.
            RestartManager.Restart();
            FlashResultText();
        }

        void RemoveHQBundles()
        {
            // Removes the additional asset bundles through the asset bundle module's debug-only
            // call.
            var assetBundleModule = GameSystem.FindModule<ZenviRen.AssetBundle.AssetBundleModule>();
            assetBundleModule.RemoveAllAdditional_DebugOnly();

            FlashResultText();
        }

        //- Mail
        void ClearMailList()
        {
            // When the mail module is absent nothing happens and no text is shown; otherwise the
            // result flashes in the cleanup callback.
            var mailModule = GameSystem.FindModule<MailModule>();
            if (mailModule != null)
            {
                mailModule.CleanUpMailList(() => { FlashResultText(); });
            }
        }

        //- Shop
        void ResetShop()
        {
            testingModule.ForceRefreshShop();
            FlashResultText();
        }

        //- Challenge
        void ClearUnlock()
        {
            // Sets "UnlockSkip" to 1 and unregisters any running unlock controller.
            PlayerPrefs.SetInt("UnlockSkip", 1);
            PlayerPrefs.Save();

            var unlockController = GameSystem.FindModule<Unlock.UnlockController>();
            if (unlockController != null)
            {
                GameSystem.UnregisterModule(unlockController);
            }

            FlashResultText();
        }

        void RegistUnlockController()
        {
            // The reverse of ClearUnlock: sets "UnlockSkip" to -1, registers a controller when
            // none is present, and dispatches an unlock update.
            PlayerPrefs.SetInt("UnlockSkip", -1);
            PlayerPrefs.Save();

            var unlockController = GameSystem.FindModule<Unlock.UnlockController>();
            if (unlockController == null)
            {
                GameSystem.RegisterModule(new Unlock.UnlockController());
            }

            new UnlockMessage.UpdateUnlock().Dispatch();

            FlashResultText();
        }

        //- Tutorial
        void RegisterTutorialModule()
        {
            // Registers the tutorial module only when none is found, so repeated presses do not
            // add a second one; no result text is shown.
            var tutorialModule = GameSystem.FindModule<TutorialModule>();
            if (tutorialModule == null)
            {
                GameSystem.RegisterModule(new TutorialModule());
            }
        }

        void UnlockAll()
        {
            // Same steps as ClearUnlock: the skip flag is saved and the unlock controller is
            // removed when present.
            PlayerPrefs.SetInt("UnlockSkip", 1);
            PlayerPrefs.Save();

            var unlockController = GameSystem.FindModule<Unlock.UnlockController>();
            if (unlockController != null)
            {
                GameSystem.UnregisterModule(unlockController);
            }
            FlashResultText();
        }

        void ResetTutorialShopProduct()
        {
            // Resets the tutorial shop state and clears the purchase record of the
            // "TutorialRandomBox" product; no result text is shown.
            new TutorialModule.DebugShopResetCall().Dispatch();
            testingModule.ClearShopPurchaseRecord("TutorialRandomBox");
        }

        //- Stage
        void ClearAllStages()
        {
            // Campaign, normal special ops and hard special ops progress are each set to their
            // last stage ID.
            testingModule.SetStoryProgress("story", CampaignStageDataManager.GetLastStageID());
            testingModule.SetStoryProgress("special", SpecialMissionDataManager.GetLastStageID(StageDifficulty.Normal));
            testingModule.SetStoryProgress("special_hard", SpecialMissionDataManager.GetLastStageID(StageDifficulty.Hard));

            FlashResultText();
        }

        void ResetAllStages()
        {
            // The same three progress keys are set back to their first stage IDs.
            testingModule.SetStoryProgress("story", CampaignStageDataManager.GetFirstStageID());
            testingModule.SetStoryProgress("special", SpecialMissionDataManager.GetFirstStageID(StageDifficulty.Normal));
            testingModule.SetStoryProgress("special_hard", SpecialMissionDataManager.GetFirstStageID(StageDifficulty.Hard));

            FlashResultText();
        }

        void ClearCampaignStages(string stageId)
        {
            // ToInt gives -1 here for input it cannot use, and that case returns without sending
            // anything.
            var stageIdToCleared = stageId.ToInt();
            if (stageIdToCleared == -1)
            {
                return;
            }

            testingModule.SetStoryProgress("story", stageIdToCleared);
            FlashResultText();
        }

        void ResetCampaignStages()
        {
            testingModule.SetStoryProgress("story", CampaignStageDataManager.GetFirstStageID());
            FlashResultText();
        }

        void ClearSpecialOpsStages(string stageId)
        {
            var stageIdToCleared = stageId.ToInt();
            if (stageIdToCleared == -1)
            {
                return;
            }

            // The stage's own difficulty picks the progress key: hard stages go to "special_hard",
            // all others to "special".
            var difficulty = SpecialMissionDataManager.GetStageDifficultyByID(stageIdToCleared);
            if (difficulty == StageDifficulty.Hard)
            {
                testingModule.SetStoryProgress("special_hard", stageIdToCleared);
            }
            else
            {
                testingModule.SetStoryProgress("special", stageIdToCleared);
            }

            FlashResultText();
        }

        void ResetSpecialOpsStages()
        {
            testingModule.SetStoryProgress("special", SpecialMissionDataManager.GetFirstStageID(StageDifficulty.Normal));
            testingModule.SetStoryProgress("special_hard", SpecialMissionDataManager.GetFirstStageID(StageDifficulty.Hard));
            FlashResultText();
        }

        IEnumerator ClearOperationStages(string stageIdToClear)
        {
            // Starting point is the highest finished trial stage, or the first table key when the
            // query fails.
            var result = new StoryHistoryModule.GetMaxFinishedQuery(DuelType.Trial, StageDifficulty.Normal);
            var lastFinished =
                result.Query()
                    ? result.LastID
                    : DB.OperationDataManager.OperationDataTable.Keys.First();
            var clearTo = 0;
            // When parsing fails clearTo stays 0, so no stage falls in the range and the loop does
            // nothing.
            int.TryParse(stageIdToClear, out clearTo);

            // Stages after lastFinished up to and including clearTo are cleared one at a time in
            // table key order; example: last finished 3 and target 5 play 4 and then 5.
            foreach (var stageId in DB.OperationDataManager.OperationDataTable.Keys.Where(x => x > lastFinished && x <= clearTo).ToList())
            {
                if (stageId >= lastFinished)
                {
                    var storyModule = GameSystem.FindModule<StoryModule>();
                    var deckModule = GameSystem.FindModule<DeckModule>();
                    // Each stage is started with the current deck and, once started, finished at
                    // once as a win with a dummy record and three true flags.
                    storyModule.Start(DuelType.Trial, StageDifficulty.Normal, stageId, deckModule.CurrentDeckIndex,
                        () =>
                        {
                            storyModule = GameSystem.FindModule<StoryModule>();
                            // The module is looked up again inside the callback rather than
                            // reusing the outer reference.
                            storyModule.Finish(
                                DuelType.Trial, StageDifficulty.Normal, stageId,
                                DuelFinishRecord.CreateDummy(true),
                                new List<bool>() { true, true, true },
                                () =>
                                {
                                    // Each success, start failure and finish failure dispatches a
                                    // WaitRPCResultMessage, which the loop below waits on before
                                    // the next stage.
                                    FlashResultText();
                                    new WaitRPCResultMessage().DispatchResult(true);
                                },
                                () =>
                                {
                                    new WaitRPCResultMessage().DispatchResult(false);
                                });
                        },
                        () =>
                        {
                            new WaitRPCResultMessage().DispatchResult(false);
                        });
                }

                // Suspends the coroutine until the result message for this stage arrives.
                var waitMsg = WaitFor.Message<WaitRPCResultMessage>();
                yield return waitMsg;

                // A failed stage stops the loop, so later stages in the range are not attempted.
                if (waitMsg.Msg.Success == false)
                {
                    break;
                }
            }
        }

        void ResetOperationStages()
        {
            testingModule.ForceResetOperation();
            FlashResultText();
        }

        void ResetEventMode()
        {
            testingModule.ResetEventMode();
            FlashResultText();
        }

        void ResetInfinityMode()
        {
            testingModule.ForceResetInfinity();
            FlashResultText();
        }

        //- Arena
        void IncreaseArenaWin()
        {
            // The last-tier check decides which call records the win.
            RankingArenaModule rankingArenaModule = GameSystem.FindModule<RankingArenaModule>();
            // At the last tier, the testing module's arena win call is used instead of the ranked
            // win call.
            if (rankingArenaModule.IsLastTier())
            {
                // test only! - Adjust win count without increasing trophy
                testingModule.IncreaseRankingArenaWin();
            }
            else
            {
                // increase win count and tropy
                new RankingManagerModule.IncreaseWinCall().Dispatch();
            }

            // The result text is shown in both branches.
            FlashResultText();
        }

        void IncreaseArenaLose()
        {
            // can decrease star, increase defeat
            RankingArenaModule rankingArenaModule = GameSystem.FindModule<RankingArenaModule>();
            // At the last tier, nothing is sent (there is no arena loss call). Only the result
            // text is shown.
            if (rankingArenaModule.IsLastTier())
            {
            }
            else
            {
                // increase lose count
                new RankingManagerModule.IncreaseLoseCall().Dispatch();
            }

            FlashResultText();
        }

        void ClearArenaRecord()
        {
            new RankingManagerModule.ClearRecordCall().Dispatch();
            FlashResultText();
        }

        void ResetArenaRecentMatch()
        {
            testingModule.ResetRecentArenaMatch();
            FlashResultText();
        }

        void SetArenaTier(string popupValue)
        {
            // Expects the "tierKey/star/..." format built in PopupArenaSubMenu; only fields 0 and
            // 1 are read.
            var split = popupValue.Split('/');
            var tierKey = split[0];
            // A non-numeric star field shows a half-second error and sends nothing.
            if (!int.TryParse(split[1], out int star))
            {
                FlashResultText("Star Count Parse Error", 0.5f);
                return;
            }

            var tierData = PVPTierDataRepository.Find(tierKey);
            if (tierData == null)
            {
                FlashResultText("PVP Tier Data Not Found", 0.5f);
                return;
            }

            // The star count is capped at the tier's Trophy value, so a star above it is sent as
            // the tier maximum.
            testingModule.SetRankingPVPTier(tierData.Name, Math.Min(tierData.Trophy, star));
            FlashResultText();
        }

        //- Challenge
        void SetChallengeScore(string score)
        {
            // Returns without any message when challenge is not playable; ShowMessage is false so
            // the query itself stays quiet too.
            var query = new ChallengeModule.Playable { ShowMessage = false };
            if (!query.Query())
            {
                return;
            }

            var module = GameSystem.FindModule<ChallengeModule>();
            // A present module with an empty tier also stops here; when the module is not found
            // this check is passed.
            if (module != null && module.MyTier.IsNullOrEmpty())
            {
                return;
            }

            // Non-numeric input is ignored, also without a message.
            if (!int.TryParse(score, out int scoreInt))
            {
                return;
            }

            testingModule.SetChallengeScore(scoreInt);
            FlashResultText();
        }

        void SetChallengeWinCount(string count)
        {
            // Same gates as SetChallengeScore, in the same order, before the daily win count is
            // set.
            var query = new ChallengeModule.Playable { ShowMessage = false };
            if (!query.Query())
            {
                return;
            }

            var module = GameSystem.FindModule<ChallengeModule>();
            if (module != null && module.MyTier.IsNullOrEmpty())
            {
                return;
            }

            if (!int.TryParse(count, out int countInt))
            {
                return;
            }

            testingModule.SetChallengeDailyWinCount(countInt);
            FlashResultText();
        }
    }
}
