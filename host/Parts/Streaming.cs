// The world streamed around the player: LocationManager (kept across scenes, with its pieces held as
// prefab assets are, under an inactive holder) loads the pieces within a box 2.5 times the main
// camera's far clip (40, a 100 m box) around the player and unloads the far ones. Near the start: a
// rock, a tree, a fence (collider only) and a bush; south by the road a signpost; north-west a
// village (a nested container: a house batched with its roof, a well, and a flowerbed); south-east
// ruins. Bush and flowerbed are details streamed only on devices with more than 1 GB of memory. The
// village and the ruins are explore points.
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Streaming(GameScene s)
		{
			// The camera's inspector value; bots beyond it also switch to their cheap A* move.
			Object.FindObjectOfType<SmoothFollow>(true).GetComponent<Camera>().farClipPlane = 40;
			Child("Village", s.explorePoints, new Vector3(-88, 0, 86));
			Child("Ruins", s.explorePoints, new Vector3(120, 0, -120));

			var manager = Root("LocationManager");
			var pieces = Child("Pieces", manager.transform);
			pieces.SetActive(false);
			GameObject Piece(string name, Transform container, Vector3 position, bool renderer = true)
			{
				var go = Child(name, container, position);
				if (renderer) go.AddComponent<MeshRenderer>();
				return go;
			}
			var land = Child("Land", pieces.transform).transform;
			Piece("Rock", land, new Vector3(20, 0, -10));
			Piece("Tree", land, new Vector3(-30, 0, 30));
			Add<BoxCollider>(Piece("Fence", land, new Vector3(-40, 0, -40), false), b => { b.size = new Vector3(4, 1, 0.5f); b.center = new Vector3(0, 0.5f, 0); });
			var village = Child("Village", land).transform;
			var house = Piece("House", village, new Vector3(-90, 0, 90));
			house.AddComponent<AwakeBatch>();
			Piece("Roof", house.transform, new Vector3(0, 1, 0));
			Piece("Well", village, new Vector3(-85, 0, 80));
			Piece("Ruins", land, new Vector3(120, 0, -120));
			Piece("Signpost", land, new Vector3(4, 0, -80));
			var details = Child("Details", pieces.transform).transform;
			Piece("Bush", details, new Vector3(8, 0, -20));
			Piece("Flowerbed", details, new Vector3(-80, 0, 95));
			Add<LocationManager>(manager, l =>
			{
				l.locationContainers = new System.Collections.Generic.List<GameObject> { land.gameObject };
				l.highLoadLocationContainers = new System.Collections.Generic.List<GameObject> { details.gameObject };
				Set(l, "minMemorySizeForHighLoad", 1024);
			});
		}
	}
}
