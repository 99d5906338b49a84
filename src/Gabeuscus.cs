/*
 * Drives a rock-throwing attack. SpawnRock creates or reuses a rock held between the wrists, and
 * ThrowRock releases it as a homing Projectile toward Target. Both require Target, and ThrowRock
 * clears it, so each throw needs a new target. On impact, RockHitTarget forgets the rock and sends
 * stun and damage messages to what was hit.
 */
using UnityEngine;

public class Gabeuscus : MonoBehaviour
{
    public GameObject Target { get; set; }

    public GameObject RockPrefab;
    public GameObject SpawnedRock;

    public string RockHitSoundID = "RockHit";
    public string RockThrowSoundID = "RockThrow";

    private void SpawnRock()
    {
        // Paths must match the skeleton's bone names.
        Transform Root = transform.Find("root_bn/spine_00_bn/spine_01_bn/spine_02_bn/chest_bn");
        Transform ArmLeft = Root.Find("clav_lt_bn/shoulder_lt_bn/elbow_lt_bn/wrist_lt_bn");
        Transform ArmRight = Root.Find("clav_rt_bn/shoulder_rt_bn/elbow_rt_bn/wrist_rt_bn");

        if (Target && RockPrefab)
        {
            if (!SpawnedRock)
            {
                SpawnedRock = Instantiate(RockPrefab) as GameObject;
            }
            if (SpawnedRock)
            {
                SpawnedRock.transform.parent = ArmLeft;
                // Parented to the left wrist but placed midway between both wrists, so it follows
                // the left hand.
                SpawnedRock.transform.position = (ArmLeft.position + ArmRight.position) * 0.5f;
            }
        }
    }

    private void ThrowRock()
    {
        if (Target && SpawnedRock)
        {
            if (!string.IsNullOrEmpty(RockThrowSoundID))
            {
                AudioController.Play(RockThrowSoundID, SpawnedRock.transform);
            }

            SpawnedRock.transform.parent = null;
            Projectile Proj = SpawnedRock.GetComponentInChildren<Projectile>();

            Rigidbody Body = SpawnedRock.GetComponentInChildren<Rigidbody>();
            if (Body)
            {
                Body.useGravity = true;
                Vector3 Dir = Target.transform.position - SpawnedRock.transform.position;
                // Y is zeroed so the initial push is horizontal at 4 units per second; the
                // projectile's tracking then steers it.
                Dir.y = 0.0f;
                Body.velocity = Dir.normalized * 4.0f;
            }
            if (Proj)
            {
                Proj.EventHitTarget += RockHitTarget;
                Proj.MinSpeed = 8.0f;
                Proj.MaxSpeed = 24.0f;
                Proj.TrackingStrength = 16.0f;
                Proj.Target = Target.transform;
            }

            Target = null;
        }
    }

    private void RockHitTarget(Projectile Proj, GameObject Targ)
    {
        // Clearing only when this is the held rock lets the next SpawnRock create a new one.
        if (SpawnedRock == Proj.gameObject)
        {
            SpawnedRock = null;
        }
        if (Targ)
        {
            if (!string.IsNullOrEmpty(RockHitSoundID))
            {
                AudioController.Play(RockHitSoundID, Targ.transform);
            }

            // Stun and damage both go by SendMessage, so the target needs OnRockStunned and
            // TakeDamage receivers.
            Targ.SendMessage("OnRockStunned", Game.Instance.Settings.GabuscusRockStunDuration);
            Targ.SendMessage("TakeDamage", Game.MakeDamageInfo((int)Game.Instance.Settings.GabuscusRockDamage, this, Game.DeathType.Fall));
        }
    }
}
