/*
 * Moves the player along a track built from splines and places the character each frame from three
 * parts: distance along the current node's spline, a sideways lane offset, and a vertical offset.
 * FixedUpdate casts three rays downward to find the ground height and whether the player is
 * grounded. Update reads those results to block, damage, move forward, change lanes and jump or
 * fly, then sums the three parts into the character's position. GoLeft, GoRight, Jump and Down
 * either start a timed action or store it in NextAction. UpdateChangeSpline, OnJumpEnd and
 * OnRollEnd replay a stored action once the running one finishes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Controlls player movement in game
/// </summary>
public class PlayerMove : SingletonBehaviour<PlayerMove>
{
    /// <summary>
    /// Copied from speed at the start of every Update so other code can read it without a reference
    /// to this object.
    /// </summary>
    public static float PlayerSpeed;
    /// <summary>
    /// Forward distance moved in the last unblocked frame. It is not reset while blocked, so it
    /// keeps its last value then.
    /// </summary>
    public static float PlayerDx = 0;
    public MovementTimers Timers;
    public GameObject CurrentSegment;

    /// <summary>
    /// Ray origins found by name under CharacterPosition in Awake. FixedUpdate casts from 1.2 units
    /// above each one.
    /// </summary>
    private Transform RayPosition;
    private Transform FrontRayPosition;
    private Transform BackRayPosition;

    public ParticleSystem ImmportalParticles;
    public CharacterCollision collisions;
    public Transform CharacterModel;
    public Transform CharacterPosition;

    public bool Debug_Restart;

    /// <summary>
    /// Index of the spline inside a SplineInfo, passed to getPos and used to pick the length
    /// subtracted when moving to the next node.
    /// </summary>
    private int currentSpline = 0;
    private ImportSpline currSegmentSpline;
    /// <summary>
    /// Speed captured in Awake, before Start zeroes it. The Debug_Restart path in Reset restores
    /// the target speed from it.
    /// </summary>
    private float _defaultSpeed;
    private float defaultSpeed;

    /// <summary>
    /// Set by StartRun and cleared by Update once the player is grounded. While it is set, Controls
    /// is skipped and any queued action is dropped.
    /// </summary>
    public bool IsReseting = false;
    /// <summary>
    /// When the player is fully blocked, this makes Update respawn in place instead of starting the
    /// death sequence.
    /// </summary>
    public bool IsImmortal = false;
    public bool isJetPack;

    /// <summary>
    /// An input that arrived while another action was running. It is held until that action ends.
    /// </summary>
    private enum Action
    {
        MoveLeft,
        MoveRight,
        Jump,
        Roll,
        None
    }

    /// <summary>
    /// Current lane: -1, 0 or 1. GoLeft needs a value above -1 and GoRight a value below 1, so lane
    /// changes keep it in that range. The sideways offset is splineDistance times this value, e.g.
    /// lane 1 gives 0.95 to the right.
    /// </summary>
    public int virtualSplineNum = -1;
    /// <summary>
    /// A single slot: a later input overwrites an earlier queued one.
    /// </summary>
    private Action NextAction = Action.None;


    /// <summary>
    /// Sideways distance between neighbouring lanes, used both for the resting offset and for the
    /// lane-change interpolation.
    /// </summary>
    public float splineDistance = 0.95f;
    public float[] up = new float[] {0.3f, 0.08f, 0.0f, 0.08f, 0.3f};

    /// <summary>
    /// Indexes up from its middle entry, so p runs from -Length/2 to +Length/2. With five entries
    /// the middle is 2, and getup(-1) returns up[1] = 0.08. A p outside that range throws an index
    /// error.
    /// </summary>
    public float getup(int p)
    {
        var middle = up.Length/2;
        return up[middle + p];
    }

    /// <summary>
    /// Shake strengths passed to SmoothFollow.CameraShake, one on death and one on a damaging hit.
    /// </summary>
    public float DeadthCameraShakeDistance = 0.6f;
    public float DamageCameraShakeDistance = 0.2f;

    /// <summary>
    /// Captures the inspector speed before Start sets speed to 0, and finds the three ray children
    /// that FixedUpdate needs.
    /// </summary>
    private void Awake()
    {
        _defaultSpeed = speed;
        collisions = GetComponent<CharacterCollision>();
        RayPosition = CharacterPosition.FindChild("SurfaceRay");
        FrontRayPosition = CharacterPosition.FindChild("FrontSurfaceRay");
        BackRayPosition = CharacterPosition.FindChild("BackRay");
    }


    /// <summary>
    /// When animations are disabled, the model is offset by hand. A runner is raised 0.4 and moved
    /// back 0.2. A jetpack model gets a raised resting offset and a 50 degree pitch.
    /// orginalRotation is read after these changes, so the pitch becomes the resting pose that
    /// later tilts return to.
    /// </summary>
    private void Start()
    {
        charmgr = GameObject.Find("Player").GetComponent<CharacterManager>();

        manager = SingletonBehaviour<WorldManager>.Instance;
        character = GameObject.Find("Player");
        Triggers = GameObject.Find("Triggers");
        CharacterModel = SingletonBehaviour<CharacterManager>.Instance.chosenCharacter.transform;
        if (SingletonBehaviour<WorldManager>.Instance.DisableAnimations)
        {
            if (!isJetPack)
            {
                CharacterModel.transform.localPosition += Vector3.up*0.4f;
                CharacterModel.transform.localPosition -= Vector3.forward*0.2f;
                SetColliders(true);
            }
            else
            {
                orginalPosition += Vector3.up*0.4f;
                CharacterModel.transform.localRotation = Quaternion.AngleAxis(50, Vector3.right);
                SetColliders(true);
            }

            // These jump values are used when animations are disabled. Apex height is about
            // jumpForce*jumpTime/2, here 5*0.55/2 ≈ 1.4 units, against 50*0.4/2 = 10 with the
            // field defaults.
            jumpTime = 0.55f;
            jumpForce = 5.0f;
        }

        orginalRotation = CharacterModel.transform.localRotation;
        cameraDefaultRotation = Camera.main.transform.localRotation;

        if (SingletonBehaviour<WorldManager>.Instance.BonusLevelEnabled)
            StartFly();

        else
            StartRun(false);


        // StartFly has already set speed to 12 at this point, so a bonus level targets 12. In
        // every case the player starts from rest, and Update eases speed up toward _CurrentSpeed.
        _CurrentSpeed = speed;
        speed = 0;
    }

    /// <summary>
    /// Results of the centre, front and back rays from the last FixedUpdate, read by UpdateJump and
    /// Update between physics steps.
    /// </summary>
    public bool isHit;
    private bool isFrontHit;
    private bool isBackHit;

    /// <summary>
    /// True while Reset is waiting for the UFO effect to finish.
    /// </summary>
    public bool IsUfoPlaying;

    void FixedUpdate()
    {
        // Collision flags are cleared where the contacts come in, at the start of each physics step,
        // so a frame between two steps still sees the last step's contacts.
        collisions.CleanCollisions();

        // Each ray starts 1.2 units above its marker and reaches 10 units down, so it finds ground
        // up to 1.2 above the marker and about 8.8 below it.
        RaycastHit hit;
        isHit = Physics.Raycast( RayPosition.position + Vector3.up * 1.2f, -Vector3.up, out hit, 10 );

        RaycastHit frontHit;
        isFrontHit = Physics.Raycast( FrontRayPosition.position + Vector3.up * 1.2f, -Vector3.up, out frontHit, 10 );

        RaycastHit backHit;
        isBackHit = Physics.Raycast( BackRayPosition.position + Vector3.up * 1.2f, -Vector3.up, out backHit, 10 );

        Vector3 hitpoint = Vector3.zero;
        // A living player stands on the higher of the centre and front hits, so a step ahead lifts
        // the player before the centre reaches it. For example, centre 0.0 and front 0.5 gives
        // 0.5. A dead player uses only the centre hit.
        if ( isHit && isFrontHit )
        {
            if ( !IsDead )
                hitpoint = hit.point.y > frontHit.point.y ? hit.point : frontHit.point;
            else
                hitpoint = hit.point;
        }
        else if ( isHit )
            hitpoint = hit.point;
        else if ( isFrontHit )
            hitpoint = frontHit.point;

        // A zero vector here means neither ray hit, and HitPoint then keeps its last value. Ground
        // below 0 is clamped to 0.
        if ( hitpoint != Vector3.zero && hitpoint.y != HitPoint.y )
        {
            HitPoint = hitpoint;
            if ( HitPoint.y < 0 )
                HitPoint.y = 0;
        }

        // After death the back ray gives the ground height, so the body settles where it lies
        // rather than on a step ahead.
        if ( IsDead && isBackHit )
        {
            HitPointDeath = backHit.point;
            if ( HitPointDeath.y < 0 )
                HitPointDeath.y = 0;
        }

        if ( IsDead )
        {
            if ( isBackHit )
            {
                if ( transform.position.y <= HitPointDeath.y )
                {
                    isGrounded = true;
                    transform.position = new Vector3( transform.position.x, HitPointDeath.y, transform.position.z );
                }
                else
                {
                    isGrounded = false;
                }
            }
            else
            {
                isGrounded = false;
            }
        }
        else if ( transform.position.y <= HitPoint.y )
        {
            if ( isHit || isFrontHit )
            {
                isGrounded = true;
                transform.position = new Vector3( transform.position.x, HitPoint.y, transform.position.z );
                
                if ( collisions.SideCollisionEnabled )
                {
                    if ( HitPoint.y - transform.position.y > 0.1f )
                    {
                        IsSideJumpBlocked = true;
                    }
                }
            }
            else
            {
                isGrounded = false;
            }
        }
        else
        {
            isGrounded = false;
        }
    }

    /// <summary>
    /// Distance along the current node's spline. GetCurrentData subtracts the spline length when
    /// the node advances.
    /// </summary>
    private float pos = 5f; // position on the particular segment;
    public bool isGrounded = true;
    /// <summary>
    /// Acts as gravity. Jump overwrites it with -verticalForce/jumpTime, so vertical speed reaches
    /// zero exactly at jumpTime. For example, 50/0.4 gives -125 per second squared.
    /// </summary>
    public float gravityDamping = 9.8f;
    public float jumpForce = 50;

    /// <summary>
    /// Counts down once the jetpack fires. While it is positive, UpdateJump cancels any downward
    /// speed, so the player hovers for jetPackTime seconds.
    /// </summary>
    public float jetPackTimer;
    public float jetPackTime = 1.0f;
    /// <summary>
    /// Allows one jetpack use per jump. OnJumpEnd, Down and landing in Update reset it.
    /// </summary>
    private bool jetPackUsed = false;

    /// <summary>
    /// Base height of the current flying level. UpdateFly moves it in steps of 1 between 0.6 and
    /// about 2.6.
    /// </summary>
    private float _height;
    /// <summary>
    /// Vertical offset added to the spline point when the character is placed.
    /// </summary>
    private float verticalPosition = 0.0f;
    /// <summary>
    /// Vertical speed, integrated in UpdateJump. It is positive while rising.
    /// </summary>
    public float verticalForce;

    /// <summary>
    /// Camera rotation read in Start and restored by StartRun after StartFly has tilted it.
    /// </summary>
    private Quaternion cameraDefaultRotation = Quaternion.identity;

    /// <summary>
    /// Total distance run. Each time it crosses a whole unit, the HUD gets a point.
    /// </summary>
    private float distanceToCast = 0.0f;
    /// <summary>
    /// Set when a lane change hit something and is moving back to its starting lane. It stays set
    /// until the change timer runs out.
    /// </summary>
    private bool isChangeLineCollision = false;
    /// <summary>
    /// Set by UpdateBlock each frame when a lane change hits a side. It makes UpdateChangeSpline
    /// reverse the change.
    /// </summary>
    private bool isSideHit = false;

    private WorldManager manager;

    public GameObject Triggers;

    private ParticleSystem jetPackEffect;
    private GameObject character;
    private CharacterManager charmgr;
    // variables used  to control block and damage
    private bool IsBlocked = false;
    private bool IsPartiallyBlocked= false;
    private bool IsSideJumpBlocked = false;
    private bool IsDamaged = false;

    public bool IsDead = false;

    /// <summary>
    /// Resting model rotation and offset. SetOrientation restores them for running, and tilts ease
    /// back toward orginalRotation.
    /// </summary>
    private Quaternion orginalRotation = Quaternion.identity;
    private Vector3 orginalPosition = Vector3.zero;
    private Vector3 offsetPosition = Vector3.zero;
    private Vector3 triggerPosition = Vector3.zero;

    /// <summary>
    /// Saved at the end of UpdateJump. The jump branch restarts from it rather than from the value
    /// passed in.
    /// </summary>
    private float prevVerticalPosition = 0.0f;

    public bool ControllEnabled = true;
    enum splineChangeDirection
    {
        left,
        right
    }

    /// <summary>
    /// Direction of the current or latest lane change. UpdateBlock also reads it to decide which
    /// side's contacts count.
    /// </summary>
    private splineChangeDirection changing;
    /// <summary>
    /// Above zero while a lane change is running. StartRun and StartFly set it to -1 so no change
    /// is in progress.
    /// </summary>
    private float changingSplineTimeLeft = 0.0f;
    /// <summary>
    /// Timer for the one-level climb or drop in UpdateFly. It is also set by Jump and Down.
    /// </summary>
    private float changingVerticalSplineTimeLeft = 0.0f;
    /// <summary>
    /// Current forward speed. Stop, death and Start set it to 0, and Update eases it back toward
    /// _CurrentSpeed while alive.
    /// </summary>
    public float speed = 10.0f;
    private float _CurrentSpeed = 0f;
    /// <summary>
    /// Length of a lane change and of a flying level step, in seconds.
    /// </summary>
    public float changingSplineTime = 0.25f;
    public float TiltThreshold = 0.3f; // sideways tilt, in g, past which Tilt mode changes lane
    /// <summary>
    /// Latch for tilt steering, so one tilt past the threshold gives a single lane change.
    /// </summary>
    private bool isTilted = false;

    public float jumpTime = 0.4f;
    /// <summary>
    /// Height of the hop added to a lane change started on the ground, peaking halfway through the
    /// change.
    /// </summary>
    public float jumpAmplitude = 1.0f;
    /// <summary>
    /// Gravity multiplier while rolling in mid-air, so a roll pulls the player down faster. With
    /// defaults that is -125*6 = -750.
    /// </summary>
    public float JumpToRollPower = 6.0f;

    public bool isRolling = false;
    public bool isJumping = false;
    private bool isSideJumpVertical = false;

    /// <summary>
    /// Point on the current node's spline, relative to the node, found by GetCurrentData each
    /// Update.
    /// </summary>
    private Vector3 positionOnNode = Vector3.zero;

    /// <summary>
    /// Sideways offset in the player's local frame. Update rotates it by this object's rotation
    /// before adding it.
    /// </summary>
    private Vector3 sideMoveVector = Vector3.zero;

    private Vector3 HitPoint = Vector3.zero;
    private Vector3 HitPointDeath = Vector3.zero;

    /// <summary>
    /// Index passed to getPos and used to pick the lengths for the current track shape.
    /// </summary>
    public int selectedGeometry = 0;

    /// <summary>
    /// getPos returns change == false when pos is past the end of the node's spline. The loop then
    /// advances the world to the next node and subtracts the spline length, so one frame can cross
    /// several nodes. For example, pos 12 on a 10-long spline becomes 2 on the next node. mn is
    /// passed by ref so the caller adds the new node's position.
    /// </summary>
    private Vector3 GetCurrentData(ref SplineInfo data, ref MapNode mn)
    {

        bool change = true;
        Vector3 point;
        do
        {
            data = SplineManager.I[mn];
            point = data.getPos(selectedGeometry, currentSpline, pos, out change);
            if (!change)
            {
                manager.moveToNextNode(0);
                mn = this.manager.currentNode;
                pos -= data.lengths[selectedGeometry][currentSpline];
            }
        } while (!change);
        return point;
    } 

    /// <summary>
    /// In Tilt mode a sideways tilt past TiltThreshold changes one lane that way; the device must
    /// come back under the threshold before the next tilt counts. Swipes steer in both modes.
    /// </summary>
    private void Controls()
    {
        // Tilt steering only runs in accelerometer mode. In other modes this method does nothing.
        if (UserData.deviceMode != EDeviceMode.EDM_ACC)
            return;
        float tilt = Input.acceleration.x;
        // Acceleration x below zero is a tilt to the left. For example, with threshold 0.3, a
        // reading of -0.5 steers left once. Holding -0.5 does nothing more, and falling back to
        // -0.1 re-arms the latch.
        if (Mathf.Abs(tilt) < TiltThreshold)
            isTilted = false;
        else if (!isTilted)
        {
            isTilted = true;
            if (tilt < 0) GoLeft(); else GoRight();
        }
    }

    public void Jump()
    {
        // A new jump needs no jump, no roll, no lane change in progress, and the animation system
        // must allow a change.
        if (!isJumping && !isRolling && (changingSplineTimeLeft <= 0) && charmgr.Animations.ChangeEnabled)
        {
            if (GameManager.IsBonusLevel && isRolling)
            {
                NextAction = Action.Jump;
            }
            else
            {

                // Starts the flying level timer and makes gravity bring the launch speed to zero
                // after jumpTime.
                changingVerticalSplineTimeLeft = changingSplineTime;
                NextAction = Action.None;
                verticalForce = jumpForce;
                gravityDamping = -verticalForce/jumpTime;
                if (!GameManager.IsBonusLevel)
                {
                    Audio.Instance.PlayJump(1.0f);
                    ScoreScript.Instance.AchivmentOnJump();

                    // Being more than 0.3 up when jumping counts as a double jump for
                    // achievements.
                    if (transform.position.y > 0.3f)
                    {
                        ScoreScript.Instance.AchivmentOnDoubleJump();
                    }

                    if (!WorldManager.Instance.DisableAnimations)
                    {
                        if (WorldManager.Random.NextDouble() > 0.5)
                            charmgr.Animations.Play(AnimationType.Salto);
                        else
                            charmgr.Animations.Play(AnimationType.Jump);
                    }
                }

                isJumping = true;
                isRolling = false;
            }
        }
        else if (isJetPack && !jetPackUsed && !isRolling && !IsDead && !isGrounded && !GameManager.IsBonusLevel &&
                 isJumping)
        {
            jetPackTimer = jetPackTime;
            jetPackUsed = true;
            charmgr.Animations.ChangeEnabled = true;
            charmgr.Animations.Play(AnimationType.JetPack);
            charmgr.Animations.ChangeEnabled = false;

            //show effect
            SingletonBehaviour<CharacterManager>.Instance.SetJetpackEffect(true);
        }
        else
        {
            // Any other press is queued. OnJumpEnd or the end of a lane change replays it.
            NextAction = Action.Jump;
        }
    }

    public void Down()
    {
        if (IsDead)
            return;
        // A roll needs no lane change in progress and no roll already running. It is allowed in
        // mid-air, where UpdateJump pulls the player down faster.
        if (changingSplineTimeLeft <= 0 && !isRolling)
        {
            // In a bonus level, a roll pressed while climbing waits for the climb to finish.
            if (GameManager.IsBonusLevel && isJumping)
            {
                NextAction = Action.Roll;
            }
            else
            {

                changingVerticalSplineTimeLeft = changingSplineTime;
                NextAction = Action.None;
                if (!GameManager.IsBonusLevel)
                {
                    Audio.Instance.PlayJump(0.8f);
                    if (!WorldManager.Instance.DisableAnimations)
                    {
                        charmgr.Animations.ChangeEnabled = true;
                        // The roll animation calls OnRollEnd when it ends. With animations
                        // disabled, a jetpack player gets UpdateRoll instead. A runner without a
                        // jetpack gets neither, and UpdateChangeSpline clears isRolling on
                        // landing.
                        charmgr.Animations.Play(AnimationType.Roll, false, OnRollEnd);
                    }
                    else if (isJetPack)
                    {
                        StartCoroutine(UpdateRoll());
                    }

                    if (!WorldManager.Instance.DisableAnimations || isJetPack)
                        ScoreScript.Instance.AchivmentOnRoll();

                    if (transform.position.y > 0.3f)
                    {
                        ScoreScript.Instance.AchivmentOnAirRoll();
                    }
                }

                // The collider is halved only where something will later restore it: OnRollEnd
                // through the animation or UpdateRoll.
                if (!WorldManager.Instance.DisableAnimations || isJetPack)
                    ColliderHeight(true);
                isRolling = true;
                // Rolling ends any jetpack hover and allows the jetpack again on the next jump.
                jetPackTimer = 0;
                jetPackUsed = false;
            }
        }
        else
        {
            NextAction = Action.Roll;
        }
    }

    /// <summary>
    /// ratio = sin(2π·timer) rises from 0 to 1 at 0.25 s and falls back to 0 at 0.5 s.
    /// offsetPosition therefore dips up to 0.4 below its rest and comes back before OnRollEnd runs.
    /// </summary>
    IEnumerator UpdateRoll()
    {
        Quaternion goalRotation = Quaternion.AngleAxis(75, Vector3.right);

        float ratio = 0.0f;
        float timer = 0.0f;
        while (timer <= 0.5f)
        {
            timer += Time.deltaTime;
            ratio = Mathf.Sin(Mathf.PI*timer*2);

            offsetPosition = Vector3.Lerp(orginalPosition, orginalPosition - Vector3.up*0.4f, ratio);
            yield return 0;
        }
        OnRollEnd();
    }

    /// <summary>
    /// The chained Down runs while isRolling is still true, so it queues Roll again instead of
    /// starting it. The line after this clears isRolling, and the roll then starts from
    /// UpdateChangeSpline on a later frame, with the collider still halved.
    /// </summary>
    void OnRollEnd()
    {
        if (!IsDead && NextAction == Action.Roll)
        {
            NextAction = Action.None;
            Down();
        }
        else
            ColliderHeight(false);

        isRolling = false;
    }

    /// <summary>
    /// The lane is not changed here. It is committed by UpdateChangeSpline when the timer ends and
    /// the move was not bounced back.
    /// </summary>
    public void GoLeft()
    {
        if (IsDead)
            return;
        // Starts only when no lane change is running or waiting to commit, and the player is not
        // already in the leftmost lane -1.
        if (changingSplineTimeLeft <= 0 && !splineSwap && virtualSplineNum > -1)
        {
            NextAction = Action.None;

            
            if (!GameManager.IsBonusLevel)
            {                
                Audio.Instance.PlayJump(1.4f);
                if (!WorldManager.Instance.DisableAnimations)
                {
                    charmgr.Animations.Play(AnimationType.Left);
                }

                if (transform.position.y > 0.3f)
                {
                    ScoreScript.Instance.AchivmentOnChangeLineInAir();
                }
            }
            changingSplineTimeLeft = changingSplineTime;
            changing = splineChangeDirection.left;
            // A change started on the ground gets a hop arc. One started mid-jump keeps the jump's
            // own height.
            if (!isJumping)
            {
                isSideJumpVertical = true;
            }
            else
            {
                isSideJumpVertical = false;
            }
        }
        else if (virtualSplineNum == -1 && changingSplineTimeLeft <= 0)
        {
            IsSideJumpBlocked = true;
        }
        else
        {
            NextAction = Action.MoveLeft;
        }
    }

    /// <summary>
    /// Mirror of GoLeft. It needs a lane below 1, and pressing right in lane 1 sets the same edge
    /// flag.
    /// </summary>
    public void GoRight()
    {
        if (IsDead)
            return;
        if (changingSplineTimeLeft <= 0 && !splineSwap && virtualSplineNum < 1)
        {
            NextAction = Action.None;

            
            if (!GameManager.IsBonusLevel)
            {         
                Audio.Instance.PlayJump(1.4f); 
                if (!WorldManager.Instance.DisableAnimations)
                {
                    charmgr.Animations.Play(AnimationType.Right);
                }

                if (transform.position.y > 0.3f)
                {
                    ScoreScript.Instance.AchivmentOnChangeLineInAir();
                }
            }

            changingSplineTimeLeft = changingSplineTime;
            changing = splineChangeDirection.right;

            if (!isJumping)
            {
                isSideJumpVertical = true;
            }
            else
            {
                isSideJumpVertical = false;
            }
        }
        else if (virtualSplineNum == 1 && changingSplineTimeLeft <= 0)
        {
            IsSideJumpBlocked = true;
        }
        else
        {
            NextAction = Action.MoveRight;
        }
    }

    /// <summary>
    /// True while a lane change is under way and has not been bounced. When the timer ends, it
    /// tells UpdateChangeSpline to commit the new lane. Until then virtualSplineNum still holds the
    /// old lane.
    /// </summary>
    private bool splineSwap=false;

    /// <summary>
    /// Switches to flying for a bonus level: fixed 45 degree pose, camera pitched down 20, bottom
    /// flying level, centre lane and halved collider. The old speed is saved as the target while
    /// speed becomes 12. Update only eases speed upward, so a saved speed above 12 is reached
    /// again.
    /// </summary>
    public void StartFly()
    {
        if (isJetPack)
        {
            charmgr.Animations.ChangeEnabled = true;
            jetPackUsed = false;
            jetPackTimer = 0;
        }

        isJumping = false;
        isRolling = false;
        SetOrientation(true);
        charmgr.Animations.Play(AnimationType.Fly, true);
        Camera.main.transform.localRotation = Quaternion.AngleAxis(-20, Vector3.right);
        _height = 0.6f;
        verticalPosition = 0.6f;
        virtualSplineNum = 0;
        NextAction = Action.None;
        changingSplineTimeLeft = -1;
        splineSwap = false;
        ColliderHeight(true);
        _CurrentSpeed = speed;
        speed = 12;
    }

    /// <summary>
    /// Without respawn, the player is dropped from height 6 as a fall with zero starting speed, and
    /// grounds wherever the rays find the floor. With respawn, only the run animation and
    /// unblocking are needed. Both paths reset to the centre lane and 5 units into the current
    /// node, and mark the reset so input waits for landing.
    /// </summary>
    public void StartRun(bool isRespawn)
    {
        SetOrientation(false);
        if (!isRespawn)
        {
            charmgr.Animations.Play(AnimationType.Jump);
            Camera.main.transform.localRotation = cameraDefaultRotation;
            _height = 6;
            verticalPosition = 6;
            prevVerticalPosition = verticalPosition;
            isJumping = true;
            verticalForce = 0;
            isGrounded = false;
            ColliderHeight(false);
            NextAction = Action.None;
            transform.position = new Vector3(transform.position.x, verticalPosition, transform.position.z);
        }
        else
        {
            charmgr.Animations.ChangeEnabled = true;
            charmgr.Animations.Play(AnimationType.Run);
            IsBlocked = false;
        }

        virtualSplineNum = 0;
        changingSplineTimeLeft = -1;
        splineSwap = false;
        pos = 5f;
        IsReseting = true;
    }

    public void Stop()
    {
        speed = 0;
    }

    /// <summary>
    /// Runs the Reset coroutine, which first waits for the UFO effect.
    /// </summary>
    public void Restart()
    {
        StartCoroutine("Reset");
    }

    /// <summary>
    /// Waits frame by frame while the UFO effect plays. It then either respawns at the inspector
    /// speed when Debug_Restart is set, or loads scene 0 opening on the summary screen.
    /// </summary>
    IEnumerator Reset()
    {
        SingletonBehaviour<CharacterManager>.Instance.StartUfo();
        while (SingletonBehaviour<CharacterManager>.Instance.IsUfoPlaying())
        {
            IsUfoPlaying = true;
            yield return 0;
        }

        IsUfoPlaying = false;

        if (Debug_Restart)
        {
            _CurrentSpeed = _defaultSpeed;
            Respawn();
        }
        else
        {
            MenuManager.startElement = "summary_screen";
            Application.LoadLevel(0);
        }
    }

    /// <summary>
    /// Refills life and the HUD and clears stale contacts before GameManager performs the respawn.
    /// </summary>
    public void Respawn()
    {
        SingletonBehaviour<CharacterManager>.Instance.Life = SingletonBehaviour<CharacterManager>.Instance.MaxLife;
        Hud.UpdatePlayerStats(false, SingletonBehaviour<CharacterManager>.Instance.MaxLife, SingletonBehaviour<CharacterManager>.Instance.MaxLife);
        Hud.ResetHeartBar();
        collisions.CleanCollisions();

        SingletonBehaviour<GameManager>.Instance.Respawn();
    }

    /// <summary>
    /// Half height is 0.9 centred at 0.4 and full height is 1.7 centred at 0.85, so both capsules
    /// reach to about the feet. The trigger volume is scaled to match.
    /// </summary>
    private void ColliderHeight(bool half)
    {
        if (half)
        {
            GetComponent<CapsuleCollider>().height = 0.9f;
            GetComponent<CapsuleCollider>().center = new Vector3(0, 0.4f, 0);
            Triggers.transform.localScale = new Vector3(1, 0.5f, 1);
        }
        else
        {
            GetComponent<CapsuleCollider>().height = 1.7f;
            GetComponent<CapsuleCollider>().center = new Vector3(0, 0.85f, 0);
            Triggers.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Clearing the flags when triggers are switched off stops contacts from the last step from
    /// counting.
    /// </summary>
    public void SetColliders(bool enabled)
    {
        Triggers.SetActiveRecursively(enabled);
        if (!enabled)
            collisions.CleanCollisions();
    }

    private void SetOrientation(bool bonus)
    {
        if (bonus)
        {
            offsetPosition = Vector3.zero;
            CharacterModel.transform.localRotation = Quaternion.AngleAxis(45, Vector3.right);
        }
        else
        {
            offsetPosition = orginalPosition;
            CharacterModel.transform.localRotation = orginalRotation;
        }
    }

    /// <summary>
    /// Runs every frame. While a change is in progress, t goes from 0 to 1 over changingSplineTime.
    /// For example, with 0.25 s and 0.15 s left, t = 0.4 and the offset is 0.38 of the 0.95 lane
    /// width.
    /// </summary>
    void UpdateChangeSpline()
    {
        if (changingSplineTimeLeft > 0)
        {
            collisions.SideCollisionEnabled = true;
            changingSplineTimeLeft -= Time.deltaTime;

            Vector3 sideOffset = Vector3.zero;
            float t = 0;
            if (changing == splineChangeDirection.left)
            {
                if (!isSideHit && !isChangeLineCollision)
                {
                    splineSwap = true;
                    t = 1 - changingSplineTimeLeft/changingSplineTime;
                }
                else
                {
                    // On the first side hit, the change reverses. The remaining time becomes the
                    // elapsed time, so the return takes as long as the move did, and t then falls
                    // back to 0. splineSwap is cleared, so the lane is not committed.
                    if (!isChangeLineCollision)
                    {
                        splineSwap = false;
                        isChangeLineCollision = true;
                        changingSplineTimeLeft = changingSplineTime - changingSplineTimeLeft;
                        charmgr.Animations.Play(AnimationType.LeftCollision);
                    }
                    t = changingSplineTimeLeft/changingSplineTime;
                }

                if (!IsDead && !WorldManager.Instance.BonusLevelEnabled)
                {
                    if (WorldManager.Instance.DisableAnimations)
                    {
                        var v = Vector3.forward;
                        if (isJetPack)
                            v = -transform.up;

                        // The model rolls toward 90 degrees over the first half and back over the
                        // second, ending at its resting rotation.
                        if (t < 0.5f)
                            CharacterModel.localRotation = Quaternion.Slerp(orginalRotation, Quaternion.AngleAxis(90, v), t);
                        else
                            CharacterModel.localRotation = Quaternion.Slerp(orginalRotation, Quaternion.AngleAxis(90, v), 1 - t);
                    }
                    else if (jetPackUsed)
                    {
                        var v = Vector3.forward;
                        if (isJetPack)
                            v = -transform.up;
                        if (t < 0.5f)
                            CharacterModel.localRotation = Quaternion.Slerp(orginalRotation, Quaternion.AngleAxis(90, v), t);
                        else
                            CharacterModel.localRotation = Quaternion.Slerp(orginalRotation, Quaternion.AngleAxis(90, v), 1 - t);
                    }
                }
                sideOffset = Vector3.Lerp(Vector3.zero, Vector3.left*splineDistance, t);
                if (isSideJumpVertical && !GameManager.IsBonusLevel && !WorldManager.Instance.DisableAnimations)
                {
                    sideOffset += new Vector3(0, jumpAmplitude*Mathf.Sin(Mathf.PI*t), 0);
                }
            }
            else if (changing == splineChangeDirection.right)
            {
                if (!isSideHit && !isChangeLineCollision)
                {
                    splineSwap = true;
                    t = 1 - changingSplineTimeLeft/changingSplineTime;
                }
                else
                {
                    if (!isChangeLineCollision)
                    {
                        splineSwap = false;
                        isChangeLineCollision = true;
                        changingSplineTimeLeft = changingSplineTime - changingSplineTimeLeft;
                        charmgr.Animations.Play(AnimationType.LeftCollision);
                    }
                    t = changingSplineTimeLeft/changingSplineTime;
                }

                if (!IsDead && !WorldManager.Instance.BonusLevelEnabled)
                {
                    if (WorldManager.Instance.DisableAnimations)
                    {
                        var v = Vector3.forward;
                        if (isJetPack)
                            v = -transform.up;
                        if (t < 0.5f)
                            CharacterModel.localRotation = Quaternion.Slerp(orginalRotation, Quaternion.AngleAxis(-90, v),
                                t);
                        else
                            CharacterModel.localRotation = Quaternion.Slerp(orginalRotation, Quaternion.AngleAxis(-90, v),
                                1 - t);
                    }
                    else if (jetPackUsed)
                    {
                        var v = Vector3.forward;
                        if (isJetPack)
                            v = -transform.up;
                        if (t < 0.5f)
                            CharacterModel.localRotation = Quaternion.Slerp(orginalRotation, Quaternion.AngleAxis(-90, v), t);
                        else
                            CharacterModel.localRotation = Quaternion.Slerp(orginalRotation, Quaternion.AngleAxis(-90, v),
                                1 - t);
                    }
                }
                sideOffset = Vector3.Lerp(Vector3.zero, Vector3.right*splineDistance, t);
                if (isSideJumpVertical && !GameManager.IsBonusLevel && !WorldManager.Instance.DisableAnimations )
                {
                    sideOffset += new Vector3(0, jumpAmplitude*Mathf.Sin(Mathf.PI*t), 0);
                }
            }

            // The base is the old lane because the new one is not committed yet. For example, lane
            // 0 moving right at t = 0.5 gives 0.475 to the right.
            sideMoveVector = splineDistance*virtualSplineNum*Vector3.right + sideOffset;
        }
        // When the timer ends, the new lane is committed unless the move bounced, the offset snaps
        // to the lane, and any queued action is replayed.
        if (changingSplineTimeLeft <= 0)
        {
            collisions.SideCollisionEnabled = false;
            isChangeLineCollision = false;

            if (splineSwap)
            {
                splineSwap = false;
                if (changing == splineChangeDirection.left)
                {
                    virtualSplineNum--;
                }
                else if (changing == splineChangeDirection.right)
                {
                    virtualSplineNum++;
                }
            }

            sideMoveVector = splineDistance*virtualSplineNum*Vector3.right;

            // A queued action that still cannot start is queued again by the method it calls.
            if (NextAction == Action.MoveLeft)
            {
                GoLeft();
            }
            if (NextAction == Action.MoveRight)
            {
                GoRight();
            }

            if (NextAction == Action.Roll)
            {
                Down();
            }
            if (NextAction == Action.Jump)
            {
                Jump();
            }

            // With animations disabled, or with a jetpack, the pose is managed here. Rolls end on
            // landing for runners, tilts ease back at a rate of 7 per second, and a dead model
            // drifts to its parent's origin unless it is attached to the UFO trail.
            if (WorldManager.Instance.DisableAnimations || isJetPack)
            {
                if (!isJetPack && isGrounded && isRolling)
                {
                    isRolling = false;
                }
                if (!isJumping && !isRolling && !IsDead && !WorldManager.Instance.BonusLevelEnabled)
                {
                    CharacterModel.localRotation = Quaternion.Slerp(CharacterModel.localRotation, orginalRotation,
                        Time.deltaTime*7);
                }
                if (IsDead && CharacterModel.transform.parent != SingletonBehaviour<CharacterManager>.Instance.UfoTrail)
                {
                    CharacterModel.localPosition = Vector3.Slerp(CharacterModel.localPosition, Vector3.zero, Time.deltaTime*5);
                }
            }
        }
    }


    /// <summary>
    /// Ends the jump and re-allows the jetpack. A queued jump is started straight away, so a press
    /// just before landing chains into the next jump.
    /// </summary>
    private void OnJumpEnd()
    {
        isJumping = false;
        jetPackUsed = false;
        charmgr.Animations.ChangeEnabled = true;
        if (isJetPack && !IsDead && !isRolling && charmgr.Animations.IsPlaying(AnimationType.JetPack) &&
            !charmgr.Animations.IsPlaying(AnimationType.HalfCollision))
        {
            charmgr.Animations.Play(AnimationType.Run);
        }
        if (!IsDead && NextAction == Action.Jump)
        {
            NextAction = Action.None;
            Jump();
        }
    }

    /// <summary>
    /// Moves between flying levels of 0.6, 1.6 and 2.6 over changingSplineTime. For example, from
    /// 0.6 at t = 0.5 the position is 1.1. Within 0.01 of the target it snaps to it and makes that
    /// the new base. Climbing stops at 2.6 or more, and dropping stops at 0.6 or less.
    /// </summary>
    private float UpdateFly(float position, float dt)
    {
        if (isJumping)
        {
            changingVerticalSplineTimeLeft -= dt;
            float t = 1 - changingVerticalSplineTimeLeft/changingSplineTime;
            if (position < 2.6f)
                position = Mathf.Lerp(_height, _height + 1f, t);
            else
                isJumping = false;
            if (position > _height + 0.99f)
            {
                position = _height + 1f;
                _height = position;
                isJumping = false;
            }
        }
        else if (isRolling)
        {
            changingVerticalSplineTimeLeft -= dt;
            float t = 1 - changingVerticalSplineTimeLeft/changingSplineTime;
            if (position > 0.6f)
                position = Mathf.Lerp(_height, _height - 1f, t);
            else
                isRolling = false;
            if (position < _height - 0.99f)
            {
                position = _height - 1f;
                _height = position;
                isRolling = false;
            }
        }
        return position;
    }

    /// <summary>
    /// The first branch handles a jump in the air, or the launch frame while still grounded with
    /// upward speed. It works from the last saved height, not from the value passed in.
    /// </summary>
    private float UpdateJump(float position, float dt)
    {
        if ((!isGrounded && isJumping) || (isGrounded && verticalForce > 0))
        {
            position = prevVerticalPosition;
            if (isJumping)
            {
                // A dead player loses any upward speed and only falls.
                if (IsDead && verticalForce > 0)
                    verticalForce = 0;
                if (!isRolling)
                {
                    // Speed is updated before position, so each frame moves by the new speed.
                    verticalForce += gravityDamping*dt;
                }
                else
                {
                    verticalForce += gravityDamping*dt*JumpToRollPower;
                }
                if (!IsDead)
                {
                    // The model pitches up or down by 10 degrees per unit of vertical speed. The
                    // quaternion x is capped at 0.5, which limits the pitch to about 60 degrees.
                    if (!WorldManager.Instance.BonusLevelEnabled && WorldManager.Instance.DisableAnimations)
                    {
                        if (isJetPack)
                        {
                            CharacterModel.localRotation =
                                Quaternion.Slerp(CharacterModel.localRotation,
                                    Quaternion.AngleAxis(verticalForce*10, -Vector3.right), dt*5);
                            if (CharacterModel.localRotation.x > 0.5f)
                                CharacterModel.localRotation =
                                    new Quaternion(0.5f, CharacterModel.localRotation.y, CharacterModel.localRotation.z,
                                        CharacterModel.localRotation.w);
                        }
                        else
                        {
                            CharacterModel.localRotation =
                                Quaternion.Slerp(CharacterModel.localRotation,
                                    Quaternion.AngleAxis(verticalForce*10, -Vector3.right), dt*5);
                            if (CharacterModel.localRotation.x > 0.5f)
                                CharacterModel.localRotation =
                                    new Quaternion(0.5f, CharacterModel.localRotation.y, CharacterModel.localRotation.z,
                                        CharacterModel.localRotation.w);
                        }
                    }
                    // While the jetpack timer runs, downward speed is cancelled so the player
                    // hovers. After it expires, the jump animation plays again.
                    if (isJetPack)
                    {
                        jetPackTimer -= dt;
                        if (jetPackTimer > 0 && verticalForce < 0)
                        {
                            verticalForce = 0;
                        }
                        else if (jetPackUsed && jetPackTimer < 0 && !IsDead)
                        {
                            charmgr.Animations.ChangeEnabled = true;
                            charmgr.Animations.Play(AnimationType.Jump, false, null, 0.75f);
                        }
                    }
                }

                position += verticalForce*dt;
                if (!IsDead)
                {
                    // Landing keeps the player from sinking below the ground height found by the
                    // rays.
                    if (position < HitPoint.y && isGrounded)
                    {
                        position = HitPoint.y;
                    }
                }
                else
                {
                    if (position < HitPointDeath.y && isGrounded)
                    {
                        position = HitPointDeath.y;
                    }
                }
                // A jump ends only when the offset reaches 0 or less while grounded.
                if (position <= 0 && isGrounded)
                {
                    OnJumpEnd();
                }
            }
            else
            {
                position = 0;
            }
        }
        // falling in middle    
        else if (!isGrounded && !isJumping)
        {
            if (position < 0.1f && isHit)
            {
                position = 0.0f;
            }
            else
            {
                isJumping = true;
                verticalForce = 0;
            }
        }
        else if (isGrounded && isJumping)
        {
            OnJumpEnd();
            position = transform.position.y;
        }
        prevVerticalPosition = position;
        return position;
    }

    /// <summary>
    /// Turns contact flags into blocking state. During a lane change, only the contacts relevant to
    /// that direction count, and side hits bounce the change.
    /// </summary>
    private void UpdateBlock()
    {
        isSideHit = false;
        if (collisions.SideCollisionEnabled)
        {
            if (changing == splineChangeDirection.left)
            {
                if (collisions.IsCollisionOnFrontLeft && collisions.IsCollisionOnLeft)
                {
                    IsPartiallyBlocked = true;
                    isSideHit = true;
                }
                else if (collisions.IsCollisionOnFrontLeft && collisions.IsCollisionOnFrontRight)
                {
                    // A head-on hit mid-change depends on time left. With 0.25 s, under 0.0625 s
                    // left damages, under about 0.188 s blocks, and earlier also bounces the
                    // change. The right-hand case uses 25% and 50% instead.
                    if (changingSplineTimeLeft < changingSplineTime/4.0f)
                    {
                        IsPartiallyBlocked = true;
                    }
                    else if (changingSplineTimeLeft < changingSplineTime/1.33f)
                    {
                        IsBlocked = true;
                    }
                    else
                    {
                        IsBlocked = true;
                        isSideHit = true;
                    }
                }
                else if(collisions.IsCollisionOnFrontLeft)
                {
                    IsBlocked = true;
                }
                else if (collisions.IsCollisionOnFrontRight)
                {
                    IsPartiallyBlocked = true;
                }
                else if (collisions.IsCollisionOnLeft)
                {
                    IsPartiallyBlocked = true;
                }
            }
            else if (changing == splineChangeDirection.right)
            {
                if (collisions.IsCollisionOnFrontRight && collisions.IsCollisionOnRight)
                {
                    IsPartiallyBlocked = true;
                    isSideHit = true;
                    Debug.Log("SideHit");
                }
                else if (collisions.IsCollisionOnFrontLeft && collisions.IsCollisionOnFrontRight)
                {
                    if (changingSplineTimeLeft < changingSplineTime*0.25f)
                    {
                        IsPartiallyBlocked = true;
                    }
                    else if (changingSplineTimeLeft < changingSplineTime*0.5f)
                    {
                        IsBlocked = true;
                    }
                    else
                    {
                        IsBlocked = true;
                        isSideHit = true;
                    }
                }
                else if (collisions.IsCollisionOnFrontRight)
                {
                    IsBlocked = true;
                }
                else if (collisions.IsCollisionOnFrontLeft)
                {
                    IsPartiallyBlocked = true;
                }
                else if (collisions.IsCollisionOnRight)
                {
                    IsPartiallyBlocked = true;
                }
            }
        }
        else
        {
            // Outside lane changes, a buffer-only contact damages the player and ends any jump at
            // the current height. A front contact blocks.
            if ((collisions.IsFrontCollision || collisions.IsBufforCollision) && !IsDead)
            {
                if (!collisions.IsFrontCollision)
                {
                    IsBlocked = false;
                    IsPartiallyBlocked = true;
                    OnJumpEnd();
                    verticalPosition = transform.position.y;
                }
                else
                {
                    if (IsPartiallyBlocked)
                    {
                        isJumping = true;
                    }
                    IsBlocked = true;
                    IsPartiallyBlocked = false;
                }
            }
            else if (IsSideJumpBlocked && !GameManager.IsBonusLevel)
            {
                IsSideJumpBlocked = false;
                IsPartiallyBlocked = true;
            }
            else
            {
                IsPartiallyBlocked = false;
                IsBlocked = false;
                IsSideJumpBlocked = false;
            }
        }


        // Falling below -2 while airborne counts as fully blocked, which leads to death or an
        // immortal respawn.
        if (character.transform.position.y <= (-2) && !isGrounded)
        {
            IsBlocked = true;
        }

        // A full block takes precedence, so the same frame does not also cost a life for damage.
        if (IsBlocked)
            IsPartiallyBlocked = false;
    }

    void Update()
    {
        // Waits until Start has found its references.
        if (!collisions || !RayPosition || !FrontRayPosition || !charmgr || !manager || !character || !Triggers)
            return;

        float dt = Time.deltaTime; 
        PlayerSpeed = speed;
        if (!IsReseting && !IsDead && ControllEnabled)
        {
            Controls();
        }
        else
        {
            NextAction = Action.None;
        }
        // Eases up only, at 2.5 times dt per frame. For example, 0 toward 10 at dt 0.02 gives 0.5
        // on the first frame. It stops within 0.01 of the target and is skipped after death.
        if (speed < _CurrentSpeed - 0.01f && !IsDead)
        {
            speed = Mathf.Lerp(speed, _CurrentSpeed, dt*2.5f);
        }

        if (IsReseting && isGrounded)
        {
            IsReseting = false;
        }

        if (!IsDead)
            UpdateBlock();

        // Turns the jetpack effect off once the hover is over or the player lands. Landing after a
        // use also returns the run animation.
        if (isJetPack)
        {
            if (jetPackTimer <= 0 || !jetPackUsed || isGrounded)
            {
                SingletonBehaviour<CharacterManager>.instance.SetJetpackEffect(false);
                jetPackTimer = 0;

                if (isGrounded && jetPackUsed && !IsDead)
                {
                    jetPackUsed = false;
                    charmgr.Animations.ChangeEnabled = true;
                    charmgr.Animations.Play(AnimationType.Run);
                }
            }
        }

        // Life is taken once per contact, and IsDamaged re-arms only when the partial block ends.
        // If UpdateLife reports no life left, this becomes a full block.
        if (IsPartiallyBlocked)
        {
            if (!IsDamaged)
            {
                IsDamaged = true;

                if( SingletonBehaviour<CharacterManager>.Instance.UpdateLife(true) )
                {

                    Audio.Instance.BHitSound.audio.Play();
                    StartCoroutine(Camera.main.GetComponent<SmoothFollow>().CameraShake(DamageCameraShakeDistance));
                    
                    if (!WorldManager.Instance.DisableAnimations && !jetPackUsed)
                        charmgr.Animations.Play(AnimationType.HalfCollision);
                }
                else
                {
                    IsBlocked = true;
                }
            }
        }
        else
        {
            IsDamaged = false;
        }

        if (!IsBlocked)
        {
            PlayerDx = speed*dt;
            float old = distanceToCast;
            distanceToCast += PlayerDx;
            // For example, 3.9 plus 0.2 gives 4.1, which crosses 4 and adds one point.
            if ((int) old != (int) distanceToCast)
            {
                Hud.AddPoints();
            }
            pos += PlayerDx;
        }
        else
        {
            // This runs once, because IsDead is set in the death branch. An immortal player
            // respawns at the current speed and loses immortality instead.
            if (!IsDead)
            {
                    Audio.Instance.AHitSound.Play();

                    if (IsImmortal)
                    {
                        ImmportalParticles.gameObject.SetActiveRecursively(true);
                        SingletonBehaviour<CharacterManager>.Instance.PlayRespawnEffect();
                        ImmportalParticles.Play();
                        
                        _CurrentSpeed = speed;
                        Respawn();
                        SingletonBehaviour<CharacterManager>.Instance.RemoveImmortal();
                        charmgr.Animations.ChangeEnabled = true;
                    }
                    else
                    {
                        Restart();
                        IsDead = true;

                        NextAction = Action.None;
                        charmgr.Animations.ChangeEnabled = true;
                        charmgr.Animations.Play(AnimationType.FrontCollision, true);
                        charmgr.Animations.ChangeEnabled = false;
                        
                        Hud.UpdatePlayerStats(true, 0, SingletonBehaviour<CharacterManager>.Instance.MaxLife);
                        Hud.RemoveHeartBar();
                        StartCoroutine(Camera.main.GetComponent<SmoothFollow>().CameraShake(DeadthCameraShakeDistance));
                        defaultSpeed = speed;
                        speed = 0;
                    }                
            }
        }

        // The sideways and vertical parts are updated before the spline lookup so all three parts
        // are from the same frame.
        UpdateChangeSpline();

        if (!GameManager.IsBonusLevel)
        {
            verticalPosition = UpdateJump(verticalPosition, dt);
        }
        else
        {
            verticalPosition = UpdateFly(verticalPosition, dt);
        }

        SplineInfo data = null;
        MapNode mn = manager.currentNode;

        positionOnNode = GetCurrentData(ref data, ref mn);

        // Final position is the node position, plus the spline point on it, plus the rotated lane
        // offset, plus the vertical offset.
        character.transform.position = positionOnNode + mn.Position +
                                       gameObject.transform.rotation*sideMoveVector +
                                       new Vector3(0, verticalPosition, 0);

        // The character stays at or above 0 when grounded and at or above -2 when airborne. -2 is
        // the height at which UpdateBlock treats a fall as fatal.
        if (character.transform.position.y < 0 && isGrounded)
        {
            character.transform.position = new Vector3(character.transform.position.x, 0,
                character.transform.position.z);
        }
        else if (character.transform.position.y < -2 && !isGrounded)
        {
            character.transform.position = new Vector3(character.transform.position.x, -2,
                character.transform.position.z);
        }
    }
}
