/*
 * Fields of UIEventPrefix: a class-name constant and a public EventName string.
 */
namespace Melvezo
{
    public partial class UIEventPrefix
    {
        const string CLASS_NAME = "UIEventPrefix";

        public string EventName;
    }
}
