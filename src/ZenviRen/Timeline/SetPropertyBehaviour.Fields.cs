namespace ZenviRen.Timeline
{
    public partial class SetPropertyBehaviour
    {
        /// <summary>
        /// The bound graphic's property setter, added on the first frame.
        /// </summary>
        private SetPropertyGraphic modifier;
    }
}
