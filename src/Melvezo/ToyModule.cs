using System;
using NPA;
using TapjoyUnity;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// The game's front to the platform: the account SDK (sign-in, country, web pages), the
    /// store's billing, the ad placements, tracking events and local pushes. Screens send its
    /// messages; it answers the requests from the SDKs.
    /// </summary>
    public class ToyModule : Module
    {
        public enum LocalPushType
        {
            AttendanceReward,
            ChallengeClose,
            ChallengeReward,
            LabArenaClose,
        }

        /// <summary>
        /// Shows the ad placement of that name, when the ad service has one.
        /// </summary>
        public class CreateTapjoyPlacement : MessageBase
        {
            public string placementID;
        }

        public class ZENMETIXTrackingEvent : MessageBase
        {
            public string eventName;
        }

        public class NXATrackingEvent : MessageBase
        {
            public string eventName;
        }

        public class ShowWebPage : MessageBase
        {
            public string pageTitle;
            public string pageUrl;
        }

        public class ShowhelpCenter : MessageBase
        {
        }

        /// <summary>
        /// The store's payment notice for an in-app item, before it is bought.
        /// </summary>
        public class CheckBillingPolicy : MessageBase
        {
            public string productId;
            public string itemLocalName;
            public string itemLocalPrice;
        }

        /// <summary>
        /// A notification the device shows at sendTime, or at the hour of the next day when hour
        /// is set.
        /// </summary>
        public class ToyLocalPush : MessageBase
        {
            public LocalPushType localPushType;
            public string pushMsg;
            public DateTime sendTime;
            public int hour;
        }

        public class UnRegisterToyDev : MessageBase
        {
        }

        /// <summary>
        /// The platform's account screens: linking the account, the help and service board.
        /// </summary>
        public class ShowAccountMenuRequest : MessageBase
        {
        }

        public class ShowBasePlateRequest : MessageBase
        {
        }

        /// <summary>
        /// Signs the player out of the platform account.
        /// </summary>
        public class LogoutRequest : MessageBase
        {
        }

        /// <summary>
        /// Removes the player's platform account.
        /// </summary>
        public class UnRegisterToy : MessageBase
        {
        }

        /// <summary>
        /// The language the platform's screens use.
        /// </summary>
        public class SetToyLocale : MessageBase
        {
            public ZenviRen.Localization.Language language;
        }

        /// <summary>
        /// Answered with the device's country, as a two-letter code.
        /// </summary>
        public class RequestGetCountryCode : RequestBase
        {
            [RequestReply]
            public string CountryCode;
        }

        /// <summary>
        /// Answered with how the player signed in.
        /// </summary>
        public class RequestToyLoginType : RequestBase
        {
            [RequestReply]
            public NPLoginType CurrentLoginType;
        }

        public ToyCountryCode Country
        {
            get
            {
                ToyCountryCode country;
                return Enum.TryParse(GetCountryCode(), out country) ? country : ToyCountryCode.None;
            }
        }

        [Handler]
        void OnHandle(CreateTapjoyPlacement msg)
        {
            TJPlacement.CreatePlacement(msg.placementID).RequestContent();
        }

        [Handler]
        void OnHandle(ZENMETIXTrackingEvent msg)
        {
            Debug.Log("[Toy] tracking " + msg.eventName);
        }

        [Handler]
        void OnHandle(NXATrackingEvent msg)
        {
            Debug.Log("[Toy] tracking " + msg.eventName);
        }

        [Handler]
        void OnHandle(ShowWebPage msg)
        {
            NPAccount.Instance.ShowWeb(msg.pageTitle, msg.pageUrl);
        }

        [Handler]
        void OnHandle(ShowhelpCenter msg)
        {
            Debug.Log("[Toy] help center");
        }

        /// <summary>
        /// The payment notice (logged: no screen here), then the store is asked to sell the
        /// product while the shop takes no touch. Paid, its receipt goes to the server, which
        /// gives the item; unpaid or refused, the shop says so.
        /// </summary>
        [Handler]
        void OnHandle(CheckBillingPolicy msg)
        {
            Debug.Log("[Toy] billing policy " + msg.productId + " " + msg.itemLocalName + " " + msg.itemLocalPrice);
            new ZenviRen.UI.Shop.ShopUI.EnableInputBlock().Dispatch();
            // The store sells the product under the app's prefix joined to its id (ShopItemGroup's key).
            NPBilling.Instance.Purchase(ZenviRen.UI.Shop.ShopItemGroup.IN_APP_PURCHASE + msg.productId, result =>
            {
                if (!result.IsPaid)
                {
                    new ZenviRen.UI.Shop.ShopUI.DisableInputBlock().Dispatch();
                    ShowPurchaseFailed("NOT_PAID");
                    return;
                }
                // The store's answer is its receipt; what was paid the server reads from it.
                GameSystem.FindModule<ZenviRen.ShopModule>().BuyInAppPurchase(result.Receipt, result.ProductId, 0, null, 0, null, GetCountryCode(), () => { }, ShowPurchaseFailed);
            });
        }

        static void ShowPurchaseFailed(string reason)
        {
            new ZenviRen.UI.Modal.ModalModule.ShowErrorPopupMessage { LocalizePath = "Text/Shop/Billing/", FailReason = reason }.Dispatch();
        }

        [Handler]
        void OnHandle(ToyLocalPush msg)
        {
            Debug.Log("[Toy] local push " + msg.localPushType + " " + (msg.hour > 0 ? msg.hour + ":00" : msg.sendTime.ToString()) + " " + msg.pushMsg);
        }

        [Handler]
        void OnHandle(UnRegisterToyDev msg)
        {
            Debug.Log("[Toy] unregister dev device");
        }

        [Handler]
        void OnHandle(ShowAccountMenuRequest msg)
        {
            Debug.Log("[Toy] account menu");
        }

        [Handler]
        void OnHandle(ShowBasePlateRequest msg)
        {
            Debug.Log("[Toy] base plate");
        }

        /// <summary>
        /// The program restarts on the next update, once the click that asked is through; the
        /// restart clears the saved sign-in, so the next start signs in anew.
        /// </summary>
        [Handler]
        void OnHandle(LogoutRequest msg)
        {
            DPCModule.Reserve(0f, IxmeZa.RestartManager.Restart);
        }

        /// <summary>
        /// What the device keeps of the player goes too (as the test menu's Delete Player wipes
        /// it), so the next start is a new device's.
        /// </summary>
        [Handler]
        void OnHandle(UnRegisterToy msg)
        {
            PlayerPrefs.DeleteAll();
            DPCModule.Reserve(0f, IxmeZa.RestartManager.Restart);
        }

        [Handler]
        void OnHandle(SetToyLocale msg)
        {
            Debug.Log("[Toy] locale " + msg.language);
        }

        [RequestHandler]
        void OnHandle(RequestGetCountryCode msg)
        {
            msg.CountryCode = GetCountryCode();
            msg.Reply();
        }

        [RequestHandler]
        void OnHandle(RequestToyLoginType msg)
        {
            msg.CurrentLoginType = NPAccount.Instance.LoginType;
            msg.Reply();
        }

        /// <summary>
        /// The country part of the device locale ("ko_KR" gives "KR").
        /// </summary>
        static string GetCountryCode()
        {
            var locale = NPAccount.Instance.getLocale();
            var index = locale.LastIndexOf('_');
            return index < 0 ? string.Empty : locale.Substring(index + 1);
        }
    }
}
