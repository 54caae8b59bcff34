// Stand-in for the engine editor's gizmo pass (UnityEngine): what the scene view does when it
// draws. Not the real editor: the shapes are only recorded in EngineHost.Gizmos.
using System.Linq;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		/// Draws the scene's gizmos as the editor does: OnDrawGizmos on every enabled script of an
		/// active object, OnDrawGizmosSelected on those of the selected objects and their children,
		/// each call starting from a white colour and the identity matrix.
		public static void DrawGizmos(params GameObject[] selected) {
			Gizmos.Clear();
			foreach (GameObject go in Engine.LiveGameObjects()) {
				bool isSelected = false;
				for (Transform t = go.transform; t != null && !isSelected; t = t._parent) isSelected = selected.Contains(t._gameObject);
				foreach (MonoBehaviour b in go._components.OfType<MonoBehaviour>().ToArray()) {
					if (!b.enabled || b._destroyed) continue;
					foreach (string message in isSelected ? new[] { "OnDrawGizmos", "OnDrawGizmosSelected" } : new[] { "OnDrawGizmos" }) {
						UnityEngine.Gizmos.color = Color.white;
						UnityEngine.Gizmos.matrix = Matrix4x4.identity;
						Engine.Call(b, message);
					}
				}
			}
		}
	}
}
