/*
 * Fields of TagComponent: a class-name constant and an untyped Tag object.
 */
namespace Melvezo
{
    public partial class TagComponent
    {
        const string CLASS_NAME = "TagComponent";

        public object Tag;
    }
}
