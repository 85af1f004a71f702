/*
 * Runs the enemy's patrol: StatePatternEnemy.Update calls UpdateState each frame while this is the
 * current state, which first casts both eye rays, then steers the navigation agent to the current
 * way point. A transition only assigns one of the enemy's shared state objects to currentState, so
 * the new state acts from the next frame; asking for this same state only logs.
 */
using UnityEngine;

public class PatrolState : IEnemyState
{
    private StatePatternEnemy enemy;
    private int nextWayPoint;

    public PatrolState(StatePatternEnemy statePatternEnemy)
    {
        enemy = statePatternEnemy;
    }

    public void UpdateState()
    {
        Look();
        Patrol();
    }

    public void ToPatrolState()
    {
        Debug.Log("Can't transition to same state");
    }

    public void ToAlertState()
    {
        enemy.currentState = enemy.alertState;
    }

    public void ToAttackState()
    {
        enemy.currentState = enemy.attackState;
    }


    void Look()
    {
        Debug.DrawRay(enemy.eye1.transform.position, enemy.eye1.transform.forward * enemy.sightRange, Color.yellow);
        Debug.DrawRay(enemy.eye2.transform.position, enemy.eye2.transform.forward * enemy.sightRange, Color.yellow);
        RaycastHit hit;

        // The second ray is cast only when the first finds nothing, and hit then holds its result.
        if (Physics.Raycast(enemy.eye1.transform.position, enemy.eye1.transform.forward, out hit, enemy.sightRange) ||
            Physics.Raycast(enemy.eye2.transform.position, enemy.eye2.transform.forward, out hit, enemy.sightRange))
        {
            if (hit.collider.CompareTag("Player"))
            {
                enemy.chaseTarget = hit.transform;
                // Patrol still runs after this within the same UpdateState call.
                ToAttackState();
            }
        }
    }

    void Patrol()
    {
        // The agent walks to the current way point; once there, the next one is taken, wrapping
        // round to the first.
        enemy.navMeshAgent.destination = enemy.wayPoints[nextWayPoint].position;

        if (enemy.navMeshAgent.remainingDistance <= enemy.navMeshAgent.stoppingDistance)
        {
            nextWayPoint = (nextWayPoint + 1) % enemy.wayPoints.Length;
        }
    }
}
