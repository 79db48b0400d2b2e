using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// The boss health bar: its bar shows the shown boss's health. Nothing is drawn until a boss is shown.
/// </summary>
public class BossEvoProgressBar : MonoBehaviour
{
    public EvoProgressBar progressBar;

    protected Health bossHealth;

    public void SetBoss(Boss boss)
    {
        bossHealth = boss.Monster.healthRef;
        UpdateHealthBar();
    }

    public void UpdateHealthBar()
    {
        if (bossHealth == null)
        {
            return;
        }
        progressBar.UpdateBar(bossHealth.CurrentHealth, 0, bossHealth.MaximumHealth);
    }
}
