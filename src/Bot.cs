/*
 * Drives one fighter. Every two seconds the bot picks the nearest live unit from the opposing
 * team's list in GameController and sends its NavMeshAgent there. Every frame it turns toward that
 * target and strikes when within dist. TEAM_2 bots search GameController.bots, and TEAM_1 bots
 * search enemyBots. An attack damages the target through TakeDamage, lowers the matching side
 * total in ArmyInit by the same amount, and sets the target's list slot to null once its hp is
 * gone, which removes it from every other bot's search. Archers also launch a Spear partway
 * through the swing. Setting death, from TakeDamage or from ArmyInit at the end, stops all of
 * this.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public enum Team {TEAM_1, TEAM_2};

public class Bot : MonoBehaviour
{
    /// <summary>
    /// TEAM_1 fights the units in enemyBots; TEAM_2 fights the units in bots.
    /// </summary>
    public Team team;

    /// <summary>
    /// Countdown to the next target search; a random first value staggers bots so they don't all
    /// search on the same frame.
    /// </summary>
    private float timer;
    /// <summary>
    /// Search sentinel: an opponent 999 or more units away is never chosen.
    /// </summary>
    private float minDist;
    /// <summary>
    /// Index of the current target in the opposing list; it keeps its old value when a search finds
    /// no one.
    /// </summary>
    private int id;

    private NavMeshAgent agent;

    public float maxHp;
    public float hp;
    public float attackForce;
    public int points;

    Animator anim;
    public bool death;
    bool isNull;

    /// <summary>
    /// False during the one-second cooldown of a running Attack.
    /// </summary>
    bool isReadyAttack = true;
    /// <summary>
    /// Attack range; a target must be closer than this.
    /// </summary>
    public float dist;

    public bool isArcher;
    public GameObject prefSpear;
    public Transform pointSpear;

    void Start()
    {
        // The Animator sits on the first child, not on this object.
        anim = transform.GetChild(0).GetComponent<Animator>();

        minDist = 999;
        hp = maxHp;
        agent = GetComponent<NavMeshAgent>();
        timer = Random.Range(0.25f, 2f);
    }

    void Update()
    {
        if(!death)
        {
            if (timer <= 0)
            {
                // Cleared when the search finds at least one live opponent, and only then does the
                // walk animation start.
                isNull = true;
                // FIND THE NEAREST OPPONENT AND MOVE TO THEM
                if (team == Team.TEAM_2)
                {
                    for (int i = 0; i < GameController.Instance.bots.Count; i++)
                    {
                        // Slots set to null by attacks, and bots already destroyed (Unity's ==
                        // null is true for them), are skipped.
                        if (GameController.Instance.bots[i] != null)
                        {
                            float curDist = Vector3.Distance(transform.position, GameController.Instance.bots[i].transform.position);
                            if (curDist < minDist)
                            {
                                isNull = false;
                                minDist = curDist;
                                id = i;
                            }
                        }
                    }

                    // When nothing was found, id still points at the old, now null slot, so no new
                    // destination is set.
                    if (GameController.Instance.bots[id] != null)
                        agent.SetDestination(GameController.Instance.bots[id].transform.position);

                    // The sentinel is reset so the next search starts fresh.
                    minDist = 999;
                    timer = 2f;

                    if(!isNull)
                        anim.SetBool("isWalk", true);
                }
                else if (team == Team.TEAM_1)
                {
                    for (int i = 0; i < GameController.Instance.enemyBots.Count; i++)
                    {
                        if (GameController.Instance.enemyBots[i] != null)
                        {
                            float curDist = Vector3.Distance(transform.position, GameController.Instance.enemyBots[i].transform.position);
                            if (curDist < minDist)
                            {
                                isNull = false;
                                minDist = curDist;
                                id = i;
                            }
                        }
                    }

                    if (GameController.Instance.enemyBots[id] != null)
                        agent.SetDestination(GameController.Instance.enemyBots[id].transform.position);

                    minDist = 999;
                    timer = 2f;

                    if (!isNull)
                        anim.SetBool("isWalk", true);
                }
            }
            else
                timer -= Time.deltaTime;

            if (team == Team.TEAM_2)
            {
                // Turning and range checks run every frame, using the target chosen at the last
                // search.
                if (GameController.Instance.bots[id] != null)
                {
                    // ROTATE BODY TO THE NEAREST OPPONENT
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(GameController.Instance.bots[id].transform.position - transform.position), Time.deltaTime * 2f);
                    // ATTACK THE NEAREST OPPONENT
                    if (isReadyAttack)
                    {
                        // Range is checked on one frame in five, so an attack can start up to four
                        // frames after the target comes within dist.
                        if (Time.frameCount % 5 == 0 && Vector3.Distance(transform.position, GameController.Instance.bots[id].transform.position) < dist)
                        {
                            // Attack clears isReadyAttack immediately, so no second coroutine
                            // starts during the cooldown.
                            StartCoroutine(Attack());
                        }
                    }
                }
            }
            else if (team == Team.TEAM_1)
            {
                if (GameController.Instance.enemyBots[id] != null)
                {
                    // ROTATE BODY TO THE NEAREST OPPONENT
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(GameController.Instance.enemyBots[id].transform.position - transform.position), Time.deltaTime * 2f);
                    // ATTACK THE NEAREST OPPONENT
                    if (isReadyAttack)
                    {
                        if (Time.frameCount % 5 == 0 && Vector3.Distance(transform.position, GameController.Instance.enemyBots[id].transform.position) < dist)
                        {
                            StartCoroutine(Attack());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Nothing clamps hp, so it can go below zero; any hp at or below zero starts the death
    /// sequence.
    /// </summary>
    public void TakeDamage(float damage)
    {
        hp -= damage;
        if(hp <= 0)
        {
            death = true;
            StartCoroutine(DieC());
        }
    }

    /// <summary>
    /// Damage lands as soon as the coroutine starts; the one-second wait afterward only delays the
    /// next attack.
    /// </summary>
    IEnumerator Attack()
    {
        if (!death)
        {
            isReadyAttack = false;
            anim.SetBool("isWalk", false);
            anim.SetTrigger("Attack");

            if (team == Team.TEAM_2)
            {
                GameController.Instance.bots[id].TakeDamage(attackForce);

                // Nulling the slot keeps the list's length, so indices other bots hold stay valid
                // while this target drops out of their searches.
                if (GameController.Instance.bots[id].hp <= 0)
                    GameController.Instance.bots[id] = null;

                // The side total drops by the full attackForce even on a finishing blow; a target
                // with 5 hp hit for 20 still removes 20.
                ArmyInit.Instance.curPlayerHp -= attackForce;
            }
            else if (team == Team.TEAM_1)
            {
                ArmyInit.Instance.curEnemyHp -= attackForce;
                GameController.Instance.enemyBots[id].TakeDamage(attackForce);

                if (GameController.Instance.enemyBots[id].hp <= 0)
                    GameController.Instance.enemyBots[id] = null;
            }

            if(isArcher)
            {
                // The spear leaves 0.6 s into the swing.
                Invoke("CreateSpear", 0.6f);
            }

            yield return new WaitForSeconds(1f);
            
            // Shows the held spear that CreateSpear hid.
            if(isArcher)
                pointSpear.GetChild(0).gameObject.SetActive(true);

            isReadyAttack = true;
        }
    }

    void CreateSpear()
    {
        // Hides the held spear and spawns a flying one, rolled 305° about Z; Spear pushes it along
        // its own local up axis.
        pointSpear.GetChild(0).gameObject.SetActive(false);
        Instantiate(prefSpear, pointSpear.position, Quaternion.Euler(new Vector3(0, 0, 305)));
    }

    IEnumerator DieC()
    {
        anim.SetTrigger("Die");
        // Disabling the agent stops the body where it fell; the object is destroyed three seconds
        // later.
        agent.enabled = false;
        yield return new WaitForSeconds(3f);
        Destroy(gameObject);
    }
}
