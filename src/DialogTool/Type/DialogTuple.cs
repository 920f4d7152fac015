/*
 * Serializable pair of a file name and an integer key.
 */
using System;
namespace DialogTool.Type
{
    [System.Serializable]
    public class DialogTuple
    {
		public string file = "";
		public int key = 0;
    }
}
