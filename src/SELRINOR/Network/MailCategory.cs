/*
 * Sends the Mail category's calls through RPCCategory.Call with the caller's callbacks: syncing
 * mail, delivering one or many parcels by mail id, and removing mail.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class MailCategory : RPCCategory
    {
        public MailCategory(ISilvervineConnection connection) : base(connection, "Mail")
        {
        }

        public void SyncAsync(Action<Mail_Sync.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Sync", new Mail_Sync.Arg(), callback, errorCallback);
        }

        public void DeliverParcelAsync(long mailId, Action<Mail_DeliverParcel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("DeliverParcel", new Mail_DeliverParcel.Arg(mailId), callback, errorCallback);
        }

        /// <summary>
        /// The list goes into the Arg as given, with no null, empty or duplicate check here; an
        /// empty list is still passed on to Call.
        /// </summary>
        public void DeliverParcelManyAsync(List<long> mailIds, Action<Mail_DeliverParcelMany.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("DeliverParcelMany", new Mail_DeliverParcelMany.Arg(mailIds), callback, errorCallback);
        }

        public void RemoveAsync(List<long> mailIds, Action<Mail_Remove.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Remove", new Mail_Remove.Arg(mailIds), callback, errorCallback);
        }
    }
}
