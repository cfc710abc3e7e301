/*
 * Player-scoped messages setting the resource value and the resource maximum, each holding one
 * int.
 */
using EvtaRel;

namespace ZenviRen.Presentation
{
    
    public class SetResourceMaxMessage : PlayerMessageBase
    {
        public int ResourceMax;
    }
    
    public class SetResourceMessage : PlayerMessageBase
    {
        public int Resource;
    }    
}
