/*
 * Holds the enemy's settings and scene references and runs its state machine: Awake makes one
 * instance of each state, each bound to this enemy, Start makes patrol current and starts the eye
 * sweep, and Update hands every frame to whichever state is current. States read these public
 * fields and switch by assigning currentState. ShootTarget casts a ray from the given origin and
 * only logs what it hits.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class StatePatternEnemy : MonoBehaviour
{
    public float searchingDuration = 4f;
    public float sightRange = 20f;
    public float attackDistance = 15f;
    public Transform[] wayPoints;
    public Transform eye1;
    public Transform eye2;
    public Transform MuzzlePoint;
    public Vector3 offset = new Vector3(0, 0.5f, 0);
    public float ShootRate = 0.3f;
    public float ShootDelay = 1f;
    public float ShootSpread = 50f;
    public float lastShotTime;
    public NavMeshAgent navMeshAgent;
    public Animator animator;

    public Transform chaseTarget;
    public IEnemyState currentState;
    public PatrolState patrolState;
    public AlertState alertState;
    public AttackState attackState;

    void Awake()
    {
        patrolState = new PatrolState(this);
        alertState = new AlertState(this);
        attackState = new AttackState(this);
    }

    void Start()
    {
        currentState = patrolState;
        StartCoroutine(RotateEyes());
    }

    void Update()
    {
        currentState.UpdateState();
    }

    public IEnumerator RotateEyes()
    {
        // The eyes swing in opposite directions between -45 and 45 degrees about the vertical
        // axis, 90 degrees a second, so their forward rays sweep an arc.
        float angle = 0;
        float turnSpeed = 90;
        while (true)
        {
            angle += turnSpeed * Time.deltaTime;
            if (angle > 45 || angle < -45)
            {
                // The flip happens once the angle is already past the limit, and that frame still
                // applies it, so each swing overshoots 45 degrees by up to one step: 1.5 degrees
                // with a 1/60 s frame.
                turnSpeed = -turnSpeed;
            }
            eye1.localRotation = Quaternion.Euler(0, angle, 0);
            eye2.localRotation = Quaternion.Euler(0, -angle, 0);
            yield return null;
        }
    }

    public void ShootTarget(Vector3 origin, Vector3 direction, float distance)
    {
        Debug.DrawRay(origin, direction * distance, Color.red);
        RaycastHit hit;

        if (Physics.Raycast(origin, direction, out hit, distance))
        {
            Debug.Log(name + " shot hit " + hit.collider.gameObject.name);
        }
    }
}
