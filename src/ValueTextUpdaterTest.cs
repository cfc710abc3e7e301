/*
 * Parses a start value, then adds a parsed increment on each Play, sending every running total to
 * the updater with the money-count sound.
 */
using ZenviRen.Sound;
using UnityEngine;

public partial class ValueTextUpdaterTest : MonoBehaviour
{
    private void Awake()
    {
        Init();
    }

    [ContextMenu("Init")]
    public void Init()
    {
        currentValue = int.Parse(startValue.text);
        updater.UpdateValue(currentValue, UISound.MoneyCount);
    }

    [ContextMenu("Play")]
    public void Play()
    {
        currentValue += int.Parse(addValue.text);
        updater.UpdateValue(currentValue, UISound.MoneyCount);
    }
}
