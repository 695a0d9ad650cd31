/*
 * Fires a burst of projectiles after the companion attacks: each attack restarts a looping timer,
 * and each tick spawns one projectile until NumberOfShots are out. Projectiles face and travel
 * with the companion, or along ShootFromPosition's up axis, and their damage scales with hero
 * level and strength upgrades.
 */
using UnityEngine;

public class CompanionProjectileShooter : MonoBehaviour, IPausable
{
    public Companion CompanionScript;
    public GameObject ProjectilePrefab;
    public Transform ShootFromPosition;
    public float ShotDelay, ShotSpeed;
    public int NumberOfShots, ShotsFired;
    public int powerscale = 1;
    public float UpgradePowerMultIncrease = 0.25f;
    public bool UsesBarrelAim, UsesCompanionAttackTag = true;
    
    Timer _shotTimer;
    
    void Start()
    {
        _shotTimer = new Timer(ShotDelay, true, false, onFire);
        CompanionScript.OnAttackCallback += onAttack;
    }

    void FixedUpdate()
    {
        _shotTimer.update();
    }

    void onAttack()
    {
        _shotTimer.reset();
        _shotTimer.start();
        _shotTimer.Loops = true;
        ShotsFired = 0;
    }

    void onFire()
    {
        // The tick after the last shot stops the loop instead of firing. Example: NumberOfShots 3
        // gives three shots and a fourth tick that ends looping.
        if (ShotsFired < NumberOfShots)
        {
            if (ShootFromPosition != null)
            {
                GameObject obj = Instantiate(ProjectilePrefab);
                obj.transform.position = ShootFromPosition.position;
                obj.transform.SetScaleX(-transform.localScale.x);
                if (UsesBarrelAim)
                    obj.GetComponent<Rigidbody2D>().velocity = ShootFromPosition.up * ShotSpeed;
                else
                    obj.GetComponent<Rigidbody2D>().velocity = new Vector2(transform.localScale.x * ShotSpeed, 0);

                if (UsesCompanionAttackTag)
                    obj.tag = CompanionLeader.COMPANION_ATTACK_TAG;

                float mult = 1f;
                if (SaveData.DataLoaded)
                    mult += SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.CompanionStrength, RoomLoadingManager.GetCurrentWorldName()) * UpgradePowerMultIncrease;

                NPCID projectileScript = obj.GetComponent<NPCID>();
                // Builds on the prefab's own attackpower. Example: 30 at level 5 with powerscale 1
                // and one upgrade gives (30+5)*1.25 = 43.75, rounded to 44.
                projectileScript.attackpower = Mathf.RoundToInt((projectileScript.attackpower + GlobalStats.globstats.HeroStats.Level * powerscale) * mult);
            }
            else
            {
                Debug.LogError("ShootFromPosition doesn't exist on CompanionProjectileShooter for " + gameObject.name);
            }
            // A missing ShootFromPosition still counts as a shot, so the burst still ends after
            // NumberOfShots ticks.
            ++ShotsFired;
        }
        else
            _shotTimer.Loops = false;
    }
}
