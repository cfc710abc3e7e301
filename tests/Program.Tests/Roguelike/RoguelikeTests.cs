/*
 * Plays the roguelike mode end to end and checks its rules. One test builds the scene's object
 * tree by hand and registers it under the scene name, so entering the Roguelike state lays it out.
 * It then plays a run through a node button, the confirm popup, a forced duel win and the
 * deck-revise popup. The other tests build chapters directly from EventChapter to check how their
 * pages are laid out, and apply event cuts to the module's UserStatus to check HP and held
 * power-ups. The helpers create children by exact name, since the scene code and the tests' own
 * lookups find objects by path.
 */
using System;
using System.Linq;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen.Roguelike;


namespace Program.Tests.Roguelike
{
    public class RoguelikeTests
    {
        /// <summary>
        /// Creates a named object under the parent; every object in the scene is found again by its
        /// name and path.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }

        /// <summary>
        /// A button with a Text child, so GetComponentInChildren&lt;Text&gt; can read its label, as
        /// the candidate check does.
        /// </summary>
        static GameObject TextButton(GameObject parent, string name)
        {
            var button = Child(parent, name);
            button.AddComponent<Button>();
            Child(button, "Text").AddComponent<Text>();
            return button;
        }

        /// <summary>
        /// The roguelike scene as its scene file holds it: a button template per event type, the
        /// run's texts and the revise-deck popup.
        /// </summary>
        static void LayOutRoguelikeScene()
        {
            // The root name that every GameObject.Find path in these tests starts with.
            var canvas = new GameObject("RoguelikeCanvas");
            var popup = Child(canvas, "ReviseDeckPopup");
            var window = Child(popup, "Window");
            // Three candidate buttons for the swap offer; the run test picks Candidate1.
            for (int i = 0; i < 3; ++i)
                TextButton(window, "Candidate" + i);
            var myDeck = Child(window, "MyDeck");
            // One button per deck slot, up to the deck's maximum card count; the run test swaps
            // into Card4.
            for (int i = 0; i < EvtaRel.Duel.Deck.MaxCardCount; ++i)
                TextButton(myDeck, "Card" + i);
            Child(window, "SelectionIndicator");
            Child(window, "SkipButton").AddComponent<Button>();
            popup.AddComponent<ReviseDeckPopup>();

            var main = Child(canvas, "RoguelikeSceneMain");
            var buttons = Child(main, "EventCutButtons");
            // One template button for each RoguelikeEventType name, named after the type, such as
            // DuelNormalEventNodeButton.
            foreach (var type in Enum.GetNames(typeof(RoguelikeEventType)))
                TextButton(buttons, type + "EventNodeButton");
            foreach (var name in new[] { "PageNumberText", "HpText", "PowerUpText" })
                Child(main, name).AddComponent<Text>();
            main.AddComponent<RoguelikeSceneMain>();
        }

        static Button[] NodeButtons()
        {
            var container = GameObject.Find("RoguelikeCanvas/RoguelikeSceneMain/EventCutButtons").transform;
            // Only active children whose names end in "(Clone)" are kept, which leaves out the
            // templates themselves and counts only the node buttons made for the current page.
            return Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i))
                .Where(t => t.gameObject.activeSelf && t.name.EndsWith("(Clone)"))
                .Select(t => t.GetComponent<Button>()).ToArray();
        }

        static void Confirm(TestHost host)
        {
            Transform confirm = null;
            // Polls every ConfirmCancelPopup until one has a ConfirmButton that is active in the
            // hierarchy; the lambda stores it in confirm, so the click below uses the button that
            // was found.
            host.Wait(() => (confirm = UnityEngine.Object.FindObjectsOfType(typeof(ZenviRen.UI.Modal.ConfirmCancelPopup)).Cast<ZenviRen.UI.Modal.ConfirmCancelPopup>()
                .Select(p => p.transform.Find("ConfirmButton")).FirstOrDefault(b => b != null && b.gameObject.activeInHierarchy)) != null);
            confirm.GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// From the main menu into a roguelike run; its first page's duel, fought with the
        /// run's deck and HP, and back on the next page a won duel's reward swaps a deck card.
        /// </summary>
        [Fact]
        public void ARunsDuelIsFoughtWithTheRunsDeckAndItsRewardRevisesTheDeck()
        {
            using (var host = new TestHost())
            {
                // Registered before the switch, so that entering the Roguelike state runs
                // LayOutRoguelikeScene to build the scene.
                EngineHost.RegisterScene("RoguelikeScene", LayOutRoguelikeScene);
                host.SwitchAndWait(() => new MVStateModule.SwitchToRoguelike().Dispatch(), MVStateModule.State.Roguelike);

                var roguelike = GameSystem.FindModule<RoguelikeModule>();
                var main = GameObject.Find("RoguelikeCanvas/RoguelikeSceneMain").transform;
                Assert.Equal("#1", main.Find("PageNumberText").GetComponent<Text>().text);
                Assert.Equal("30/30", main.Find("HpText").GetComponent<Text>().text);
                // The first page holds a single node, the normal duel.
                var first = Assert.Single(NodeButtons());
                Assert.Equal("DuelNormalEventNodeButton(Clone)", first.name);

                // The duel node, confirmed: a roguelike duel with the run's deck and HP.
                roguelike.UserStatus.SetHp(22);
                first.onClick.Invoke();
                // Clicking the node opens the confirm popup; confirming it is what moves the state
                // to Duel.
                host.SwitchAndWait(() => Confirm(host), MVStateModule.State.Duel);
                var duelModule = GameSystem.FindModule<ZenviRen.DuelModule>();
                Assert.Equal("RoguelikeDuelModule", duelModule.GetType().Name);
                Assert.Equal(EvtaRel.Duel.DuelType.Roguelike, duelModule.Duel.DuelType);
                Assert.Equal("SpiderManPeterParker", roguelike.UserStatus.DeckInfo.LeaderCard);
                host.Wait(() => duelModule.Duel.UserPlayer.HP == 22);

                // Won (as the debug menu's win does): back on the run's next page, with the HP the
                // duel ended with, where the duel's reward offers one swap.
                duelModule.AddDuelAction(new EvtaRel.Duel.Action.DuelActionForceDuelWinScript(duelModule.Duel.MyPlayerNo));
                // The Roguelike state is entered twice: once at the start and once on coming back
                // from the duel; the 900 passed to Wait is a wider limit for this step than the
                // default.
                host.Wait(() => host.Entered.Count(s => s == MVStateModule.State.Roguelike) == 2, 900);
                Assert.Equal(22, roguelike.UserStatus.Hp);
                main = GameObject.Find("RoguelikeCanvas/RoguelikeSceneMain").transform;
                Assert.Equal("#2", main.Find("PageNumberText").GetComponent<Text>().text);
                Assert.Equal(3, NodeButtons().Length);
                var window = GameObject.Find("RoguelikeCanvas/ReviseDeckPopup/Window").transform;
                // The revise popup is the window's parent, so the test waits for that popup object
                // to turn active.
                host.Wait(() => window.parent.gameObject.activeSelf);

                var candidate = window.Find("Candidate1");
                string offered = candidate.GetComponentInChildren<Text>().text;
                candidate.GetComponent<Button>().onClick.Invoke();
                // With a candidate chosen, clicking a deck slot swaps the offered card into that
                // slot (index 4) and closes the popup.
                window.Find("MyDeck/Card4").GetComponent<Button>().onClick.Invoke();
                Assert.Equal(offered, roguelike.UserStatus.DeckInfo.Cards[4].CardName);
                Assert.False(window.parent.gameObject.activeSelf);

                // A lost duel starts the run over.
                host.SwitchAndWait(() => new MVStateModule.SwitchToRoguelike { IsReset = true }.Dispatch(), MVStateModule.State.Roguelike);
                // After the reset, the first deck card is that of the starting deck again and the
                // page number goes back to #1.
                Assert.Equal("WaspJanetVanDyne", roguelike.UserStatus.DeckInfo.Cards[0].CardName);
                Assert.Equal("#1", GameObject.Find("RoguelikeCanvas/RoguelikeSceneMain/PageNumberText").GetComponent<Text>().text);
            }
        }
            /// <summary>
        /// A chapter's eight pages: a duel to open, three nodes on each of pages 2-6 with one
        /// avoidable duel among them, a rest before the boss, and the boss last.
        /// </summary>
        [Fact]
        public void AChapterIsLaidOutFromTheStageTableWithTheBossLast()
        {
            using (var host = new TestHost())
            {
                // One shuffled dispenser, built from all power-up data with each entry wrapped as
                // PowerUp_0, is shared by both chapters.
                var powerUps = new IxmeZa.ShuffledDispensor<PowerUpBase>(RoguelikeDataRepository.GetPowerUpDataList().Select(d => (PowerUpBase)new PowerUp_0(d)).ToList());
                // Lays out a chapter with a minor boss and one with a main boss; the same page
                // rules must hold for both.
                foreach (bool isMainBoss in new[] { false, true })
                {
                    var chapter = new EventChapter(isMainBoss, powerUps);
                    var pages = new System.Collections.Generic.List<EventCut[]>();
                    do
                    {
                        // SetupNextPage runs before each read and the loop stops once IsCleared is
                        // true, so 8 pages means eight SetupNextPage calls.
                        chapter.SetupNextPage();
                        var cuts = new System.Collections.Generic.List<EventCut>();
                        foreach (var cut in chapter.GetCurrentPage())
                            cuts.Add(cut);
                        pages.Add(cuts.ToArray());
                    } while (!chapter.IsCleared());

                    Assert.Equal(8, pages.Count);
                    Assert.Equal(RoguelikeEventType.DuelNormal, Assert.Single(pages[0]).Type);
                    Assert.All(pages.Skip(1).Take(5), p => Assert.Equal(3, p.Length));
                    Assert.Single(pages.SelectMany(p => p), c => c.Type == RoguelikeEventType.DuelAvoidable);
                    Assert.Equal(RoguelikeEventType.Rest, pages[6][0].Type);
                    // The cast shows that the boss is a duel cut, which carries the StageData read
                    // below.
                    var boss = (DuelEventCut)Assert.Single(pages[7]);
                    Assert.Equal(isMainBoss ? RoguelikeEventType.DuelMainBoss : RoguelikeEventType.DuelMinorBoss, boss.Type);
                    // The boss's stage ID, looked up in the repository, must give back the same
                    // boss type, so the stage table agrees with the page.
                    Assert.Equal(boss.Type, RoguelikeDataRepository.GetStageData(boss.StageData.ID).Type);
                    // The rest, and six events: four hidden, two deck rebuilds.
                    var events = pages.SelectMany(p => p).Where(c => !(c is DuelEventCut)).ToList();
                    Assert.Equal(7, events.Count);
                }
            }
        }

        /// <summary>
        /// The run's powers: a rest heals up to the maximum, a held deck-rebuild power-up cancels
        /// every HP change, and full recovery works once.
        /// </summary>
        [Fact]
        public void HeldPowerUpsChangeWhatTheRunsEventsDo()
        {
            using (var host = new TestHost())
            {
                new MVStateModule.SwitchToRoguelike().Dispatch();
                var roguelike = GameSystem.FindModule<RoguelikeModule>();
                var status = roguelike.UserStatus;
                var data = RoguelikeDataRepository.GetPowerUpDataList().ToDictionary(d => d.PowerUpID);

                status.SetHp(5);
                // A rest taken at 5 HP brings the HP to MaxHp.
                new RestEventCut().Process(roguelike);
                Assert.Equal(status.MaxHp, status.Hp);

                var fullRecovery = new PowerUp_C1(data["C1"]);
                // Processing the power-up cut gives the status the held C1 power-up.
                new PowerUpEventCut(fullRecovery).Process(roguelike);
                status.SetHp(5);
                // The first ProcessPowerUp call with HP at 5 restores the full maximum; the second
                // call, again from 5, leaves HP at 5, so C1 works once.
                status.ProcessPowerUp(null);
                Assert.Equal(status.MaxHp, status.Hp);
                status.SetHp(5);
                status.ProcessPowerUp(null);
                Assert.Equal(5, status.Hp);

                // With D held, a rest taken at 5 HP (left at 5 by the step above) changes nothing.
                new PowerUpEventCut(new PowerUp_D(data["D"])).Process(roguelike);
                new RestEventCut().Process(roguelike);
                Assert.Equal(5, status.Hp);
            }
        }
    }
}
