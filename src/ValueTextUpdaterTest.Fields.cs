using UnityEngine;
using UnityEngine.UI;

public partial class ValueTextUpdaterTest
{
    // The start value and the amount added by Play, typed in the test panel.
    [SerializeField] private InputField startValue;
    [SerializeField] private InputField addValue;
    [SerializeField] private ValueTextUpdater updater;

    private int currentValue;
}
