namespace ZenviRen.DuelScene
{
    // HUD 를 숨기는 메시지 
    class AllOutAttackHideHUDMessage : Melvezo.MessageBase 
    {

    }

    // HUD 를 보여주는 메시지 
    class AllOutAttackShowHUDMessage : Melvezo.MessageBase
    {

    }
}
