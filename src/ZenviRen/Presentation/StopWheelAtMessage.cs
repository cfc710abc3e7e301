/*
 * Player message carrying a card name and a parameterless Action callback.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZenviRen.Presentation
{
    public class StopWheelAtMessage : PlayerMessageBase
    {
        public string CardName;
        public Action OnStopWheel;
    }
}
