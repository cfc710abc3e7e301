namespace EvtaRel
{
    public static class PlayerNoExtMethod
    {
        /// <summary>
        /// Player1 and Player2 swap; Neutral and Unoccupied stay as they are.
        /// </summary>
        public static PlayerNo GetOppositePlayerNo(this PlayerNo playerNo)
        {
            switch (playerNo)
            {
                case PlayerNo.Player1: return PlayerNo.Player2;
                case PlayerNo.Player2: return PlayerNo.Player1;
                default: return playerNo;
            }
        }
    }
}
