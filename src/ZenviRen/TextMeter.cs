/*
 * Meter that shows its applied value as text formatted with the format string. OnEnable binds a
 * Text on this same object before the base OnEnable runs.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen
{
    namespace UI
    {
        [ExecuteInEditMode]
        [RequireComponent(typeof(Text))]
        public class TextMeter : Meter
        {
            [SerializeField]
            Text text;
            
            [SerializeField]
            string format = "0";

            protected override void OnEnable()
            {
                InitImage();

                base.OnEnable();
            }

            protected override void OnApply()
            {
                // format is a .NET numeric format string applied to ApplyValue.
                text.text = ApplyValue.ToString(format);
            }

            void InitImage()
            {
                if (text == null || text.transform != transform)
                {
                    text = this.GetOrAddComponent<Text>();
                }
            }
        }
    }
}
