using UnityEngine;
using System;
using System.Collections.Generic;
namespace Fentanor.Type
{
	/// <summary>
	/// Tag card that store the tags for an agent, it is used to pass data from the editor to the recipe;
	/// </summary>
	[Serializable]
	public class TagCard{
		/// <summary>
		/// The tags which will be used.
		/// </summary>
		public List<string> tags = new List<string>();

		/// <summary>
		/// Tag suppress for runtime
		/// The tag cloud where we will search tags
		/// </summary>
		internal HashSet<int> _tagCloud = new HashSet<int>();
	}
}
