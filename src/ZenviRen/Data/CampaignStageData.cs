namespace ZenviRen.Data
{
    /// <summary>
    /// A campaign stage. Comics names the comics scene played before the stage, "CutsceneOnly" a
    /// stage whose story plays inside the duel; AfterComics the scene played after a win.
    /// IsBattle false makes a stage of comics alone.
    /// </summary>
    public class CampaignStageData : StageDataBase
    {
        public const string CUTSCENE_ONLY = "CutsceneOnly";

        public string Comics = string.Empty;
        public string AfterComics;
        public bool IsBattle = true;
        /// <summary>
        /// The battlefield starts covered by a black overlay.
        /// </summary>
        public bool UseBlackOverlay;

        public bool IsIntroComics()
        {
            return !string.IsNullOrEmpty(Comics) && Comics != CUTSCENE_ONLY;
        }
    }
}
