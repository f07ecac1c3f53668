using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Builds two parallel rails, a combined mesh collider and support stands along a Catmull-Rom path
/// through the nodes.
/// </summary>
public class Spline : MonoBehaviour {
	[System.Serializable]
	public class Node {
		public Vector3 Position = Vector3.zero;
		public Quaternion Rotation = Quaternion.identity;
		public bool Support;
		public bool Foldout;

		public Node(Vector3 Position, Quaternion Rotation, bool Support = false)
		{
			this.Position = Position;
			this.Rotation = Rotation;
			this.Support = Support;
		}
	}
	
	/// <summary>
	/// Interpolated points per segment between nodes.
	/// </summary>
	public int steps = 30;
	/// <summary>
	/// Half the gap between the rails: each rail is offset this far along its node's local up, so
	/// 0.35 gives rails 0.7 apart.
	/// </summary>
	public float railOffset = 0.35f;
	public bool closed = false;
	public List<Node> nodes = new List<Node>(){
								new Node(Vector3.zero, Quaternion.identity), 
								new Node(Vector3.up * 10, Quaternion.identity),
			new Node(Vector3.right * 10, Quaternion.identity),
			new Node(Vector3.down * 10, Quaternion.identity)
	};
	
	public GameObject railStand;
	public List<Vector3> sequence = new List<Vector3>();
	public int verts;
	public GameObject railPrefab;
	
	/// <summary>
	/// Inserts a node halfway to the next one, or past the last node appends one 5 units further
	/// along the line. Appending reads sequence, so refreshMesh must have run first.
	/// </summary>
	public void addNode(int location)
	{
		// Add a node into array in the middle of two selected empty in the array.
		if (location != nodes.Count - 1) {
			Node nodeOne = nodes[location];
			Node nodeTwo = nodes[location + 1];
			nodes.Insert(location + 1, new Node((nodeOne.Position + nodeTwo.Position) * 0.5f,
			                                  Quaternion.Lerp(nodeOne.Rotation, nodeTwo.Rotation, 0.5f)));
		} else {
			Node nodeOne = nodes[location];
			// Get the wanted direction to continue on the line
			Vector3 directionOfLine;
			
			// Index of the interpolated point just before the last node; with steps 30 and
			// location 3 this is 3*30+3-1 = 92.
			int interpolatedTargetLocation = location * steps + location - 1;
			
			// Points from the node back along the line, so subtracting it below extends the line
			// past the last node.
			directionOfLine = (sequence[interpolatedTargetLocation] - nodeOne.Position).normalized;
			
			
			// Keep distance to next node the same when adding a new node by adding a distance to the direction of the line.
			nodes.Add(new Node(nodeOne.Position - directionOfLine * 5, nodeOne.Rotation));
		}
	}
	
	[ContextMenu("Update Mesh")]
	public void refreshMesh()
	{
		// Dont refresh the mesh if we only have one node.
		if (nodes.Count > 1)
		{
			Vector3[] controlPointPositions= nodes.Select(n => n.Position ).ToArray();
			Vector3[] controlPointOffsets = nodes.Select(n => n.Rotation * Vector3.up * railOffset ).ToArray();
			
			// Get the center positions between the rails
			sequence.Clear();
			
			
			Interpolate.Function offsetEase = Interpolate.Ease(Interpolate.EaseType.Linear);
			
			// sequence and rotSequence are indexed together below, which relies on both having the
			// same count.
			sequence = Interpolate.NewCatmullRom(controlPointPositions, steps, closed).ToList();
			Vector3[] rotSequence = Interpolate.NewEase(offsetEase, controlPointOffsets, steps).ToArray();
			
			
			Vector3[] railOnePositions = new Vector3[sequence.Count];
			Vector3[] railTwoPositions = new Vector3[sequence.Count];
			
			for (int n = 0; n < sequence.Count; n++) {
				railOnePositions[n] = sequence[n] + rotSequence[n];
				railTwoPositions[n] = sequence[n] - rotSequence[n];
			}
			
			MegaShape[] shapes = GetComponentsInChildren<MegaShape>();
			
			// Old rails are removed only when exactly two MegaShape children exist.
			if(shapes.Length == 2)
			{
				DestroyImmediate(shapes[0].gameObject);
				DestroyImmediate(shapes[1].gameObject);
			}
			shapes = new MegaShape[2];
			
			// Create new rail objects from prefab and set first rail as child
			GameObject newRailOne = (GameObject)Instantiate(railPrefab, transform.position, Quaternion.identity);
			newRailOne.name = "Rail One";
			newRailOne.transform.parent = transform;
			
			
			// create second rail and set second rail as child
			GameObject newRailTwo = (GameObject)Instantiate(railPrefab, transform.position, Quaternion.identity);
			newRailTwo.name = "Rail Two";
			newRailTwo.transform.parent = transform;
			
			shapes[0] = newRailOne.GetComponent<MegaShape>();
			shapes[1] = newRailTwo.GetComponent<MegaShape>();
			
			shapes[0].shapemesh = newRailOne.GetComponent<MeshFilter>().sharedMesh;
			shapes[1].shapemesh = newRailTwo.GetComponent<MeshFilter>().sharedMesh;
			
			shapes[0].ResetMesh();
			shapes[1].ResetMesh();
			
			//Build ribbon rail mesh for texture usability
			shapes[0].BuildSpline(0, railOnePositions, closed);
			shapes[1].BuildSpline(0, railTwoPositions, closed);
			
			
			// Start end caps disabled
			// Setting tangents to 0 is only one way to make the end caps obsolete
			
			MegaKnot first1 =shapes[0].splines[0].knots.First();
			MegaKnot last1 = shapes[0].splines[0].knots.Last();
			
			
			MegaKnot first2 = shapes[1].splines[0].knots.First();
			MegaKnot last2 = shapes[1].splines[0].knots.Last();
			
			// Runs after BuildSpline has created the knots and before the meshes that use them are
			// built.
			first1.invec = first1.p;
			first1.outvec = first1.p;
			
			
			last1.invec = last1.p;
			last1.outvec = last1.p;
			
			first2.invec = first2.p;
			first2.outvec = first2.p;
			
			
			last2.invec = last2.p;
			last2.outvec = last2.p;
			
			
			// The two ribbons use mirrored rotations, 315 and 45, and the same 0.1 box width.
			shapes[0].rotate = 315;
			shapes[0].boxwidth = 0.1f;
			shapes[0].BuildRibbonMesh();
			
			shapes[1].rotate = 45;
			shapes[1].boxwidth = 0.1f;
			shapes[1].BuildRibbonMesh();
			
			
			// Combine the two rail meshes into one shared mesh for the collider
			CombineInstance[] combine = new CombineInstance[2];
			// These meshes are taken now, while they hold the ribbon geometry and before the tube
			// meshes are built below.
			combine[0].mesh = shapes[0].GetComponent<MeshFilter>().sharedMesh;
			combine[0].transform = shapes[0].transform.localToWorldMatrix;
			combine[1].mesh = shapes[1].GetComponent<MeshFilter>().sharedMesh;
			combine[1].transform = shapes[1].transform.localToWorldMatrix;
			
			
			// This object needs a MeshCollider; without one, mc is null and the next line throws.
			MeshCollider mc = GetComponent<MeshCollider>();
			
			
			// The previous collider mesh is destroyed so repeated refreshes do not accumulate
			// meshes.
			DestroyImmediate(mc.sharedMesh);
			mc.sharedMesh = new Mesh();
			// useMatrices is false, so the transforms set above are not applied and vertices stay
			// in each rail's local space.
			mc.sharedMesh.CombineMeshes(combine, true, false);
			
			shapes[0].BuildTubeMesh();
			shapes[1].BuildTubeMesh();
			
			// Counts both rails by doubling one, which assumes both have the same vertex count.
			verts = shapes[0].GetComponent<MeshFilter>().sharedMesh.vertexCount * 2;
			
			// Set rail leg stands position
			
			// destroy all the current stands for refreshing
			RailStand[] standArray =  GetComponentsInChildren<RailStand>();
			standArray.ToList().ForEach(b => DestroyImmediate(b.gameObject));
			
			// now create one for each node if we have "Support" checked in the editor
			foreach (Node n in nodes) {
				if (n.Support) {
					// Node positions are stored relative to this object's position, hence the
					// added transform.position.
					GameObject newRailStand = (GameObject)Instantiate(railStand, n.Position + transform.position, Quaternion.identity);
					newRailStand.transform.parent = transform;
					
					// update its position each time so that it follows the extremes of its position on the y axis set by the railOffset
					RailStand child = newRailStand.GetComponent<RailStand>();
					child.tipBoneOne.transform.position = n.Position + transform.position + n.Rotation * (Vector3.up * railOffset);
					child.tipBoneTwo.transform.position = n.Position + transform.position - n.Rotation * (Vector3.up * railOffset);
					// Keeps the bottom bone's x and z but puts it at world height 0.
					child.BottomBone.transform.position = new Vector3(child.BottomBone.transform.position.x, 0, child.BottomBone.transform.position.z);
				}
			}
		}
	}
}
