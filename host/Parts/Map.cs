// The map: the Map button opens the map panel (state Map), whose camera centres on the player and
// stays inside the corners (-200, -200) and (200, 200); a one-finger drag (`pointer X Y down`,
// `move`, `frames 1`, `up`) pans it, half a unit a pixel at the start zoom; two fingers (the second
// is `pointer X Y down|move|up 2`) zoom it; with the cheats on, a double click moves the player to
// that spot (the map panel covers the screen). The legend controller
// lists the legend rows on the panel and puts marks at the map camera's height: the player, home,
// the pack's foxes (Female, kits Kids), the boss and the current mission target. CloseMap goes back.
using System.Collections.Generic;
using Service;
using LegendPoint = MapLegendController.LegendPoint;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Map(GameScene s)
		{
			var map = s.ui.mapController.gameObject;
			var legend = Panel("Legend", map.transform);
			var row = Panel("LegendRow", legend.transform);
			row.AddComponent<UnityEngine.UI.Image>();
			Text("Description", row.transform);
			var mark = Prefab("MapMarkTemplate");
			mark.AddComponent<MeshRenderer>();
			LegendPoint Point(LegendPointType type, Color color, MapObjectBehaviour behaviour) =>
				new LegendPoint { pointType = type, pointColor = color, pointDescription = type.ToString(), pointBehaviour = behaviour };
			s.gameManager.mapMarksContainer = Root("MapMarks").transform;
			Add<MapLegendController>(Root("MapLegendController"), l =>
			{
				l.MapMarksContainer = s.gameManager.mapMarksContainer;
				l.LegendPanels = new List<MapLegendController.MapPanel>
				{
					new MapLegendController.MapPanel
					{
						legendPanel = legend, interfaceType = InterfaceTypes.Classic, templateLegendPoint = row, MapMarkTemplate = mark,
						mapMarks = new List<LegendPoint>
						{
							Point(LegendPointType.Player, Color.green, MapObjectBehaviour.MoveAndRotate),
							Point(LegendPointType.Home, Color.magenta, MapObjectBehaviour.None),
							Point(LegendPointType.Female, Color.red, MapObjectBehaviour.OnlyMove),
							Point(LegendPointType.Kids, Color.yellow, MapObjectBehaviour.OnlyMove),
							Point(LegendPointType.Boss, Color.black, MapObjectBehaviour.OnlyMove),
							Point(LegendPointType.RemotePlayer, Color.blue, MapObjectBehaviour.MoveAndRotate),
							Point(LegendPointType.EpicBattle, Color.white, MapObjectBehaviour.None),
							Point(LegendPointType.TargetMark, Color.cyan, MapObjectBehaviour.None),
						},
					},
				};
			});
			// The player's prefab carries its mark maker.
			Add<MapMarkCreater>(s.player.gameObject, m => m.ObjectType = LegendPointType.Player);
		}
	}
}
