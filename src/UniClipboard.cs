using UnityEngine;
/// <summary>
/// クリップボードに対する書き込み、読み込みを提供する
/// </summary>
public class UniClipboard
{
    /// <summary>
    /// プラットフォーム間の差異
    /// </summary>
    static IBoard _board;
    public UniClipboard()
    {

    }
    static IBoard board
    {
        get
        {
            if (_board == null)
            {
#if UNITY_EDITOR
                _board = new EditorBoard();
#elif UNITY_ANDROID
                _board = new AndroidBoard();
#endif
            }
            return _board;
        }
    }
    /// <summary>
    /// クリップボード書き込み
    /// </summary>
    public static void SetText(string str)
    {
        board.SetText(str);
    }
    /// <summary>
    /// クリップボード読み込み
    /// </summary>
    public static string GetText()
    {
        return board.GetText();
    }
}
/// <summary>
/// エディタ向け実装
/// </summary>
class EditorBoard : IBoard
{
    public EditorBoard()
    {

    }
    public void SetText(string str)
    {
#if !NETFX_CORE
        GUIUtility.systemCopyBuffer = str;
#endif
    }
    /// <summary>
    /// クリップボード読み込み
    /// </summary>
    public string GetText()
    {
        return GUIUtility.systemCopyBuffer;
    }
}
/// <summary>
/// Android向け実装
/// </summary>
class AndroidBoard : IBoard
{
    /// <summary>
    /// クリップボード用のクラス
    /// </summary>
    AndroidJavaClass cb;
    public AndroidBoard()
    {
        cb = new AndroidJavaClass("jp.ne.donuts.uniclipboard.Clipboard");
    }
    public void SetText(string str)
    {
        cb.CallStatic("setText", str);
    }
    public string GetText()
    {
        return cb.CallStatic<string>("getText");
    }
}

internal interface IBoard
{
    void SetText(string str);
    string GetText();
}
