/*
 * Gives DB three cached repositories, for guild tables, server constants and censored words, each
 * created by its property's first get.
 */
using ZenviRen.Repositories;

namespace ZenviRen.Data
{
    public static partial class DB
    {
        static GuildDataRepository guildDataRepository;
        static ServerContantsRepository serverContantsRepository;
        static CensoredWordDataRepository censoredWordDataRepository;

        /// <summary>
        /// The guild screens' tables, read when first used.
        /// </summary>
        public static GuildDataRepository GuildDataRepository
        {
            get { return guildDataRepository ?? (guildDataRepository = new GuildDataRepository()); }
        }

        public static ServerContantsRepository ServerContantsRepository
        {
            // A null field means the repository is not built yet. The assignment stores the new
            // instance and yields it, so later gets return that same object.
            get { return serverContantsRepository ?? (serverContantsRepository = new ServerContantsRepository()); }
        }

        public static CensoredWordDataRepository CensoredWordDataRepository
        {
            get { return censoredWordDataRepository ?? (censoredWordDataRepository = new CensoredWordDataRepository()); }
        }
    }
}
