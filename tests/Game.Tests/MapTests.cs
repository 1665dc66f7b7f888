using System;
using System.Linq;
using Animals.Missions;
using Animals.Missions.Tasks;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The map's corners are (-200, -200) and (200, 200); its camera starts at size 50, min 10.
	public class MapTests : TestWorld
	{
		static void Enter(string mode)
		{
			IntoGame(mode);
			Engine.RunFrames(2);
		}

		static void Drag(float dx, float dy)
		{
			Commands.Run("pointer 500 500 down");
			Engine.RunFrames(1);
			Commands.Run(FormattableString.Invariant($"pointer {500 + dx} {500 + dy} move"));
			Engine.RunFrames(1);
			Commands.Run(FormattableString.Invariant($"pointer {500 + dx} {500 + dy} up"));
			Engine.RunFrames(1);
		}

		static Camera MapCamera => MapController.Instance.mapCamera;

		static string[] Marks(string type) => Commands.Screen().Split('\n').Where(l => l.StartsWith("  map mark " + type + " ")).Select(l => l.Trim()).ToArray();

		[Fact]
		public void TheMapShowsThePlayerHomeAlliesAndTargetAndPansByDragging()
		{
			Enter("Missions");
			Assert.Null(Commands.Run("click Map"));
			Engine.RunFrames(2);
			Assert.Equal(GameManager.GameState.Map, GameManager.Instance.state);
			var target = ((ExploreArea)Mission.Instance.currentTask).target.position;
			var screen = Commands.Screen();
			Assert.Contains("map view at (2.0, 2.0) size 50.0", screen);
			Assert.Contains("map mark Player at (2.0, 2.0)", screen);
			Assert.Contains("map mark Home at (10.0, 10.0)", screen);
			Assert.Contains("map mark Female at (7.5, 0.3)", screen);
			Assert.Contains(FormattableString.Invariant($"map mark TargetMark at ({target.x:0.0}, {target.z:0.0})"), screen);
			Assert.Contains("Description text=\" - TargetMark\"", screen);
			Assert.DoesNotContain("GamePanel", screen);
			// The camera keeps its height; the marks sit under it, inside its view.
			Assert.Equal(100, MapCamera.transform.position.y);
			Assert.All(GameObject.Find("MapMarks").GetComponentsInChildren<MeshRenderer>(), m => Assert.Equal(94.4f, m.transform.position.y, 0.01f));

			// The map follows the finger: half a unit a pixel at size 50.
			Drag(100, 60);
			Assert.Contains("map view at (-48.0, -28.0) size 50.0", Commands.Screen());

			Assert.Null(Commands.Run("click CloseMap"));
			Assert.Equal(GameManager.GameState.Game, GameManager.Instance.state);
			screen = Commands.Screen();
			Assert.Contains("GamePanel", screen);
			Assert.DoesNotContain("map view", screen);
		}

		[Fact]
		public void ADragPastTheEdgeStopsTheViewAtTheBound()
		{
			Enter("FreePlay");
			Commands.Run("click Map");
			Drag(-3000, -3000);
			Assert.Contains("map view at (150.0, 150.0) size 50.0", Commands.Screen());
			Drag(5000, 5000);
			Assert.Contains("map view at (-150.0, -150.0) size 50.0", Commands.Screen());
		}

		// Two fingers from 300 px apart to the given distance, half a unit of size a pixel.
		static void Pinch(float distance)
		{
			Commands.Run("pointer 810 540 down");
			Commands.Run("pointer 1110 540 down 2");
			Engine.RunFrames(1);
			foreach (var phase in new[] { "move", "up" })
			{
				Commands.Run(FormattableString.Invariant($"pointer {960 - distance / 2} 540 {phase}"));
				Commands.Run(FormattableString.Invariant($"pointer {960 + distance / 2} 540 {phase} 2"));
				Engine.RunFrames(1);
			}
		}

		[Fact]
		public void ThePinchZoomStaysWithinItsLimitsAndThePanSpeedFollowsIt()
		{
			Enter("FreePlay");
			Commands.Run("click Map");
			Pinch(320);
			Assert.Contains("map view at (2.0, 2.0) size 40.0", Commands.Screen());
			Pinch(200);
			Assert.Contains("map view at (2.0, 2.0) size 90.0", Commands.Screen());
			// Wider than the area: the view keeps to half its shorter side, centred.
			Pinch(0);
			Assert.Contains("map view at (0.0, 0.0) size 200.0", Commands.Screen());
			Pinch(1900);
			Assert.Contains("map view at (0.0, 0.0) size 10.0", Commands.Screen());
			// At size 10 a 100 px drag moves 100 * 2 * 10 / 200 = 10.
			Drag(100, 0);
			Assert.Contains("map view at (-10.0, 0.0) size 10.0", Commands.Screen());
		}

		// With the cheats on, a double click on the map moves the player to that spot, and the world
		// loads around it.
		[Fact]
		public void ADoubleClickOnTheMapMovesThePlayerThereAndTheWorldLoads()
		{
			Enter("FreePlay");
			for (int i = 0; i < 10; i++)
				Commands.Run(i % 2 == 0 ? "click CheatsTapLeft" : "click CheatsTapRight");
			Commands.Run("click Map");
			// The house at (-90, 90) to the view's centre.
			Drag(184, -176);
			Commands.Run("pointer 960 540 down");
			Engine.RunFrames(2);
			Commands.Run("pointer 960 540 down");
			Engine.RunFrames(50);
			var screen = Commands.Screen();
			Assert.Contains("Player at (-90.0, 0.0, 90.0)", screen);
			Assert.Contains("piece House(Clone) at (-90.0, 0.0, 90.0)", screen);
			Assert.DoesNotContain("piece Rock(Clone)", screen);
		}

		[Theory]
		[InlineData("FreePlay", "Player Home Female Kids Boss TargetMark")]
		[InlineData("Multiplayer", "Player Home RemotePlayer EpicBattle TargetMark")]
		public void TheLegendListsTheMarksOfTheMode(string mode, string rows)
		{
			Enter(mode);
			Commands.Run("click Map");
			var legend = GameObject.Find("Legend").GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text.Substring(3));
			Assert.Equal(rows, string.Join(" ", legend));
		}

		[Fact]
		public void MarksFollowTheirAnimalsWhileTheMapIsOpenAndTargetMarksAreNotDoubled()
		{
			Enter("Missions");
			// A kit with a parent gets the Kids mark; the rabbits get none.
			var kit = UnityEngine.Object.Instantiate(GamePrefabs.Prefabs.allies.Last(), new Vector3(-5, 0, -5), Quaternion.identity);
			kit.GetAbility<ChildAbility>().parent = Player.Instance.GetAbility<ParentAbility>();
			Engine.RunFrames(1);
			Commands.Run("click Map");
			Engine.RunFrames(1);
			Assert.Single(Marks("Kids"));
			// The three foxes and the cub's ghost.
			Assert.Equal(4, Marks("Female").Length);
			Assert.Single(Marks("TargetMark"));

			Player.Instance.transform.position = new Vector3(30, 0, -20);
			Engine.RunFrames(1);
			Assert.Equal(new[] { "map mark Player at (30.0, -20.0)" }, Marks("Player"));
			Assert.Equal(new[] { "map mark Home at (10.0, 10.0)" }, Marks("Home"));

			// Reopened, the view is on the player again and the target has one mark still.
			Commands.Run("click CloseMap");
			Player.Instance.transform.position = new Vector3(0, 0, 0);
			Engine.RunFrames(1);
			Commands.Run("click Map");
			Engine.RunFrames(1);
			Assert.Single(Marks("TargetMark"));
			Assert.Contains("map view at (0.0, 0.0)", Commands.Screen());
		}
	}
}
