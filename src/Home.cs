/*
 * Tracks food items dropped near the home's centre point in game scenes. It subscribes to the
 * player's GrabAbility: a release within placeFoodRadius adds the food to foodList and raises
 * FoodAdded, while grabbing or destroying listed food removes it and raises FoodRemoved.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

//Класс, описывающий "логово" на уровне. Энергия засчитывается только если нести её в логово.
public class Home : MonoBehaviour {
    /// <summary>
    /// Falls back to this object's own transform in Start when left unassigned.
    /// </summary>
    public Transform spawnObjectsTarget; //Точка в центре логова

    public float placeFoodRadius = 5f; //Радиус активации
    public List<Food> foodList = new List<Food>();

    public Action<Home, Food> FoodAdded;
    public Action<Home, Food> FoodRemoved;

    void Start() {
        if (spawnObjectsTarget == null) {
            spawnObjectsTarget = transform;
        }        

        //Подписываемся на события только в игровых уровнях.
        Scene currentScene = SceneManager.GetActiveScene();
        // The check is case-sensitive: a scene named "Game1" disables this component and skips the
        // map mark and the subscriptions.
        if (!currentScene.name.Contains("game")) {
            enabled = false;
            return;
        }

        CreateMapMark();

        GrabAbility grabAbility = Player.Instance.GetAbility<GrabAbility>();
        if(grabAbility!=null) {
            grabAbility.Grabbed += OnGrab;
            grabAbility.Release += OnRelease;
        }
    }

    void OnRelease(Food food) {
        // Compares the XZ() values of both positions, inclusive of the radius, so food exactly 5
        // units away still counts.
        if (Vector3.Distance(spawnObjectsTarget.position.XZ(), food.transform.position.XZ()) <= placeFoodRadius) {
            foodList.Add(food);            
            // Destroyed food is routed through OnGrab, so it leaves foodList just as grabbed food
            // does.
            food.Destroyed += OnGrab;

            Bot foodParentBot = food.GetComponentInParent<Bot>();
            if(foodParentBot!=null) {
                BotManager.Instance.RemoveBot(foodParentBot);
            }

            FoodAdded?.Invoke(this, food);
        }
    }

    void OnGrab(Food food) {
        // FoodRemoved fires only for food that was in the list, so grabbing food elsewhere raises
        // nothing.
        if(foodList.Contains(food)) {
			foodList.Remove(food);  
            FoodRemoved?.Invoke(this, food);
        }
    }

    void CreateMapMark() {
        if (MapLegendController.Instance != null) {
            MapLegendController.Instance.CreateMapMark(LegendPointType.Home, transform);
        }
        else {
            //Если нет легенды, создаём простой маркер
            GameObject mapMark = GamePrefabs.Prefabs.mapMark;
            var instance = Instantiate(mapMark, transform.position.XZ(MapController.Instance.cameraHeight), mapMark.transform.rotation);
            instance.transform.SetParent(transform);
            Renderer renderer = instance.GetComponentInChildren<Renderer>();
            // Reading renderer.material gives this instance its own material copy, so the magenta
            // tint leaves the prefab's shared material untouched.
            Material material = renderer.material;
            material.color = Color.magenta;
        }
    }
}
