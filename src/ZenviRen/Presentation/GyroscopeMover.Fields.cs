using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Presentation
{
	public partial class GyroscopeMover
	{
		/// <summary>
		/// The layers moved by the tilt, and the full tilt range in degrees.
		/// </summary>
		public List<CutboxDepth> CutboxDepthList = new List<CutboxDepth>();
		public float MaxDegree = 20f;

		private float maxRadian;
		private float setaX;
		private float setaY;

		/// <summary>
		/// The device readings, averaged over the last few frames so the layers move smoothly.
		/// </summary>
		private readonly MoveAverage xValue = new MoveAverage();
		private readonly MoveAverage yValue = new MoveAverage();

		public partial class CutboxDepth
		{
			/// <summary>
			/// The layer object, how deep it sits (the further, the more it shifts), and whether
			/// the tilt also squeezes it.
			/// </summary>
			public GameObject Object;
			public float Depth;
			public bool DistortionByAngle;

			private RectTransform transform;
			private float initX;
			private float initY;
		}

		public partial class MoveAverage
		{
			private readonly List<float> moveList;
		}
	}
}
