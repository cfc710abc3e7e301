using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The game camera's colour grading: the background's colour map, and the tint laid over the
    /// scene on the opponent's turn (the gradient at its strength). Without a renderer it keeps
    /// what is to be drawn.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class ColorGradingCamera : MonoBehaviour
    {
        public Texture2D ColorMap { get; private set; }
        public Gradient Gradient { get; private set; }
        public float GradientStrength { get; private set; }
        public bool IsGradientColorEnabled { get; private set; }

        public void SetColorMap(Texture2D colorMap, Gradient gradient, float gradientStrength)
        {
            ColorMap = colorMap;
            Gradient = gradient;
            GradientStrength = gradientStrength;
            enabled = true;
        }

        public void EnableGradientColor()
        {
            IsGradientColorEnabled = true;
        }

        public void DisableGradientColor()
        {
            IsGradientColorEnabled = false;
        }
    }
}
