/*
 * Declares most of DB's table repositories and the two loaders that fill them. LoadAppTables runs
 * at the end of PreAssetBundleInit and builds the repositories read from the app bundle, plus the
 * tutorial and video tables. LoadBundleTables runs from PostAssetBundleInit, just before
 * IsInitialized turns true, and builds the repositories of the downloaded bundles, the shop and
 * the operation table. Each call constructs fresh instances and overwrites the static properties,
 * so a repeated init replaces every table it covers. The two partial methods let other parts of DB
 * hook their own tables into these loaders.
 */
using ZenviRen.Repositories;

namespace ZenviRen.Data
{
    public static partial class DB
    {
        /// <summary>
        /// The setters are private, so only DB's own parts assign these, through the loaders below;
        /// each stays null until its loader has run.
        /// </summary>
        public static PresentationDataRepository PresentationDataRepository { get; private set; }
        public static CutsceneDataRepository CutsceneDataRepository { get; private set; }
        public static CampaignStageDataManager CampaignStageDataManager { get; private set; }
        public static SpecialMissionDataManager SpecialMissionDataManager { get; private set; }
        public static InfinityModeDataRepository InfinityModeDataRepository { get; private set; }
        public static EventModeDataRepository EventModeDataRepository { get; private set; }
        public static CompetitiveArenaDataRepository CompetitiveArenaDataRepository { get; private set; }
        public static PVPMainRuleLaboratoryDataRepository PVPMainRuleLaboratoryDataRepository { get; private set; }
        public static PVPTierDataRepository PVPTierDataRepository { get; private set; }
        public static TipSentenceDataRepository TipSentenceDataRepository { get; private set; }
        public static ModeGuideDataRepository ModeGuideDataRepository { get; private set; }
        public static LeaderSpeechDataRepository LeaderSpeechDataRepository { get; private set; }
        public static MissionObjectiveDataRepository MissionObjectiveDataRepository { get; private set; }
        public static MissionTargetDataRepository MissionTargetDataRepository { get; private set; }
        public static RewardDataRepository RewardDataRepository { get; private set; }
        public static AdvancedArenaDataRepository AdvancedArenaDataRepository { get; private set; }
        public static SubObjectiveDataRepository SubObjectiveDataRepository { get; private set; }
        public static ShopItemDataRepository ShopItemDataRepository { get; private set; }
        public static RandomBoxDataRepository RandomBoxDataRepository { get; private set; }
        public static CardRarityDataRepository CardRarityDataRepository { get; private set; }
        public static CardRenewalDataRepository CardRenewalDataRepository { get; private set; }
        public static SynergyIconDataRepository SynergyIconDataRepository { get; private set; }
        public static QuickExitButtonOptionRepository QuickExitButtonOptionRepository { get; private set; }

        /// <summary>
        /// The tables of the app bundle.
        /// </summary>
        static void LoadAppTables()
        {
            // Runs at the end of PreAssetBundleInit, after CommonConstants, TurnTime, localization
            // and the duel repositories are loaded.
            PresentationDataRepository = new PresentationDataRepository();
            CutsceneDataRepository = new CutsceneDataRepository();
            TipSentenceDataRepository = new TipSentenceDataRepository();
            LeaderSpeechDataRepository = new LeaderSpeechDataRepository();
            // TutorialDataRepository is declared in DB.Tutorial.cs but is built here, with the
            // app-bundle tables.
            TutorialDataRepository = new TutorialDataRepository();
            // DB.Youtube.cs gives this partial method its body, which builds
            // YoutubeDataRepository.
            LoadYoutubeTable();
        }

        /// <summary>
        /// The tables that come with the downloaded bundles.
        /// </summary>
        static void LoadBundleTables()
        {
            // Runs from PostAssetBundleInit, and IsInitialized turns true only after this returns,
            // so an exception in any constructor here leaves it false.
            CampaignStageDataManager = new CampaignStageDataManager();
            SpecialMissionDataManager = new SpecialMissionDataManager();
            InfinityModeDataRepository = new InfinityModeDataRepository();
            EventModeDataRepository = new EventModeDataRepository();
            EventQuestDataRepository = new EventQuestDataRepository();
            CompetitiveArenaDataRepository = new CompetitiveArenaDataRepository();
            PVPMainRuleLaboratoryDataRepository = new PVPMainRuleLaboratoryDataRepository();
            PVPTierDataRepository = new PVPTierDataRepository();
            ModeGuideDataRepository = new ModeGuideDataRepository();
            MissionObjectiveDataRepository = new MissionObjectiveDataRepository();
            MissionTargetDataRepository = new MissionTargetDataRepository();
            RewardDataRepository = new RewardDataRepository();
            AdvancedArenaDataRepository = new AdvancedArenaDataRepository();
            SubObjectiveDataRepository = new SubObjectiveDataRepository();
            ShopItemDataRepository = new ShopItemDataRepository();
            RandomBoxDataRepository = new RandomBoxDataRepository();
            // ShopDataRepository's property is declared in DB.Shop.cs.
            ShopDataRepository = new ShopDataRepository();
            CardRarityDataRepository = new CardRarityDataRepository();
            CardRenewalDataRepository = new CardRenewalDataRepository();
            SynergyIconDataRepository = new SynergyIconDataRepository();
            QuickExitButtonOptionRepository = new QuickExitButtonOptionRepository();
            // Builds OperationDataManager through the body in DB.Operation.cs, after every other
            // bundle table here is set.
            LoadOperationTable();
        }

        /// <summary>
        /// DB.Operation.cs, built once the trial ladder's server side (StoryModule) is.
        /// </summary>
        static partial void LoadOperationTable();

        /// <summary>
        /// DB.Youtube.cs, built with the video popups.
        /// </summary>
        static partial void LoadYoutubeTable();
    }
}
