/*
 * Each frame the attack state turns the enemy toward its last aim point, checks line of sight to
 * the chase target, then chases and may shoot. If either eye ray reaches the player, running
 * coroutines stop and the agent halts. If a ray hits something else first, the enemy drops to
 * alert, restarts the eye-rotation coroutine and resumes moving. Chase sets the agent destination
 * and, within attackDistance, fires only when both a random roll and a cooldown allow it.
 */
using UnityEngine;

public class AttackState : IEnemyState
{
    private StatePatternEnemy enemy;
    private Vector3 targetPosition;
    public float distancetotarget;

    public AttackState(StatePatternEnemy statePatternEnemy)
    {
        enemy = statePatternEnemy;
    }

    public void UpdateState()
    {
        // Using the enemy's own height keeps the look rotation level. targetPosition is only
        // refreshed while the target is in attack range, so outside it the enemy turns toward the
        // last in-range position.
        targetPosition.y = enemy.transform.position.y;
        var targetRotation = Quaternion.LookRotation((targetPosition - enemy.transform.position).normalized);
        enemy.transform.rotation =
            Quaternion.Lerp(enemy.transform.rotation, targetRotation, Time.deltaTime * 5);
        Look();
        // Chase still runs this frame even if Look has just switched to alert.
        Chase();
    }

    public void ToPatrolState()
    {

    }

    public void ToAlertState()
    {
        enemy.currentState = enemy.alertState;
    }

    public void ToAttackState()
    {
        Debug.Log("Can't transition to same state");
    }

    private void Look()
    {
        if (enemy.chaseTarget)
        {
            RaycastHit hit;
            Vector3 eye1ToTarget = ((enemy.chaseTarget.position + enemy.offset) - enemy.eye1.transform.position);
            Vector3 eye2ToTarget = ((enemy.chaseTarget.position + enemy.offset) - enemy.eye2.transform.position);
            Debug.DrawRay(enemy.eye1.transform.position, eye1ToTarget * enemy.sightRange, Color.red);
            Debug.DrawRay(enemy.eye2.transform.position, eye2ToTarget * enemy.sightRange, Color.red);


            // Rays aim at the target's position plus offset. If neither ray hits anything within
            // sightRange, the state is left unchanged.
            if (Physics.Raycast(enemy.eye1.transform.position, eye1ToTarget, out hit, enemy.sightRange) ||
                Physics.Raycast(enemy.eye2.transform.position, eye2ToTarget, out hit, enemy.sightRange))
            {
                if (hit.collider.CompareTag("Player"))
                {
                    enemy.StopAllCoroutines();
                    enemy.chaseTarget = hit.transform;
                    enemy.navMeshAgent.isStopped = true;
                }
                else
                {
                    ToAlertState();
                    enemy.StartCoroutine(enemy.RotateEyes());
                    enemy.navMeshAgent.isStopped = false;
                }
            }
        }
        else
        {
            ToAlertState();
        }

    }

    private void Chase()
    {
        if (enemy.chaseTarget)
        {
            enemy.navMeshAgent.destination = enemy.chaseTarget.position;
            distancetotarget = Vector3.Distance(enemy.chaseTarget.transform.position, enemy.transform.position);

            enemy.animator.SetInteger("State", 1);

            if (distancetotarget <= enemy.attackDistance)
            {
                targetPosition = enemy.chaseTarget.transform.position;
                // Integer Random.Range(0, 99) yields 0 to 98. With ShootRate 0.3, rolls 0 to 29
                // pass, which is 30 of 99 values. ShootDelay then enforces a minimum number of
                // seconds between shots.
                if ((Random.Range(0, 99) < (100 * enemy.ShootRate)) && (Time.time > enemy.lastShotTime + enemy.ShootDelay))
                {
                    enemy.animator.SetTrigger("Shoot");
                    // Each axis gets an offset in ±ShootSpread divided by 100. For example,
                    // ShootSpread 10 gives up to ±0.1 units.
                    Vector3 target_spread = new Vector3(
                        Random.Range(-enemy.ShootSpread, enemy.ShootSpread),
                        Random.Range(-enemy.ShootSpread, enemy.ShootSpread),
                        Random.Range(-enemy.ShootSpread, enemy.ShootSpread)
                    ) / 100;
                    Vector3 target_direction;
                    // Under 15 units the aim point is lowered 3 units, and otherwise by 1 unit.
                    if (distancetotarget < 15f)
                    {
                        target_direction = enemy.chaseTarget.transform.position + target_spread - (Vector3.up * 3) - enemy.transform.position;
                    }
                    else
                    {
                        target_direction = enemy.chaseTarget.transform.position + target_spread - (Vector3.up * 1) - enemy.transform.position;
                    }

                    Vector3 origin = enemy.transform.position + Vector3.up;
                    if (enemy.MuzzlePoint)
                    {
                        origin = enemy.MuzzlePoint.transform.position;
                    }
                    // The direction is normalized and the current distance is passed alongside it.
                    // The shot time is then recorded for the ShootDelay check.
                    enemy.ShootTarget(origin, target_direction.normalized, distancetotarget);
                    enemy.lastShotTime = Time.time;
                }
            }
        }
    }
}
