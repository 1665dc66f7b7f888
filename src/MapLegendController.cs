/*
 * Builds the map legend and the marks that track animals on the map. Awake uses the first entry of
 * LegendPanels, filters its legend points by game mode, builds the legend rows, and creates marks
 * for existing and newly spawned bots. HasType can run Awake early, and the initialized flag stops
 * it from running twice. CreateMapMark places a mark above a target at CameraHeight, styles it
 * from the matching legend point and registers it. Update moves and rotates tracked marks while
 * the game is in the Map state, and an animal's death removes its entry.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Service;
using GameLogic;
using Animals;

public class MapLegendController : MonoBehaviour {
    private static MapLegendController instance;

    public static MapLegendController Instance {
        get {
            if (instance == null)
                instance = FindObjectOfType<MapLegendController>();
            return instance;
        }
    }

    public InterfaceChanger interfaceChanger;
    public List<MapPanel> LegendPanels;
    InterfaceTypes interfaceType;
    MapPanel currentMapPanel;
    public Transform MapMarksContainer;
    public Camera minimapCamera;

    [Range(0, 100)] public float cameraHeight = 75;

    /// <summary>
    /// Height comes from the minimap camera minus 5, otherwise from MapController, otherwise from
    /// the serialized field.
    /// </summary>
    public float CameraHeight {
        get {
            if (minimapCamera) {
                return minimapCamera.transform.position.y - 5;
            }

            if (MapController.Instance) {
                return MapController.Instance.cameraHeight;
            }

            return cameraHeight;
        }
    }

    [System.NonSerialized] bool initialized;

    void Awake() {
        // HasType may have run it already.
        if (initialized)
            return;

        // Only the first panel is used, so LegendPanels needs at least one element.
        currentMapPanel = LegendPanels[0];

        if (interfaceChanger == null) {
            if (InterfaceChanger.Instance != null) {
                interfaceChanger = InterfaceChanger.Instance;
            }
        }

        if (currentMapPanel != null)
            CreateLegend();


        // Existing bots get marks now and later ones through BotSpawned, so every bot the manager
        // reports is covered.
        if (BotManager.Instance) {
            foreach (var item in BotManager.Instance.allBotsList) {
                CreateMark(item);
            }

            BotManager.Instance.BotSpawned += CreateMark;
        }

        initialized = true;
    }


    void Update() {
        CheckMapMarks(GameManager.Instance.state);
    }

    /// <summary>
    /// Allies become Kids when their ChildAbility has a parent and Female otherwise, boss bots
    /// become Boss, and any other bot gets no mark.
    /// </summary>
    void CreateMark(Bot bot) {
        if (bot.GetAbility<AllyAbility>()) {
            var childAbility = bot.GetAbility<ChildAbility>();
            var isFollower = childAbility != null && childAbility.parent != null;
            CreateMapMark(isFollower ? LegendPointType.Kids : LegendPointType.Female, bot.transform);
        }
        else if (bot.GetAbility<BossAbility>()) {
            CreateMapMark(LegendPointType.Boss, bot.transform);
        }
    }

    void CreateLegend() {
        // RemoveAll edits the panel's list in place, so CreateMapMark and HasType later see only
        // the current mode's points. Multiplayer drops Boss, Ally, Female and Kids; single player
        // drops RemotePlayer and EpicBattle.
        if (currentMapPanel.templateLegendPoint != null && currentMapPanel.mapMarks.Count > 0) {
            if (GameManager.Instance.IsMultiplayer) {
                currentMapPanel.mapMarks.RemoveAll(mo => mo.pointType == LegendPointType.Boss || mo.pointType == LegendPointType.Ally
                                                                                          || mo.pointType == LegendPointType.Female || mo.pointType == LegendPointType.Kids);
            }
            else {
                currentMapPanel.mapMarks.RemoveAll(mo => mo.pointType == LegendPointType.RemotePlayer || mo.pointType == LegendPointType.EpicBattle);
            }

            Vector3 scale = Vector3.one;

            foreach (var item in currentMapPanel.mapMarks) {
                var newLegendPoint = Instantiate(currentMapPanel.templateLegendPoint);
                UnityEngine.UI.Image pointMark = newLegendPoint.GetComponentInChildren<UnityEngine.UI.Image>();
                if (pointMark) {
                    // A sprite, when set, replaces the image; without one only the color is
                    // applied.
                    if (item.pointSprite != null)
                        pointMark.sprite = item.pointSprite;
                    else
                        pointMark.color = item.pointColor;
                }

                Text pointText = newLegendPoint.GetComponentInChildren<Text>();
                if (pointText) {
                    pointText.text = " - " + item.pointDescription;
                }

                newLegendPoint.transform.SetParent(currentMapPanel.legendPanel.transform);
                newLegendPoint.transform.localScale = scale;
            }

            // The template is hidden after copying so it does not show as an extra row.
            currentMapPanel.templateLegendPoint.SetActive(false);
        }
    }

    /// <summary>
    /// May run Awake early so the filtered mark list exists; Unity's own Awake then does nothing.
    /// </summary>
    public bool HasType(LegendPointType pointType) {
        if (!initialized) {
            Awake();
        }

        // Scans the mode-filtered list, so a type removed for the current mode returns false.
        for (int i = 0; i < currentMapPanel.mapMarks.Count; i++)
            if (currentMapPanel.mapMarks[i].pointType == pointType)
                return true;
        return false;
    }

    [System.Serializable]
    public class MapObject {
        public Animal objectAnimal;
        public Transform mapMark;
        public Transform mapObjectTransform;
        public LegendPointType objectType;
        public bool isPlayer;
        public MapObjectBehaviour behaviour;
    }

    [System.Serializable]
    public struct LegendPoint {
        public LegendPointType pointType;
        public Sprite pointSprite;
        public Color pointColor;
        public string pointDescription;
        public MapObjectBehaviour pointBehaviour;
    }

    [System.Serializable]
    public class MapPanel {
        public GameObject legendPanel;
        public InterfaceTypes interfaceType;
        public List<LegendPoint> mapMarks;
        public GameObject templateLegendPoint;
        public GameObject MapMarkTemplate;
    }

    List<MapObject> mapObjectsList = new List<MapObject>();

    public GameObject CreateMapMark(LegendPointType pointType, Transform targetPos) {
        float height = CameraHeight;
        GameObject newMapMark = null;
        // Returns null and registers nothing when the mark template or the target is missing.
        if (currentMapPanel.MapMarkTemplate != null && targetPos != null) {
            newMapMark = Instantiate(currentMapPanel.MapMarkTemplate, targetPos.position.XZ(height), Quaternion.identity);
            if (MapMarksContainer != null)
                newMapMark.transform.SetParent(MapMarksContainer);

            MapObject newMapObject = new MapObject() {
                mapMark = newMapMark.transform,
                mapObjectTransform = targetPos,
                objectType = pointType,
            };

            SpriteRenderer pointSprite = newMapMark.GetComponentInChildren<SpriteRenderer>();
            MeshRenderer pointMesh = newMapMark.GetComponentInChildren<MeshRenderer>();
            if (pointSprite != null || pointMesh != null) {
                if (currentMapPanel.mapMarks.Count > 0) {
                    for (int i = 0; i < currentMapPanel.mapMarks.Count; i++) {
                        var mp = currentMapPanel.mapMarks[i];
                        // The first legend point of the requested type supplies the behaviour and
                        // the look. If none matches, as with Boss in multiplayer after filtering,
                        // the mark keeps the template's look and behaviour stays at its enum
                        // default.
                        if (mp.pointType == pointType) {
                            newMapObject.behaviour = currentMapPanel.mapMarks[i].pointBehaviour;
                            if (pointSprite != null) {
                                if (currentMapPanel.mapMarks[i].pointSprite != null) {
                                    pointSprite.sprite = currentMapPanel.mapMarks[i].pointSprite;
                                }
                                else
                                    pointSprite.color = currentMapPanel.mapMarks[i].pointColor;
                            }
                            else if (pointMesh != null) {
                                // Renderer.material gives this renderer its own material instance,
                                // so the color change affects only this mark.
                                pointMesh.material.color = currentMapPanel.mapMarks[i].pointColor;
                            }

                            break;
                        }
                    }
                }
            }

            // Searches the target and its children, inactive ones included. The animal found gets
            // a reference to the mark, and its death later unsubscribes and drops the entry.
            Animal parentAnimal = targetPos.GetComponentInChildren<Animal>(true);
            if (parentAnimal != null) {
                newMapObject.isPlayer = parentAnimal == Player.Instance;
                newMapObject.objectAnimal = parentAnimal;
                parentAnimal.mapMark = newMapMark;
                var parentAnimalAbility = parentAnimal.GetAbility<Health>();
                if (parentAnimalAbility != null) {
                    parentAnimalAbility.Death += DeleteMapMark;
                }
            }

            // Added even without an animal; CheckMapMarks skips such entries.
            mapObjectsList.Add(newMapObject);
        }

        return newMapMark;
    }

    void CheckMapMarks(GameManager.GameState state) {
        if (state == GameManager.GameState.Map && mapObjectsList.Count > 0) {
            for (int i = 0, count = mapObjectsList.Count; i < count; i++) {
                if (mapObjectsList[i] != null && mapObjectsList[i].behaviour != MapObjectBehaviour.None) {
                    if (mapObjectsList[i].objectAnimal == null) {
                        continue;
                    }

                    // Depending on the behaviour, the mark takes the animal's Y angle, or its
                    // position while keeping the mark's own height, or both.
                    if (mapObjectsList[i].behaviour == MapObjectBehaviour.MoveAndRotate || mapObjectsList[i].behaviour == MapObjectBehaviour.OnlyRotate) {
                        mapObjectsList[i].mapMark.eulerAngles =
                            mapObjectsList[i].mapMark.eulerAngles.XZ(mapObjectsList[i].objectAnimal.animalTransform.eulerAngles.y);
                    }

                    if (mapObjectsList[i].behaviour == MapObjectBehaviour.MoveAndRotate || mapObjectsList[i].behaviour == MapObjectBehaviour.OnlyMove) {
                        mapObjectsList[i].mapMark.position = mapObjectsList[i].objectAnimal.animalTransform.position.XZ(mapObjectsList[i].mapMark.position.y);
                    }
                }
            }
        }
    }

    public void DeleteMapMark(Health objectAnimalHealth, string source) {
        if (objectAnimalHealth != null) {
            objectAnimalHealth.Death -= DeleteMapMark;
            Animal parentAnimal = objectAnimalHealth.animal;
            if (parentAnimal != null) {
                // Returning right after Remove ends the foreach before it would enumerate the
                // changed list again, which would throw.
                foreach (var item in mapObjectsList) {
                    if (item.objectAnimal != null && item.objectAnimal.Equals(parentAnimal)) {
                        mapObjectsList.Remove(item);
                        return;
                    }
                }
            }
        }
    }
}
