// Stand-in for UnityEngine.Transform: the hierarchy and the local and world pose.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		Vector3 localPositionValue;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;
		Transform parentValue;
		readonly List<Transform> children = new List<Transform>();

		internal void SetLocal (Transform from)
		{
			localPositionValue = from.localPositionValue;
			localRotationValue = from.localRotationValue;
			localScaleValue = from.localScaleValue;
		}

		internal void Attach (Transform newParent)
		{
			parentValue?.children.Remove(this);
			parentValue = newParent;
			newParent?.children.Add(this);
		}

		public Transform parent {
			get { return parentValue; }
			set {
				Vector3 worldPosition = position, worldScale = lossyScale;
				Quaternion worldRotation = rotation;
				bool wasActive = gameObject.activeInHierarchy;
				Attach(value);
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = value == null ? Vector3.one : value.lossyScale;
				localScaleValue = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
				if (value != null && value.gameObject.isAsset) Host.MakeAsset(gameObject);
				else if (wasActive && !gameObject.activeInHierarchy) Host.Deactivated(gameObject);
				else if (!wasActive && gameObject.activeInHierarchy) Host.AwakeTree(gameObject);
			}
		}

		public void SetParent (Transform newParent) { parent = newParent; }

		public Transform root { get { return parentValue == null ? this : parentValue.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children[index]; }
		public IEnumerator GetEnumerator () { return children.ToArray().GetEnumerator(); }

		public Transform Find (string childName)
		{
			// Only direct children whose name matches exactly are searched, so a path such as
			// "a/b" finds nothing here, unlike Unity, which follows each segment of the path down
			// the hierarchy.
			foreach (Transform child in children)
				if (child.name == childName) return child;
			return null;
		}

		public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
		public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
		public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotationValue = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale {
			get {
				if (parentValue == null) return localScaleValue;
				// This multiplies scales axis by axis and ignores every parent's rotation; Unity
				// derives lossyScale from the full transform, so the two differ when an unevenly
				// scaled parent is rotated.
				return Vector3.Scale(parentValue.lossyScale, localScaleValue);
			}
		}

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 local = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);
				return parentValue == null ? local : parentValue.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint (Vector3 point) { return localToWorldMatrix.MultiplyPoint3x4(point); }
		public Vector3 InverseTransformPoint (Vector3 point) { return worldToLocalMatrix.MultiplyPoint3x4(point); }
		public Vector3 TransformDirection (Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection (Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		public void Rotate (Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate (Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = localRotationValue * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void Rotate (Vector3 eulers) { localRotation = localRotationValue * Quaternion.Euler(eulers); }
		public void Rotate (float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void Translate (Vector3 translation) { position += TransformDirection(translation); }
	}
}
