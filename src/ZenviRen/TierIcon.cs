/*
 * Shows a single tier icon (bronze, silver, gold or unknown), with its glow and effect switched by
 * flags. SetTier first deactivates every child of this transform. It then picks the Icon for the
 * given name and sets its image active and its glow and fx to the flags. Icon holds inspector
 * references, and each setter skips a reference that is null.
 */
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    namespace UI
    {
        public partial class TierIcon : UnityEngine.EventSystems.UIBehaviour
        {
            public enum TierEnum
            {
                Gold = 0,
                Silver = 1,
                Bronze = 2,
                Unknown = 3
            }

            [System.Serializable]
            private partial class Icon
            {
                [SerializeField]
                private UnityEngine.UI.Image image;

                [SerializeField]
                private UnityEngine.UI.Image glow;

                public void SetActivate(bool value)
                {
                    if (image != null)
                    {
                        image.SetActive(value);
                    }
                }

                public void SetGlow(bool value)
                {
                    if (glow != null)
                    {
                        glow.SetActive(value);
                    }
                }

                public void SetFx(bool value)
                {
                    if (fx != null)
                    {
                        fx.SetActive(value);
                    }
                }
            }

            [Sirenix.OdinInspector.FoldoutGroup("Object Link")]
            [SerializeField]
            private Icon unknown;

            [Sirenix.OdinInspector.FoldoutGroup("Object Link")]
            [SerializeField]
            private Icon bronze;

            [Sirenix.OdinInspector.FoldoutGroup("Object Link")]
            [SerializeField]
            private Icon silver;

            [Sirenix.OdinInspector.FoldoutGroup("Object Link")]
            [SerializeField]
            private Icon gold;

            [Sirenix.OdinInspector.Indent]
            [Sirenix.OdinInspector.Title("Property", null, Sirenix.OdinInspector.TitleAlignments.Left, true, true)]
            [SerializeField]
            private bool isGlow;

            [Sirenix.OdinInspector.Indent]
            [SerializeField]
            private bool isFx;

            [Sirenix.OdinInspector.HideLabel]
            [Sirenix.OdinInspector.EnumToggleButtons]
            [Sirenix.OdinInspector.Title("Tier", null, Sirenix.OdinInspector.TitleAlignments.Left, true, true)]
            public TierEnum tierEnum = TierEnum.Unknown;

            public void SetTier(string iconName, bool isGlow = false, bool isFx = false)
            {
                // Hides every child first, so the previous tier's image, glow and effect are
                // cleared before the new one is turned on.
                this.DeactivateAll();

                // The flags are also stored so the inspector reflects the last call.
                this.isGlow = isGlow;
                this.isFx = isFx;

                var icon = unknown;

                // Case-sensitive: any name other than exactly "Bronze", "Silver" or "Gold", such
                // as "gold", leaves the unknown icon.
                switch (iconName)
                {
                case "Bronze":
                    icon = bronze;
                    break;

                case "Silver":
                    icon = silver;
                    break;

                case "Gold":
                    icon = gold;
                    break;
                }

                icon.SetActivate(true);
                icon.SetGlow(isGlow);
                icon.SetFx(isFx);
            }

            private void DeactivateAll()
            {
                for (int i = 0, count = this.transform.childCount; i < count; i++)
                {
                    this.transform.GetChild(i).SetActive(false);
                }
            }
        }
    }
}
