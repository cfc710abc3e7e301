namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The layers that character models and the effects drawn with them are put on.
    /// </summary>
    public static class MDVC
    {
        public static class DisplayOrder
        {
            /// <summary>
            /// Models, blended with what lies behind them.
            /// </summary>
            public const int MODEL = 8;

            /// <summary>
            /// Models drawn without blending.
            /// </summary>
            public const int MODEL_NONBLEND = 9;
        }
    }
}
