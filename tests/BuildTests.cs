/*
 * Tests procedural meshes and a few per-frame animators. Build and Track each make one object in a
 * level and then call refreshMesh themselves, so the meshes exist before the checks run. A later
 * refreshMesh must destroy the old meshes and objects and build new ones. The animator tests count
 * frames of 0.02 s.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildTests : Kit
{
	readonly Material side = new Material(), icing = new Material(), top = new Material(), under = new Material();

	Block Build (System.Action<Block> set)
	{
		Block b = null;
		// The block has height 2 and is placed 3 up, so a full-height block's mesh reaches down to
		// local y -3, which is world y 0.
		Level(() => b = Make<Block>("Block", k => { k.height = 2; k.sideMaterial = side; k.icingMaterial = icing; k.topMaterial = top; k.bottomMaterial = under; set(k); }, Vector3.up * 3));
		b.refreshMesh();
		return b;
	}

	/// <summary>
	/// Gives the indices of the vertices whose colour has a red channel of 255.
	/// </summary>
	static int[] Reds (Mesh m) { return Enumerable.Range(0, m.vertexCount).Where(i => m.colors32[i].r == 255).ToArray(); }

	[Fact]
	public void ABlockBuildsItsMeshesWithCornersAndTransitions ()
	{
		Block b = Build(k => { k.NECorner = 0.5f; k.NETransition = true; });
		Mesh m = b.filter.sharedMesh, c = b.col.sharedMesh;
		Assert.Equal(36, m.vertexCount);
		Assert.Equal(new[] { side, icing, top }, b.renderer.sharedMaterials);
		// Submesh 2, which uses the top material, draws only the last four vertices; vertex 34, at
		// x and z 0.5, sits at 2.5, the height of 2 plus NECorner 0.5.
		Assert.Equal(new[] { 32, 33, 34, 35 }, m.GetTriangles(2).Distinct().OrderBy(i => i));
		Assert.Equal(new Vector3(0.5f, 2.5f, 0.5f), m.vertices[34]);
		Assert.Equal(-3f, m.bounds.min.y);
		Assert.True(m.normals[16] == Vector3.left);
		Assert.Equal(new[] { 5, 6, 12, 15, 21, 22, 28, 31, 34 }, Reds(m));
		Assert.Equal(20, c.vertexCount);
		Assert.Equal(30, c.GetTriangles(0).Length);
		Assert.Equal(new Vector3(0.5f, 2.5f, 0.5f), c.vertices[18]);
		Assert.Equal(-3f, c.bounds.min.y);
		b.refreshMesh();
		// Unity's == treats a destroyed object as null, so this shows the rebuild destroyed the
		// first mesh.
		Assert.True(m == null);
	}

	[Fact]
	public void ALidALowBlockAndATopBandTakeTheirShapes ()
	{
		// A lid is a single four-vertex face at the block's height of 2, using only the top
		// material.
		Block b = Build(k => { k.lidOnly = true; k.SWTransition = true; });
		Mesh m = b.filter.sharedMesh;
		Assert.Equal(4, m.vertexCount);
		Assert.Equal(2f, m.bounds.min.y);
		Assert.Equal(new[] { 0 }, Reds(m));
		Assert.Equal(new[] { top }, b.renderer.sharedMaterials);

		// Without full height, a bottom material and the four vertices of submesh 3 close the
		// block off at local y 0 instead of running it down to the ground.
		b = Build(k => k.fullHeight = false);
		m = b.filter.sharedMesh;
		Assert.Equal(new[] { side, icing, top, under }, b.renderer.sharedMaterials);
		Assert.Equal(new[] { 36, 37, 38, 39 }, m.GetTriangles(3).Distinct().OrderBy(i => i));
		Assert.Equal(0f, m.vertices[36].y);
		Assert.Equal(0f, b.col.sharedMesh.bounds.min.y);

		// With bottom and both collider flags off, the mesh keeps 24 vertices starting at y 1.5,
		// the side material drops out, and the collider keeps 18 indices, which is six triangles.
		b = Build(k => { k.fullHeight = k.bottom = k.leftCollider = k.topCollider = false; });
		m = b.filter.sharedMesh;
		Mesh c = b.col.sharedMesh;
		Assert.Equal(24, m.vertexCount);
		Assert.Equal(new[] { icing, top, under }, b.renderer.sharedMaterials);
		Assert.Equal(1.5f, m.bounds.min.y);
		Assert.Equal(18, c.triangles.Length);
		Assert.Equal(new Vector3(-0.5f, 2f, 0.5f), c.vertices[0]);
		Assert.Equal(1.5f, c.bounds.min.y);
	}

	static GameObject Bone (GameObject stand, Vector3 at)
	{
		GameObject b = Host.Asset("Bone");
		// Setting the parent keeps the world pose, so localPosition is set afterwards to place the
		// bone on the stand.
		b.transform.parent = stand.transform;
		b.transform.localPosition = at;
		return b;
	}

	static Spline Track ()
	{
		GameObject rail = Host.Asset("Rail"), stand = Host.Asset("Stand");
		rail.AddComponent<MeshFilter>();
		rail.AddComponent<MegaShape>();
		RailStand rs = stand.AddComponent<RailStand>();
		rs.tipBoneOne = Bone(stand, Vector3.zero);
		rs.tipBoneTwo = Bone(stand, Vector3.zero);
		rs.BottomBone = Bone(stand, new Vector3(0.5f, -2, 0));
		Spline s = null;
		Level(() => {
			s = Make<MeshCollider>("Track", null, new Vector3(2, 3, 0)).gameObject.AddComponent<Spline>();
			s.railPrefab = rail;
			s.railStand = stand;
			s.nodes[1].Support = true;
			s.nodes[1].Rotation = Quaternion.Euler(0, 0, 90);
		});
		s.refreshMesh();
		return s;
	}

	[Fact]
	public void ASplineLaysRailsAColliderAndStandsAndRelaysThem ()
	{
		Spline s = Track();
		MegaShape[] rails = s.GetComponentsInChildren<MegaShape>();
		Assert.Equal(new[] { "Rail One", "Rail Two" }, rails.Select(r => r.gameObject.name));
		Assert.True(rails[0].splines[0].knots[31].p == new Vector3(-0.35f, 10, 0));
		Assert.Equal(94 * 8 * 2, s.verts);
		Mesh c = s.GetComponent<MeshCollider>().sharedMesh;
		Assert.Equal(94 * 4, c.vertexCount);
		Assert.True((c.vertices[0] + c.vertices[1]) * 0.5f == new Vector3(0, 0.35f, 0));
		Assert.True((c.vertices[188] + c.vertices[189]) * 0.5f == new Vector3(0, -0.35f, 0));
		RailStand st = Assert.Single(s.GetComponentsInChildren<RailStand>());
		Assert.True(st.tipBoneOne.transform.position == new Vector3(1.65f, 13, 0));
		Assert.True(st.tipBoneTwo.transform.position == new Vector3(2.35f, 13, 0));
		Assert.True(st.BottomBone.transform.position == new Vector3(2.5f, 0, 0));

		s.refreshMesh();
		// A second refreshMesh destroys the old rails, the collider mesh and the stand, and
		// exactly two rails and one stand replace them.
		Assert.True(rails[0] == null && rails[1] == null && c == null && st == null);
		Assert.Equal(2, s.GetComponentsInChildren<MegaShape>().Length);
		Assert.Single(s.GetComponentsInChildren<RailStand>());
	}

	[Fact]
	public void ASplineAddsANodeBetweenTwoAndOnePastItsEnd ()
	{
		Spline s = Track();
		s.addNode(1);
		Assert.True(s.nodes[2].Position == new Vector3(5, 5, 0));
		s.refreshMesh();
		Vector3 last = s.nodes[4].Position, before = s.sequence[s.sequence.Count - 2];
		// Adding past the last node extends the path by 5 units in the direction of its last
		// segment.
		s.addNode(4);
		Assert.Equal(5f, Vector3.Distance(s.nodes[5].Position, last), 4);
		Assert.True((s.nodes[5].Position - last).normalized == (last - before).normalized);
	}

	[Fact]
	public void TextureScrollMovesItsTextureEachSecond ()
	{
		TextureScroll t = null;
		Level(() => { t = Make<MeshRenderer>("Water", r => r.sharedMaterial = top).gameObject.AddComponent<TextureScroll>(); t.scrollDirection = new Vector2(1, -2); });
		Host.Frames(50);
		// 50 frames make one second, so the offset equals scrollDirection.
		Assert.True(t.renderer.material.mainTextureOffset == new Vector2(1, -2));
	}

	[Fact]
	public void AnimateWavePosMovesTheWaveAndWrapsPastItsMaximum ()
	{
		MegaCurveDeform d = null;
		Level(() => { d = Make<MegaCurveDeform>("Wave"); var w = d.gameObject.AddComponent<AnimateWavePos>(); w.startValue = 0.25f; w.speed = 25; w.maxValue = 1; w.minValue = -2; });
		Host.Frames(2);
		// 0.25 + 25 × 0.02 × 2 = 1.25; the next frame would reach 1.75, past maxValue 1, so Pos
		// wraps to minValue -2.
		Assert.Equal(1.25f, d.Pos, 4);
		Host.Frame();
		Assert.Equal(-2f, d.Pos);
	}

	[Fact]
	public void RandomSpinAndScalePicksInBoundsAndLocksScales ()
	{
		RandomSpinAndScale a = null, b = null, c = null;
		System.Action<RandomSpinAndScale> set = r => { r.rotationMin = Vector3.up * 10; r.rotationMax = Vector3.up * 80; r.scaleMin = new Vector3(1, 2, 3); r.scaleMax = new Vector3(2, 3, 4); };
		// All three share the same bounds; B locks z to x, and C locks every axis to x.
		Level(() => { a = Make("A", set); b = Make("B", set); c = Make("C", set); b.lockZXScale = c.lockAllScales = true; });
		Host.Frame();
		Vector3 s = a.transform.localScale;
		Assert.InRange(a.transform.localEulerAngles.y, 10, 80);
		Assert.InRange(s.z, 3, 4);
		s = b.transform.localScale;
		Assert.InRange(s.y, 2, 3);
		Assert.Equal(s.x, s.z);
		s = c.transform.localScale;
		Assert.InRange(s.x, 1, 2);
		Assert.True(s.y == s.x && s.z == s.x);
	}
}
