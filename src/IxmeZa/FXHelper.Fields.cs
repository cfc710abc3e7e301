namespace IxmeZa
{
    internal partial class FXHelper
    {
        /// <summary>
        /// Where the effect is put, set on the prefab: under "Front Layers", "Back Layers" or
        /// "Root".
        /// </summary>
        public bool AttachToFrontLayer;
        public bool AttachToBackLayer;
        public bool AttachToRoot;
    }
}
