namespace ZenviRen.Presentation
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public partial class WigglePosition
    {
        /// <summary>
        /// How far the object strays on each axis, how many random points a second, and whether it
        /// glides through them on a curve instead of moving in straight steps.
        /// </summary>
        [SerializeField] private float strenthX = 1.0f;
        [SerializeField] private float strenthY = 1.0f;
        [SerializeField] private float strenthZ = 0.0f;
        [SerializeField] private float frequency = 1.0f;
        [SerializeField] private bool useInterpolation = true;

        private System.Random random;
        private Transform cachedTransform;
        private Vector3 org;

        private readonly List<Vector3> nextDests = new List<Vector3>();
        private float remainSeconds;
        private Func<float, Vector3> interpolation;
    }
}
