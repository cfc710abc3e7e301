/*
 * Holds the push notification sender ID as a compile-time string constant.
 */
namespace ZenviRen
{
    public static class ToyKey
    {
        public const string PUSH_NOTIFICATION_SENDER_ID = "YOUR_PUSH_NOTIFICATION_SENDER_ID";
    }
}
