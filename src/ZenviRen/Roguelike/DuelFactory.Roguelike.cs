/*
 * Fills the roguelike hooks of DuelFactory: starts a scripted duel of type Roguelike from a stage
 * row and feeds the duel the run's deck, maximum Hp, stage number and duel module.
 */
using System.Collections.Generic;
using EvtaRel;
using Melvezo;
using ZenviRen.Roguelike;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The roguelike mode's duels.
    /// </summary>
    public static partial class DuelFactory {

        public static void CreateDuel(RoguelikeStageData roguelikeStageData) {
            CreateScriptedDuel(EvtaRel.Duel.DuelType.Roguelike, roguelikeStageData);
        }

        static partial void GetRoguelikeStatus(ref DeckInfo deckInfo, ref int maxHp) {
            var roguelikeModule = GameSystem.FindModule<RoguelikeModule>();
            // Deck and MaxHp come from the current run's UserStatus, so a run must have started
            // first.
            deckInfo = roguelikeModule.UserStatus.DeckInfo;
            maxHp = roguelikeModule.UserStatus.MaxHp;
        }

        static partial void GetRoguelikeStageNumber(int stageId, ref int stageNumber) {
            stageNumber = RoguelikeDataRepository.GetStageData(stageId).Number;
        }

        static partial void AddRoguelikeDuelModule(List<IModule> modules) {
            modules.Add(new RoguelikeDuelModule());
        }
    }
}
