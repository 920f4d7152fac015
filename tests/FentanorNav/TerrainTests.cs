/*
 * Lays out chains of unit blocs on a grid from a start atom to an exit atom, and reads the result
 * back through visitors in pre-order. The layout tests register bloc templates with counts and
 * then call GenerateSolution. The other tests check a single bloc's rotation, picture and
 * validity.
 */
using System.Linq;
using Fentanor.AI.Terrain;
using Fentanor.Enum;
using Xunit;

namespace Tests.FentanorNav
{
	public class TerrainTests
	{
		static UnitBloc Straight()
		{
			UnitBloc bloc = new UnitBloc();
			bloc.name = "straight";
			// It enters from the right and exits to the right one cell along x.
			bloc.start.enterDirection = Direction.RIGHT;
			bloc.end.positionX = 1;
			bloc.end.exitDirection = Direction.RIGHT;
			return bloc;
		}

		static UnitBloc Corner()
		{
			UnitBloc bloc = new UnitBloc();
			bloc.name = "corner";
			bloc.start.enterDirection = Direction.RIGHT;
			// It holds a middle atom at (1, 0) and ends at (1, 1), leaving upward.
			bloc.AddAtom(new BlocAtom(1, 0, Direction.NONE, Direction.NONE));
			bloc.end.positionX = 1;
			bloc.end.positionY = 1;
			bloc.end.exitDirection = Direction.UP;
			return bloc;
		}

		[Fact]
		public void RandomLayoutReachesTheExitAndWritesItsGraphviz()
		{
			// A fixed seed keeps the random layout the same on every run.
			UnityEngine.Random.InitState(1);
			TerrainBloc terrain = new TerrainBloc(8, 8, new BlocAtom(0, 0, Direction.RIGHT, Direction.NONE), new BlocAtom(7, 7, Direction.NONE, Direction.UP));
			terrain.AddUnitBloc(Straight(), 3).AddUnitBloc(Corner(), 3);

			Assert.True(terrain.GenerateSolution());

			UnitBlocListVisitor list = new UnitBlocListVisitor();
			terrain.PreOrderTraversal(terrain.rootNode, list);
			// Three straights run along y 0 over x 0 to 5, and the corner at 6, 0 turns upward at
			// x 7. Three rotated straights starting at y 2 then climb to the exit at 7, 7.
			Assert.Equal(new[] { "straight@0,0", "straight@2,0", "straight@4,0", "corner@6,0", "straight_r__r__r_@7,2", "straight_r__r__r_@7,4", "straight_r__r__r_@7,6" },
				list.GetData().Where(n => n.content != null).Select(n => n.content.name + "@" + n.currentX + "," + n.currentY));
			DotVisitor dot = new DotVisitor(8, 8);
			terrain.PreOrderTraversal(terrain.rootNode, dot);
			string text = dot.GetData();
			Assert.StartsWith("graph myGraph {", text);
			Assert.Contains("label=\"corner\nposition  6:0", text);
			Assert.Contains("color=\"red\"", text);
		}

		[Fact]
		public void LayoutWithNoPieceForTheExitFails()
		{
			TerrainBloc terrain = new TerrainBloc(4, 4, new BlocAtom(0, 0, Direction.RIGHT, Direction.NONE), new BlocAtom(3, 3, Direction.NONE, Direction.UP));
			// With a count of 0 and no corner, the exit, which leaves upward, cannot be reached.
			terrain.AddUnitBloc(Straight(), 0);

			Assert.False(terrain.GenerateSolution());
			Assert.False(terrain.rootNode.isValid);
		}

		[Fact]
		public void RotationTurnsAQuarterClockwiseAndKeepsTheTemplate()
		{
			UnitBloc corner = Corner();
			UnitBloc turned = corner.Rotate();

			// A quarter turn maps (x, y) to (y, -x), so the end (1, 1) goes to (1, -1) and the
			// middle atom (1, 0) to (0, -1). The directions turn the same way: RIGHT becomes DOWN
			// and UP becomes RIGHT.
			Assert.Equal(new[] { 1, -1 }, new[] { turned.end.positionX, turned.end.positionY });
			Assert.Equal(new[] { 0, -1 }, new[] { turned.midAtoms[0].positionX, turned.midAtoms[0].positionY });
			Assert.Equal(Direction.DOWN, turned.start.enterDirection);
			Assert.Equal(Direction.RIGHT, turned.end.exitDirection);
			Assert.Equal(90, turned.rotation);
			// The turned copy keeps the template's originalId.
			Assert.Equal(corner.originalId, turned.originalId);
			Assert.True(turned.IsValid());
		}

		[Fact]
		public void PictureMarksAtomsAndDirectionsAndLeavesEmptyCellsBlank()
		{
			Assert.Equal("UnitBloc corner\n- --nE--\r\n>S--X  --\r\n", Corner().ToString());
			// The new atom sits on the end's cell (1, 1), so the bloc is no longer valid.
			UnitBloc overlapping = Corner().AddAtom(new BlocAtom(1, 1, Direction.NONE, Direction.NONE));
			Assert.False(overlapping.IsValid());
		}
	}
}
