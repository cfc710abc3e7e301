using UnityEngine;

public partial class UpgradeDifferenceIndicator
{
    const string GLOW_PATH = "Prefabs/FX001/Fx_UI_UpgradeGlow";
    const string TRAIL_PATH = "Prefabs/FX001/Fx_UI_UpgradeTrail";

    /// <summary>
    /// Seconds of the enlarged copy's growth, of the hold before the fade, and of the fade.
    /// </summary>
    [SerializeField] private float EnlargedDuration = 0.5f;
    [SerializeField] private float IdleDuration = 1f;
    [SerializeField] private float MainFadeDuration = 0.5f;
}
