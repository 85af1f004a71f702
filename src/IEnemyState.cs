/// <summary>
/// An enemy state: its per-frame step and requests to switch states.
/// </summary>
public interface IEnemyState
{
    void UpdateState();

    void ToPatrolState();

    void ToAlertState();

    void ToAttackState();
}
