// Stand-in for the NativeShare plugin (the device's share sheet): a plain stand-in; there is no share sheet here, so nothing is sent.
public class NativeShare
{
    public NativeShare AddFile(string filePath, string mime = null)
    {
        return this;
    }

    public NativeShare SetTitle(string title)
    {
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        return this;
    }

    public NativeShare SetText(string text)
    {
        return this;
    }

    public void Share()
    {
    }
}
