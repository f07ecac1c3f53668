using UnityEngine;
using System.Collections.Generic;
using System.Linq;

//This requires all of your elements to have a mesh renderer, a mesh filter, and a mesh collider to work properly
//This is because you're telling Unity when you add the tiling script to a block in Unity it will automatically add these components to that block
[RequireComponent(typeof(MeshRenderer))] 
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshCollider))]

//Generates the render mesh and the collision mesh of a level block
public class Block : MonoBehaviour {

	/// <summary>
	/// Height offsets added to the top of the block, on top of height, one per corner of the top
	/// face.
	/// </summary>
	public float NECorner;
	public float NWCorner;
	public float SECorner;
	public float SWCorner;

	/// <summary>
	/// When set, the vertices at that corner get a vertex color red of 255 instead of 0.
	/// </summary>
	public bool NETransition;
	public bool NWTransition;
	public bool SETransition;
	public bool SWTransition;

	public float length = 1.0f;
	public float width = 1.0f;
	public float height = 1.0f;
	
	public bool fullHeight=true;
	public bool flipTop=false;
	public bool lidOnly=false;
	
	public bool top=true;
	public bool bottom=true;
	
	public bool topCollider = true;
	public bool frontCollider = true;
	public bool backCollider = true;
	public bool leftCollider = true;
	public bool rightCollider = true;
	
	public Material topMaterial;
	public Material icingMaterial;
	public Material sideMaterial;
	public Material bottomMaterial;
	
	private List<int> NEColList = new List<int>();
	private List<int> NWColList = new List<int>();
	private List<int> SEColList = new List<int>();
	private List<int> SWColList = new List<int>();

	//Allows getting mesh filter without typing all that other stuff
	public MeshFilter filter {
		// Looked up once and then cached; the RequireComponent attributes keep the component
		// present.
		get {
			if (_filter==null)
				_filter=(MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
			return _filter;
		}
	}
	
	public MeshCollider col {
		get {
			if (_col==null)
				_col=(MeshCollider)gameObject.GetComponent(typeof(MeshCollider));
			return _col;
		}
	}
	
	/// <summary>
	/// Top of the lower edge band (ring 2 in createMesh) before corner offsets. With fullHeight it
	/// is in world height: height 2 at y 3 gives 4.5; without it, 1.5.
	/// </summary>
	public float maxCornerHeight {
		get {
			float h = height-0.5f;
			if (fullHeight)
				h+=transform.position.y;
			return h;
		}
	}

	//The MeshFilter that handles rendering the block
	private MeshFilter _filter;
	//The MeshCollider that handles registering the block on collision
	private MeshCollider _col;

	
	//Fires every time the user hits the refresh button, generates the meshes for the tile and assigns its materials
	[ContextMenu("Update Mesh")]
	public void refreshMesh() {
		// A lid has no lower band, whatever bottom says.
		bool bottom = this.bottom && !lidOnly;
		//Generates both mesh's
		createMesh();
		// Builds the collider from its own flags, so the collision shape can differ from the
		// rendered one.
		createColliderMesh();
		
		// Renderer material i draws submesh i, so this list has to follow the order in which
		// createMesh adds submeshes.
		List<Material> materials = new List<Material>();
		//Decides which materials to add based on whether or not that part is being rendered
		if (bottom) materials.Add(sideMaterial);
		if (top && !lidOnly) materials.AddRange(new Material[] { icingMaterial, topMaterial });
		if ((top && !bottom && !lidOnly) || (!fullHeight && bottom)) materials.Add(bottomMaterial);
		if (top && lidOnly && !bottom) materials.Add(topMaterial);
		
		//Assigns the materials to the renderer
		renderer.sharedMaterials = materials.ToArray();
	}

	//Creates a mesh for the mesh filter (for rendering only)
	void createMesh() {
		bool bottom = this.bottom && !lidOnly;
		// Removes the previous generated mesh before replacing it, so repeated refreshes in the
		// editor don't pile up orphaned meshes.
		DestroyImmediate(filter.sharedMesh); //Deletes the mesh that's already in there
		Mesh m = new Mesh(); //Creates a new, blank mesh
		filter.sharedMesh = m; //Assigns the mesh to the filter so Unity renders it
		
		float sW = width * 0.5f; //Essentially a shortcut variable that are the above defined variables normality halved
		float nW = -width * 0.5f;
		float sL = length * 0.5f;
		float nL = -length * 0.5f;
		// With unit scale and no rotation, this puts the base at world y 0: a block at y 3 gets
		// its base at local -3.
		float fullHeightOffset = 0.0f;
		if (fullHeight) {
			fullHeightOffset = -transform.position.y;
		}

		// Ring 1 is the base, ring 2 sits 0.5 below the top, and ring 3 is the top. With height 1
		// and no corner offsets, rings 2 and 3 are at 0.5 and 1.
		Vector3 SW1 = new Vector3(nL, fullHeightOffset, sW);
		Vector3 SE1 = new Vector3(sL, fullHeightOffset, sW);
		Vector3 NE1 = new Vector3(sL, fullHeightOffset, nW);
		Vector3 NW1 = new Vector3(nL, fullHeightOffset, nW);
		Vector3 SW2 = new Vector3(nL, height-0.5f+NWCorner, sW);
		Vector3 SE2 = new Vector3(sL, height-0.5f+NECorner, sW);
		Vector3 NE2 = new Vector3(sL, height-0.5f+SECorner, nW);
		Vector3 NW2 = new Vector3(nL, height-0.5f+SWCorner, nW);
		Vector3 SW3 = new Vector3(nL, height+NWCorner, sW);
		Vector3 SE3 = new Vector3(sL, height+NECorner, sW);
		Vector3 NE3 = new Vector3(sL, height+SECorner, nW);
		Vector3 NW3 = new Vector3(nL, height+SWCorner, nW);
		// Each face is a quad of 4 vertices of its own. The append order fixes every index used
		// below: normals, UVs and colors must follow the same order and count, and so must the
		// corner lists and the triangle tables.
		List<Vector3> verticesWorking = new List<Vector3>();
		if (bottom)
			verticesWorking.AddRange(new Vector3[] {	NW2, SW2, SW1, NW1, 	//Left Top Seep
														SW2, SE2, SE1, SW1,		//Front Top Seep
														NE2, NW2, NW1, NE1,		//Back Top Seep
														SE2, NE2, NE1, SE1 });	//Right Top Seep
		if (top) {
			if (lidOnly)
				verticesWorking.AddRange(new Vector3[] {NW3, NE3, SE3, SW3}); //Sides
			else
				verticesWorking.AddRange(new Vector3[] {	NW3, SW3, SW2, NW2, 	//Left Top Seep
															SW3, SE3, SE2, SW2,		//Front Top Seep
															NE3, NW3, NW2, NE2,		//Back Top Seep
															SE3, NE3, NE2, SE2,		//Right Top Seep
															NW3, NE3, SE3, SW3 }); 	//Sides
		}
		// An underside cap under the top band when there is no lower band below it.
		if (top && !bottom && !lidOnly)
			verticesWorking.AddRange(new Vector3[] { SW2, SE2, NE2, NW2 });
		// An underside cap at the base of a block that does not reach the ground.
		if (!fullHeight && bottom)
			verticesWorking.AddRange(new Vector3[] { SW1, SE1, NE1, NW1 });
		//Assigns all the vertices to this block
		Vector3[] vertices = verticesWorking.ToArray();


		//Calculates which vector the normals run in
		Vector3 top1 = Vector3.up;
		Vector3 bottom1 = Vector3.down;
		Vector3 top2 = Vector3.forward;
		Vector3 top3 = Vector3.back;
		Vector3 top4 = Vector3.left;
		Vector3 top5 = Vector3.right;
		List<Vector3> normalsWorking = new List<Vector3>();
		if (bottom)
			normalsWorking.AddRange(new Vector3[] {	top4, top4, top4, top4, 	//Left Top Seep
													top2, top2, top2, top2,		//Front Top Seep
													top3, top3, top3, top3,		//Back Top Seep
													top5, top5, top5, top5 });	//Right Top Seep
		if (top) {
			if (lidOnly) // Lid, no sides
				normalsWorking.AddRange(new Vector3[]{top1, top1, top1, top1});
			else	
				normalsWorking.AddRange(new Vector3[]{	top4, top4, top4, top4, 	//Left Top Seep
														top2, top2, top2, top2,		//Front Top Seep
														top3, top3, top3, top3,		//Back Top Seep
														top5, top5, top5, top5,		//Right Top Seep
														top1, top1, top1, top1 });	//Sides
		}
		// The same condition as the two cap blocks above combined, so the cap's four vertices get
		// downward normals.
		if ((top && !bottom && !lidOnly) || (!fullHeight && bottom))
			normalsWorking.AddRange(new Vector3[] { bottom1, bottom1, bottom1, bottom1 });
		//Assigns all the normals to this block.
		Vector3[] normals = normalsWorking.ToArray();
		
		//Generates the UV's for the mesh. Default mapping for the most part
		Vector2 bottomLeft = new Vector2(0.0f, 0.0f);
		Vector2 bottomRight = new Vector2(1.0f, 0.0f);
		Vector2 topLeft = new Vector2(0.0f, 1.0f);
		Vector2 topRight = new Vector2(1.0f, 1.0f);
		List<Vector2> verticesUVsWorking = new List<Vector2>();
		if (bottom)
			verticesUVsWorking.AddRange(new Vector2[] {	topRight, topLeft, bottomLeft, bottomRight,			//Left Top Seep
														topRight, topLeft, bottomLeft, bottomRight,		//Front Top Seep
														topRight, topLeft, bottomLeft, bottomRight,		//Back Top Seep
														topRight, topLeft, bottomLeft, bottomRight });	//Right Top Seep
		if (top) {
			if (lidOnly)
				verticesUVsWorking.AddRange(new Vector2[]{topRight, topLeft, bottomLeft, bottomRight}); //Sides
			else
				verticesUVsWorking.AddRange(new Vector2[]{	topRight, topLeft, bottomLeft, bottomRight,	//Left Top Seep
														topRight, topLeft, bottomLeft, bottomRight,		//Front Top Seep
														topRight, topLeft, bottomLeft, bottomRight,		//Back Top Seep
														topRight, topLeft, bottomLeft, bottomRight,		//Right Top Seep
														topRight, topLeft, bottomLeft, bottomRight});	//Sides
		}
		if ((top && !bottom && !lidOnly) || (!fullHeight && bottom))
			verticesUVsWorking.AddRange(new Vector2[]{ topRight, topLeft, bottomLeft, bottomRight });
		Vector2[] vUVs = verticesUVsWorking.ToArray();
		
		//Gets the vertex color of each vertex to store values about it
		List<Color32> colorsWorking = new List<Color32>();
		if (top && bottom && !fullHeight && !lidOnly)
			colorsWorking.AddRange(Enumerable.Repeat(new Color32((byte)0, (byte)0, (byte)0, (byte)0), 40)); //Both Top Bottom Seeps + Sides // Not Full Height
		else if (top && bottom && fullHeight && !lidOnly)
			colorsWorking.AddRange(Enumerable.Repeat(new Color32((byte)0, (byte)0, (byte)0, (byte)0), 36)); //Both Top Bottom Seeps + Sides //Full Height
		else if (top && !bottom && !lidOnly)
			colorsWorking.AddRange(Enumerable.Repeat(new Color32((byte)0, (byte)0, (byte)0, (byte)0), 24)); //Both Top Sides + Sides
		else if (!top && bottom && !fullHeight && !lidOnly)
			colorsWorking.AddRange(Enumerable.Repeat(new Color32((byte)0, (byte)0, (byte)0, (byte)0), 20)); //Both Bottom Sides + Sides
		else if (!top && bottom && fullHeight && !lidOnly)
			colorsWorking.AddRange(Enumerable.Repeat(new Color32((byte)0, (byte)0, (byte)0, (byte)0), 16)); //Both Bottom Sides + Sides (full Height)
		else if (top && !bottom && lidOnly)
			colorsWorking.AddRange(Enumerable.Repeat(new Color32((byte)0, (byte)0, (byte)0, (byte)0), 4)); //Top Sides + Sides
		Color32[] color = colorsWorking.ToArray();

		
		
		// The lists are fields and refreshMesh can run many times, so they are emptied before
		// refilling.
		NEColList.Clear();
		NWColList.Clear();
		SEColList.Clear();
		SWColList.Clear();
		
		//Associate the vertices with each color
		if (top && bottom) {
			NEColList.AddRange(new int[]{21,28,34,5,12,22,31,6,15}); //Both Top Bottom Seeps + Sides //Full Height
			NWColList.AddRange(new int[]{17,20,35,1,4,18,23,2,7}); //Both Top Bottom Seeps + Sides //Full Height
			SEColList.AddRange(new int[]{24,29,33,8,13,27,30,11,14}); //Both Top Bottom Seeps + Sides //Full Height
			SWColList.AddRange(new int[]{16,25,32,0,9,19,26,3,10}); //Both Top Bottom Seeps + Sides //Full Height
		} else if (top && !lidOnly) {
			NEColList.AddRange(new int[]{5,12,18,6,15}); //Both Top Sides + Sides
			NWColList.AddRange(new int[]{1,4,19,2,7}); //Both Top Sides + Sides
			SEColList.AddRange(new int[]{8,13,17,11,14}); //Both Top Sides + Sides
			SWColList.AddRange(new int[]{0,9,16,3,10}); //Both Top Sides + Sides
		} else if (bottom) {
			NEColList.AddRange(new int[]{5,12,6,15}); //Both Top Sides + Sides
			NWColList.AddRange(new int[]{1,4,2,7}); //Both Top Sides + Sides
			SEColList.AddRange(new int[]{8,13,11,14}); //Both Top Sides + Sides
			SWColList.AddRange(new int[]{0,9,3,10}); //Both Top Sides + Sides
		} else if (top && lidOnly) {
			NEColList.AddRange(new int[]{2});
			NWColList.AddRange(new int[]{3});
			SEColList.AddRange(new int[]{1});
			SWColList.AddRange(new int[]{0});
		}

		// Red marks a transition corner. Where lists share an index, the later list wins.
		NEColList.ForEach(index => {
			color[index] = new Color32((byte)(NETransition?255:0), (byte)0, (byte)0, (byte)0);
		});
		NWColList.ForEach(index => {
			color[index] = new Color32((byte)(NWTransition?255:0), (byte)0, (byte)0, (byte)0);
		});
		SEColList.ForEach(index => {
			color[index] = new Color32((byte)(SETransition?255:0), (byte)0, (byte)0, (byte)0);
		});
		SWColList.ForEach(index => {
			color[index] = new Color32((byte)(SWTransition?255:0), (byte)0, (byte)0, (byte)0);
		});
		
		
		
		
		//Creates the triangles that associate the vertices together
		int triOffset = 0;
		List<int[]> indicesWorking = new List<int[]>();
		if (bottom && !lidOnly) {
			// Quad (0,1,2,3) is split into triangles (3,1,0) and (3,2,1). Both keep the same
			// winding, so the face points the same way as its normal.
			indicesWorking.Add(new int[]{3,1,0,3,2,1, 7,5,4,7,6,5, 11,9,8,11,10,9, 15,13,12,15,14,13});
			if (!fullHeight && !top) {
				// flipTop splits the quad along the other diagonal, which changes how a non-flat
				// top folds when the corner heights differ.
				if (flipTop)
					indicesWorking.Add(new int[]{19,17,16,19,18,17}); // Bottom 
				else
					indicesWorking.Add(new int[]{19,18,16,18,17,16}); // Bottom 
			}
			triOffset = 4;
		}
		if (top && !lidOnly) {
			indicesWorking.Add(new int[]{	3+4*triOffset,1+4*triOffset,0+4*triOffset,3+4*triOffset,2+4*triOffset,1+4*triOffset, 					//Left Top Seep
											3+4*(triOffset+1),1+4*(triOffset+1),0+4*(triOffset+1),3+4*(triOffset+1),2+4*(triOffset+1),1+4*(triOffset+1),	//Front Top Seep
											3+4*(triOffset+2),1+4*(triOffset+2),0+4*(triOffset+2),3+4*(triOffset+2),2+4*(triOffset+2),1+4*(triOffset+2),	//Back Top Seep
											3+4*(triOffset+3),1+4*(triOffset+3),0+4*(triOffset+3),3+4*(triOffset+3),2+4*(triOffset+3),1+4*(triOffset+3)});	//Right Top Seep
													
			if (flipTop)
				indicesWorking.Add(
											new int[]{	3+4*(triOffset+4),1+4*(triOffset+4),0+4*(triOffset+4),3+4*(triOffset+4),2+4*(triOffset+4),1+4*(triOffset+4)});//Top
			else 
				indicesWorking.Add(
											new int[]{	3+4*(triOffset+4),2+4*(triOffset+4),0+4*(triOffset+4),2+4*(triOffset+4),1+4*(triOffset+4),0+4*(triOffset+4)});//Top
			
			// Adds the cap quad only when createMesh appended it. With both bands it sits at quad
			// 9, which is vertices 36 to 39.
			if (!bottom)
				indicesWorking.Add(	new int[]{	3+4*(triOffset+5),1+4*(triOffset+5),0+4*(triOffset+5),3+4*(triOffset+5),2+4*(triOffset+5),1+4*(triOffset+5)});//Sides
			else if (!fullHeight)
				indicesWorking.Add(	new int[]{	3+4*(triOffset+5),1+4*(triOffset+5),0+4*(triOffset+5),3+4*(triOffset+5),2+4*(triOffset+5),1+4*(triOffset+5)});//Sides
		}
		if (top && lidOnly) {
			if (flipTop)
				indicesWorking.Add(	new int[]{	3,1,0,3,2,1});
			else
				indicesWorking.Add(	new int[]{	3,2,0,2,1,0});
		}
		
		//Add everything to the mesh
		m.vertices=vertices;
		m.normals=normals;
		m.uv=vUVs;
		// The second UV set is the same as the first.
		m.uv2=vUVs;
		m.colors32=color;
		// One submesh per entry, matched to materials by index in refreshMesh.
		m.subMeshCount=indicesWorking.Count;
		for(int i=0;i<indicesWorking.Count;i++)
			m.SetTriangles(indicesWorking[i], i);
		
		//Recalculate the bounds of the mesh for the camera,
		//Recalculate the normals of the mesh for rendering
		//Optimize the mesh for speed
		m.RecalculateBounds();
		// Replaces the normals set above with normals computed from the triangles. Quads share no
		// vertices, so edges stay hard.
		m.RecalculateNormals();
		m.Optimize();
	}
	
	//Generates a mesh for the mesh collider (for collisions and actual rolling around mechanics. Basically does the exact same thing, just for the collider. No mapping is done, and no vertices for transition compensation)
	void createColliderMesh() {
		DestroyImmediate(col.sharedMesh);
		Mesh m = new Mesh();
		col.sharedMesh=m;

		// fullHeight drops the base to world y 0. With no lower band, the collider starts at the
		// top band (height-0.5). Otherwise it starts at local 0.
		float yOffsetLow = 0.0f;
		float yOffsetHigh = 0.0f;
		if (fullHeight)
			yOffsetLow = -transform.position.y;
		else if (!bottom)
			yOffsetLow = height-0.5f;
		// Without the top band, the collision top is 0.5 lower, matching ring 2 of the render
		// mesh.
		if (!top)
			yOffsetHigh = -0.5f;

		Vector3 SW1 = new Vector3(-length*0.5f, yOffsetLow, width*0.5f);
		Vector3 SE1 = new Vector3(length*0.5f, yOffsetLow, width*0.5f);
		Vector3 NE1 = new Vector3(length*0.5f, yOffsetLow, -width*0.5f);
		Vector3 NW1 = new Vector3(-length*0.5f, yOffsetLow, -width*0.5f);

		Vector3 SW2 = new Vector3(-length*0.5f, height+yOffsetHigh+NWCorner, width*0.5f);
		Vector3 SE2 = new Vector3(length*0.5f, height+yOffsetHigh+NECorner, width*0.5f);
		Vector3 NE2 = new Vector3(length*0.5f, height+yOffsetHigh+SECorner, -width*0.5f);
		Vector3 NW2 = new Vector3(-length*0.5f, height+yOffsetHigh+SWCorner, -width*0.5f);
		
		//Computes which vertices are in which collider
		List<Vector3> verticesWorking = new List<Vector3>();
		// Each face is optional. triOffset counts only the faces actually added, so each face's
		// indices start at 4*triOffset.
		if (leftCollider)
			verticesWorking.AddRange(new Vector3[] { NW2, SW2, SW1, NW1 }); //Left
		if (frontCollider)
			verticesWorking.AddRange(new Vector3[] { SW2, SE2, SE1, SW1 }); //Front
		if (backCollider)
			verticesWorking.AddRange(new Vector3[] { NE2, NW2, NW1, NE1 }); //Back
		if (rightCollider)
			verticesWorking.AddRange(new Vector3[] { SE2, NE2, NE1, SE1 }); //Right
		if (topCollider)
			verticesWorking.AddRange(new Vector3[] { NW2, NE2, SE2, SW2 }); //Top
		Vector3[] vertices = verticesWorking.ToArray();

		//Each normal points straight in a direction, see the comments above in createMesh
		Vector3 top1 = Vector3.up;
		Vector3 top2 = Vector3.forward;
		Vector3 top3 = Vector3.back;
		Vector3 top4 = Vector3.left;
		Vector3 top5 = Vector3.right;
		List<Vector3> normalsWorking = new List<Vector3>();
		if (leftCollider)
			normalsWorking.AddRange(new Vector3[]{	top4, top4, top4, top4});
		if (frontCollider)
			normalsWorking.AddRange(new Vector3[]{	top2, top2, top2, top2});
		if (backCollider)
			normalsWorking.AddRange(new Vector3[]{	top3, top3, top3, top3});
		if (rightCollider)
			normalsWorking.AddRange(new Vector3[]{	top5, top5, top5, top5});
		if (topCollider)
			normalsWorking.AddRange(new Vector3[]{	top1, top1, top1, top1 });
		Vector3[] normals = normalsWorking.ToArray();
		
		List<int[]> indicesWorking = new List<int[]>();
		int triOffset = 0;
		//Left Collider
		if (leftCollider) {
			indicesWorking.Add(		new int[]{	3+4*triOffset,1+4*triOffset,0+4*triOffset,3+4*triOffset,2+4*triOffset,1+4*triOffset});
			triOffset++;
		}
		//Front Collider
		if (frontCollider) {
			indicesWorking.Add(		new int[]{	3+4*triOffset,1+4*triOffset,0+4*triOffset,3+4*triOffset,2+4*triOffset,1+4*triOffset});
			triOffset++;
		}
		//Back Collider
		if (backCollider) {
			indicesWorking.Add(		new int[]{	3+4*triOffset,1+4*triOffset,0+4*triOffset,3+4*triOffset,2+4*triOffset,1+4*triOffset});
			triOffset++;
		}
		//Right Collider
		if (rightCollider) {
			indicesWorking.Add(		new int[]{	3+4*triOffset,1+4*triOffset,0+4*triOffset,3+4*triOffset,2+4*triOffset,1+4*triOffset});
			triOffset++;
		}
		//Top
		if (topCollider) {
			if (flipTop)
				indicesWorking.Add(	new int[]{	3+4*triOffset,1+4*triOffset,0+4*triOffset,3+4*triOffset,2+4*triOffset,1+4*triOffset});
			else
				indicesWorking.Add(	new int[]{	3+4*triOffset,2+4*triOffset,0+4*triOffset,2+4*triOffset,1+4*triOffset,0+4*triOffset});
		}
		
		//Assigns everything to the mesh (same as before)
		m.vertices=vertices;
		m.normals=normals;
		// All faces are merged into a single submesh.
		int[] indices = indicesWorking.SelectMany(i => i).ToArray();
		m.SetTriangles(indices, 0);
		m.RecalculateBounds();
		m.RecalculateNormals();
		m.Optimize();
	}
	
	//Generates the mesh in the editor if it is missing
	void OnDrawGizmos() {
		// OnDrawGizmos runs only in the editor. The null check limits rebuilding to when the mesh
		// is missing, for example on a newly added block.
		if(filter.sharedMesh == null) {
			refreshMesh ();
		}
	}
}
