/*
 * Test harness that fills a dropdown with three ribbon types, then wires buttons to show the typed
 * text on the selected ribbon or to push that ribbon's timer and animation ahead by one second.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using System.Collections.Generic;
using ZenviRen.UI;

public partial class RibbonMessageTest : MonoBehaviour
{
    void Awake()
    {
        List<string> ribbonTypes = new List<string>();
        ribbonTypes.Add(RibbonMessage.Type.RibbonB_1.ToString());
        ribbonTypes.Add(RibbonMessage.Type.RibbonB_2.ToString());
        ribbonTypes.Add(RibbonMessage.Type.RibbonC_1.ToString());

        dropDown.ClearOptions();
        dropDown.AddOptions(ribbonTypes);
        showButton.onClick.AddListener(OnRibbonShow);
        SkipButton.onClick.AddListener(OnRibbonSkip);
    }

    public void OnRibbonShow()
    {
        // The dropdown index becomes a single flag bit, so index 0 gives 1 and index 2 gives 4.
        RibbonMessage.Type type = (RibbonMessage.Type)(1 << dropDown.value);

        RibbonMessage.Show(inputField.text, type);
    }

    void OnRibbonSkip()
    {
        RibbonMessage.Type type = (RibbonMessage.Type)(1 << dropDown.value);

        RibbonMessage.Get(type).JumpTime(1);
    }
}
