using System;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;

namespace Program.Tests.Duel
{
    /// <summary>
    /// The all-out attack's presentation as the duel scene holds it: the presentation module with
    /// the board and the attack's options, playing the messages of the attack's shots.
    /// </summary>
    public class AllOutAttackPresentationTests : IDisposable
    {
        private readonly AllOutAttackOptionModule options = new AllOutAttackOptionModule();
        private readonly Transform frontLayer;

        public AllOutAttackPresentationTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            GameSystem.Initialize();
            // The duel scene's art is not here: its objects are blank stand-ins.
            EngineHost.LoadScene("DuelScene");
            EngineHost.Frame();
            GameSystem.RegisterModule(options);
            GameSystem.RegisterModule(new BattlefieldModule());
            GameSystem.RegisterModule(new AllOutAttackPresentationModule());
            frontLayer = GameObject.Find("Root/Front Layers").transform;
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        /// <summary>
        /// The onomatopoeias the smash started. A blank timeline lasts no time, so one played
        /// before ends and goes with the next frame: only the new children are counted.
        /// </summary>
        private int PlaySmash()
        {
            var before = new System.Collections.Generic.List<Transform>();
            foreach (Transform child in frontLayer)
                before.Add(child);
            new AllOutAttackPlaySmashSequenceMessage().Dispatch();
            EngineHost.Frame();
            GameSystem.Update();
            int count = 0;
            foreach (Transform child in frontLayer)
                if (!before.Contains(child))
                    ++count;
            return count;
        }

        [Fact]
        public void SmashOnomatopoeiaPlaysOnlyWithItsOptions()
        {
            options.SetOption(BattlelineAttackType.UseSmashOnomatopoeic, true);
            options.SetOption(BattlelineAttackType.UseOnomatopoeicEffect, true);
            Assert.Equal(1, PlaySmash());
            Assert.NotNull(frontLayer.GetChild(frontLayer.childCount - 1).GetComponent<PlayableDirectorHelper>());

            // The onomatopoeias are off: the smash asks for one, and none plays.
            options.SetOption(BattlelineAttackType.UseOnomatopoeicEffect, false);
            Assert.Equal(0, PlaySmash());

            // The smash's own option is off: it asks for none.
            options.SetOption(BattlelineAttackType.UseOnomatopoeicEffect, true);
            options.SetOption(BattlelineAttackType.UseSmashOnomatopoeic, false);
            Assert.Equal(0, PlaySmash());
        }
    }
}
