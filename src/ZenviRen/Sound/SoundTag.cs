/*
 * Plays the sound groups listed in SoundInfos through SoundModule. Awake loads any listed group
 * that MasterAudio does not have yet. PlaySoundGroup plays every entry of the requested type, and
 * it loops ParticleLoop sounds and keeps them in variations. StopLoop stops the kept variations,
 * and it also runs on destroy.
 */
using ZenviRen.Sound;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Sound
{
    public partial class SoundTag : MonoBehaviour
    {
        private void Awake()
        {
            SoundModule soundModule = Melvezo.GameSystem.FindModule<SoundModule>();

            List<string> list = new List<string>();
            foreach (var info in SoundInfos)
            {
                if (MasterAudio.SoundGroupExists(info.SoundGroupName))
                    continue;
                list.Add(info.SoundGroupName);
            }
            // All missing groups are loaded in a single call, and no call is made when every group
            // already exists.
            if (list.Count > 0)
                soundModule.LoadSoundGroups("UsedUrgently", list.ToArray());
        }

        public void PlaySoundGroup(SoundType type, MusicLane lane = MusicLane.Center)
        {
            foreach (var info in SoundInfos)
            {
                if (info.SType == type)
                {
                    SoundModule soundModule = Melvezo.GameSystem.FindModule<SoundModule>();
                    if (type == SoundType.ParticleLoop)
                    {
                        // Only looping variations are kept, so that StopLoop can stop them later.
                        // All other sounds are fire-and-forget.
                        var variation = soundModule.PlaySoundByLane(info.SoundGroupName, lane, info.Delay).ActingVariation;
                        variation.VarAudio.loop = true;
                        variations.Add(variation);
                    }
                    else
                    {
                        soundModule.PlaySoundByLaneAndForget(info.SoundGroupName, lane, info.Delay);
                    }
                }
            }

        }

        public void StopLoop()
        {
            foreach (var variation in variations)
            {
                if (variation == null)
                    continue;
                if (variation.IsPlaying)
                    variation.Stop();
            }
            // Replacing the list drops the stopped variations, so a second StopLoop call does not
            // touch them again.
            variations = new List<DarkTonic.MasterAudio.SoundGroupVariation>();
        }

        private void OnDestroy()
        {
            StopLoop();
        }
    }
}
