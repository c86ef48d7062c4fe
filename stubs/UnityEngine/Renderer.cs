// Stand-in for UnityEngine.Renderer (Unity 3): nothing is drawn; it keeps enabled, its material and a unit-cube bounds.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		private Material shared;
		private bool ownMaterial;

		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; ownMaterial = false; }
		}

		// like Unity, the first read gives this renderer its own copy of the shared material
		public Material material
		{
			get
			{
				if (!ownMaterial && (object)shared != null)
				{
					shared = new Material(shared);
					ownMaterial = true;
				}
				return shared;
			}
			set
			{
				shared = value;
				ownMaterial = true;
			}
		}

		// the object's mesh is taken as a unit cube around its position
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		internal override void AfterClone()
		{
			ownMaterial = false;
		}
	}
}
