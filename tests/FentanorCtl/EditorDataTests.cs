/*
 * Checks two kinds of editor data: the static blackboard type table, whose ids must not shift as a
 * type is added once and then removed, and the node editor parser. The parser reads group
 * containers from JSON, maps their input and output pairs onto graph nodes, and attaches a node's
 * visual data to its group.
 */
using System.Collections.Generic;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Collections;
using Fentanor.NodalEditor;
using Json.Parser;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCtl
{
	public class EditorDataTests
	{
		[Fact]
		public void TheBlackboardTypeTableKeepsItsIdsAndTakesEachTypeOnce()
		{
			// The type table is static and shared by every test, so the finally block restores it
			// even when an assertion fails.
			try
			{
				Assert.Equal(typeof(Vector3), BlackboardRawData.types[6]);
				Assert.Equal(typeof(Texture), BlackboardRawData.types[BlackboardRawData.basicType]);
				// Adding the same type twice must leave a single entry. Quaternion takes index 10
				// and the count goes to 11, then back to 10 after removal.
				BlackboardRawData.AddType(typeof(Quaternion));
				BlackboardRawData.AddType(typeof(Quaternion));
				Assert.Equal(10, BlackboardRawData.types.IndexOf(typeof(Quaternion)));
				Assert.Equal(11, BlackboardRawData.types.Count);
				BlackboardRawData.RemoveType(typeof(Quaternion));
				Assert.Equal(10, BlackboardRawData.types.Count);
			}
			finally { BlackboardRawData.Restore(); }
		}

		[Fact]
		public void TheNodeEditorParserReadsGroupsAndMapsThemOnTheGraph()
		{
			JSON data = new JSON();
			data.serialized = "{\"containers\":[{\"rect\":[1,2,150,100],\"title\":\"G\",\"inputs\":[1,0],\"outputs\":[0,2],\"comments\":\"c\",\"groupId\":7}]}";
			Dictionary<int, NodableContainer> containers = VisualNodeCommonParser.ParseContainerData(data);
			NodableContainer group = Assert.Single(containers.Values);
			Assert.Equal(7, group.groupId);
			Assert.Equal("G", group.title);
			Assert.Equal("c", group.comments);
			Assert.Equal(150f, group.rect.width);
			Assert.Equal(0, Assert.Single(group.inputs).v1);
			// Parsing group id 7 must move the next free group id past it, to at least 8.
			Assert.True(NodableContainer.nextGroupId >= 8);

			Graph<Nodable> graph = new Graph<Nodable>(true);
			graph.AddNode(new GraphNode<Nodable>(EmptyNode.Create()));
			graph.AddNode(new GraphNode<Nodable>(TwoExitNode.Create()));
			VisualNodeCommonParser.MapContainerOnNode(containers, graph);
			// Mapping replaces the node index 1 in the input pair [1,0] with the id of the node at
			// that index. The output pair [0,2] likewise comes to hold the id of Nodes[0].
			Assert.Equal(graph.Nodes[1].id, group.inputs[0].v0);
			Assert.Equal(graph.Nodes[0].id, group.outputs[0].v0);

			JSON node = new JSON();
			node.serialized = "{\"rect\":[5,6,100,80],\"groupId\":7,\"comments\":\"note\"}";
			VisualNodeCommonParser.ParseVisualData(graph.Nodes[1], node, containers);
			Assert.Same(group, graph.Nodes[1].Content.container);
			Assert.Equal(new Rect(5f, 6f, 100f, 80f), graph.Nodes[1].Content.rect);
			Assert.Equal("note", graph.Nodes[1].Content.comments);
			Assert.Equal(2, graph.Nodes[1].Content.decorated.type);
		}
	}
}
