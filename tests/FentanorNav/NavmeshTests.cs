/*
 * Builds navigation meshes from a Unity terrain, a raised floor mesh and box holes, and checks
 * what each stage produces. BuildNavmesh fills a SolidHeighfield and wraps it in an
 * OpenHeighfield. It then runs the contour stages from Contours, followed by the hole, vertex and
 * subregion stages. Only then does it turn the result into a graph of convex polygons and set the
 * graph's distance and contains functions. The graph tests share that one layout and find polygons
 * by probe points, while the other tests run only the first stages on small grids and read cells,
 * spans or regions straight from the heightfields.
 */
using System.Collections.Generic;
using System.Linq;
using Fentanor.AI.Navmesh;
using Fentanor.AI.Pathfinding;
using Fentanor.Collections;
using Fentanor.Type;
using Fentanor.Type.Shape;
using UnityEngine;
using Xunit;

namespace Tests.FentanorNav
{
	/// <summary>
	/// A flat 40 x 20 terrain cut at x = 20 by a wall of two holes, with a door at z 8 to 14, and
	/// a walkable floor mesh 0.2 high over x 30 to 40.
	/// </summary>
	public class NavmeshTests : World
	{
		/// <summary>The stages up to the regions' contours, in the generator's order.</summary>
		static void Contours(OpenHeighfield open)
		{
			// The stages change the open heightfield in place and run in this fixed sequence;
			// every region and contour assertion in this file comes after the whole sequence.
			open.LinkNeighboursSpans();
			open.BorderDetection();
			open.ComputeDistanceField();
			open.OrderSpans();
			open.FindRegions();
			open.MergeSmallRegions(4);
			open.FixOnePathSpans();
			open.FixOrphansSpans();
			open.ComputeRegionBorder();
			open.ComputeRegionsContours();
		}

		static Graph<Polygon> BuildNavmesh()
		{
			// The terrain size is (x, height, z) = (40, 10, 20), while the SolidHeighfield below
			// gets 40, 20, 10, so its first two sizes follow x and z and the third follows height.
			Terrain terrain = new GameObject("terrain").AddComponent<Terrain>();
			terrain.terrainData.size = new Vector3(40f, 10f, 20f);
			// The stages in the order NavigationMeshGeneratorController runs them.
			SolidHeighfield solid = new SolidHeighfield(40f, 20f, 10f, 1f, 0.5f, 0.8f, terrain.transform.position, 0.1f, float.MinValue);
			solid.SetMask(null);
			solid.FillFromTerrain(terrain);
			GameObject floor = new GameObject("floor");
			MeshFilter filter = new GameObject("floor mesh").AddComponent<MeshFilter>();
			filter.transform.SetParent(floor.transform);
			// The child sits at (35, 0.2, 10) and its vertices lie 5 either way in x and 10 either
			// way in z, so the quad covers x 30 to 40 and z 0 to 20, 0.2 above the terrain.
			filter.transform.position = new Vector3(35f, 0.2f, 10f);
			filter.sharedMesh = new Mesh {
				vertices = new[] { new Vector3(-5f, 0f, -10f), new Vector3(-5f, 0f, 10f), new Vector3(5f, 0f, 10f), new Vector3(5f, 0f, -10f) },
				normals = new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up },
				triangles = new[] { 0, 1, 2, 0, 2, 3 } };
			// The parent object is passed rather than the one holding the MeshFilter, so the mesh
			// is reached through its child.
			solid.AddStaticFromTrianglesMeshObject(floor, true);
			// Read as centre and size, the boxes span x 19 to 21 with z 0 to 8 and z 14 to 20,
			// which leaves the gap from z 8 to 14 as the door.
			solid.AddStaticFromHole(new List<Transform3D> {
				new Transform3D { position = new Vector3(20f, 0f, 4f), size = new Vector3(2f, 4f, 8f) },
				new Transform3D { position = new Vector3(20f, 0f, 17f), size = new Vector3(2f, 4f, 6f) } });
			OpenHeighfield open = new OpenHeighfield(solid, 1.5f, 0.5f);
			Contours(open);
			open.ComputeHolesAndIslands();
			open.ComputeMandatoriesVertices(1.5f);
			open.FindSubRegions();
			// The 40 by 20 grid has 800 cells; less the 16 and 12 under the two holes, 772 remain.
			// That fits 380 as 19 columns of 20 left of the wall, and 392 as 19 columns on the
			// right plus the 12 door cells. OrderBy makes the check ignore region order.
			Assert.Equal(new[] { 380, 392 }, open.GetRegions(false).Select(r => r.spans.Count).OrderBy(n => n));
			Graph<Polygon> navmesh = open.GenerateConvexNavMesh();
			// The distance and contains functions NavigationMeshController gives a navmesh.
			navmesh.SetDistanceFunction((a, b) => Vector3.Distance(a.Content.center, b.Content.center));
			// A point inside a polygon scores 0 and a point outside scores its distance to the
			// centre, so a lookup by point favours the polygon that holds it.
			navmesh.SetContainsFunction((n, p) => n.Content.PointInside(p) ? 0f : Vector3.Distance(n.Content.center, p));
			return navmesh;
		}

		[Fact]
		public void TerrainWithAWallAndADoorGivesThreeLinkedConvexPolygons()
		{
			Graph<Polygon> navmesh = BuildNavmesh();

			Assert.Equal(3, navmesh.NumNodes);
			GraphNode<Polygon> left = navmesh.GetNearestNodeFrom(new Vector3(5f, 0f, 5f));
			GraphNode<Polygon> door = navmesh.GetNearestNodeFrom(new Vector3(19.5f, 0f, 11f));
			GraphNode<Polygon> right = navmesh.GetNearestNodeFrom(new Vector3(35f, 0f, 5f));
			Assert.True(door.Content.PointInside(new Vector3(19.5f, 0f, 11f)));
			Assert.True(right.Content.PointInside(new Vector3(35f, 0f, 5f)));
			// Both sides are sorted by id, so the door's two edges may come in any order but must
			// lead to exactly the left and right polygons.
			Assert.Equal(new[] { left, right }.OrderBy(n => n.id), door.Edges.Select(e => e.endNode).OrderBy(n => n.id));
			Assert.Equal(door, Assert.Single(left.Edges).endNode);
			// (20, 0, 4) is the centre of the lower hole, so no polygon may cover it.
			Assert.DoesNotContain(navmesh.Nodes, n => n.Content.PointInside(new Vector3(20f, 0f, 4f)));
		}

		[Fact]
		public void PathGoesThroughTheDoorAndWallDistancesFollowThePolygons()
		{
			Graph<Polygon> navmesh = BuildNavmesh();
			GraphNode<Polygon> left = navmesh.GetNearestNodeFrom(new Vector3(5f, 0f, 5f));
			GraphNode<Polygon> right = navmesh.GetNearestNodeFrom(new Vector3(30f, 0f, 11f));

			// The returned path leaves out the start and ends on the goal; its one turn sits in
			// the door at z 8.8, above the lower hole's end at z 8.
			List<Vector3> path = NavmeshUtils.FindPath(new Vector3(5f, 0f, 5f), new Vector3(35f, 0f, 5f), navmesh, 0.3f);

			Assert.Equal(new[] { new Vector3(20.5f, 0f, 8.8f), new Vector3(35f, 0f, 5f) }, path);
			// 5 plus 13.5 puts the hit at x 18.5, on the left polygon's side of the wall.
			Assert.Equal(13.5f, NavmeshUtils.DistanceFromWall(left, new Vector3(5f, 0f, 5f), Vector3.right, 100f), 3);
			// Through the door polygon into the left one, past the edges in line with the portal.
			Assert.Equal(29.5f, NavmeshUtils.DistanceFromWall(right, new Vector3(30f, 0f, 11f), Vector3.left, 100f), 3);
			// From x 30 the uncapped ray runs 29.5 and ends at x 0.5; with a cap of 20 as the last
			// argument, the result is 20.
			Assert.Equal(20f, NavmeshUtils.DistanceFromWall(right, new Vector3(30f, 0f, 11f), Vector3.left, 20f), 3);
			// Starting from the left polygon, ExploreNeighborhood reaches the polygon holding (30,
			// 0, 11) within 50 and returns it.
			Assert.Equal(right, NavmeshUtils.ExploreNeighborhood(navmesh, left, new Vector3(30f, 0f, 11f), 50f));
		}

		[Fact]
		public void PathTurningTwiceInTheDoorKeepsTheWalkersClearanceAtBothCorners()
		{
			Graph<Polygon> navmesh = BuildNavmesh();

			// With clearance 0.5 the path turns twice. The first turn is at (20.5, 0, 9) inside
			// the door gap. The second is at (18.5, 0, 8), just left of the wall's face at x 19
			// and level with the lower hole's end.
			List<Vector3> path = NavmeshUtils.FindPath(new Vector3(35f, 0f, 5f), new Vector3(5f, 0f, 0.5f), navmesh, 0.5f);

			Assert.Equal(new[] { new Vector3(20.5f, 0f, 9f), new Vector3(18.5f, 0f, 8f), new Vector3(5f, 0f, 0.5f) }, path);
		}

		[Fact]
		public void PathsBetweenNeighboursAndAcrossTheMeshStayOnIt()
		{
			Graph<Polygon> navmesh = BuildNavmesh();
			// The ends lie near the far edge, beside the door corner, near the lower hole and in
			// the upper left. The 25 ordered pairs, which include each end with itself, mix short
			// hops with paths through the door.
			Vector3[] ends = { new Vector3(38.2f, 0f, 8.3f), new Vector3(18.8f, 0f, 8f), new Vector3(16.7f, 0f, 1.3f), new Vector3(11.2f, 0f, 18.6f), new Vector3(37.5f, 0f, 6.6f) };
			foreach (Vector3 from in ends)
				foreach (Vector3 to in ends)
				{
					List<Vector3> path = NavmeshUtils.FindPath(from, to, navmesh, 0.3f);
					// FindPath leaves the start out, so it is put back so that the first segment
					// is checked too.
					path.Insert(0, from);
					// Each segment is sampled at t from 0.05 up to below 1 in steps of 0.05, and
					// every sample must lie in some polygon.
					for (int i = 0; i + 1 < path.Count; i++)
						for (float t = 0.05f; t < 1f; t += 0.05f)
							Assert.Contains(navmesh.Nodes, n => n.Content.PointInside(Vector3.Lerp(path[i], path[i + 1], t)));
				}
		}

		[Fact]
		public void ClosedDoorLeavesNoEdgeToItAndNoPath()
		{
			Graph<Polygon> navmesh = BuildNavmesh();
			GraphNode<Polygon> left = navmesh.GetNearestNodeFrom(new Vector3(5f, 0f, 5f));
			GraphNode<Polygon> right = navmesh.GetNearestNodeFrom(new Vector3(35f, 0f, 5f));

			// Removing the door polygon must also remove the edges the left and right polygons
			// held to it; with no edge left, AStar finds no route and returns null.
			navmesh.RemoveNode(navmesh.GetNearestNodeFrom(new Vector3(19.5f, 0f, 11f)));

			Assert.Empty(left.Edges);
			Assert.Empty(right.Edges);
			Assert.Null(AStar<Polygon>.GetPath(left, right));
		}

		[Fact]
		public void TenthOfAUnitCellsFillTheWholeGrid()
		{
			Terrain terrain = new GameObject("terrain").AddComponent<Terrain>();
			terrain.terrainData.size = new Vector3(3f, 10f, 3f);
			// With cells of 0.1, the 3 by 3 terrain becomes a 30 by 30 grid.
			SolidHeighfield solid = new SolidHeighfield(3f, 3f, 10f, 0.1f, 0.5f, 0.8f, terrain.transform.position, 0.1f, float.MinValue);
			solid.FillFromTerrain(terrain);
			OpenHeighfield open = new OpenHeighfield(solid, 1.5f, 0.5f);
			open.LinkNeighboursSpans();
			open.BorderDetection();
			open.ComputeDistanceField();

			Assert.Equal(30, open.matrix.GetLength(0));
			// The corner cell [29, 29] has two neighbours off the grid, so exactly two of its
			// neighbour links are null.
			Assert.Equal(4, open.matrix[29, 29].spans[0].neighbours.Count(n => n == null) + 2);
			// Only the first three stages run here, and they are enough for the distance field to
			// set maxBorderDist.
			Assert.Equal(28, open.maxBorderDist);
		}

		[Fact]
		public void ARendererInTheUpperHalfOfTheGridRaisesItsCells()
		{
			Terrain terrain = new GameObject("terrain").AddComponent<Terrain>();
			terrain.terrainData.size = new Vector3(20f, 10f, 20f);
			SolidHeighfield solid = new SolidHeighfield(20f, 20f, 10f, 1f, 0.5f, 0.8f, terrain.transform.position, 0.1f, float.MinValue);
			solid.FillFromTerrain(terrain);
			Renderer box = new GameObject("box").AddComponent<Renderer>();
			// The bounds span x and z from 14 to 16 and height from 0 to 2.
			box.bounds = new Bounds(new Vector3(15f, 1f, 15f), new Vector3(2f, 2f, 2f));

			solid.AddStaticFromBoundsMeshObject(box.gameObject);

			// Cell [15, 15] lies under the box and takes the box's top, 2, as its ceiling; cell
			// [12, 15] lies outside and keeps 0.
			Assert.Equal(2f, solid.matrix[15, 15].spans[0].ceil);
			Assert.Equal(0f, solid.matrix[12, 15].spans[0].ceil);
		}

		[Fact]
		public void HolesAndMeshesAcrossTheFarEdgeOfAGridAwayFromTheOriginStopAtTheEdge()
		{
			Terrain terrain = new GameObject("terrain").AddComponent<Terrain>();
			// The grid starts at (-10, -10), so cell i covers x from -10 + i to -9 + i, and the
			// last cell, 19, ends at x 10.
			terrain.transform.position = new Vector3(-10f, 0f, -10f);
			terrain.terrainData.size = new Vector3(20f, 10f, 20f);
			SolidHeighfield solid = new SolidHeighfield(20f, 20f, 10f, 1f, 0.5f, 0.8f, terrain.transform.position, 0.1f, float.MinValue);
			solid.FillFromTerrain(terrain);
			GameObject floor = new GameObject("floor");
			MeshFilter filter = new GameObject("floor mesh").AddComponent<MeshFilter>();
			filter.transform.SetParent(floor.transform);
			// The floor covers x 5 to 15 and z 3 to 9, so half of it lies past the grid's far x
			// edge.
			filter.transform.position = new Vector3(10f, 0.2f, 6f);
			filter.sharedMesh = new Mesh {
				vertices = new[] { new Vector3(-5f, 0f, -3f), new Vector3(-5f, 0f, 3f), new Vector3(5f, 0f, 3f), new Vector3(5f, 0f, -3f) },
				normals = new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up },
				triangles = new[] { 0, 1, 2, 0, 2, 3 } };

			solid.AddStaticFromTrianglesMeshObject(floor, true);
			// The hole spans x 8 to 11 and z -2 to 2, running past both the far x edge and the
			// near z edge.
			solid.AddStaticFromHole(new List<Transform3D> { new Transform3D { position = new Vector3(9.5f, 0f, 0f), size = new Vector3(3f, 4f, 4f) } });

			// Cell 14 covers x 4 to 5, just short of the floor, so its ceiling stays 0; cell 19
			// lies under the floor.
			Assert.Equal(new[] { 0f, 0.25f }, new[] { solid.matrix[14, 16].spans[0].ceil, solid.matrix[19, 16].spans[0].ceil });
			// Cell 17 (x 7 to 8) lies outside the hole and is walkable; cell 19 (x 9 to 10) lies
			// inside it and is not.
			Assert.Equal(new[] { true, false }, new[] { solid.matrix[17, 10].spans[0].walkable, solid.matrix[19, 10].spans[0].walkable });
		}

		[Fact]
		public void AnIslandSplitOffItsRegionLeavesTheRegionsBordersAndContoursWhole()
		{
			Terrain terrain = new GameObject("terrain").AddComponent<Terrain>();
			terrain.terrainData.size = new Vector3(30f, 10f, 30f);
			SolidHeighfield solid = new SolidHeighfield(30f, 30f, 10f, 1f, 0.5f, 0.8f, terrain.transform.position, 0.1f, float.MinValue);
			solid.FillFromTerrain(terrain);
			// The boxes span x 23 to 27 with z 26.5 to 27.5, and x 8 to 16 with z 13 to 17.
			solid.AddStaticFromHole(new List<Transform3D> {
				new Transform3D { position = new Vector3(25f, 0f, 27f), size = new Vector3(4f, 4f, 1f) },
				new Transform3D { position = new Vector3(12f, 0f, 15f), size = new Vector3(8f, 4f, 4f) } });
			OpenHeighfield open = new OpenHeighfield(solid, 1.5f, 0.5f);
			Contours(open);
			Region region = Assert.Single(open.GetRegions(false));
			// Before the split, the single region holds three contours.
			Assert.Equal(3, region.contours.Count);

			// ComputeHolesAndIslands makes a second region out of part of this one. The same
			// region object is checked afterwards, so the split must leave no null entries in its
			// borders or contours.
			open.ComputeHolesAndIslands();

			Assert.Equal(2, open.GetRegions(false).Count);
			Assert.DoesNotContain(null, region.borders);
			Assert.DoesNotContain(null, region.contours);
			// mainContourId must point at the longest of the remaining contours.
			Assert.Equal(region.contours.Max(c => c.Count), region.contours[region.mainContourId].Count);
		}
	}
}
