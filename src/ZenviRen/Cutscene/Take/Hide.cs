/*
 * Hides characters and, on the battlefield, other interface parts named in comma-separated
 * strings. The public CreateShots picks an overload by the dialogue's runtime type, checking
 * WorldmapDialogue, then BattlefieldDialogue, then GeneralDialogue, and queues no shot for any
 * other dialogue. The worldmap and general overloads only hide character boxes. The battlefield
 * overload also reads Leaders and ETC. Each overload queues a single shot, and the names it
 * captures are parsed while shots are built.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class Hide : TakeBase
    {
        [JsonProperty]
        public string Characters;

        /// <summary>
        /// Leaders is matched by substring, so "MyLeader,OpponentLeader" hides both leaders; a null
        /// value counts as empty.
        /// </summary>
        [JsonProperty]
        public string Leaders;

        /// <summary>
        /// Comma-separated battlefield keywords. Unknown keywords are ignored, and "*" hides a
        /// fixed set of parts.
        /// </summary>
        [JsonProperty]
        public string ETC;

        /// <summary>
        /// Direct is passed only to the battlefield, library and resource HUD hide calls.
        /// </summary>
        [JsonProperty]
        public bool Direct;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            if (dialogue is WorldmapDialogue worldmapDialogue)
            {
                CreateShots(controller, worldmapDialogue);
            }
            else if (dialogue is BattlefieldDialogue battlefieldDialogue)
            {
                CreateShots(controller, battlefieldDialogue);
            }
            else if (dialogue is GeneralDialogue generalDialogue)
            {
                CreateShots(controller, generalDialogue);
            }
        }

        private void CreateShots(CutsceneController controller, WorldmapDialogue dialogue)
        {
            controller.AddShot(() => { dialogue.HideBox(GetCharacters()); });
        }

        private void CreateShots(CutsceneController controller, BattlefieldDialogue dialogue)
        {
            // These values are computed before the shot is queued and captured by the closure, so
            // later changes to the string fields do not change what the shot hides.
            var characters = GetCharacters();
            var leaders = Leaders ?? string.Empty;
            var etcItems = SplitETC();

            controller.AddShot(() =>
            {
                // The box call is skipped when no names remain, for example when Characters is
                // null or ",,".
                if (characters.Count > 0)
                {
                    dialogue.HideBox(characters);
                }

                // Because of substring matching, a leader named both here and in ETC is hidden
                // twice.
                if (leaders.Contains("MyLeader"))
                {
                    dialogue.HideLeader(false);
                }

                if (leaders.Contains("OpponentLeader"))
                {
                    dialogue.HideLeader(true);
                }

                foreach (var rawItem in etcItems)
                {
                    // SplitETC only drops empty entries, so trimming happens here and " MyHUD"
                    // still matches.
                    var item = rawItem.Trim();

                    switch (item)
                    {
                        case "MyLeader":
                            dialogue.HideLeader(false);
                            break;
                        case "OpponentLeader":
                            dialogue.HideLeader(true);
                            break;
                        case "MyHUD":
                            dialogue.HideHUD(false, false);
                            break;
                        case "MyEffectHUD":
                            dialogue.HideHUD(false, true);
                            break;
                        case "OpponentHUD":
                            dialogue.HideHUD(true, false);
                            break;
                        case "OpponentEffectHUD":
                            dialogue.HideHUD(true, true);
                            break;
                        case "MyLifeGauge":
                            dialogue.HideLifeGauge(false);
                            break;
                        case "OpponentLifeGauge":
                            dialogue.HideLifeGauge(true);
                            break;
                        case "MyHand":
                            dialogue.HideHand();
                            break;
                        case "Battlefield":
                            dialogue.HideBattlefield(Direct);
                            break;
                        case "Library":
                            dialogue.HideLibrary(Direct);
                            break;
                        case "MyResourceHud":
                            dialogue.HideResourceHud(false, Direct);
                            break;
                        case "OpponentResourceHud":
                            dialogue.HideResourceHud(true, Direct);
                            break;
                        case "DetailCard":
                            dialogue.HideDetailCard();
                            break;
                        // The wildcard hides both leaders, both non-effect HUDs, the hand, the
                        // battlefield, the library and the detail card. It does not touch life
                        // gauges, effect HUDs or resource HUDs.
                        case "*":
                            dialogue.HideLeader(false);
                            dialogue.HideLeader(true);
                            dialogue.HideHUD(false, false);
                            dialogue.HideHUD(true, false);
                            dialogue.HideHand();
                            dialogue.HideBattlefield(Direct);
                            dialogue.HideLibrary(Direct);
                            dialogue.HideDetailCard();
                            break;
                    }
                }
            });
        }

        private void CreateShots(CutsceneController controller, GeneralDialogue dialogue)
        {
            controller.AddShot(() => { dialogue.HideBox(GetCharacters()); });
        }

        /// <summary>
        /// Splits Characters on commas, drops empty entries and trims each name; null gives an
        /// empty list. HideAndShow also uses this to collect the characters to hide.
        /// </summary>
        public List<string> GetCharacters()
        {
            var characters = Characters ?? string.Empty;
            var characterList = new List<string>();

            foreach (var item in characters.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                characterList.Add(item.Trim());
            }

            return characterList;
        }

        /// <summary>
        /// Returns untrimmed entries, so the caller must trim them.
        /// </summary>
        private string[] SplitETC()
        {
            var etc = ETC ?? string.Empty;
            return etc.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The take is skippable only when ETC is null or empty, so any ETC keyword makes it not
        /// skippable.
        /// </summary>
        public override bool IsSkippable()
        {
            return string.IsNullOrEmpty(ETC);
        }
    }
}
