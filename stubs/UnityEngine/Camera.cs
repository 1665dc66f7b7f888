// Stand-in for UnityEngine.Camera (engine): projection settings and the real screen/world maths from its transform; nothing is drawn.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public RenderTexture targetTexture { get; set; }

		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

		// The first enabled Camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (var go in Engine.Objects)
				{
					if (go == null || !go.activeInHierarchy || go.tag != "MainCamera")
						continue;
					var cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled)
						return cam;
				}
				return null;
			}
		}

		public void Render() { }

		// The ray from the near plane through a screen point (pixels).
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 local = ViewOffset(position);
			if (orthographic)
			{
				var origin = transform.position + transform.rotation * new Vector3(local.x, local.y, nearClipPlane);
				return new Ray(origin, transform.rotation * Vector3.forward);
			}
			var dir = transform.rotation * local;
			return new Ray(transform.position + dir * nearClipPlane, dir.normalized);
		}

		// Camera-space offset of a screen point: the point on the plane z = 1 (perspective) or the x/y offset (orthographic).
		Vector3 ViewOffset(Vector3 position)
		{
			float nx = pixelWidth > 0 ? position.x / pixelWidth * 2f - 1f : 0f;
			float ny = pixelHeight > 0 ? position.y / pixelHeight * 2f - 1f : 0f;
			float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(nx * halfHeight * aspect, ny * halfHeight, 1f);
		}
	}
}
