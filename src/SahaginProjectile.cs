/*
 * Moves a projectile straight along its own right axis at movementSpeed and deactivates it after
 * lifeTime seconds. Setup must be called each time it is launched, because OnDisable clears the
 * initialized flag and Update does nothing until that flag is set again.
 */
using UnityEngine;

public class SahaginProjectile : MonoBehaviour
{
    public MonsterDamageOnTouch damageOnTouch;
    public float movementSpeed = 10;
    public float lifeTime = 5;
    
    protected bool initialized;
    protected CountdownTimer timer;
    
    public void Setup(int damage, Transform tempParent)
    {
        damageOnTouch.DamageCaused = damage;
        transform.SetParent(tempParent);
        timer = new CountdownTimer(lifeTime, false);
        
        initialized = true;
    }
    
    protected void Update()
    {
        if (!initialized || CGSingleton<EvoManager>.Instance.HitPaused)
            return;
        
        if (timer != null)
        {
            timer.Update();
            
            if (timer.HasElapsed())
            {
                timer = null;
                gameObject.SetActive(false);
                return;
            }
        }
        
        transform.position += transform.right * Time.deltaTime * movementSpeed;
    }
    
    protected void OnDisable()
    {
        if (!initialized) return;
        timer = null;
        initialized = false;
    }
}
