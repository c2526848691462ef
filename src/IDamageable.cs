/// <summary>
/// Shared contract for objects that report whether they are alive and take damage.
/// </summary>
public interface IDamageable
{
    bool IsAlive { get; }

    void TakeDamage(float amount);
}
