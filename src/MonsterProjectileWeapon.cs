/*
 * Monster weapon that spawns pooled projectiles of three kinds and configures each one.
 * SpawnProjectile checks the pooled prefab's Projectile type and routes to the spit, homing-arc or
 * throwable spawner. Each spawner places the object, passes weapon, owner and optional speed
 * values, and limits enemies to the Player layer. It activates the object, sets the damage of its
 * MonsterDamageOnTouch, plays the shoot sound, sets direction and signals spawn completion. No
 * projectile spawns during an EvoManager hit pause, and Update is empty.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class MonsterProjectileWeapon : ProjectileWeapon
{
    [Header("Homing Arc Projectile")]
    public float defaultDistance = 2f;

    /// <summary>
    /// These speeds are copied to projectiles only when hasProjectileValues is set; otherwise the
    /// prefab's own values stay.
    /// </summary>
    [ReadOnly]
    public float rotationSpeed = 50f;
    [ReadOnly]
    public float lateralSpeed = 170f;
    [ReadOnly]
    public float verticalSpeed = 170f;

    public int attackStatPoint;
    public Vector3 startingRotation;
    public MonsterAttackType attackType;
    public AudioClip spitShootClip;
    public Vector3 offsetPos;

    [ReadOnly]
    public bool hasProjectileValues;

    protected Monster monster;

    protected Projectile projectileSample;

    public Monster MonsterOwner
    {
        get { return monster;}
    }

    public override void Initialize()
    {
        base.Initialize();

        monster = CharacterHandleWeapon.GetComponent<Monster>();
    }

    /// <summary>
    /// Returns null while EvoManager is hit-paused. ObjectPooler must be an EvoObjectPooler, since
    /// its pooled prefab decides the spawner. Spit is checked before homing, and any other type is
    /// thrown as a throwable.
    /// </summary>
    public override GameObject SpawnProjectile(Vector3 spawnPosition, bool triggerObjectActivation = true)
    {
        if (CGSingleton<EvoManager>.Instance.HitPaused)
        {
            return null;
        }

        projectileSample = ((EvoObjectPooler)ObjectPooler).GameObjectToPool.GetComponent<Projectile>();

        if (projectileSample is MonsterSpitProjectile)
        {
            return SpawnSpitProjectile(spawnPosition, triggerObjectActivation);
        }
        if (projectileSample is MonsterHomingArcProjectile)
        {
            return SpawnHomingProjectile(spawnPosition, triggerObjectActivation);
        }

        return SpawnThrowableProjectile(spawnPosition, triggerObjectActivation);
    }

    /// <summary>
    /// A null from the pool, meaning nothing is available, returns null. A pooled object without
    /// PoolableObject throws.
    /// </summary>
    public GameObject SpawnThrowableProjectile(Vector3 spawnPosition, bool triggerObjectActivation)
    {
        GameObject nextGameObject = ObjectPooler.GetPooledGameObject();

        if (nextGameObject == null)
        {
            return null;
        }

        PoolableObject poolableObject = nextGameObject.GetComponent<PoolableObject>();

        if (poolableObject == null)
        {
            throw new System.Exception(gameObject.name + " is trying to spawn objects that don't have a PoolableObject component.");
        }

        nextGameObject.transform.position = spawnPosition;

        MonsterThrowableProjectile newProjectile = nextGameObject.GetComponent<MonsterThrowableProjectile>();
        MonsterDamageOnTouch damageOnTouch = nextGameObject.GetComponent<MonsterDamageOnTouch>();

        if (newProjectile != null)
        {
            newProjectile.SetWeapon(this);
            newProjectile.SetOwner(Owner.gameObject);

            if (hasProjectileValues)
            {
                newProjectile.horizontalForce = lateralSpeed;
                newProjectile.verticalForce = verticalSpeed;
                newProjectile.throwingTorque = rotationSpeed;
            }

            // Replaces the projectile's mask so an enemy projectile hits only the Player layer.
            if (monster.IsEnemy)
            {
                SetTargetLayer(damageOnTouch, "Player", false);
            }
        }

        // The object is activated before damage and direction are set, and those are written right
        // after activation.
        nextGameObject.gameObject.SetActive(true);

        // Players deal damage from their attack stat and other monsters use their attack value.
        damageOnTouch.DamageCaused = monster.IsPlayer ? MathUtil.GetPlayerAttack(attackStatPoint) : monster.attack;

        if (newProjectile != null)
        {
            SoundManager.Instance.PlaySound(spitShootClip, transform, false, 1, true);
            // Throws up and forward: facing right gives (1,1) and flipped gives (-1,1). The
            // rotation is negated when not flipped, so a startingRotation of (0,0,45) gives -45°.
            var direction = Vector3.right * (Flipped ? -1 : 1);
            direction.y = 1;
            newProjectile.SetDirection(direction, Quaternion.Euler(startingRotation * (Flipped ? 1 : -1)), Owner.IsFacingRight);
        }

        // Completion is signalled only when the caller asks for it.
        if (triggerObjectActivation && poolableObject != null)
        {
            poolableObject.TriggerOnSpawnComplete();
        }

        return nextGameObject;
    }

    /// <summary>
    /// Same sequence as the throwable spawner, but the projectile moves along its rotation, so the
    /// direction has no upward part and the speed goes to Speed.
    /// </summary>
    public GameObject SpawnSpitProjectile(Vector3 spawnPosition, bool triggerObjectActivation)
    {
        GameObject nextGameObject = ObjectPooler.GetPooledGameObject();

        if (nextGameObject == null)
        {
            return null;
        }

        PoolableObject poolableObject = nextGameObject.GetComponent<PoolableObject>();

        if (poolableObject == null)
        {
            throw new System.Exception(gameObject.name + " is trying to spawn objects that don't have a PoolableObject component.");
        }

        nextGameObject.transform.position = spawnPosition;

        MonsterSpitProjectile newProjectile = nextGameObject.GetComponent<MonsterSpitProjectile>();
        MonsterDamageOnTouch damageOnTouch = nextGameObject.GetComponent<MonsterDamageOnTouch>();

        if (newProjectile != null)
        {
            newProjectile.SetWeapon(this);
            newProjectile.SetOwner(Owner.gameObject);

            if (hasProjectileValues)
            {
                newProjectile.Speed = lateralSpeed;
                newProjectile.rotationSpeed = rotationSpeed;
            }

            if (monster.IsEnemy)
            {
                SetTargetLayer(damageOnTouch, "Player", false);
            }
        }

        nextGameObject.gameObject.SetActive(true);

        damageOnTouch.DamageCaused = monster.IsPlayer ? MathUtil.GetPlayerAttack(attackStatPoint) : monster.attack;

        if (newProjectile != null)
        {
            SoundManager.Instance.PlaySound(spitShootClip, transform, false, 1, true);
            newProjectile.SetDirection(Vector3.right * (Flipped ? -1 : 1), Quaternion.Euler(startingRotation * (Flipped ? 1 : -1)), Owner.IsFacingRight);
        }

        if (triggerObjectActivation && poolableObject != null)
        {
            poolableObject.TriggerOnSpawnComplete();
        }

        return nextGameObject;
    }

    public GameObject SpawnHomingProjectile(Vector3 spawnPosition, bool triggerObjectActivation)
    {
        // The target is computed before a pooled object is taken. Example: a monster at x=3 facing
        // left with defaultDistance 2 aims at x=1.
        float directionMultiplier = monster.CharacterRef.IsFacingRight ? 1f : -1f;
        Vector3 targetPos = monster.transform.position + new Vector3(defaultDistance * directionMultiplier, 0, 0);

        if (monster.IsEnemy)
        {
            // 적인 경우 플레이어의 가로 위치를 목표로 한다.
            targetPos.x = CGSingleton<EvoManager>.Instance.player.transform.position.x;
        }

        // The offset's x is mirrored with facing: offsetPos (0.5,1,0) facing left adds (-0.5,1,0).
        targetPos += new Vector3(offsetPos.x * directionMultiplier, offsetPos.y, offsetPos.z);

        GameObject nextGameObject = ObjectPooler.GetPooledGameObject();

        if (nextGameObject == null)
        {
            return null;
        }

        PoolableObject poolableObject = nextGameObject.GetComponent<PoolableObject>();

        if (poolableObject == null)
        {
            throw new System.Exception(gameObject.name + " is trying to spawn objects that don't have a PoolableObject component.");
        }

        nextGameObject.transform.position = spawnPosition;

        MonsterHomingArcProjectile newProjectile = nextGameObject.GetComponent<MonsterHomingArcProjectile>();
        MonsterDamageOnTouch damageOnTouch = nextGameObject.GetComponent<MonsterDamageOnTouch>();

        if (newProjectile != null)
        {
            newProjectile.SetWeapon(this);
            newProjectile.SetOwner(Owner.gameObject);

            if (monster.IsEnemy)
            {
                SetTargetLayer(damageOnTouch, "Player", false);
            }

            // Toss runs before activation and before SetDirection, so the arc tweens are set up
            // while the object is still inactive.
            newProjectile.Toss(targetPos, directionMultiplier);
        }

        nextGameObject.gameObject.SetActive(true);

        damageOnTouch.DamageCaused = monster.IsPlayer ? MathUtil.GetPlayerAttack(attackStatPoint) : monster.attack;

        if (newProjectile != null)
        {
            SoundManager.Instance.PlaySound(spitShootClip, transform, false, 1, true);
            newProjectile.SetDirection(Vector3.right * (Flipped ? -1 : 1), Quaternion.Euler(startingRotation * (Flipped ? 1 : -1)), Owner.IsFacingRight);
        }

        if (triggerObjectActivation && poolableObject != null)
        {
            poolableObject.TriggerOnSpawnComplete();
        }

        return nextGameObject;
    }

    protected override void Update()
    {

    }

    /// <summary>
    /// With addLayer the named layer is ORed into the existing mask; otherwise the mask becomes
    /// that layer alone, so layer 9 gives 1 &lt;&lt; 9 = 512.
    /// </summary>
    protected virtual void SetTargetLayer(MonsterDamageOnTouch damageOnTouch, string layerName, bool addLayer)
    {
        if (addLayer)
        {
            damageOnTouch.TargetLayerMask = (int)damageOnTouch.TargetLayerMask | (1 << LayerMask.NameToLayer(layerName));
        }
        else
        {
            damageOnTouch.TargetLayerMask = 1 << LayerMask.NameToLayer(layerName);
        }
    }
}
