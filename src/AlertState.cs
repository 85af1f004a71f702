/*
 * Each frame the alert state first looks for the player with two eye rays, then heads toward any
 * remembered target while a search timer runs. A Player hit stores the target and switches to
 * attack. Once the timer reaches searchingDuration, the enemy returns to patrol. Both exits reset
 * the timer, so each new alert period starts from zero.
 */
using UnityEngine;

public class AlertState : IEnemyState
{
    private StatePatternEnemy enemy;
    private float searchTimer;
    private Vector3 lookAtVector;
    private Quaternion lookAtRotation;

    public AlertState(StatePatternEnemy statePatternEnemy)
    {
        enemy = statePatternEnemy;
        lookAtVector = new Vector3();
    }

    public void UpdateState()
    {
        Look();
        // Search still runs in the same frame even if Look has just switched to attack.
        Search();
    }

    public void ToPatrolState()
    {
        enemy.currentState = enemy.patrolState;
        searchTimer = 0;
    }

    public void ToAlertState()
    {
        Debug.Log("Can't transition to same state");
    }

    public void ToAttackState()
    {
        enemy.currentState = enemy.attackState;
        searchTimer = 0;
    }


    void Look()
    {
        Debug.DrawRay(enemy.eye1.transform.position, enemy.eye1.transform.forward * enemy.sightRange, Color.yellow);
        Debug.DrawRay(enemy.eye2.transform.position, enemy.eye2.transform.forward * enemy.sightRange, Color.yellow);
        RaycastHit hit;

        // The second eye casts only if the first hits nothing, so hit holds whichever eye's ray
        // struck first.
        if (Physics.Raycast(enemy.eye1.transform.position, enemy.eye1.transform.forward, out hit, enemy.sightRange) ||
            Physics.Raycast(enemy.eye2.transform.position, enemy.eye2.transform.forward, out hit, enemy.sightRange))
        {
            if (hit.collider.CompareTag("Player"))
            {
                enemy.chaseTarget = hit.transform;
                ToAttackState();
            }
        }
    }

    void Search()
    {
        if (enemy.chaseTarget)
        {
            enemy.transform.LookAt(enemy.chaseTarget);
            lookAtVector = enemy.transform.rotation.eulerAngles;
            // Zeroing the pitch keeps the enemy upright when the target is above or below it, so
            // it only turns around the vertical axis.
            lookAtVector.x = 0;
            lookAtRotation.eulerAngles = lookAtVector;
            enemy.transform.rotation = lookAtRotation;
            enemy.navMeshAgent.SetDestination(enemy.chaseTarget.position);
        }

        searchTimer += Time.deltaTime;

        if (searchTimer >= enemy.searchingDuration)
        {
            ToPatrolState();
        }
    }
}
