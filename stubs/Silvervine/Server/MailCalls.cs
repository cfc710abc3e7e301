// Stand-in for the game's server: the user's mails and the parcels they carry (category "Mail").
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class MailCalls
    {
        /// <summary>
        /// How long a mail waits in the box.
        /// </summary>
        public static readonly TimeSpan Lifetime = TimeSpan.FromDays(30);

        public static void Register(GameServer server)
        {
            server.Handle("Mail", "Sync", Sync);
            server.Handle("Mail", "DeliverParcel", DeliverParcel);
            server.Handle("Mail", "DeliverParcelMany", DeliverParcelMany);
            server.Handle("Mail", "Remove", Remove);
        }

        /// <summary>
        /// Puts a mail in the user's box: the template's key, its args and the products it
        /// carries ([type, name, count] each). A delivered one gives its products at once, and
        /// the screen that earned it shows them (the rewards of a duel, a purchase...); another
        /// waits in the box. The mail row is in the user's next patch; its id is returned.
        /// </summary>
        public static long Send(ServerUser user, string template, IEnumerable<string> args, JArray products, bool delivered)
        {
            var id = ++user.LastMailId;
            var now = ServerClock.Now;
            var mail = new JObject
            {
                ["template"] = template,
                ["args"] = new JArray(args.ToArray()),
                ["parcelInput"] = new JObject { ["Data"] = Strings(products) },
                ["parcelOutput"] = null,
                ["createdAt"] = now.RawValue,
                ["expireTime"] = (now + Lifetime).RawValue,
            };
            if (delivered)
            {
                Deliver(user, mail);
            }
            user.Document.Write("mail", id.ToString(), mail);
            return id;
        }

        /// <summary>
        /// {} -> {resync}: the whole mail table.
        /// </summary>
        private static JObject Sync(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var resync = user.Document.ResyncAll().Find(table => table.table == "mail") ?? new DocumentTableResync { table = "mail" };
            return new JObject { ["resync"] = JObject.FromObject(resync) };
        }

        /// <summary>
        /// {mailId} -> {userPatch}: gives what the mail carries; the mail stays, delivered, until
        /// removed.
        /// </summary>
        private static JObject DeliverParcel(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            DeliverById(user, (long)arg["mailId"]);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {mailIds} -> {userPatch}: DeliverParcel for each; none is given when one can't be.
        /// </summary>
        private static JObject DeliverParcelMany(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var ids = ((JArray)arg["mailIds"]).Select(id => (long)id).ToList();
            foreach (var id in ids)
            {
                Find(user, id);
            }
            foreach (var id in ids)
            {
                DeliverById(user, id);
            }
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {mailIds} -> {userPatch}: the mails leave the box; ids of mails not there are passed
        /// over.
        /// </summary>
        private static JObject Remove(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            foreach (var id in (JArray)arg["mailIds"])
            {
                user.Document.Remove("mail", ((long)id).ToString());
            }
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// The mail, still to be delivered: NO_MAIL, ALREADY_DELIVERED or EXPIRED otherwise.
        /// </summary>
        private static JObject Find(ServerUser user, long id)
        {
            var mail = user.Document.Read("mail", id.ToString());
            if (mail == null)
            {
                throw new LogicException("NO_MAIL");
            }
            if (mail["parcelOutput"].Type != JTokenType.Null)
            {
                throw new LogicException("ALREADY_DELIVERED");
            }
            if (ServerClock.Now.RawValue >= (long)mail["expireTime"])
            {
                throw new LogicException("EXPIRED");
            }
            return mail;
        }

        private static void DeliverById(ServerUser user, long id)
        {
            var mail = Find(user, id);
            Deliver(user, mail);
            user.Document.Write("mail", id.ToString(), mail);
        }

        private static void Deliver(ServerUser user, JObject mail)
        {
            var output = new JArray();
            foreach (JArray product in (JArray)mail["parcelInput"]["Data"])
            {
                output.Add(AccountCalls.Give(user, new JArray { product[0], product[1], int.Parse((string)product[2]) }));
            }
            mail["parcelOutput"] = new JObject { ["Data"] = output };
        }

        private static JArray Strings(JArray products)
        {
            return new JArray(products.Select(product => new JArray(((JArray)product).Select(value => value.ToString()))));
        }
    }
}
