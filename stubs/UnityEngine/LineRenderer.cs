// Stand-in for UnityEngine.LineRenderer (Unity 3): keeps its widths and points.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		private Vector3[] points = new Vector3[0];
		private float startWidth;
		private float endWidth;

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetVertexCount(int count)
		{
			System.Array.Resize(ref points, count);
		}

		public void SetPosition(int index, Vector3 position)
		{
			points[index] = position;
		}
	}
}
