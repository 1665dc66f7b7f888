/*
 * Gets a map mark for its GameObject from MapLegendController in Start and destroys that mark when
 * its GameObject is destroyed.
 */
using UnityEngine;

public class MapMarkCreater : MonoBehaviour {
    public LegendPointType ObjectType; 
    GameObject mapMark;
    void Start () {
        if (MapLegendController.Instance != null) {
            mapMark = MapLegendController.Instance.CreateMapMark(ObjectType, transform);
        }
    }

    void OnDestroy () {
        if (mapMark != null) {
            Destroy(mapMark);
        }
    }
}
