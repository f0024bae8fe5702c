/*
 * Base behaviour for battlefield units. Each unit waits out a spawn delay, then on every physics
 * step ticks its cooldowns, drops dead targets, moves and fires. Move drives a NavMeshAgent but
 * turns the Body transform by hand. Without a target it picks the nearest enemy from
 * GetEnemiesInRange or walks straight toward its team's objective; with a target it either chases
 * it or stops and fires. While no target is held, AutoFire throws ink balls in a fixed or sweeping
 * direction on a separate cooldown. Every shot goes through GameManager.AddInkBall, and damage
 * arrives through TakeDamage, which ends in Die.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace SplashRoyale
{
    /// <summary>
    /// One sector a unit may pick targets in. The angles are compared with the unsigned angle
    /// between the unit's facing and the enemy on the XZ plane, which Vector2.Angle keeps between 0
    /// and 180, so the default -180..180 accepts every direction. range is the distance limit for
    /// this sector only.
    /// </summary>
    [Serializable]
    public class TargetDirectionAngle
    {
        [Range(-360.0f, 360.0f)]
        public float startAngle = -180.0f;
        [Range(-360.0f, 360.0f)]
        public float endAngle = +180.0f;
        [Range(0.0f, 10.0f)]
        public float range = 1.0f;
    }

    /// <summary>
    /// Concrete unit kinds can override the virtual Start, FixedUpdate, Move, AutoFire and fire
    /// methods to replace parts of this loop.
    /// </summary>
    public abstract class Unit : Entity
    {
        [TooltipAttribute("Max health of the Unit")]
        public float MaxHealth;
        [TooltipAttribute("Health of the Unit")]
        public float Health;
        /// <summary>
        /// Serves two roles: the Slerp factor per physics step when turning Body, and the
        /// degrees-per-second rate of the radial auto-fire sweep.
        /// </summary>
        public float RotationSpeed;
        [TooltipAttribute("Damage caused by Unit")]
        public float BaseDamage;

        [TooltipAttribute("Distance in which Unit can detect target in order to move on him")]
        public float FieldOfView;
        [TooltipAttribute("Distance in which Unit can shoot his target")]
        public float Range;
        [TooltipAttribute("Time between each shoot")]
        public float FireCoolDown;
        [TooltipAttribute("Time before Unit can move after spawning")]
        public float SpawnTime;

        [Header("Unit Stats")]
        public TargetDirectionAngle[] targetPattern = new TargetDirectionAngle[] { new TargetDirectionAngle() };

        [TooltipAttribute("Scale of the splash on the ground after inkball explode")]
        public float SplashScale = 1.0f;

        /// <summary>
        /// Chooses the auto-fire axis from Body's transform. RADIAL sweeps between the start and
        /// end angles, and NONE leaves the direction zero.
        /// </summary>
        public GameConstants.UNIT_AUTOFIREDIRECTION autoDirection;
        public float autoFireStartAngle;
        public float autoFireEndAngle;
        /// <summary>
        /// With ping-pong the sweep runs from start to end and back, which doubles its total angle
        /// and so its duration.
        /// </summary>
        public bool autoFirePingPong;
        /// <summary>
        /// Holds the seconds elapsed in the current sweep. AutoFire clamps it to the sweep duration
        /// and GetAutoFireDirection wraps it back to zero.
        /// </summary>
        protected float autoFireCurrAngle;
        [Header("Auto fire")]
        public float autoFireRange = 1.0f;
        /// <summary>
        /// Seconds between auto-fire shots; loaded into CurrAutoFireCoolDown after each shot.
        /// </summary>
        public float autoFireFrequency = 1.0f;

        public GameConstants.UNIT_TYPE Type;
        public GameConstants.UNIT_ATTACKABLE Attackable;

        protected LineRenderer LineRenderer;

        public InkBall InkBallPrefab;

        [Header("UI")]
        public UnitCanvas UnitCanvas;
        /// <summary>
        /// Start copies these onto the spawned canvas and negates the Y offset for the bottom team.
        /// </summary>
        public float UnitCanvasX;
        public float UnitCanvasY;

        /// <summary>
        /// When set, OnDestroy decrements the unit count of the opposing side's alert area.
        /// </summary>
        public bool isInAlertZone;
        
        [TooltipAttribute("Mesh of the Unit")]
        public Transform Body;

        public Transform ShootOrigin;

        /// <summary>
        /// Fetched in Awake, where its rotation updates are switched off because Move rotates Body
        /// itself.
        /// </summary>
        public NavMeshAgent NavMeshAgent;

        [Header("Editor")]
        public bool DisplayFOV;
        public bool DisplayRange;
        public bool displayDetectionShape;

        [Header("AI")]
        public Unit assignedAI;

        [Header("Audio")]
        public string sound;

        [Header("Private attributes")]
        [SerializeField]
        protected Vector3 Velocity;
        [SerializeField]
        protected float TimeSinceTargetNotInRange;
        [SerializeField]
        protected Unit Target;
        [SerializeField]
        protected float CurrFireCoolDown;
        [SerializeField]
        protected float CurrAutoFireCoolDown;
        /// <summary>
        /// Counts up in FixedUpdate and is clamped to SpawnTime, so reaching that value exactly
        /// marks the unit as Spawned.
        /// </summary>
        [SerializeField]
        private float TimeSinceSpawn;
        [SerializeField]
        public bool isDied;
        protected float LifeTime;
        /// <summary>
        /// Cleared at game end. Move then halts the agent and AutoFire stops shooting.
        /// </summary>
        protected bool canMoveAndShoot;
        
        protected Unit()
        {
        }

        private void Awake()
        {
            // Starts at the inspector maximum; SetLevel later scales MaxHealth and refills Health.
            Health = MaxHealth;
            canMoveAndShoot = true;
            isInAlertZone = false;
            NavMeshAgent = GetComponent<NavMeshAgent>();
            if (NavMeshAgent != null)
            {
                NavMeshAgent.updateRotation = false;
            }

            NormalizePattern();
        }

        private void OnDestroy()
        {
            // A unit counts against the opposite side's alert area. Top-team units are counted in
            // the bottom area; bottom-team units are counted in the top area and are also removed
            // from its list.
            if (isInAlertZone && Team == GameConstants.ENTITY_TEAM.TOP_TEAM)
            {
                GameManager.Instance.BottomAlertArea.unitNumber--;
            }
            if (isInAlertZone && Team == GameConstants.ENTITY_TEAM.BOTTOM_TEAM)
            {
                GameManager.Instance.TopAlertArea.unitNumber--;
                GameManager.Instance.TopAlertArea.removeUnit(this);
            }
            // The canvas is parented under GameManager's container rather than under the unit, so
            // it has to be destroyed explicitly here.
            if (UnitCanvas != null)
            {
                GameObject.Destroy(UnitCanvas.gameObject);
            }
        }

        protected virtual void Start()
        {  
            LineRenderer = GetComponent<LineRenderer>();
            if (UnitCanvas != null)
            {
                // Replaces the prefab reference with the spawned copy, so RefreshHealth and
                // OnDestroy act on the copy.
                UnitCanvas = Instantiate(UnitCanvas, GameManager.Instance.UnitCanvasContainer);
                UnitCanvas.Init(Level, Team, this);
                UnitCanvas.offsetX = UnitCanvasX;
                // The Y offset is negated for the bottom team so the label sits mirrored for the
                // two sides.
                if (Team == GameConstants.ENTITY_TEAM.TOP_TEAM)
                    UnitCanvas.offsetY = UnitCanvasY;
                else
                    UnitCanvas.offsetY = -UnitCanvasY;
                RefreshHealth();
            }
            // Top-team bodies are turned 180 degrees about Y so the two teams start facing
            // opposite ways.
            Body.transform.rotation = Quaternion.Euler(0, Team == GameConstants.ENTITY_TEAM.BOTTOM_TEAM ? 0 : 180, 0);
        }

        /// <summary>
        /// Level is 1-based here: level 1 reads entry 0. The multipliers apply to the current
        /// values, so a second call scales them again. For example, MaxHealth 100 with a 1.2
        /// multiplier becomes 120, and Health is refilled to match.
        /// </summary>
        public override void SetLevel(int level)
        {
            base.SetLevel(level);
            BaseDamage = BaseDamage * EntityManager.Instance.CardsLevelInfo[level - 1].DamageMultiplier;
            MaxHealth = MaxHealth * EntityManager.Instance.CardsLevelInfo[level - 1].HealthMultiplier;
            Health = MaxHealth;
        }

        /// <summary>
        /// True until the spawn timer reaches SpawnTime; with SpawnTime 0 it is false from the
        /// start. While it is true the unit is skipped as a target and ignores damage.
        /// </summary>
        public bool IsSpawning { get { return TimeSinceSpawn < SpawnTime; } }

        private void NormalizePattern()
        {
            foreach (TargetDirectionAngle a in targetPattern)
            {
            }
        }
        /// <summary>
        /// Exact equality works because FixedUpdate clamps the timer to SpawnTime rather than
        /// letting it overshoot.
        /// </summary>
        public bool Spawned { get { return TimeSinceSpawn == SpawnTime; } }
        protected virtual void FixedUpdate()
        {
            // While spawning, only the timer and the progress bar advance. The method returns
            // before cooldowns, movement and firing until the step in which the timer hits
            // SpawnTime, and that step also plays the spawn sound once.
            if (TimeSinceSpawn < SpawnTime)
            {
                TimeSinceSpawn = Mathf.Clamp(TimeSinceSpawn + Time.fixedDeltaTime, 0, SpawnTime);
                if (UnitCanvas)
                {
                    UnitCanvas.UpdateSpawnProgress(TimeSinceSpawn / SpawnTime);
                }

                if (Spawned)
                {
                    if (sound.Length != 0)
                    {
                        FGSoundManager.instance.Play(sound);
                    }
                    if (UnitCanvas)
                    {
                        UnitCanvas.SpawnProgress.enabled = false;
                    }
                }
                else
                {
                    return;
                }
            }

            if (CurrFireCoolDown > 0)
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so this cooldown
                // counts down at the same rate as the spawn timer.
                CurrFireCoolDown = Mathf.Clamp(CurrFireCoolDown - Time.deltaTime, 0, FireCoolDown);
            }

            if (CurrAutoFireCoolDown > 0)
            {
                CurrAutoFireCoolDown = Mathf.Clamp(CurrAutoFireCoolDown - Time.deltaTime, 0, autoFireFrequency);
            }

            // Dead targets are dropped here so that Move picks a new one in this same step.
            if(Target != null && Target.isDied)
            {
                Target = null;
            }

            Move();
            // Auto-fire runs only while no target is held, so it stops in the same step in which
            // Move picks an enemy.
            if(Target == null && Spawned)
            {
                AutoFire();
            }

            if (NavMeshAgent)
            {
                // The agent's actual velocity is read last and overwrites whatever Move wrote to
                // Velocity.
                Velocity = NavMeshAgent.velocity;
            }
        }

        /// <summary>
        /// Returns each enemy that is alive, finished spawning, of a type this unit may attack and
        /// inside at least one sector, with no duplicates. NONE returns an empty list. Example:
        /// facing +Z with the default pattern, an enemy 0.8 away along +X gives angle 90 and
        /// distance 0.8, which is inside -180..180 and range 1, so it is added.
        /// </summary>
        public List<Unit> GetEnemiesInRange()
        {
            List<Unit> enemiesInRange = new List<Unit>();

            if(Attackable == GameConstants.UNIT_ATTACKABLE.NONE)
            {
                return enemiesInRange;
            }

            foreach (Unit entity in GameManager.Instance.GetUnits())
            {
                if(entity.Team != Team && !entity.isDied && !entity.IsSpawning)
                {
                    if (Attackable == GameConstants.UNIT_ATTACKABLE.ALL ||
                        (Attackable == GameConstants.UNIT_ATTACKABLE.GROUND && (entity.Type == GameConstants.UNIT_TYPE.GROUND || entity.Type == GameConstants.UNIT_TYPE.BUILDING))
                        || (Attackable == GameConstants.UNIT_ATTACKABLE.FLYING && (entity.Type == GameConstants.UNIT_TYPE.FLYING))
                        || (Attackable == GameConstants.UNIT_ATTACKABLE.BUILDING && (entity.Type == GameConstants.UNIT_TYPE.BUILDING)))
                    {
                        // Positions and facing are projected onto the XZ plane, so height
                        // differences are ignored.
                        Vector2 VPF = new Vector2(this.transform.position.x, this.transform.position.z);
                        Vector3 v = entity.transform.position;
                        Vector2 VTF = new Vector2(v.x, v.z);
                        Vector2 vectorFToT = VTF - VPF;
                        Vector2 vectorFRotation = new Vector2(this.transform.forward.x, this.transform.forward.z).normalized;
                        float angle = Vector2.Angle(vectorFRotation, vectorFToT);
                        foreach (TargetDirectionAngle t in targetPattern)
                        {
                            if (angle >= t.startAngle && angle <= t.endAngle)
                            {
                                float dist = Vector2.Distance(VTF, VPF);
                                // The Contains check stops an enemy matched by several overlapping
                                // sectors from being added more than once.
                                if (dist <= t.range && !enemiesInRange.Contains(entity))
                                {
                                    enemiesInRange.Add(entity);
                                }
                            }
                        }
                    }
                }
            }

            return enemiesInRange;
        }

        /// <summary>
        /// Fires only when the cooldown is exactly zero and then restarts it. The clamp in
        /// FixedUpdate makes exact zero reachable.
        /// </summary>
        public virtual void FireCurrentTarget()
        {
            if (Target != null && CurrFireCoolDown == 0)
            {
                GameManager.Instance.AddInkBall(InkBallPrefab, Team, this, Target);
                CurrFireCoolDown = FireCoolDown;
            }
        }

        /// <summary>
        /// Uses the same CurrFireCoolDown as FireCurrentTarget, so a shot from either method blocks
        /// the other until the cooldown expires.
        /// </summary>
        public virtual void FireToPosition(Vector3 position)
        {
            if(CurrFireCoolDown == 0)
            {
                GameManager.Instance.AddInkBall(InkBallPrefab, Team, this, position);
                CurrFireCoolDown = FireCoolDown;
            }
        }

        /// <summary>
        /// Returns a world direction taken from Body's axes, or for RADIAL a direction in the XZ
        /// plane at the current sweep angle.
        /// </summary>
        public Vector3 GetAutoFireDirection()
        {
            // Get firedirection depending on autofiredirection.
            Vector3 firedirection = Vector3.zero;

            if (autoDirection == GameConstants.UNIT_AUTOFIREDIRECTION.RIGHT)
            {
                firedirection = Body.transform.right;
            }
            else if (autoDirection == GameConstants.UNIT_AUTOFIREDIRECTION.LEFT)
            {
                firedirection = -Body.transform.right;
            }
            else if (autoDirection == GameConstants.UNIT_AUTOFIREDIRECTION.FORWARD)
            {
                firedirection = Body.transform.forward;
            }
            else if (autoDirection == GameConstants.UNIT_AUTOFIREDIRECTION.BACK)
            {
                firedirection = -Body.transform.forward;
            }
            else if (autoDirection == GameConstants.UNIT_AUTOFIREDIRECTION.RADIAL)
            {
                // Example: start 0 and end 90 with ping-pong give totalAngle 180, and at
                // RotationSpeed 90 the sweep lasts 2 s. After 0.5 s the fraction is 0.25 and
                // PingPong yields 45 degrees; after 1.5 s the fraction 0.75 folds back to 45 as
                // well.
                float totalAngle = (autoFireEndAngle - autoFireStartAngle) * (autoFirePingPong ? 2 : 1);
                //  Sec
                float duration = totalAngle / RotationSpeed;
                // AutoFire clamps the timer to duration, so exact equality marks the end of the
                // sweep and restarts it at zero.
                if (autoFireCurrAngle == duration)
                {
                    autoFireCurrAngle = 0;
                }
                float angle;
                if (autoFirePingPong)
                {
                    angle = PingPong(autoFireStartAngle, autoFireEndAngle, autoFireCurrAngle / duration);
                }
                else
                { 
                    angle = Mathf.Lerp(autoFireStartAngle, autoFireEndAngle, autoFireCurrAngle / duration);
                }
                // Angle 0 points along +X and 90 along +Z. The top team's vector is negated so its
                // sweep mirrors the bottom team's.
                firedirection = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), 0, Mathf.Sin(angle * Mathf.Deg2Rad)).normalized * (Team == GameConstants.ENTITY_TEAM.TOP_TEAM ? -1 : 1);
            }

            return firedirection;
        }
        
        /// <summary>
        /// Maps t in 0..1 to an out-and-back interpolation: t of 0 and 1 give a, 0.5 gives b, and
        /// the second half folds onto the first.
        /// </summary>
        public float PingPong(float a, float b, float t)
        {
            if (t > 0.5f)
            {
                t = 1f - t;
            }
            return Mathf.Lerp(a, b, t * 2) ;
        }

        /// <summary>
        /// The sweep timer advances before the canMoveAndShoot check, so it keeps running after
        /// game end even though nothing fires.
        /// </summary>
        public virtual void AutoFire()
        {
            float totalAngle = (autoFireEndAngle - autoFireStartAngle) * (autoFirePingPong ? 2 : 1);
            //  Sec
            float duration = totalAngle / RotationSpeed;
            autoFireCurrAngle = Mathf.Clamp(autoFireCurrAngle + Time.fixedDeltaTime, 0, duration);
            if(!canMoveAndShoot)
            {
                return;
            }
            if (CurrAutoFireCoolDown == 0)
            {
                Vector3 firedirection = this.GetAutoFireDirection();

                // The ink ball aims at a point autoFireRange along the direction, at a fixed
                // height. With a zero direction that point lies directly under the unit.
                Vector3 target = transform.position + firedirection * autoFireRange;
                target.y = -0.05f;
                GameManager.Instance.AddInkBall(InkBallPrefab, Team, this, target);
                CurrAutoFireCoolDown = autoFireFrequency;
            }
        }

        /// <summary>
        /// Runs once per physics step after spawning. With a target, the unit fires if the target
        /// is in range and chases it otherwise. Without one, it picks the nearest enemy, acting on
        /// it from the next step, or else advances.
        /// </summary>
        public virtual void Move()
        {
            // Requires NavMeshAgent. The agent is explicitly stopped here so it does not keep
            // following its last path.
            if(!canMoveAndShoot)
            {
                NavMeshAgent.isStopped = true;
                return;
            }
            NavMeshAgent.isStopped = false;
            if (Target != null)
            {
                // Squared distances avoid a square root; Range 2, for example, is compared against
                // 4.
                if (Utils.SqrDistance(transform.position.x, transform.position.z, Target.transform.position.x, Target.transform.position.z) <= Range * Range)
                {
                    // Clearing the velocity together with isStopped halts the agent within this
                    // step.
                    NavMeshAgent.velocity = new Vector3(0, 0, 0);
                    NavMeshAgent.isStopped = true;
                    Velocity = NavMeshAgent.velocity;
                    Vector3 targetLookAt = Target.transform.position;
                    // Aiming at a point at Body's own height keeps the turn horizontal.
                    targetLookAt.y = Body.transform.position.y;
                    Vector3 TargetDir = (targetLookAt - Body.transform.position);
                    Quaternion TargetRotation = Quaternion.LookRotation(TargetDir);
                    // Slerp with RotationSpeed times the step covers a fraction of the remaining
                    // turn each step: RotationSpeed 5 at a 0.02 s step closes 10% per step.
                    Body.transform.rotation = Quaternion.Slerp(Body.transform.rotation, TargetRotation, RotationSpeed * Time.fixedDeltaTime);
                    FireCurrentTarget();
                }
                else
                {
                    Vector3 movementTarget = new Vector3(Target.transform.position.x, 0, Target.transform.position.z);
                    NavMeshAgent.SetDestination(movementTarget);
                    Vector3 TargetDir = (movementTarget - Body.transform.position);
                    Quaternion TargetRotation = Quaternion.LookRotation(TargetDir);
                    Body.transform.rotation = Quaternion.Slerp(Body.transform.rotation, TargetRotation, RotationSpeed * Time.fixedDeltaTime);
                    Velocity = new Vector3(Target.transform.position.x - Body.transform.position.x, 0, Target.transform.position.z - Body.transform.position.z);
                    Debug.DrawLine(transform.position, transform.position + NavMeshAgent.desiredVelocity, Color.green);
                    Debug.DrawLine(transform.position, transform.position + (Velocity * 0.5f));
                    // Counts time spent chasing. Once it reaches
                    // TIME_BEFORE_CHANGING_TARGET_WHEN_OUT_OF_RANGE, the target is released and
                    // the next step selects again.
                    TimeSinceTargetNotInRange += Time.fixedDeltaTime;
                    if (TimeSinceTargetNotInRange >= GameConstants.TIME_BEFORE_CHANGING_TARGET_WHEN_OUT_OF_RANGE)
                    {
                        Target = null;
                        TimeSinceTargetNotInRange = 0;
                    }
                }
            }
            else
            {
                List <Unit> targets = GetEnemiesInRange();
                if (targets.Count > 0)
                {
                    // Sorts by squared XZ distance so the nearest enemy comes first.
                    targets.Sort((Unit u1, Unit u2) => Utils.SqrDistance(transform.position.x, transform.position.z, u1.transform.position.x, u1.transform.position.z) - Utils.SqrDistance(transform.position.x, transform.position.z, u2.transform.position.x, u2.transform.position.z) < 0 ? -1 : 1);
                    Target = targets[0];
                }
                else
                {
                    // With no enemy in reach, the unit heads straight along its own x toward the z
                    // of its team's objective.
                    Vector3 target = new Vector3(transform.position.x, Body.position.y, GameManager.Instance.GetObjective(Team).position.z);
                    NavMeshAgent.SetDestination(target);
                    Vector3 TargetDir = (target - Body.transform.position);
                    Quaternion TargetRotation = Quaternion.LookRotation(TargetDir);
                    Body.transform.rotation = Quaternion.Slerp(Body.transform.rotation, TargetRotation, RotationSpeed * Time.fixedDeltaTime);
                }
            }

            Debug.DrawLine(transform.position, transform.position + NavMeshAgent.velocity, Color.red);
        }

        /// <summary>
        /// Draws a flat circle of radius FieldOfView in local space using 51 points over 50 steps
        /// of 2π/50, so the last point lands on the first and closes the loop. Needs the
        /// LineRenderer fetched in Start.
        /// </summary>
        public void DrawFieldOfView()
        {
            Color lineColor = new Color(0.5f, 0.5f, 0.5f, 1);
            LineRenderer.startColor = lineColor;
            LineRenderer.endColor = lineColor;
            LineRenderer.startWidth = 0.05f;
            LineRenderer.endWidth = 0.05f;
            LineRenderer.positionCount = 51;
            LineRenderer.useWorldSpace = false;

            float deltaTheta = (float)(2.0 * Mathf.PI) / 50;
            float theta = 0f;

            for (int i = 0; i < 51; i++)
            {
                float x = FieldOfView * Mathf.Cos(theta);
                float y = FieldOfView * Mathf.Sin(theta);
                Vector3 pos = new Vector3(x, 0, y);
                LineRenderer.SetPosition(i, pos);
                theta += deltaTheta;
            }
        }

        public void RefreshHealth()
        {
            if (UnitCanvas)
            {
                UnitCanvas.UpdateHealthUI(Health, MaxHealth);
            }
        }

        public void TakeDamage(float value)
        {
            //S'il est encore en cours de spawn, il n'est pas affecter.
            if (IsSpawning || isDied)
                return;
            
            // At or below zero the unit dies instead of updating its health bar. The check above
            // ignores any damage that arrives after death.
            Health -= value;
            if (Health <= 0)
            {
                Die();
            }
            else
            {
                RefreshHealth();
            }
        }

        /// <summary>
        /// After disabling outlines, playing the explosion and running Entity's Die, the unit is
        /// removed from GameManager's list so GetEnemiesInRange no longer sees it. Requires a main
        /// camera that has a CameraShake component.
        /// </summary>
        public override void Die()
        {
            Component[] comps = GetComponentsInChildren<Outline>();
            foreach(Outline c in comps)
            {
                c.enabled = false;
            }
            FGSoundManager.instance.Play("Boom");
            this.BroadcastMessage("Explode");
            base.Die();
            Camera.main.GetComponent<CameraShake>().shaketrue = true;
            GameManager.Instance.GetUnits().Remove(this);
        }

        /// <summary>
        /// Halts movement and shooting for the rest of the match by clearing canMoveAndShoot.
        /// </summary>
        public override void OnEndGame(GameConstants.ENTITY_TEAM winner)
        {
            base.OnEndGame(winner);
            canMoveAndShoot = false;
        }
        /// <summary>
        /// Unity editor callback that runs when the component is added or reset; it restores the
        /// default splash scale.
        /// </summary>
        private void Reset()
        {
            this.SplashScale = 1.0f;
        }
    }
}
