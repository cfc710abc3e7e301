using System.Collections.Generic;
using IxmeZa;
using ZenviRen.Repositories;

namespace ZenviRen.Data
{
    /// <summary>
    /// The game's tables. PreAssetBundleInit loads the tables of the app bundle, which a duel
    /// reads; PostAssetBundleInit runs once the other bundles are settled and marks the DB
    /// initialized. Each step builds its repositories anew. Callers reach the members as
    /// DB.CardDataRepository or through "using static ZenviRen.Data.DB".
    /// </summary>
    public static partial class DB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Named integer constants, such as "LeaderHpDefault" or "InitialResourceDefault".
        /// </summary>
        public static Dictionary<string, int> CommonConstants { get; private set; }

        /// <summary>
        /// Seconds each turn lasts, index 0 being the first turn; turns past the end use the last
        /// entry.
        /// </summary>
        public static List<int> TurnTime { get; private set; }

        public static CardDataRepository CardDataRepository { get; private set; }
        public static LeaderDataRepository LeaderDataRepository { get; private set; }
        public static TriggerDataRepository TriggerDataRepository { get; private set; }
        public static SynergyDataRepository SynergyDataRepository { get; private set; }
        public static AIDataRepository AIDataRepository { get; private set; }
        public static BattleConfigDataRepository BattleConfigDataRepository { get; private set; }
        public static InitialDeckDataRepository InitialDeckDataRepository { get; private set; }
        public static CardLevelUpRepository CardLevelUpRepository { get; private set; }
        public static CardLevelEnhanceDataRepository CardLevelEnhanceDataRepository { get; private set; }
        public static CosmicFragmentDropRatioDataRepository CosmicFragmentDropRatioDataRepository { get; private set; }

        public static void PreAssetBundleInit()
        {
            IsInitialized = false;

            CommonConstants = BundleResources.LoadEncodedJson<Dictionary<string, int>>("Data/CommonConstants");
            TurnTime = BundleResources.LoadEncodedJson<List<int>>("Data/TurnTime");
            LocalizationDataRepository.Initialize();

            CardDataRepository = new CardDataRepository();
            LeaderDataRepository = new LeaderDataRepository();
            TriggerDataRepository = new TriggerDataRepository();
            SynergyDataRepository = new SynergyDataRepository();
            AIDataRepository = new AIDataRepository();
            BattleConfigDataRepository = new BattleConfigDataRepository();
            InitialDeckDataRepository = new InitialDeckDataRepository();
            CardLevelUpRepository = new CardLevelUpRepository();
            CardLevelEnhanceDataRepository = new CardLevelEnhanceDataRepository();
            CosmicFragmentDropRatioDataRepository = new CosmicFragmentDropRatioDataRepository();
            AttendanceRewardDataRepository = new AttendanceRewardDataRepository();
            LoadAppTables();
        }

        public static void PostAssetBundleInit()
        {
            LoadBundleTables();
            IsInitialized = true;
        }
    }
}
