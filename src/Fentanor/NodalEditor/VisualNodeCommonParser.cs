/*
 * Reads node-editor layout from JSON: ParseContainerData builds groups keyed by group id,
 * ParseVisualData gives a node its rectangle, comments and group, and MapContainerOnNode turns the
 * node indexes stored in group inputs and outputs into node ids.
 */
using Fentanor.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fentanor.Type;
using Json.Parser;

namespace Fentanor.NodalEditor
{
	public class VisualNodeCommonParser
	{
		public static void ParseVisualData(GraphNode<Nodable> node, JSON rawData, Dictionary<int, NodableContainer> containers)
		{
			float[] rect = rawData.ToArray<float>("rect");
			// A missing groupId becomes -1, and neither -1 nor an id absent from containers
			// assigns a group.
			int groupId = rawData.fields.ContainsKey("groupId") ? rawData.ToInt("groupId") : -1;

			node.Content.comments = rawData.fields.ContainsKey("comments") ? rawData.ToString("comments") : null;
			node.Content.rect = new Rect(rect[0], rect[1], rect[2], rect[3]);

			if (groupId != -1 && containers.ContainsKey(groupId))
				node.Content.container = containers[groupId];
		}

		public static Dictionary<int, NodableContainer> ParseContainerData(JSON rawData)
		{
			JSON[] containers = rawData.ToArray<JSON>("containers");
			Dictionary<int, NodableContainer> nodeContainers = new Dictionary<int, NodableContainer>();

			for (int i = 0; i < containers.Length; ++i)
			{
				JSON item = containers[i];

				float[] itemRect = item.ToArray<float>("rect");
				string itemTitle = item.ToString("title");
				int[] itemInputs = item.ToArray<int>("inputs");
				int[] itemOutputs = item.ToArray<int>("outputs");
				string itemComments = item.ToString("comments");
				int itemGroupId = item.ToInt("groupId");

				// This constructor also moves NodableContainer.nextGroupId past itemGroupId.
				NodableContainer container = new NodableContainer(itemTitle, itemGroupId);

				container.comments = itemComments;
				container.rect = new Rect(itemRect[0], itemRect[1], itemRect[2], itemRect[3]);

				// The flat array is read two values at a time: [2, 0, 5, 1] gives the pairs (2, 0)
				// and (5, 1).
				for (int j = 0; j < itemInputs.Length;)
				{
					container.inputs.Add(new Tuple<int, int>(itemInputs[j], itemInputs[j + 1]));
					
					j += 2;
				}
				
				for (int j = 0; j < itemOutputs.Length;)
				{
					container.outputs.Add(new Tuple<int, int>(itemOutputs[j], itemOutputs[j+1]));
					
					j += 2;
				}
				
				// A repeated groupId replaces the earlier container.
				nodeContainers[itemGroupId] = container;
			}

			return nodeContainers;
		}

		public static void MapContainerOnNode(Dictionary<int, NodableContainer> containers, Graph<Nodable> graph)
		{
			foreach (NodableContainer container in containers.Values)
			{
				for (int j = 0; j < container.inputs.Count; ++j)
					container.inputs[j].v0 = graph.Nodes[ container.inputs[j].v0 ].id;
				
				for(int j = 0; j < container.outputs.Count; ++j)
					container.outputs[j].v0 = graph.Nodes[ container.outputs[j].v0 ].id;
			}
		}
	};
}
