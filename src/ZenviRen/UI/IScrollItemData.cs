namespace ZenviRen.UI {
    /// <summary>
    /// The data of one MVScrollRect row, handed to IScrollItem.SetData.
    /// </summary>
    public interface IScrollItemData {
    }
}
