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

        public bool IsIntroComics()
        {
            return !string.IsNullOrEmpty(Comics) && Comics != CUTSCENE_ONLY;
        }
    }
}
