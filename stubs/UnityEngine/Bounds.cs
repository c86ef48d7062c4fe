// Stand-in for UnityEngine.Bounds (Unity 3): an axis-aligned box (centre and half size).
namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 extents { get { return m_Extents; } }
	}
}
