using UnityEngine;

/// <summary>
/// Moves along its own transform.right; the direction field is not used for movement.
/// </summary>
public class ProjectileController : MonoBehaviour
{
    public float damage = 1;
    public float speed = 3;
    public Vector2 direction = Vector2.right;
    public float timeLived = 0;
    public float ttl = 10;
    public bool pierce = false;
    public bool hasHit = false;
    public int maxPierce = 10;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        timeLived += Time.deltaTime;

        // Destroy takes effect at the end of the frame, so the projectile still moves once on its
        // last frame.
        if (timeLived >= ttl)
        {
            Destroy(gameObject);
        }

        transform.position += speed * transform.right * Time.deltaTime;
    }

    public void OnEnemyHit()
    {
        // hasHit is set even on piercing projectiles; the monster checks it only on those that
        // don't pierce.
        hasHit = true;

        // Consume the Arrow
        if (!pierce)
        {
            Destroy(gameObject);
        }
    }
}
