// Stand-in for DOTween's plug-in options (DG.Tweening.Plugins.Options).
namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }
}
