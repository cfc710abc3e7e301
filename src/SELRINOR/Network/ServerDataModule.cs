using System.Collections.Generic;
using Melvezo;
using SilvervineServerEngine;

namespace SELRINOR.Network
{
    /// <summary>
    /// The client's copy of the logged-in user's server data. The login's resync list fills it;
    /// after that every reply's DocumentPatch or resync is applied to it before the call's own
    /// callback runs. Each table changed is announced as TableUpdated, filtered "update_" + the
    /// table's server name (e.g. "update_money").
    /// </summary>
    public class ServerDataModule : Module
    {
        public class TableUpdated : MessageBase
        {
        }

        [Injection]
        private RPCModule rpc;

        /// <summary>
        /// Null until a user logs in, and again after Logout.
        /// </summary>
        public UserDocument User { get; private set; }

        public long UserId { get; private set; }

        public string UserName
        {
            get
            {
                var account = User == null ? null : User.Account.TryRead();
                return account == null ? null : account.name;
            }
        }

        public static ServerDataModule GetInstance()
        {
            return GameSystem.FindModule<ServerDataModule>();
        }

        public override void OnRegistered()
        {
            base.OnRegistered();
            rpc.Replied += OnReplied;
        }

        public override void OnUnregistering()
        {
            rpc.Replied -= OnReplied;
            base.OnUnregistering();
        }

        /// <summary>
        /// The user the session logged in as, with the whole document.
        /// </summary>
        public void Login(long userId, List<DocumentTableResync> resyncList)
        {
            UserId = userId;
            User = new UserDocument();
            Resync(resyncList);
        }

        public void Logout()
        {
            UserId = 0;
            User = null;
        }

        private void OnReplied(object ret)
        {
            if (User == null)
            {
                return;
            }
            foreach (var field in ret.GetType().GetFields())
            {
                var value = field.GetValue(ret);
                if (value is DocumentPatch)
                {
                    Apply((DocumentPatch)value);
                }
                else if (value is DocumentTableResync)
                {
                    Resync(new List<DocumentTableResync> { (DocumentTableResync)value });
                }
                else if (value is List<DocumentTableResync>)
                {
                    Resync((List<DocumentTableResync>)value);
                }
            }
        }

        private void Apply(DocumentPatch patch)
        {
            var updated = new List<string>();
            foreach (var change in patch.changes)
            {
                var table = User.Find(change.table);
                if (table != null)
                {
                    table.Write(change.key, change.row);
                }
                if (!updated.Contains(change.table))
                {
                    updated.Add(change.table);
                }
            }
            Announce(updated);
        }

        private void Resync(List<DocumentTableResync> resyncList)
        {
            var updated = new List<string>();
            foreach (var resync in resyncList)
            {
                var table = User.Find(resync.table);
                if (table != null)
                {
                    table.Clear();
                    foreach (var row in resync.rows)
                    {
                        table.Write(row.Key, row.Value);
                    }
                }
                updated.Add(resync.table);
            }
            Announce(updated);
        }

        private void Announce(List<string> tables)
        {
            foreach (var table in tables)
            {
                new TableUpdated().Dispatch("update_" + table);
            }
        }
    }
}
