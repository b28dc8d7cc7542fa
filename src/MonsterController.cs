/*
 * Moves a monster left until its target is within horizontal attack range, then cycles between
 * attack and idle states in step with an Animator, and dies when its hit points reach zero. State
 * 0 walks and may start an attack, state 1 attacks until AttackEnded resets it, and state 3 is
 * dying. While dying, a countdown runs, then the monster awards money to the level and destroys
 * its object. Projectiles entering its trigger deal damage, and a type 2 monster ends the level as
 * soon as its hit points reach zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterController : MonoBehaviour
{
    public float maxHp = 10;
    public float hp = 10;
    public float damage = 1;

    public int state = 0;

    public float animChangetimer = 5;
    public int type = 1;
    public float timer = 0;
    private float timeLived = 0;
    public float speed = 0.5f;
    public float attackSpeed = 3;

    public float destroyTimer = 1;
    public int moneyReward = 1;

    public float originalHealthBarWidth;
    public Image healthBar;

    public float attackRange = 1;
    public LevelController currentLevel;

    public Text bossHealth;

    Animator animator;
    public GameObject target;

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();

        // Cooldown in seconds between attacks: level 1 gives 2, and level 4 gives 0.5.
        attackSpeed = 2f / currentLevel.player.atkSpeedLevel;
        // Spreads monsters out: a range of 1 becomes a value between 0.9 and 1.1.
        attackRange = Random.Range(attackRange * 0.9f, attackRange * 1.1f);

        if(type == 2)
        {
            animator.speed = 0.5f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        timeLived += Time.deltaTime;

        if(type == 2 && bossHealth)
        {
            bossHealth.text = ((int)hp) + "";
        }

        animator.SetFloat("HP", hp);

        // Start Dying
        if(hp <= 0 && state != 3)
        {
            state = 3;
            animator.SetInteger("State", state);
        }

        if(state == 3)
        {
            destroyTimer -= Time.deltaTime;

            if(destroyTimer <= 0)
            {
                LevelController.money += moneyReward;
                Destroy(gameObject);
            }
        }       

        timer += Time.deltaTime;

        if(GetTargetDistance() <= attackRange)
        {
            Attack();
        }

        if(state == 0)
        {
            Move();
        }
    }

    void Move()
    {
        if (GetTargetDistance() > attackRange)
        {
            transform.position -= transform.right * speed * Time.deltaTime;
        }
    }

    void Attack()
    {
        // timer keeps counting during an attack and is reset only when a new attack starts.
        if(state == 0 && timer >= attackSpeed)
        {
            timer = 0;
            state = 1;
            animator.SetInteger("State", state);
        }
    }

    public void AttackHit()
    {
        currentLevel.player.TakeDamage(damage);
    }

    public void AttackEnded()
    {
        state = 0;
        animator.SetInteger("State", state);
        Debug.Log("Attack ended!");
    }

    private float GetTargetDistance()
    {
        // Only x is compared, so a vertical offset from the target never keeps a monster out of
        // range.
        return Mathf.Abs(target.transform.position.x - transform.position.x);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        ProjectileController projectile = collision.gameObject.GetComponent<ProjectileController>();

        // Monsters already at zero hit points let projectiles pass without taking damage.
        if (projectile && hp > 0)
        {
            // A piercing projectile keeps its collider and damages every monster it passes; any
            // other deals damage only on its first hit.
            if (projectile.pierce || !projectile.hasHit)
            {
                collision.enabled = projectile.pierce;
                TakeDamage(projectile.damage);
            }

            projectile.OnEnemyHit();
        }
    }

    private void TakeDamage(float damage)
    {
        // hp may go below zero, and Update turns any value at or below zero into the dying state.
        hp -= damage;

        if(type == 2)
        {
            if(hp <= 0)
            {
                LevelController.money += moneyReward;
                currentLevel.ExitLevel();
            }
        }
    }
}
