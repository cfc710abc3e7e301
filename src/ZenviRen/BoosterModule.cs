/*
 * Spends the user's booster tickets through the server's booster RPC and counts the tickets on
 * hand. A ticket name is resolved to a row ID from the user's BoosterTicket data, and that ID is
 * sent with UseTicketAsync. The outcome reaches the caller only through the success and failure
 * callbacks, which run when the asynchronous call completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Protocol;
using Melvezo;
using SELRINOR.Network;
using static ZenviRen.Data.DB;
using EvtaRel.Data;

namespace ZenviRen
{
    public class BoosterModule : Module
    {

        /// <summary>
        /// Set through the [Injection] attribute; it supplies the user's booster ticket rows read
        /// by UseTicket and GetTicketList.
        /// </summary>
        [Injection]
        ServerDataModule serverData;

        public static readonly string TICKET_NAME = "G1_VIP";


        public class UseTicketCall : MessageBase
        {
            public string DisplayName { get; set; }
            public string TicketName { get; set; }
        }
       
        /// <summary>
        /// Uses the message's TicketName as the lookup key. The success callback gathers the second
        /// element of each entry whose first element is "card" and ignores other kinds.
        /// </summary>
        [Handler]
        void OnHandle(UseTicketCall msg)
        {

            string key = msg.TicketName;

            Action<List<string[]>> sucessAction = results =>
            {
                List<string> getCards = new List<string>();
                foreach (var values in results )
                {
                    switch (values[0])
                    {
                        case "card":
                            getCards.Add(values[1]);                            
                            break;
                        case "leader":
                        default:
                            break;
                    }                    
                }
            };
            Action failAction = () => { };

            UseTicket(key, sucessAction, failAction);
        }

        /// <summary>
        /// Uses the first row whose name matches exactly (case-sensitive Equals). If no row
        /// matches, no request is sent and neither callback runs.
        /// </summary>
        public void UseTicket(string key, Action<List<string[]>> sucessAction, Action failAction){

            List<BoosterTicketRow> matchedTickets = serverData.User.BoosterTicket.ReadAll()
                .Where(x => x.name.Equals(key)).ToList();
            if (matchedTickets.Count > 0)
            {
                
                var ticketId = matchedTickets.First().RowId;

                RPCModule server = GameSystem.FindModule<RPCModule>();
                server.Booster.UseTicketAsync(ticketId, result =>
                {
                    sucessAction(result.parcel.Data);

                },
                result =>
                {
                    // On failure the caller's callback runs before the error is logged.
                    failAction();
                    Trace.Error("UseTicketAsync is Failed:" + result.msg);
                });
            }
        }

        public void UseTicket(long ticketId, Action<List<string[]>> sucessAction, Action failAction)
        {
            RPCModule server = GameSystem.FindModule<RPCModule>();
            server.Booster.UseTicketAsync(ticketId, result =>
            {
                var getCards = result.parcel.Data;
                sucessAction(getCards);

            },
            result =>
            {
                failAction();
                Trace.Error("UseTicketAsync is Failed:" + result.msg);
            });
        }

        /// <summary>
        /// Counts rows per ticket name: three rows named X and one named Y give {X: 3, Y: 1}, and
        /// no rows give an empty dictionary.
        /// </summary>
        public Dictionary<string, int> GetTicketList(){
            Dictionary<string, int> tickets = new Dictionary<string, int>();

            var matchedTickets = serverData.User.BoosterTicket.ReadAll();

            foreach (var ticket in matchedTickets)
            {
                string name = ticket.name;
                if (!tickets.ContainsKey(name))
                    tickets.Add(name, 0);

                tickets[name] += 1;
            }
            return tickets;
        }
    }
}
