using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Pieces load within a 100 m box (2.5 times the camera's far clip of 40) around the player: near
	// the start a rock, a tree, a fence and a bush (a detail, only above 1 GB of memory), a signpost
	// at (4, -80), a village (house, well, flowerbed) about (-88, 86) and ruins at (120, -120).
	public class StreamingTests : TestWorld
	{
		public StreamingTests()
		{
			IntoGame();
		}

		// The live pieces (LocationManager's container, as `screen` lists it), by name.
		static string[] Pieces() => GameObject.Find("Location").GetComponentsInChildren<Transform>().Where(t => t.parent?.name == "Location")
			.Select(t => t.name.Replace("(Clone)", "")).OrderBy(n => n).ToArray();

		static void Go(float x, float z, int frames)
		{
			Player.Instance.transform.position = new Vector3(x, 0, z);
			Engine.RunFrames(frames);
		}

		// Frames until a pass has put the village's house out; its last frame is still to come.
		static void UntilHouse()
		{
			for (int i = 0; i < 200 && !Pieces().Contains("House"); i++)
				Engine.RunFrames(1);
		}

		static string[] Near => SystemInfo.systemMemorySize > 1024 ? new[] { "Bush", "Fence", "Rock", "Tree" } : new[] { "Fence", "Rock", "Tree" };

		[Fact]
		public void WalkingBringsNearPiecesInAndTakesFarOnesAwayAndStandingStillLoadsNothingTwice()
		{
			Engine.RunFrames(5);
			Assert.Equal(Near, Pieces());

			Player.Instance.transform.position = new Vector3(-10, 0, 2);
			Player.Instance.transform.eulerAngles = new Vector3(0, 180, 0);
			Commands.Run("axis Vertical 1");
			Engine.RunFrames(800);
			Commands.Run("axis Vertical 0");
			Assert.InRange(Player.Instance.transform.position.z, -48, -31);
			Engine.RunFrames(10);
			Assert.Equal(Near.Except(new[] { "Tree" }).Append("Signpost").OrderBy(n => n), Pieces());

			// Standing still: pass after pass finds nothing new.
			Engine.RunFrames(300);
			Assert.Equal(Near.Except(new[] { "Tree" }).Append("Signpost").OrderBy(n => n), Pieces());

			Go(-88, 86, 20);
			var village = SystemInfo.systemMemorySize > 1024 ? new[] { "Flowerbed", "House", "Well" } : new[] { "House", "Well" };
			Assert.Equal(village, Pieces());
			Assert.Contains("piece House(Clone) at (-90.0, 0.0, 90.0)", Commands.Screen());
			Assert.NotNull(Object.FindObjectsOfType<AwakeBatch>().Single().transform.Find("Roof"));
		}

		// A piece comes where it stands in the world, also inside a container off the origin.
		[Fact]
		public void APieceInARaisedContainerComesWhereItStands()
		{
			LocationManager.Instance.transform.Find("Pieces/Land/Village").position = new Vector3(0, 5, 0);
			Go(-88, 86, 20);
			Assert.Contains("piece House(Clone) at (-90.0, 5.0, 90.0)", Commands.Screen());
		}

		[Fact]
		public void ForceLoadBoundsLoadsAPlaceAtOnceAndWalkingThereLoadsItNoMore()
		{
			Engine.RunFrames(5);
			LocationManager.Instance.ForceLoadBounds(new Bounds(new Vector3(120, 0, -120), Vector3.one * 50));
			Assert.Contains("Ruins", Pieces());
			Go(120, -118, 50);
			Assert.Equal(new[] { "Ruins" }, Pieces());
		}

		[Fact]
		public void ForceLoadBoundsInTheMiddleOfAPassLoadsNoDoubles()
		{
			Go(-60, 60, 0);
			UntilHouse();
			LocationManager.Instance.ForceLoadBounds(new Bounds(new Vector3(-88, 0, 86), Vector3.one * 50));
			Go(-88, 86, 50);
			Assert.Equal(1, Pieces().Count(n => n == "House"));
			Assert.Equal(1, Pieces().Count(n => n == "Well"));
		}

		[Fact]
		public void LeavingTheGameMidPassClearsThePiecesAndComingBackLoadsOnlyTheNearOnesOnce()
		{
			Go(-60, 60, 0);
			UntilHouse();
			Commands.Run("click Pause");
			Commands.Run("click MainMenu");
			Engine.RunFrames(20);
			Assert.Empty(Pieces());
			Assert.Null(Commands.Run("click FreePlay"));
			var loaded = Pieces();
			Engine.RunFrames(20);
			Assert.Single(Object.FindObjectsOfType<LocationManager>());
			Assert.Equal(loaded, Pieces());
			Assert.Equal(loaded.Distinct(), loaded);
			Assert.NotEmpty(loaded);
		}
	}
}
