/*
 * Forwards Booster's single UseTicket call through the inherited Call, with the ticket's long id
 * as its Arg and both callbacks unchanged.
 */
using System;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class BoosterCategory : RPCCategory
    {
        public BoosterCategory(ISilvervineConnection connection) : base(connection, "Booster")
        {
        }

        public void UseTicketAsync(long ticketId, Action<Booster_UseTicket.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("UseTicket", new Booster_UseTicket.Arg(ticketId), callback, errorCallback);
        }
    }
}
