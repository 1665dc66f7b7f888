/*
 * In AngryAnimal mode, spawns a health bar canvas as a child of the animal. On each update it
 * turns the canvas to match the main camera's facing and eases the fill toward the health
 * fraction. In other modes it deactivates itself.
 */
using UnityEngine;
using UnityEngine.UI;

[Prefix("Бар здоровья", "Health bar. Вообще, только для AngryAnimal.")]
[RequiredAbility(typeof(Health))]
[TargetRefresh(refreshType = RefreshMask.Update)]
public class HealthBarAbility : PassiveAbility {

	private Canvas healthBarCanvas;
	private Image barFill;
	private Health health;
	public override void AbilityStart () {
		if (GameManager.Instance.IsAngryAnimal) {
            health = GetAbility<Health>();
            healthBarCanvas = Instantiate(GamePrefabs.Prefabs.canvasHealthBar, transform.position, transform.rotation, transform);
			healthBarCanvas.worldCamera = Camera.main;
			// The bar image is searched under the canvas's first child's first child, so the
			// prefab must keep that layout.
			barFill = healthBarCanvas.transform.GetChild(0).GetChild(0).GetComponentInChildren <Image>();
		} else AddDeactivator(this);
		base.AbilityStart();
	}
	public override void Act () {
			// The canvas looks at a point ahead along the camera's rotation, so it faces the same
			// way as the camera rather than toward the camera's position.
			healthBarCanvas.transform.LookAt(transform.position + healthBarCanvas.worldCamera.transform.rotation * Vector3.forward, healthBarCanvas.worldCamera.transform.rotation * Vector3.up);
			// Mathf.Lerp clamps t to [0,1]. With fill 1, health 50/100 and refreshTime 0.1, t is
			// 0.4 and the fill becomes 0.8.
			barFill.fillAmount = Mathf.Lerp(barFill.fillAmount, health.Value / health.maxValue , refreshTime * 4);
	}
}
