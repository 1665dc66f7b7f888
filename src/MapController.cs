/*
 * Controls the map camera: touch panning and pinch-zoom, clamping to a rectangle set by two corner
 * transforms, marks on the current mission task's targets, and a cheat double-click teleport.
 * Initialize must run first: it sets the shared instance, derives the zoom limit and mark height,
 * then calls OnOpen, which does nothing until initialized is set. OnOpen rebuilds target marks,
 * moves the camera over the player and renders once. Update keeps the camera inside its bounds
 * every frame.
 */
using System.Collections.Generic;
using Animals.Missions;
using UnityEngine;

public class MapController : MonoBehaviour {
    static MapController instance;

    public static MapController Instance {
        get {
            if (instance == null)
                instance = FindObjectOfType<MapController>();
            return instance;
        }
    }

    public float minZoom;
    [System.NonSerialized] public float maxZoom;
    public float camSpanSpeed = 2.0f;
    public float perspectiveZoomSpeed = 0.5f;
    public float orthoZoomSpeed = 0.5f;
    public Transform clampCamLeftBottom;
    public Transform clampCamRightTop;
    float doubleClickDelay = 0.25f;
    float lastClickTime = -100;

    public float screenScale;
    public Camera mapCamera;
    internal float cameraHeight;
    List<Transform> targets = new List<Transform>();
    RectTransform rect;
    Transform mapCameraTransform;
    Vector3 mouseStartPos;

    [System.NonSerialized] bool initialized;

    public void Initialize() {
        if (!initialized) {
            if (instance == null || instance != this)
                instance = this;

            rect = GetComponent<RectTransform>();
            RecalculateSettings();
            // initialized and mapCameraTransform must both be set before OnOpen, because OnOpen
            // returns early while initialized is false and it moves mapCameraTransform.
            initialized = true;
            mapCameraTransform = mapCamera.transform;
            OnOpen();
        }
    }

    public void RecalculateSettings() {
        screenScale = Screen.height;
        // maxZoom is half the smaller side of the clamp rectangle; spans of 400 on X and 300 on Z
        // give 150, which keeps the clamp range in Update non-empty on both axes.
        maxZoom = Mathf.Min(
                Mathf.Abs(clampCamRightTop.position.x - clampCamLeftBottom.position.x), Mathf.Abs(clampCamRightTop.position.z - clampCamLeftBottom.position.z)) /
            2;
        // E.g. a camera at y 100 with near plane 0.3 gives 100 - 0.6 - 5 = 94.4;
        // MapLegendController.CameraHeight reads this when it has no minimap camera.
        cameraHeight = mapCamera.transform.position.y - mapCamera.nearClipPlane * 2 - 5;
    }

    public void OnOpen() {
        if (!initialized) {
            return;
        }

        if (targets.Count > 0) {
            for (int i = 0; i < targets.Count; i++)
                if (targets[i] != null)
                    Destroy(targets[i].gameObject);

            targets.Clear();
        }

        if (Singleton<MissionManager>.Instance != null && Singleton<MissionManager>.Instance.currentMission != null) {
            var mission = Singleton<MissionManager>.Instance.currentMission;
            var targetable = mission.currentTask as ITargetable;

            if (targetable != null) {
                Transform[] ts = targetable.GetTargets();
                foreach (Transform item in ts) {
                    if (item != null) {
                        // The mark sits at the target's origin; in Start its MapMarkCreater asks
                        // MapLegendController for the visible mark, and it destroys that mark when
                        // it is destroyed itself.
                        var targetMapMark = new GameObject("targetMapMark").AddComponent<MapMarkCreater>();
                        targetMapMark.transform.SetParent(item);
                        targetMapMark.transform.localPosition = Vector3.zero;
                        targetMapMark.ObjectType = LegendPointType.TargetMark;
                        targets.Add(targetMapMark.transform);
                    }
                }
            }
        }

        mapCameraTransform.position = Player.Instance.transform.position.XZ(mapCameraTransform.position);
        // Calling Update directly clamps the new position and zoom before the single Render.
        Update();
        mapCamera.Render();
    }

    void Update() {
        if (DebugSettings.cheats && Cheats.Instance != null && Cheats.Instance.gameObject.activeSelf && Input.GetMouseButtonDown(0)) {
            // A click within doubleClickDelay of the recorded click counts as a double-click; any
            // other click only records its time.
            if (Time.unscaledTime <= lastClickTime + doubleClickDelay) {
                Debug.Log("Mouse pos: " + Input.mousePosition);
                Debug.Log("rect pos: " + rect.position);
                var mouseDelta = -1 * (rect.position - Input.mousePosition);

                // The mouse offset from the rect is shifted by half the rect's size times the root
                // scale, then divided by that scaled size and multiplied by the camera's pixel
                // size to give a point in map-camera pixels.
                var mousePoint = mouseDelta + (Vector3)rect.rect.size * rect.transform.root.localScale.x * 0.5f;

                mousePoint.x = mousePoint.x / (rect.rect.size.x * rect.transform.root.localScale.x);
                mousePoint.x = mousePoint.x * mapCamera.pixelWidth;

                mousePoint.y = mousePoint.y / (rect.rect.size.y * rect.transform.root.localScale.y);
                mousePoint.y = mousePoint.y * mapCamera.pixelHeight;


                var r = mapCamera.ScreenPointToRay(mousePoint);
                // Loads a column 5 wide and 10005 tall around the ray origin, so the geometry
                // under the click exists before the raycast.
                LocationManager.Instance.ForceLoadBounds(new Bounds(r.origin, Vector3.one * 5 + Vector3.up * 10000));
                if (Physics.Raycast(r, out var hitInfo, Mathf.Infinity, Physics.AllLayers, QueryTriggerInteraction.Ignore)) {
                    Teleport(hitInfo.point);
                }
            } else {
                lastClickTime = Time.unscaledTime;
            }
        }

        if (Input.touchCount == 2) {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // Fingers moving together make the difference positive and zoom out: distances of 300
            // then 260 at speed 0.5 add 20 to orthographicSize.
            mapCamera.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;
        }
        else if (Input.touchCount == 1) {
            Touch touchZero = Input.GetTouch(0);

            Vector2 delta = touchZero.deltaPosition;
            // Panning scales with zoom, so at half of maxZoom a drag moves the camera half as far.
            // The subtraction makes the view follow the finger, with screen Y mapped to world Z.
            delta = delta * camSpanSpeed * mapCamera.orthographicSize / maxZoom;


            mapCameraTransform.position -= new Vector3(delta.x, 0, delta.y);
        }

        mapCamera.orthographicSize = Mathf.Clamp(mapCamera.orthographicSize, minZoom, maxZoom);

        var pos = mapCameraTransform.position;
        // Keeps the camera at least orthographicSize in from each edge, after the size itself has
        // been limited to the range minZoom to maxZoom.
        pos.x = Mathf.Clamp(pos.x, clampCamLeftBottom.position.x + mapCamera.orthographicSize, clampCamRightTop.position.x - mapCamera.orthographicSize);
        pos.z = Mathf.Clamp(pos.z, clampCamLeftBottom.position.z + mapCamera.orthographicSize, clampCamRightTop.position.z - mapCamera.orthographicSize);
        mapCameraTransform.position = pos;
    }

    void Teleport(Vector3 hitinfoPoint) {
        Player.Instance.animalTransform.position = hitinfoPoint;
    }
}
