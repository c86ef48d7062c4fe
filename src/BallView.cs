/*
 * Drives the on-screen life of one ball unit: its size, meshes, clips, sounds and movement across
 * the grid, all following the combat model's events. InitBall has to run after SetBallsView. It
 * builds a finite state machine and registers with UnityEvents, which then calls UpdateEvent and
 * LateUpdateEvent. Each public Animate* method acts only while the machine is Idle: it stores
 * targets and sizes in fields and applies a transition. OnStateChange then starts the matching
 * clip, and UpdateEvent polls that clip's end or advances a timer or lerp to apply the next
 * transition. Returning to Idle from an action reports back to BallsGameView.
 */
using System;
using System.Collections;
using MonsterBallModel;
using NetworkedCombatEngine;
using UnityEngine;

public class BallView : MonoBehaviour, IUnityEventHandler
{
    public GameObject explosion;
    public GameObject fight;
    public GameObject normalMesh;
    public GameObject staticMesh;
    public GameObject sickness;
    /// <summary>
    /// Effect instance created by SetSickState; null means no sickness effect is currently
    /// attached.
    /// </summary>
    private GameObject sickFX;
    private Vector3 startShootPosition;
    private Vector3 shootPosition;
    private GameObject bullet;
    private BallsGameView ballsView;
    private MonsterBallUnit unit;
    /// <summary>
    /// Its current state picks the per-frame work done in UpdateEvent, and every change runs
    /// OnStateChange.
    /// </summary>
    private FiniteStateMachine state;
    private GameObject currentDefender;
    /// <summary>
    /// Object resized by DoScaleAnimation: this ball after a swallow or a won eat, and the defender
    /// after a merge or a failed attack.
    /// </summary>
    private GameObject scaleSubject;
    private Vector3 startMovePosition;
    /// <summary>
    /// World positions of the legs of the current move; each leg lerps from startMovePosition to
    /// movePoints[currentMovePoint].
    /// </summary>
    private Vector3[] movePoints;
    private int currentMovePoint;
    /// <summary>
    /// Progress from 0 to 1 along the current leg; DoShooting reuses it for the missile, which is
    /// fine because shooting and moving are separate states.
    /// </summary>
    private float currentMoveLerpValue;
    private Grid grid;
    /// <summary>
    /// Stays false until InitBall finishes, so UpdateEvent does nothing before the state machine
    /// and grid exist.
    /// </summary>
    private bool started;
    private GameObject thisGameObject;
    private Transform thisTransform;
    private Animation thisAnimation;
    private GameObject bazookaMesh;
    private UnityEvents unityEvents;
    private MonsterBallUnitMode previousMode;
    private MBModel model;
    private bool iPhoneMode;
    /// <summary>
    /// Parameters of DoScaleAnimation; upscale selects the swelling phase, and swallow marks a
    /// scale set up by InitScaleDown so entering Scaling does not overwrite it.
    /// </summary>
    private float scaleFrom;
    private float scaleTo;
    private float currentScale;
    private float tScale;
    private bool upscale;
    private bool swallow;
    /// <summary>
    /// Sizes computed from the attack event's LifeBefore and LifeAfter; they are copied into
    /// scaleFrom and scaleTo when Scaling is entered after an attack.
    /// </summary>
    private float attackScaleFrom;
    private float attackScaleTo;
    private float currentSinusArg;
    private float currentTurnLerpValue;
    private bool movementCanceled;
    private bool attackFailed;
    private GameObject defeatedBall;
    /// <summary>
    /// Set by AnimateAttackDraw; it suppresses the eat landing and the swelling, and turns the next
    /// return to Idle into a fight instead of a callback.
    /// </summary>
    private bool draw;
    private AttackEvent currentAttackEvent;
    private float mergeScale;
    private float fightTime;
    private GameObject fightAnimation;
    private float ruptureTime;
    private Transform bulletTransform;
    /// <summary>
    /// Uniform scale at MonsterBallUnit.MaxLife; GetScale scales linearly down from it.
    /// </summary>
    public float maxScale = 5f;
    /// <summary>
    /// Leg progress per second, so with 2 each leg of a move or attack takes about 0.5 s.
    /// </summary>
    private float movementSpeed = 2f;
    private float movementHeight = 6f;
    private float scaleTime = 2f;
    private float smoothLookDamping = 6f;
    /// <summary>
    /// Missile progress per second; at 2.2 the flight lasts about 0.45 s.
    /// </summary>
    private float bulletSpeed = 2.2f;
    /// <summary>
    /// When false, the next return to Idle skips BallsGameView.AnimationDone once and sets this
    /// back to true.
    /// </summary>
    private bool sendCallback = true;
    /// <summary>
    /// Vector3.zero means "no look target", so a target exactly at the origin is never turned
    /// toward.
    /// </summary>
    private Vector3 lookPoint = Vector3.zero;

    public MonsterBallUnit Unit
    {
        get
        {
            return unit;
        }
    }

    public bool SendCallback
    {
        get
        {
            return sendCallback;
        }
        set
        {
            sendCallback = value;
        }
    }

    public void SetBallsView(BallsGameView ballsView)
    {
        this.ballsView = ballsView;
    }

    /// <summary>
    /// Caches the model and components, starts with the static mesh, looks up the "grid" and
    /// "Common" objects by name, and builds the state machine before registering for events.
    /// started is set last so update callbacks only run once everything is in place.
    /// </summary>
    public void InitBall(MonsterBallUnit unit)
    {
        model = Combat.Model as MBModel;
        thisGameObject = gameObject;
        thisTransform = transform;
        thisAnimation = thisTransform.animation;
        SetStaticMode();
        this.unit = unit;
        grid = GameObject.Find("grid").GetComponent("Grid") as Grid;
        InitStates();
        unityEvents = GameObject.Find("Common").GetComponent("UnityEvents") as UnityEvents;
        AddToEventsHandler();
        started = true;
    }

    /// <summary>
    /// Swaps renderers so only one mesh shows; it does nothing unless both meshes are assigned in
    /// the inspector.
    /// </summary>
    private void SetStaticMode()
    {
        if (staticMesh != null && normalMesh != null)
        {
            normalMesh.renderer.enabled = false;
            staticMesh.renderer.enabled = true;
        }
    }

    private void SetNormalMode()
    {
        if (staticMesh != null && normalMesh != null)
        {
            normalMesh.renderer.enabled = true;
            staticMesh.renderer.enabled = false;
        }
    }

    private void AddToEventsHandler()
    {
        unityEvents.AddHandler(this);
    }

    private void RemoveFromEventsHandler()
    {
        unityEvents.RemoveHandler(this);
    }

    /// <summary>
    /// Stopping coroutines keeps a pending delayed shrink or bazooka shot from running on a
    /// disabled ball; the bazooka is released and event callbacks stop.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
        RemoveBazooka();
        RemoveFromEventsHandler();
    }

    /// <summary>
    /// Every action starts from Idle and ends back in Idle. The one branch is EndAttack, which goes
    /// to Idle or to Scaling, while Idle can also enter Scaling directly for a swallow. The change
    /// handler is attached after the initial state is set.
    /// </summary>
    private void InitStates()
    {
        state = new FiniteStateMachine();
        state.AddState(BallStates.Idle);
        state.AddStateTransition(BallStates.Idle, BallStates.StartMove, BallTransitions.Move);
        state.AddState(BallStates.StartMove);
        state.AddStateTransition(BallStates.StartMove, BallStates.Moving, BallTransitions.StartMoveDone);
        state.AddState(BallStates.Moving);
        state.AddStateTransition(BallStates.Moving, BallStates.EndMove, BallTransitions.DestinationReached);
        state.AddState(BallStates.EndMove);
        state.AddStateTransition(BallStates.EndMove, BallStates.Idle, BallTransitions.DoneMoving);
        state.AddStateTransition(BallStates.Idle, BallStates.Shooting, BallTransitions.Shoot);
        state.AddState(BallStates.Shooting);
        state.AddStateTransition(BallStates.Shooting, BallStates.Idle, BallTransitions.ShootDone);
        state.AddStateTransition(BallStates.Idle, BallStates.Rupturing, BallTransitions.Rupture);
        state.AddState(BallStates.Rupturing);
        state.AddStateTransition(BallStates.Rupturing, BallStates.Idle, BallTransitions.RuptureDone);
        state.AddStateTransition(BallStates.Idle, BallStates.Fighting, BallTransitions.Fight);
        state.AddState(BallStates.Fighting);
        state.AddStateTransition(BallStates.Fighting, BallStates.Idle, BallTransitions.FightDone);
        state.AddStateTransition(BallStates.Idle, BallStates.StartAttack, BallTransitions.Attack);
        state.AddState(BallStates.StartAttack);
        state.AddStateTransition(BallStates.StartAttack, BallStates.Attacking, BallTransitions.StartAttackDone);
        state.AddState(BallStates.Attacking);
        state.AddStateTransition(BallStates.Attacking, BallStates.EndAttack, BallTransitions.DestinationReached);
        state.AddState(BallStates.EndAttack);
        state.AddState(BallStates.Scaling);
        state.AddStateTransition(BallStates.EndAttack, BallStates.Idle, BallTransitions.DoneAttacking);
        state.AddStateTransition(BallStates.EndAttack, BallStates.Scaling, BallTransitions.StartScale);
        state.AddStateTransition(BallStates.Idle, BallStates.Scaling, BallTransitions.StartSwallowScale);
        state.AddStateTransition(BallStates.Scaling, BallStates.Idle, BallTransitions.EndScale);
        state.SetCurrentState(BallStates.Idle);
        state.onStateChange += new FiniteStateMachine.OnStateChangeDelegate(OnStateChange);
    }

    private bool IsIdle()
    {
        return state.GetCurrentState() == (int)BallStates.Idle;
    }

    /// <summary>
    /// A TileId of -1 ends the call before any enemy lookup; otherwise the ball and any bazooka it
    /// controls both turn toward the nearest enemy.
    /// </summary>
    public void LookAtEnemy()
    {
        if (unit.TileId == -1)
        {
            return;
        }
        GameObject enemy = ballsView.GetNearestEnemyObject(unit);
        if (enemy != null)
        {
            SmoothLookAt(enemy.transform.position);
            if (bazookaMesh != null)
            {
                bazookaMesh.SendMessage("SmoothLookAt", enemy.transform.position);
            }
        }
    }

    /// <summary>
    /// A living unit is resized from its current life; a dead one releases its bazooka, stops
    /// receiving events and is handed to BallsGameView.BallKilled.
    /// </summary>
    public void UpdateView()
    {
        if (!unit.IsDead())
        {
            UpdateScale();
        }
        else
        {
            RemoveBazooka();
            RemoveFromEventsHandler();
            ballsView.BallKilled(thisGameObject);
        }
    }

    /// <summary>
    /// Creates the effect once, parents it to the ball 5 units above its centre, and sizes it from
    /// the unit's current life.
    /// </summary>
    private void SetSickState()
    {
        if (sickFX == null)
        {
            sickFX = (GameObject)Instantiate(sickness, Vector3.zero, Quaternion.identity);
            sickFX.transform.parent = transform;
            sickFX.transform.position = transform.position + new Vector3(0f, 5f, 0f);
            SicknessFX fx = (SicknessFX)sickFX.GetComponent(typeof(SicknessFX));
            fx.SetScale(GetScale());
        }
    }

    private void SetHealthyState()
    {
        Destroy(sickFX);
    }

    public void AddBazooka(bool withAnimation)
    {
        if (bazookaMesh == null)
        {
            GridTile tile = grid.GetTile(unit.TileId);
            ballsView.AjustObjectPosition(gameObject, tile, TileType.Bazooka);
            bazookaMesh = tile.GetTileObject();
            bazookaMesh.SendMessage("EnableAnimations");
            bazookaMesh.SendMessage("StartControl", transform);
            if (withAnimation)
            {
                LookAtEnemy();
            }
            Sounds.Instance.PlayBallInTank();
        }
    }

    private void RemoveBazooka()
    {
        if (bazookaMesh != null)
        {
            bazookaMesh.SendMessage("StopControl");
            bazookaMesh = null;
        }
    }

    /// <summary>
    /// White units leave any sickness effect untouched. For other modes the effect follows IsSick,
    /// and the bazooka is attached without the aiming turn only in Bazooka mode.
    /// </summary>
    public void UpdateMode()
    {
        if (unit.Mode != MonsterBallUnitMode.White)
        {
            if (unit.IsSick())
            {
                SetSickState();
            }
            else
            {
                SetHealthyState();
            }
        }
        if (unit.Mode == MonsterBallUnitMode.Bazooka)
        {
            AddBazooka(false);
        }
        else
        {
            RemoveBazooka();
        }
        previousMode = unit.Mode;
    }

    private float GetScale()
    {
        return GetScale(unit.Life);
    }

    /// <summary>
    /// Uses float division so partial lives scale smoothly: with maxScale 5, a life of half MaxLife
    /// gives a scale of 2.5.
    /// </summary>
    private float GetScale(int life)
    {
        return maxScale * Convert.ToSingle(life) / Convert.ToSingle(MonsterBallUnit.MaxLife);
    }

    private void UpdateScale()
    {
        float scale = GetScale();
        thisTransform.localScale = new Vector3(scale, scale, scale);
    }

    private void SetScale(int life)
    {
        float scale = GetScale(life);
        thisTransform.localScale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// Leaving Idle switches to the animated mesh, except when shooting, where only the bazooka
    /// animates.
    /// </summary>
    public void OnStateChange(int from, int to)
    {
        BallStates fromState = (BallStates)from;
        BallStates toState = (BallStates)to;
        if (fromState == BallStates.Idle && toState != BallStates.Shooting)
        {
            SetNormalMode();
        }
        switch (toState)
        {
            case BallStates.StartMove:
                thisAnimation.CrossFade("takeoff", 0.1f);
                break;
            case BallStates.Moving:
                thisAnimation.CrossFade("fly", 0.1f);
                break;
            case BallStates.EndMove:
                PlayLandSound();
                thisAnimation.CrossFade("land", 0.1f);
                break;
            case BallStates.StartAttack:
                // The merge or eat clip set is chosen from the stored attack event's Result.
                if (currentAttackEvent.Result == AttackResult.Merge)
                {
                    thisAnimation.CrossFade("merge_takeoff", 0.1f);
                }
                else
                {
                    thisAnimation.CrossFade("eat_takeoff", 0.1f);
                }
                // On a failed attack the defender switches to its animated mesh and plays the clip
                // of eating the attacker.
                if (attackFailed)
                {
                    currentDefender.SendMessage("SetNormalMode");
                    currentDefender.transform.animation.CrossFade("eat_attacker", 0.5f);
                }
                break;
            case BallStates.Attacking:
                if (currentAttackEvent.Result == AttackResult.Merge)
                {
                    thisAnimation.CrossFade("merge_fly", 0.31f);
                }
                else
                {
                    thisAnimation.CrossFade(!attackFailed ? "eat_fly" : "eat_fly_failed", 0.31f);
                }
                break;
            case BallStates.EndAttack:
                if (currentAttackEvent.Result == AttackResult.Merge)
                {
                    // A merge hides the attacker after 0.5 s, makes the defender the one to grow,
                    // and applies StartScale at once instead of waiting for a landing clip in
                    // UpdateEvent.
                    thisAnimation.CrossFade("merge_land", 0.5f);
                    StartCoroutine(RemoveAfterTime(0.5f));
                    scaleSubject = currentDefender;
                    if (!iPhoneMode)
                    {
                        currentDefender.SendMessage("SetStaticMode");
                    }
                    attackFailed = false;
                    state.ApplyTransition(BallTransitions.StartScale);
                }
                else
                {
                    if (attackFailed)
                    {
                        // Shrinking to 0.001 hides the eaten ball while keeping it in the scene.
                        thisTransform.localScale = Vector3.one * 0.001f;
                    }
                    if (defeatedBall != null)
                    {
                        defeatedBall.transform.localScale = Vector3.one * 0.001f;
                    }
                    // A draw plays no eat landing or sound, so UpdateEvent finds no landing clip
                    // running and moves on at once.
                    if (!draw)
                    {
                        thisAnimation.CrossFade(!attackFailed ? "eat_land" : "eat_land_failed", 0.5f);
                        Sounds.Instance.PlayBallEaten();
                    }
                }
                break;
            case BallStates.Scaling:
                // After a swallow the scale fields were already set by InitScaleDown, so only the
                // flag is cleared.
                if (!swallow)
                {
                    InitScaleAnimation();
                }
                else
                {
                    swallow = false;
                }
                break;
            case BallStates.Idle:
                if (!iPhoneMode)
                {
                    SetStaticMode();
                }
                // Only returns from an action trigger the end-of-animation handling, not the
                // initial Idle.
                if (fromState == BallStates.EndAttack || fromState == BallStates.EndMove || fromState == BallStates.Scaling
                    || fromState == BallStates.Shooting || fromState == BallStates.Rupturing || fromState == BallStates.Fighting)
                {
                    // On a draw the fight animation starts instead of reporting, and the callback
                    // comes later when Fighting returns to Idle.
                    if (draw)
                    {
                        draw = false;
                        AnimateFight();
                        return;
                    }
                    if (sendCallback)
                    {
                        ballsView.AnimationDone(1.5f);
                    }
                    else
                    {
                        sendCallback = true;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Shrinks this ball after the delay; any exception is logged instead of escaping the
    /// coroutine.
    /// </summary>
    private IEnumerator RemoveAfterTime(float t)
    {
        yield return new WaitForSeconds(t);
        try
        {
            thisTransform.localScale = Vector3.one * 0.001f;
        }
        catch (Exception e)
        {
            Debug.Log("Error in coroutine: " + e.Message);
        }
    }

    /// <summary>
    /// Called every frame through UnityEvents. Timed states poll whether their clip is still
    /// playing, and continuous states advance their lerp or timer.
    /// </summary>
    public void UpdateEvent()
    {
        if (!started)
        {
            return;
        }
        switch ((BallStates)state.GetCurrentState())
        {
            case BallStates.StartMove:
                if (!thisAnimation.IsPlaying("takeoff"))
                {
                    state.ApplyTransition(BallTransitions.StartMoveDone);
                }
                break;
            case BallStates.Moving:
                DoMoving(false);
                break;
            case BallStates.EndMove:
                if (!thisAnimation.IsPlaying("land"))
                {
                    state.ApplyTransition(BallTransitions.DoneMoving);
                }
                break;
            case BallStates.StartAttack:
                // Either takeoff clip may be playing, depending on whether this is a merge or an
                // eat.
                if (!thisAnimation.IsPlaying("eat_takeoff") && !thisAnimation.IsPlaying("merge_takeoff"))
                {
                    state.ApplyTransition(BallTransitions.StartAttackDone);
                }
                break;
            case BallStates.Attacking:
                DoMoving(true);
                break;
            case BallStates.Shooting:
                DoShooting();
                break;
            case BallStates.Fighting:
                DoFighting();
                break;
            case BallStates.Rupturing:
                DoRupturing();
                break;
            case BallStates.EndAttack:
                // Reached only by eats, since a merge has already moved on to Scaling. A failed
                // attack grows the defender, while a win grows this ball.
                if (!thisAnimation.IsPlaying("eat_land") && !thisAnimation.IsPlaying("eat_land_failed"))
                {
                    if (attackFailed)
                    {
                        scaleSubject = currentDefender;
                        if (!iPhoneMode)
                        {
                            currentDefender.SendMessage("SetStaticMode");
                        }
                    }
                    else
                    {
                        scaleSubject = thisGameObject;
                    }
                    attackFailed = false;
                    state.ApplyTransition(BallTransitions.StartScale);
                }
                break;
            case BallStates.Scaling:
                DoScaleAnimation();
                break;
        }
    }

    public void AnimateSwallow()
    {
        // Shrinks the ball to 0.01, small enough to look swallowed.
        InitScaleDown(transform.localScale.x, 0.01f);
    }

    public void AnimateScaleDown(int life)
    {
        InitScaleDown(transform.localScale.x, GetScale(life));
    }

    /// <summary>
    /// Ignored unless Idle. upscale is false, so only the one-second lerp from the current size to
    /// the target runs, and swallow stops InitScaleAnimation from replacing the values.
    /// </summary>
    private void InitScaleDown(float from, float to)
    {
        if (IsIdle())
        {
            scaleSubject = gameObject;
            scaleFrom = from;
            scaleTo = to;
            currentScale = scaleFrom;
            tScale = 0f;
            upscale = false;
            swallow = true;
            state.ApplyTransition(BallTransitions.StartSwallowScale);
        }
    }

    /// <summary>
    /// A draw, or an attack that leaves the size unchanged, ends Scaling at once; otherwise the
    /// swelling phase starts from the pre-attack size.
    /// </summary>
    private void InitScaleAnimation()
    {
        scaleFrom = attackScaleFrom;
        scaleTo = attackScaleTo;
        if (!draw && scaleTo != scaleFrom)
        {
            currentScale = scaleFrom;
            tScale = 0f;
            upscale = true;
            Sounds.Instance.PlayBallSwells();
        }
        else
        {
            state.ApplyTransition(BallTransitions.EndScale);
        }
    }

    /// <summary>
    /// Applies the value computed on the previous frame first, so the first frame shows scaleFrom.
    /// </summary>
    private void DoScaleAnimation()
    {
        scaleSubject.transform.localScale = new Vector3(currentScale, currentScale, currentScale);
        if (upscale)
        {
            // The size wobbles with a growing amplitude: at tScale 1.5 it is about 0.28 of scaleTo
            // above scaleFrom, and at 2.0 about 1.32 of scaleTo above it.
            currentScale = tScale / 1.5f * Mathf.Abs(Mathf.Sin(tScale * 4f)) * scaleTo + scaleFrom;
            tScale += Time.deltaTime;
            if (tScale > scaleTime)
            {
                // After scaleTime seconds the wobble stops, and the second phase lerps from
                // wherever it ended to scaleTo.
                upscale = false;
                tScale = 0f;
                scaleFrom = currentScale;
            }
        }
        else
        {
            // Mathf.Lerp clamps its t, so the size settles at scaleTo; the state ends once more
            // than a second has passed.
            currentScale = Mathf.Lerp(scaleFrom, scaleTo, tScale);
            tScale += Time.deltaTime;
            if (tScale > 1f)
            {
                state.ApplyTransition(BallTransitions.EndScale);
            }
        }
    }

    /// <summary>
    /// Advances one leg per call. A canceled move, from a null point list, reaches its destination
    /// at once so the state machine still returns to Idle.
    /// </summary>
    private void DoMoving(bool attack)
    {
        if (movementCanceled)
        {
            state.ApplyTransition(BallTransitions.DestinationReached);
            return;
        }
        currentMoveLerpValue += movementSpeed * Time.deltaTime;
        currentSinusArg += movementSpeed * Time.deltaTime;
        // Vector3.Lerp clamps, so overshooting 1 on the last frame of a leg lands exactly on the
        // point.
        thisTransform.position = Vector3.Lerp(startMovePosition, movePoints[currentMovePoint], currentMoveLerpValue);
        if (!attack)
        {
            // Hop height peaks at 6 mid-leg. With movementSpeed 2 the argument grows by about 1
            // per leg, so the sine is near zero at each point. Attacks fly flat.
            float height = movementHeight * Mathf.Abs(Mathf.Sin(3.14f * currentSinusArg));
            thisTransform.position = thisTransform.position + new Vector3(0f, height, 0f);
        }
        if (currentMoveLerpValue >= 1f)
        {
            startMovePosition = movePoints[currentMovePoint];
            currentMovePoint++;
            currentMoveLerpValue = 0f;
            // After the last point the ball snaps onto it and stops turning; otherwise it bounces
            // and turns toward the next point.
            if (currentMovePoint >= movePoints.Length)
            {
                StopSmoothLook();
                thisTransform.position = startMovePosition;
                state.ApplyTransition(BallTransitions.DestinationReached);
            }
            else
            {
                PlayBounceSound();
                SmoothLookAt(movePoints[currentMovePoint]);
            }
        }
    }

    /// <summary>
    /// Picks a sound by life in integer thirds of MaxLife: with MaxLife 30, a life below 10 is
    /// small, below 20 medium, and the rest large.
    /// </summary>
    private void PlayBounceSound()
    {
        int third = MonsterBallUnit.MaxLife / 3;
        if (unit.Life < third)
        {
            Sounds.Instance.PlayBallBounceS();
        }
        else if (unit.Life < 2 * third)
        {
            Sounds.Instance.PlayBallBounceM();
        }
        else
        {
            Sounds.Instance.PlayBallBounceL();
        }
    }

    /// <summary>
    /// White units always use the medium landing sound; others use the same thirds as
    /// PlayBounceSound.
    /// </summary>
    private void PlayLandSound()
    {
        if (unit.Mode == MonsterBallUnitMode.White)
        {
            Sounds.Instance.PlayBallLandM();
        }
        else
        {
            int third = MonsterBallUnit.MaxLife / 3;
            if (unit.Life < third)
            {
                Sounds.Instance.PlayBallLandS();
            }
            else if (unit.Life < 2 * third)
            {
                Sounds.Instance.PlayBallLandM();
            }
            else
            {
                Sounds.Instance.PlayBallLandL();
            }
        }
    }

    private void SmoothLookAt(Vector3 lookPoint)
    {
        this.lookPoint = lookPoint;
    }

    private void StopSmoothLook()
    {
        lookPoint = Vector3.zero;
    }

    /// <summary>
    /// Runs after the frame's movement. The target is flattened to the ball's own height so it only
    /// turns about the vertical axis, easing toward it at a rate set by smoothLookDamping.
    /// </summary>
    public void LateUpdateEvent()
    {
        if (lookPoint != Vector3.zero)
        {
            Vector3 target = new Vector3(lookPoint.x, thisTransform.position.y, lookPoint.z);
            Quaternion rotation = Quaternion.LookRotation(target - thisTransform.position);
            thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, rotation, Time.deltaTime * smoothLookDamping);
        }
    }

    /// <summary>
    /// Events arriving while the ball is busy are dropped.
    /// </summary>
    public void AnimateMove(MoveOKEvent ev)
    {
        if (IsIdle())
        {
            PrepareMove(ev);
            state.ApplyTransition(BallTransitions.Move);
        }
    }

    public void AnimateCatapult(CatapultEvent ev)
    {
        if (IsIdle())
        {
            PrepareCatapult(ev);
            if (unit.Mode == MonsterBallUnitMode.White)
            {
                // White units get a throw sound 0.2 s after the catapult starts.
                StartCoroutine(PlayFlyingBallSound());
            }
            state.ApplyTransition(BallTransitions.Move);
        }
    }

    private IEnumerator PlayFlyingBallSound()
    {
        yield return new WaitForSeconds(0.2f);
        Sounds.Instance.PlayPhantomThrow();
    }

    /// <summary>
    /// Converts the event's grid tiles to world positions and lets BallsGameView adjust only the
    /// final one for the target tile type.
    /// </summary>
    private void PrepareMove(MoveOKEvent ev)
    {
        if (ev.MovePoints != null)
        {
            startMovePosition = thisTransform.position;
            movePoints = new Vector3[ev.MovePoints.Count];
            for (int i = 0; i < ev.MovePoints.Count; i++)
            {
                MovePoint point = ev.MovePoints[i] as MovePoint;
                GridTile tile = grid.GetTile(point.TileId);
                movePoints[i] = tile.GetObjectPosition();
                if (i == ev.MovePoints.Count - 1)
                {
                    movePoints[i] = ballsView.AjustPosition(movePoints[i], tile, ev.TargetTileType);
                }
            }
            currentMoveLerpValue = 0f;
            currentMovePoint = 0;
            currentSinusArg = 0f;
            currentTurnLerpValue = 0f;
            SmoothLookAt(movePoints[0]);
            movementCanceled = false;
        }
        else
        {
            movementCanceled = true;
        }
    }

    private void PrepareCatapult(CatapultEvent ev)
    {
        GridTile tile = grid.GetTile(ev.TileId);
        Vector3 position = ballsView.AjustPosition(tile.GetObjectPosition(), tile, ev.TargetTileType);
        PrepareDirectMove(position);
    }

    private void PrepareAttackMove(GameObject defender)
    {
        PrepareDirectMove(defender.transform.position);
    }

    /// <summary>
    /// Sets up a single straight leg to the given position, resetting the progress counters left by
    /// any earlier move.
    /// </summary>
    private void PrepareDirectMove(Vector3 pos)
    {
        startMovePosition = thisTransform.position;
        movePoints = new Vector3[1];
        movePoints[0] = pos;
        currentMovePoint = 0;
        currentMoveLerpValue = 0f;
        currentSinusArg = 0f;
        currentTurnLerpValue = 0f;
        SmoothLookAt(movePoints[0]);
        movementCanceled = false;
    }

    /// <summary>
    /// Both sizes are computed up front, so the later swelling does not depend on the unit's life
    /// at that moment.
    /// </summary>
    public void AnimateAttackOK(GameObject defeatedBall, AttackEvent e)
    {
        if (IsIdle())
        {
            if (iPhoneMode)
            {
                defeatedBall.SendMessage("SetNormalMode");
            }
            currentAttackEvent = e;
            this.defeatedBall = defeatedBall;
            attackFailed = false;
            attackScaleFrom = GetScale(e.LifeBefore);
            attackScaleTo = GetScale(e.LifeAfter);
            PrepareAttackMove(defeatedBall);
            state.ApplyTransition(BallTransitions.Attack);
        }
    }

    public void AnimateMerge(GameObject defender, AttackEvent e)
    {
        if (IsIdle())
        {
            Debug.Log("Animating merge");
            if (iPhoneMode)
            {
                defender.SendMessage("SetNormalMode");
            }
            currentAttackEvent = e;
            attackFailed = false;
            currentDefender = defender;
            defeatedBall = null;
            attackScaleFrom = GetScale(e.LifeBefore);
            attackScaleTo = GetScale(e.LifeAfter);
            PrepareAttackMove(defender);
            mergeScale = transform.localScale.x;
            state.ApplyTransition(BallTransitions.Attack);
            Sounds.Instance.PlayBallMerge();
        }
    }

    public void AnimateAttackFail(GameObject defender, AttackEvent e)
    {
        if (IsIdle())
        {
            if (iPhoneMode)
            {
                defender.SendMessage("SetNormalMode");
            }
            currentAttackEvent = e;
            attackFailed = true;
            currentDefender = defender;
            defeatedBall = null;
            attackScaleFrom = GetScale(e.LifeBefore);
            attackScaleTo = GetScale(e.LifeAfter);
            PrepareAttackMove(defender);
            state.ApplyTransition(BallTransitions.Attack);
        }
    }

    /// <summary>
    /// The draw flag is set before delegating, so OnStateChange and InitScaleAnimation skip the eat
    /// landing and swelling, and the return to Idle starts a fight.
    /// </summary>
    public void AnimateAttackDraw(GameObject defeatedBall, AttackEvent e)
    {
        currentAttackEvent = e;
        draw = true;
        AnimateAttackOK(defeatedBall, e);
    }

    /// <summary>
    /// Hides the ball by scaling it to 0.001, spawns the fight prefab in its place, and keeps the
    /// Fighting state for 2 seconds of DoFighting time.
    /// </summary>
    public void AnimateFight()
    {
        if (IsIdle())
        {
            RemoveBazooka();
            thisTransform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            fightAnimation = (GameObject)Instantiate(fight, thisTransform.position, new Quaternion(0f, 0f, 0f, 1f));
            fightTime = 0f;
            state.ApplyTransition(BallTransitions.Fight);
            Sounds.Instance.PlayBallFight();
        }
    }

    private void DoFighting()
    {
        fightTime += Time.deltaTime;
        if (fightTime > 2f)
        {
            state.ApplyTransition(BallTransitions.FightDone);
        }
    }

    /// <summary>
    /// Same pattern as AnimateFight, but with the explosion prefab and the Rupturing state.
    /// </summary>
    public void AnimateRupture()
    {
        if (IsIdle())
        {
            RemoveBazooka();
            thisTransform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            fightAnimation = (GameObject)Instantiate(explosion, thisTransform.position, new Quaternion(0f, 0f, 0f, 1f));
            Sounds.Instance.PlayBallExplodes();
            ruptureTime = 0f;
            state.ApplyTransition(BallTransitions.Rupture);
        }
    }

    private void DoRupturing()
    {
        ruptureTime += Time.deltaTime;
        if (ruptureTime > 2f)
        {
            state.ApplyTransition(BallTransitions.RuptureDone);
        }
    }

    /// <summary>
    /// Needs bazookaMesh to be set, as in Bazooka mode. The ball and bazooka turn toward the
    /// defender, and the shot itself fires a second later from StartBazookaShot.
    /// </summary>
    public void AnimateBazookaShoot(GameObject defender)
    {
        if (IsIdle())
        {
            shootPosition = defender.transform.position;
            startShootPosition = (bazookaMesh.GetComponent(typeof(BazookaView)) as BazookaView).fire.position;
            Sounds.Instance.PlayTankRotation();
            SmoothLookAt(shootPosition);
            bazookaMesh.SendMessage("SmoothLookAt", shootPosition);
            StartCoroutine(StartBazookaShot());
        }
    }

    /// <summary>
    /// The one-second wait gives the turn time to finish before the missile spawns at the bazooka's
    /// fire point and Shooting begins; failures are logged instead of escaping the coroutine.
    /// </summary>
    private IEnumerator StartBazookaShot()
    {
        try
        {
            bazookaMesh.SendMessage("EnableAnimations");
        }
        catch (Exception e)
        {
            Debug.Log("Error in coroutine: " + e.Message);
        }
        yield return new WaitForSeconds(1f);
        try
        {
            BazookaView bazookaView = bazookaMesh.GetComponent("BazookaView") as BazookaView;
            bullet = Instantiate(bazookaView.misslePrefab, startShootPosition, Quaternion.identity) as GameObject;
            bulletTransform = bullet.transform;
            bulletTransform.LookAt(shootPosition);
            currentMoveLerpValue = 0f;
            bazookaMesh.SendMessage("AnimateShoot");
            state.ApplyTransition(BallTransitions.Shoot);
        }
        catch (Exception e)
        {
            Debug.Log("Error in coroutine: " + e.Message);
        }
    }

    /// <summary>
    /// Moves the missile in a straight line; on arrival it explodes and the machine returns to
    /// Idle, which reports completion.
    /// </summary>
    private void DoShooting()
    {
        currentMoveLerpValue += bulletSpeed * Time.deltaTime;
        bullet.transform.position = Vector3.Lerp(startShootPosition, shootPosition, currentMoveLerpValue);
        if (currentMoveLerpValue >= 1f)
        {
            StopSmoothLook();
            bullet.SendMessage("Explode");
            state.ApplyTransition(BallTransitions.ShootDone);
        }
    }

    /// <summary>
    /// Shows the animated mesh and loops the idle clip until StopIdleAnimation restores the default
    /// wrap mode and the static mesh.
    /// </summary>
    public void PlayIdleAnimation()
    {
        SetNormalMode();
        animation.CrossFade("idle", 0.1f);
        animation.wrapMode = WrapMode.Loop;
    }

    public void StopIdleAnimation()
    {
        animation.Stop();
        animation.wrapMode = WrapMode.Default;
        SetStaticMode();
    }
}
