// Stand-in for the game's server: the coupons a player types in the options (category "Account").
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class CouponCalls
    {
        /// <summary>
        /// The coupons (the server's master data, in its plainest form): by code, the products
        /// ([type, name, count]) it gives.
        /// </summary>
        public static string Json = @"{
            ""WELCOME2020"": [ [ ""Money"", ""Gem"", 100 ], [ ""Money"", ""Gold"", 1000 ] ],
            ""HEROCARD"": [ [ ""Card"", ""ThorThorOdinson"", 1 ] ]
        }";

        public static void Register(GameServer server)
        {
            server.Handle("Account", "ReceiveTenCouponItem", ReceiveTenCouponItem);
        }

        /// <summary>
        /// {coupon} -> {userPatch}: a coupon gives its products, as a delivered COUPON_REWARD
        /// mail, once to each user (table "coupon"). INVALID_COUPON for a code that is none,
        /// ALREADY_USED for one the user used.
        /// </summary>
        private static JObject ReceiveTenCouponItem(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var coupon = (string)arg["coupon"];
            var products = coupon == null ? null : JObject.Parse(Json)[coupon] as JArray;
            if (products == null)
            {
                throw new LogicException("INVALID_COUPON");
            }
            if (user.Document.Read("coupon", coupon) != null)
            {
                throw new LogicException("ALREADY_USED");
            }
            user.Document.Write("coupon", coupon, new JObject { ["coupon"] = coupon, ["usedAt"] = ServerClock.Now.RawValue });
            MailCalls.Send(user, "COUPON_REWARD", new[] { coupon }, products, true);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }
    }
}
