// Stand-in for UnityEngine.Renderer (engine): materials (with Unity's per-renderer copy on .material) and world bounds; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		[System.NonSerialized] bool instanced;

		public Material sharedMaterial
		{
			get => shared.Length > 0 ? shared[0] : null;
			set { shared = new[] { value }; instanced = false; }
		}

		public Material[] sharedMaterials
		{
			get => (Material[])shared.Clone();
			set { shared = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; }
		}

		// Like Unity, the first read copies the shared materials for this renderer alone.
		public Material material
		{
			get
			{
				if (shared.Length == 0)
					shared = new[] { new Material((Shader)null) { name = "Default-Material" } };
				Instance();
				return shared[0];
			}
			set => sharedMaterial = value;
		}

		void Instance()
		{
			if (instanced)
				return;
			for (int i = 0; i < shared.Length; i++)
				if (shared[i] != null)
					shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
			instanced = true;
		}

		// The mesh's own box (a unit cube by default); bounds is that box around the transformed mesh, in world space.
		public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);

		public Bounds bounds
		{
			get
			{
				Vector3 c = localBounds.center, e = localBounds.size * 0.5f;
				Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity), max = -min;
				for (int i = 0; i < 8; i++)
				{
					var p = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}
}
