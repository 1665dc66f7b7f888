/*
 * An experience pickup that falls under simple gravity until a short downward raycast finds
 * ground, then waits for the player to come near and flies into them, adding one XP. FallCoroutine
 * moves it, Update turns it to the camera and checks the horizontal distance once grounded, and
 * PickupCoroutine animates the pickup, applies the gain and destroys the object. Clearing Grounded
 * at pickup keeps Update from starting a second pickup.
 */
using System.Collections;
using UnityEngine;

public class XPItem : MonoBehaviour
{
    /// <summary>
    /// Shared by every item and reassigned by each item's Start.
    /// </summary>
    static Transform cameraTransform;

    public LayerMask fallLayerMask;
    public Vector3 velocity;
    private Animator animator;
    public float initialSpeed = 3;
    [SerializeField]
    private float drag = 1.2f;
    [SerializeField]
    private float pickupSqrDistance = 1.5f;

    void Start()
    {
        cameraTransform = Camera.main.transform;
        animator = GetComponentInChildren<Animator>();
        StartCoroutine(FallCoroutine());
    }

    public bool Grounded{ get; private set; }

    IEnumerator FallCoroutine()
    {
        while (!Grounded)
        {
            transform.position += velocity * Time.deltaTime;
            velocity += Physics.gravity * Time.deltaTime;
            // Dividing by drag every frame shrinks horizontal speed per frame, not per second; at
            // 1.2 and 60 frames that is a division by about 1.2 sixty times.
            velocity.x /= drag;
            velocity.z /= drag;
            // Ground is tested only while descending; the ray starts one unit up and reaches 1.2,
            // so it hits surfaces within 0.2 below the item.
            if (velocity.y < 0) {
                Ray ray = new Ray(transform.position + Vector3.up, Vector3.down);
                if (Physics.Raycast(ray, 1.2f, fallLayerMask, QueryTriggerInteraction.Ignore))
                {
                    Grounded = true;
                    animator.SetBool("active", true);
                }
            }
            yield return 0;
        }
    }

    void Update()
    {
        transform.LookAt(cameraTransform);
        if (Grounded)
        {
            // Squared horizontal distance; the default 1.5 corresponds to about 1.22 units.
            float dist = (transform.position.XZ() - Player.Instance.animalTransform.position.XZ()).sqrMagnitude;
            if (dist < pickupSqrDistance)
            {
                Grounded = false;
                StartCoroutine(PickupCoroutine());
            }
        }
    }

    IEnumerator PickupCoroutine()
    {
        float duration = 0.3f;
        float t = duration;
        Vector3 initPosition = transform.position;
        while(t >= 0)
        {
            float progress = (duration - t) / duration;
            // Raising progress to the fourth power keeps the item near its start and then snaps it
            // in; halfway, 0.5 becomes 0.0625 for both the move and the shrink.
            transform.position = Vector3.Lerp(initPosition, Player.Instance.animalTransform.position, Mathf.Pow(progress, 4));
            transform.localScale = (1 - Mathf.Pow(progress, 4)) * Vector3.one;
            t -= Time.deltaTime;
            yield return 0;
        }
        var userInfo = Player.Instance.GetUserInfo();
        userInfo.xp.Value++;
        Instantiate(GamePrefabs.Prefabs.xpGainedParticles, Player.Instance.animalTransform.position, Quaternion.identity);

        Destroy(gameObject);
    }
}
