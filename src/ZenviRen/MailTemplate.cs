/*
 * Mail template keys as string constants, each equal to its own name; const values are compiled
 * into the code that uses them, so changing one means rebuilding its users.
 */
namespace ZenviRen
{
    /// <summary>
    /// メールテンプレートのキー
    /// </summary>
    public static class MailTemplate
    {
        public const string RANKING_PVP_WIN_REWARD = "RANKING_PVP_WIN_REWARD";
        public const string RANKING_PVP_LOSE_REWARD = "RANKING_PVP_LOSE_REWARD";
        public const string RANKING_PVP_SEASON_REWARD = "RANKING_PVP_SEASON_REWARD";
        public const string RANKING_PVP_PROMOTE_REWARD = "RANKING_PVP_PROMOTE_REWARD";
        public const string RANKING_PVP_DAILY_REWARD = "RANKING_PVP_DAILY_REWARD";
        /// <summary>
        /// Lab arena keys match the ranking PVP set, except that there is no daily reward.
        /// </summary>
        public const string LAB_ARENA_WIN_REWARD = "LAB_ARENA_WIN_REWARD";
        public const string LAB_ARENA_LOSE_REWARD = "LAB_ARENA_LOSE_REWARD";
        public const string LAB_ARENA_SEASON_REWARD = "LAB_ARENA_SEASON_REWARD";
        public const string LAB_ARENA_PROMOTE_REWARD = "LAB_ARENA_PROMOTE_REWARD";
        /// <summary>
        /// Random PVP and friend PVP keys cover only win and lose.
        /// </summary>
        public const string RANDOM_PVP_WIN_REWARD = "RANDOM_PVP_WIN_REWARD";
        public const string RANDOM_PVP_LOSE_REWARD = "RANDOM_PVP_LOSE_REWARD";
        /// <summary>
        /// Challenge keys repeat the full ranking PVP set: win, lose, season, promote and daily.
        /// </summary>
        public const string CHALLENGE_WIN_REWARD = "CHALLENGE_WIN_REWARD";
        public const string CHALLENGE_LOSE_REWARD = "CHALLENGE_LOSE_REWARD";
        public const string CHALLENGE_SEASON_REWARD = "CHALLENGE_SEASON_REWARD";
        public const string CHALLENGE_PROMOTE_REWARD = "CHALLENGE_PROMOTE_REWARD";
        public const string CHALLENGE_DAILY_REWARD = "CHALLENGE_DAILY_REWARD";
        public const string FRIEND_PVP_WIN_REWARD = "FRIEND_PVP_WIN_REWARD";
        public const string FRIEND_PVP_LOSE_REWARD = "FRIEND_PVP_LOSE_REWARD";
        /// <summary>
        /// Stage keys likewise cover only win and lose.
        /// </summary>
        public const string STAGE_WIN_REWARD = "STAGE_WIN_REWARD";
        public const string STAGE_LOSE_REWARD = "STAGE_LOSE_REWARD";
        /// <summary>
        /// Subscription rewards come in a level-up form and a daily form.
        /// </summary>
        public const string LEVEL_UP_SUBSCRIPTION_REWARD = "LEVEL_UP_SUBSCRIPTION_REWARD";
        public const string DAILY_SUBSCRIPTION_REWARD = "DAILY_SUBSCRIPTION_REWARD";
        /// <summary>
        /// This key and CARD_DONATED are the only ones without a REWARD suffix.
        /// </summary>
        public const string SHOP_ITEM_PURCHASED = "SHOP_ITEM_PURCHASED";
        public const string CUMULATIVE_REWARD = "CUMULATIVE_REWARD";
        public const string COLLECTION_REWARD = "COLLECTION_REWARD";
        public const string DAILYMISSION_REWARD = "DAILYMISSION_REWARD";
        public const string GRIND_REWARD = "GRIND_REWARD";
        public const string COUPON_REWARD = "COUPON_REWARD";
        public const string EVENT_QUEST_REWARD = "EVENT_QUEST_REWARD";
        public const string EXTRA_EXP_REWARD = "EXTRA_EXP_REWARD";
        public const string CARD_DONATED = "CARD_DONATED";
    }
}
