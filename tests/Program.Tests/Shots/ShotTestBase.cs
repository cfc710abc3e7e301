using System;
using EvtaRel;
using Melvezo;
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using Scheduler = ZenviRen.Presentation.Scheduler;

namespace Program.Tests.Shots
{
    /// <summary>
    /// The duel scene with the scheduler, the combat shot factory and the trigger shot module
    /// (internal, made as the Duel state makes it).
    /// </summary>
    public abstract class ShotTestBase : IDisposable
    {
        protected ShotTestBase()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            GameSystem.Initialize();
            Scheduler.Clear();
            Scheduler.Register();
            DB.PreAssetBundleInit();
            EngineHost.LoadScene("DuelScene");
            EngineHost.Frame();
            GameSystem.RegisterModule(new CombatShotFactory());
            GameSystem.RegisterModule((IModule)Activator.CreateInstance(typeof(Slot).Assembly.GetType("ZenviRen.DuelScene.TriggerShotModule", true)));
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            Scheduler.Unregister();
            Scheduler.Clear();
            EngineHost.Reset();
        }

        /// <summary>
        /// A slot of the board as BattlefieldModule finds it in the duel scene.
        /// </summary>
        protected static Slot GetSlot(SlotEnum slotEnum)
        {
            return GameObject.Find("Root/Battlefield/SlotLayer").transform.Find(slotEnum.ToString()).GetOrAddComponent<Slot>();
        }

        protected static TriggerPrefab SlotEffect(string path)
        {
            return new TriggerPrefab { Prefab = path, EffectLocation = EffectPosition.SlotTransform, EffectType = EffectType.ParticleSystem };
        }
    }
}
