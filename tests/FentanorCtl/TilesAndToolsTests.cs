/*
 * Checks the tile terrain, the forest spawner, the forced frame rate display and the debug line
 * feedback on the simulated player loop. The tile tests follow tiles from their templates into the
 * laid-out terrain and into the patrol graph. The layout test builds its own terrain from two
 * templates and compares each copy's end marker with the cell the layout chose. The spawner tests
 * change the loop's frame time to show that spawning waits while the frame rate is low.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fentanor.AI.Controller;
using Fentanor.AI.Terrain;
using Fentanor.Debug;
using Fentanor.Enum;
using Player.Scenes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.FentanorCtl
{
	public class TilesAndToolsTests : AiWorld
	{
		[Fact]
		public void TheTileTerrainIsLaidAndJoinsThePatrol()
		{
			StartAi(1);
			Transform tiles = GameObject.Find("Tiles").transform;
			// The five tiles step 2 apart in local x, from 0, and sit at world x 3 + 2i with z 5.
			Assert.Equal(new[] { 0f, 2f, 4f, 6f, 8f }, Enumerable.Range(0, tiles.childCount).Select(i => tiles.GetChild(i).localPosition.x));
			Assert.All(Enumerable.Range(0, tiles.childCount), i => Assert.Equal(new Vector3(3f + 2 * i, 0f, 5f), tiles.GetChild(i).position));
			// Each tile's path is chained into the patrol, from and back to its first corner.
			List<Vector3> patrol = env.pathManager.GetWaypointsGraph("patrol").Nodes.Select(n => n.Content).ToList();
			// The expected 4 + 2 * 5 = 14 counts four waypoints plus two for each of the five
			// tiles.
			Assert.Equal(4 + 2 * 5, patrol.Count);
			Assert.Contains(new Vector3(3.5f, 0f, 5.5f), patrol);
			Assert.Contains(new Vector3(12.5f, 0f, 5.5f), patrol);
			var first = env.pathManager.GetWaypointsGraph("patrol").CurrentNode;
			// The point (3.5,0,5.5) is the first tile's corner, half a unit inside its position
			// (3,0,5).
			Assert.Contains(first.Edges, e => e.endNode.Content == new Vector3(3.5f, 0f, 5.5f));
		}

		[Fact]
		public void TilesArePlacedWhereTheLayoutPutThem()
		{
			GameObject prefabs = Scene.Object("Prefabs");
			GameObject terrainObject = Scene.Object("Turns");
			TerrainBlocController terrain = terrainObject.AddComponent<TerrainBlocController>();
			terrain.unitBlocs.Add(Tile(prefabs, "Straight", 1, 0));
			terrain.unitBlocs.Add(Tile(prefabs, "Corner", 1, 1, 1 * 8 + 0));
			// Ending at (9,9), with the start going right and the end going up, means at least one
			// placed tile is expected to be rotated.
			terrain.endX = terrain.endY = 9;
			terrain.startDirection = Direction.RIGHT;
			terrain.endDirection = Direction.UP;
			terrain.scale = 2f;
			terrainObject.SetActive(true);
			PlayerLoop.RunFrame();

			// The layout is private, so reflection reads _terrainBloc. A pre-order visit lists its
			// nodes, and those with no content are dropped, leaving one node per copy.
			TerrainBloc layout = (TerrainBloc)typeof(TerrainBlocController).GetField("_terrainBloc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(terrain);
			UnitBlocListVisitor visitor = new UnitBlocListVisitor();
			layout.PreOrderTraversal(layout.rootNode, visitor);
			List<TerrainBlocNode> placed = visitor.GetData().Where(n => n.content != null).ToList();
			Assert.Equal(placed.Count, terrainObject.transform.childCount);
			Assert.Contains(placed, n => n.content.rotation != 0);
			for (int i = 0; i < placed.Count; i++)
			{
				// The end marker of each copy lies on the centre of the cell where the layout put the tile's end.
				Vector3 end = terrainObject.transform.GetChild(i).Find("End").position;
				// Adds the tile's end offset to its cell, moves to the centre by 0.5 and scales by
				// 2. For example, a tile at (2,3) ending at (1,1) gives (7,0,9).
				Vector3 cell = new Vector3(placed[i].currentX + placed[i].content.end.positionX + 0.5f, 0f, placed[i].currentY + placed[i].content.end.positionY + 0.5f) * 2f;
				Assert.True(Vector3.Distance(cell, end) < 0.001f, "tile " + i + " end " + end + " cell " + cell);
			}
		}

		/// <summary>A tile template of 2-unit cells from (0,0) entering right to (endX,endY), exiting right when
		/// straight and up otherwise, with a marker on its end cell.</summary>
		static UnitBlocController Tile(GameObject prefabs, string name, int endX, int endY, params int[] cells)
		{
			GameObject tile = new GameObject(name);
			tile.transform.SetParent(prefabs.transform, false);
			UnitBlocController bloc = tile.AddComponent<UnitBlocController>();
			bloc.startDirection = Direction.RIGHT;
			bloc.endDirection = endY == 0 ? Direction.RIGHT : Direction.UP;
			bloc.endX = endX;
			bloc.endY = endY;
			foreach (int cell in cells) bloc.toogleState[cell] = true;
			GameObject marker = new GameObject("End");
			marker.transform.SetParent(tile.transform, false);
			// The marker sits at the centre of the end cell in 2-unit cells, so an end of (1,1)
			// puts it at (3,0,3).
			marker.transform.localPosition = new Vector3(endX + 0.5f, 0f, endY + 0.5f) * 2f;
			return bloc;
		}

		[Fact]
		public void TheSpawnerFillsTheForestWhileTheFrameRateAllows()
		{
			StartAi(60);
			Transform forest = GameObject.Find("Forest").transform;
			Assert.Equal(10, forest.childCount);
			for (int i = 0; i < forest.childCount; i++)
			{
				Vector3 p = forest.GetChild(i).position;
				Assert.InRange(p.x, 2f, 14f);
				Assert.InRange(p.z, 2f, 14f);
				Assert.Equal(0f, p.y);
			}
		}

		[Fact]
		public void TheSpawnerWaitsBelowItsTargetFrameRate()
		{
			// At 20 frames per second the spawner places nothing. Once frames return to 1/60 s, 60
			// frames are enough for all ten trees.
			PlayerLoop.frameTime = 1f / 20f;
			StartAi(60);
			Assert.Equal(0, GameObject.Find("Forest").transform.childCount);
			PlayerLoop.frameTime = 1f / 60f;
			PlayerLoop.RunFrames(60);
			Assert.Equal(10, GameObject.Find("Forest").transform.childCount);
		}

		[Fact]
		public void TheFrameRateIsForcedAndShown()
		{
			StartAi(40);
			// Starting the scene forces a target of 60 frames per second with vertical sync off.
			Assert.Equal(60, Application.targetFrameRate);
			Assert.Equal(0, QualitySettings.vSyncCount);
			Text text = GameObject.Find("FPS").GetComponent<Text>();
			Assert.Equal("60.00 FPS", text.text);
			// After 25 frames at 1/20 s the display reads 20.00, so it follows the measured frame
			// time.
			PlayerLoop.frameTime = 1f / 20f;
			PlayerLoop.RunFrames(25);
			Assert.Equal("20.00 FPS", text.text);
		}

		[Fact]
		public void DebugLinesAreDrawnEachFrameUntilCleared()
		{
			StartAi(2);
			int before = UnityEngine.Debug.drawnLines;
			PlayerLoop.RunFrame();
			// One line is drawn per frame before any are added. Two lines drawn under one id are
			// then both drawn on the next frame, until ClearLine removes them.
			Assert.Equal(1, UnityEngine.Debug.drawnLines - before);
			int id = DebugLineFeedbackController.GetLineId();
			DebugLineFeedbackController.DrawLine(id, Vector3.zero, Vector3.one, Color.red);
			DebugLineFeedbackController.DrawLine(id, Vector3.zero, Vector3.up, Color.red);
			before = UnityEngine.Debug.drawnLines;
			PlayerLoop.RunFrame();
			Assert.Equal(2, UnityEngine.Debug.drawnLines - before);
			DebugLineFeedbackController.ClearLine();
			before = UnityEngine.Debug.drawnLines;
			PlayerLoop.RunFrame();
			Assert.Equal(0, UnityEngine.Debug.drawnLines - before);
		}
	}
}
