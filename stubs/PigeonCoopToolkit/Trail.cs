// Stand-in for the PigeonCoopToolkit trail renderer plug-in, written from its callers in src/.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails {
	[Serializable]
	public class TrailData {
		public Vector3 ForwardOverride;
	}

	/// <summary>Draws nothing: while Emit is on it keeps the points it would draw.</summary>
	public class Trail : MonoBehaviour {
		public bool Emit;
		public TrailData TrailData = new TrailData();
		public readonly List<Vector3> points = new List<Vector3>();

		void Update () {
			if (Emit)
				points.Add(transform.position);
		}

		public void ClearSystem (bool emitState) {
			points.Clear();
			Emit = emitState;
		}
	}
}
