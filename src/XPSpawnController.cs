using UnityEngine;

namespace GameCore
{
	/// <summary>
	/// Throws XP items out around the player; the player gains the XP by picking them up.
	/// </summary>
	public class XPSpawnController : MonoBehaviour
	{
		static XPSpawnController instance;

		public static XPSpawnController Instance
		{
			get
			{
				if (instance == null)
					instance = FindObjectOfType<XPSpawnController>();
				return instance;
			}
		}

		public XPItem xpItemPrefab;
		[Tooltip("Height above the player the items start from.")]
		public float spawnHeight = 1.5f;

		void Awake()
		{
			if (instance == null)
				instance = this;
		}

		/// <summary>
		/// Each item flies off in a random direction at its initialSpeed, half of it upwards.
		/// </summary>
		public void Spawn(int count)
		{
			if (xpItemPrefab == null || Player.Instance == null) return;
			Vector3 position = Player.Instance.animalTransform.position + Vector3.up * spawnHeight;
			for (int i = 0; i < count; i++)
			{
				var item = Instantiate(xpItemPrefab, position, Quaternion.identity);
				float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
				item.velocity = new Vector3(Mathf.Cos(angle), 0.5f, Mathf.Sin(angle)) * item.initialSpeed;
			}
		}
	}
}
