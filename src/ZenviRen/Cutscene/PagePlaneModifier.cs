namespace ZenviRen.Cutscene
{
    /// <summary>
    /// PagePlane 修飾子
    /// </summary>
    public interface PagePlaneModifier
    {
        /// <summary>
        /// The plane is passed by ref, so the implementer can change or replace the caller's
        /// variable in place.
        /// </summary>
        void Modify(ref PagePlane plane);
    }
}
