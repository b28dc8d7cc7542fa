/*
 * Fires on a timer: Update sets the animator's State to 1 once attackSpeed seconds pass while
 * idle, SpawnProjectile creates a projectile whose damage comes from the player's level, and
 * OnAttackAnimationEnd sets State back to 0.
 */
using UnityEngine;

public class TurretController : MonoBehaviour
{
    public GameObject projectile;
    public PlayerController player;
    public Vector2 startProjectilePosition;
    public Animator animator;
    public int state;
    public float timeSinceLastAttack;
    public float attackSpeed = 2;
    public int attackSpeedLevel;
    public int damageLevel;
    public float animationTimer = 1;
    private float animationTime;
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // The timer keeps running during an attack and resets only when one starts, so animation
        // time counts toward the next attack.
        timeSinceLastAttack += Time.deltaTime;
        if (timeSinceLastAttack >= attackSpeed && state == 0)
        {
            state = 1;
            animator.SetInteger("State", state);
            timeSinceLastAttack = 0;
            // Default attackSpeed 2 gives speed 1; the else branch restores 1 once the attack ends.
            animator.speed = attackSpeed / 2;
        }
        else if (state == 0)
        {
              animator.speed = 1;
        }
    }

    private void SpawnProjectile()
    {
        GameObject spawnedProjectile = Instantiate(projectile);
        // Damage is the square of the player's dmgLevel, so level 3 gives 9.
        spawnedProjectile.GetComponent<ProjectileController>().damage = player.dmgLevel * player.dmgLevel;
        spawnedProjectile.transform.position = new Vector2(transform.position.x, transform.position.y);
    }

    private void OnAttackAnimationEnd()
    {
        // Until this runs, state stays 1 and Update starts no new attack.
        state = 0;
        animator.SetInteger("State", state);
    }
}
