using EvtaRel;
using Melvezo;
using SELRINOR.Network;

namespace ZenviRen
{
    /// <summary>
    /// The user's money of every kind, as the server keeps it: what was bought and what was given
    /// count together.
    /// </summary>
    public class MoneyModule : Module
    {
        /// <summary>
        /// Money holds the amount of the kind (a MoneyType's raw value); the query fails while no
        /// user is logged in.
        /// </summary>
        public class GetMoneyQuery : QueryBase
        {
            public string MoneyType;
            public int Money;

            public GetMoneyQuery(string moneyType)
            {
                MoneyType = moneyType;
            }
        }

        [Injection]
        ServerDataModule serverData;

        [Handler]
        bool OnHandle(GetMoneyQuery msg)
        {
            if (serverData.User == null || string.IsNullOrEmpty(msg.MoneyType))
                return false;

            var row = serverData.User.Money.ReadByKey(EnumImpl<MoneyType>.FromRawValue(msg.MoneyType));
            msg.Money = row == null ? 0 : row.cash + row.free;
            return true;
        }
    }
}
