/*
 * A node payload with a settable type, plus setters that take values of several kinds by entry id.
 */
using UnityEngine;

namespace Fentanor.NodalEditor
{
	public interface INodableTarget
	{
		int type { get;  set; }
		
		void SetInt(int entryId, int value);
		void SetFloat(int entryId, float value);
		void SetVector3(int entryId, Vector3 value);
		void SetColor(int entryId, Color value);
		void SetString(int entryId, string value);
	}
}
