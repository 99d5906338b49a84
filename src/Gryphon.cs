/*
 * Plays a one-shot flight: Launch fires the body forward with gravity, and a coroutine turns it to
 * face its velocity until it starts to fall. It then opens a parachute with extra drag and, while
 * falling, steers toward Target. Any collision counts as landing. After landing it places a bomb
 * at the target's BiscuitBombLoc, runs along that location's path with MoveOnSpline until
 * ElapsedTime reaches 1, and deactivates itself. Start registers the instance with Game and leaves
 * the object inactive between launches.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(Rigidbody))]
[RequireComponent (typeof(MoveOnSpline))]
[RequireComponent (typeof(Animator))]
public class Gryphon : MonoBehaviour
{
    public GameObject    BombPrefab;
    public GameObject    LaunchEffect;
    public GameObject    ParachuteEffect;
    public GameObject    RunEffect;

    public AudioClip     OpenSound;
    public AudioClip     ShootSound;
    public AudioClip     ParachuteSound;
    public AudioClip     DropBombSound;

    public float         LaunchSpeed    = 18.0f;
    public float         ParachuteDrag  = 3.0f;
    
    public GameObject    Target;
    /// <summary>
    /// True from Launch until the end of the launch coroutine.
    /// </summary>
    public bool          Launched                       { get; private set; }
    
    private Animator            AnimComp;
    private Rigidbody           RB;
    private MoveOnSpline        Move;
    private bool                ParachuteOpen;
    private bool                Landed;
    
    void Awake()
    {
        AnimComp    = GetComponent<Animator>();
        RB          = GetComponent<Rigidbody>();
        Move        = GetComponent<MoveOnSpline>();
    }

    void Start()
    {
        Game.Instance.Gryphon = this;
        Move.enabled = false;
        gameObject.SetActive(false);
    }
    
    public void Launch(Vector3 Pos, Quaternion Rot)
    {
        Launched = true;
        if (ShootSound)
        {
            AudioController.Play(ShootSound.name, transform);
        }

        transform.position = Pos;
        transform.rotation = Rot;
        // Velocity comes from the new rotation. Drag and both flags are reset so a repeated launch
        // does not inherit the previous parachute or landing state.
        RB.velocity = LaunchSpeed * transform.forward;
        RB.useGravity = true;
        RB.drag = 0.0f;
        ParachuteOpen = false;
        Landed = false;
        
        StartCoroutine(LaunchUpdate());
    }
    
    private IEnumerator LaunchUpdate()
    {
        if (LaunchEffect)
        {
            // Turning the effect off and on again restarts it even if it is still active from an
            // earlier launch.
            LaunchEffect.SetActive(false);
            LaunchEffect.SetActive(true);
        }
        
        while (!ParachuteOpen)
        {
            yield return null;
            
            // Skipping a zero velocity avoids a zero-vector LookRotation.
            if (RB.velocity != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(RB.velocity);
            }

            // The first frame with downward speed marks the top of the arc, and the parachute
            // opens there.
            if (RB.velocity.y < 0.0f)
            {
                ParachuteOpen = true;
                AnimComp.SetBool("ParachuteOpen", true);
                RB.drag = ParachuteDrag;
                if (ParachuteSound)
                {
                    AudioController.Play(ParachuteSound.name, transform);
                }
                if (ParachuteEffect)
                {
                    ParachuteEffect.SetActive(false);
                    ParachuteEffect.SetActive(true);
                }
            }
        }
        
        while (!Landed)
        {
            yield return null;
            if (Target)
            {
                // A zero vertical speed is skipped because it is the divisor in the fall-time
                // calculation.
                if (RB.velocity.y != 0.0f)
                {
                    Vector3 ToTarget = Target.transform.position - transform.position;
                    // VertTime is how long the fall to the target's height takes at the current
                    // vertical speed. ToTarget (6, -10, 8) with velocity y -5 gives 2 s, so the
                    // horizontal velocity becomes (3, 4) and y stays -5.
                    float VertTime = ToTarget.y / RB.velocity.y;
                    Vector3 NewVel = ToTarget / VertTime;
                    NewVel.y = RB.velocity.y;
                    
                    ToTarget.y = 0.0f;
                    Quaternion ToRot = Quaternion.LookRotation(ToTarget);
                    // RotStep is the turn rate in degrees per second that would finish the turn in
                    // VertTime, tripled: 90 degrees over 2 s gives 45, applied as 135 degrees per
                    // second.
                    float RotStep = Quaternion.Angle(transform.rotation, ToRot) / VertTime;
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, ToRot, RotStep * 3.0f * Time.deltaTime);
                    RB.velocity = NewVel;
                }
            }
        }
        
        yield return new WaitForSeconds(0.5f);
        
        // A bomb appears only when the target has a BiscuitBombLoc. The location and the bomb then
        // hold references to each other.
        BiscuitBombLoc BombLoc = Target ? Target.GetComponent<BiscuitBombLoc>() : null;
        if (BombPrefab && BombLoc)
        {
            BombLoc.Bomb = Instantiate(BombPrefab, Target.transform.position, Target.transform.rotation) as GameObject;
            BiscuitBomb Bomb = BombLoc.Bomb.GetComponent<BiscuitBomb>();
            if (Bomb)
            {
                Bomb.BombLoc = BombLoc;
            }
        }
        // The drop sound plays whether or not a bomb was spawned.
        if(DropBombSound)
        {
            AudioController.Play(DropBombSound.name, transform);
        }
        
        yield return new WaitForSeconds(0.25f);
        
        if (BombLoc && BombLoc.Path)
        {
            // Starts the run at the path parameter closest to where it landed, keeps the current
            // Offset and Speed, and plays once.
            float SplinePos = BombLoc.Path.GetClosestPointParam(transform.position, 5, 0.0f, 1.0f, 0.01f);
            Move.SetSpline(BombLoc.Path, Move.Offset, Move.Speed, SplinePos, WrapMode.Once);
            Move.enabled = true;
            if (RunEffect)
            {
                RunEffect.SetActive(true);
            }
        }
        
        // Waits each frame until the spline mover reports ElapsedTime of at least 1.
        while (Move.ElapsedTime < 1.0f)
        {
            yield return null;
        }
        
        if (RunEffect)
        {
            RunEffect.SetActive(false);
        }
        Move.enabled = false;

        Launched = false;
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Any contact sets Landed. If it happens before the top of the arc, the steering loop is
    /// skipped once the parachute opens.
    /// </summary>
    void OnCollisionEnter(Collision Col)
    {
        AnimComp.SetBool("ParachuteOpen", false);
        ParachuteOpen = false;
        Landed = true;
    }
}
