namespace ZenviRen.Sound
{
    /// <summary>
    /// Where a sound group's prefab is: SoundModule.SoundGroupRepository keeps these by the
    /// group's lowered name, which is also the prefab's name in the bundle.
    /// </summary>
    public class SoundGroupData
    {
        public string SoundGroupName { get; set; }
        public string BundleName { get; set; }
        public string BusName { get; set; }
    }
}
