using System;
using System.Collections.Generic;
using IxmeZa;
using Melvezo;
using UnityEngine;
using ZenviRen.UI.Shop;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Shows the cards of opened random boxes, from any screen: the box's intro (unless skipped),
    /// then the cards one by one on the RandomBoxRoot screen, then the caller's OnComplete.
    /// </summary>
    public class ShowRandomBox : MessageBase
    {
        public List<string> CardNames;
        public RandomBoxCardPackData CardPackData;
        public bool SkipIntro;
        public Action OnComplete;
    }

    /// <summary>
    /// Makes the presentation's object ahead of time, inactive under the scene's "Root", with the
    /// presentation's component on it; the presentation that uses it takes it from there.
    /// </summary>
    public class PreparePrefabOnRoot : MessageBase
    {
        public string PrefabPath;
        public string Name;
        public Type PresentationType;
    }

    /// <summary>
    /// Plays ShowRandomBox (a whole-run module). RandomBoxIntroPresentation reports the end of
    /// the intro as OpenRandomBox, or PresentationInterrupted when it was cut short.
    /// </summary>
    public class RandomBoxPresentationHelper : Module
    {
        const string INTRO_PREFAB_PATH = "Prefabs/Cutscene/RandomBox/RandomBoxIntro";
        const string MAIN_PREFAB_PATH = "Prefabs/Cutscene/RandomBox/RandomBoxRoot";
        const string MAIN_NAME = "RandomBoxRoot";

        public class OpenRandomBox : MessageBase { }

        public class PresentationInterrupted : MessageBase { }

        private readonly Dictionary<string, GameObject> prepared = new Dictionary<string, GameObject>();
        private ShowRandomBox playing;

        [Handler]
        void OnHandle(PreparePrefabOnRoot msg)
        {
            Prepare(msg.PrefabPath, msg.Name, msg.PresentationType);
        }

        [Handler]
        void OnHandle(ShowRandomBox msg)
        {
            playing = msg;
            if (msg.SkipIntro)
            {
                PlayMain();
                return;
            }

            var intro = UnityEngine.Object.Instantiate(BundleResources.Load<GameObject>(INTRO_PREFAB_PATH), GetRoot())
                .GetOrAddComponent<RandomBoxIntroPresentation>();
            intro.Setup(msg.CardNames, msg.CardPackData, Camera.main);
            intro.StartPresentation();
        }

        [Handler]
        void OnHandle(OpenRandomBox msg)
        {
            if (playing != null)
            {
                PlayMain();
            }
        }

        [Handler]
        void OnHandle(PresentationInterrupted msg)
        {
            playing = null;
        }

        private void PlayMain()
        {
            var show = playing;
            var main = Prepare(MAIN_PREFAB_PATH, MAIN_NAME, typeof(RandomBoxMainPresentation));
            prepared.Remove(MAIN_NAME);
            main.SetActive(true);
            main.GetOrAddComponent<RandomBoxMainPresentation>().Play(show.CardNames, () =>
            {
                if (playing == show)
                {
                    playing = null;
                }
                UnityEngine.Object.Destroy(main);
                Sound.SoundModule.ReturnToMenuPlaylist(true);
                if (show.OnComplete != null)
                {
                    show.OnComplete();
                }
            });
        }

        /// <summary>
        /// The object made for that name, if it is still there; else a new one.
        /// </summary>
        private GameObject Prepare(string prefabPath, string name, Type presentationType)
        {
            GameObject obj;
            if (prepared.TryGetValue(name, out obj) && obj != null)
            {
                return obj;
            }

            obj = UnityEngine.Object.Instantiate(BundleResources.Load<GameObject>(prefabPath), GetRoot());
            obj.name = name;
            if (presentationType != null && obj.GetComponent(presentationType) == null)
            {
                obj.AddComponent(presentationType);
            }
            obj.SetActive(false);
            prepared[name] = obj;
            return obj;
        }

        private static Transform GetRoot()
        {
            var root = GameObject.Find("Root");
            return root == null ? null : root.transform;
        }
    }
}
