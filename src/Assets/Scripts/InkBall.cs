/*
 * Moves a projectile either toward a live Unit, re-aiming each frame at its body, or toward a
 * fixed point, and adds a per-frame vertical arc. It bursts when it reaches the fixed point,
 * touches its target unit, or drops below the map. The burst paints a splash in the shooter's
 * colour, damages Units of other teams in range, removes the ball from GameManager's list and
 * destroys it. The Exploded flag makes sure the burst happens at most once.
 */
using System.Collections;
using UnityEngine;


namespace SplashRoyale {
public class InkBall : MonoBehaviour {
    public float Speed;
    public Vector3 Velocity;
    public Unit Target;
    public Vector3 targetPosition;
    public float GravityY = 0.0001f;
    public float InitialYVelocity = 0.01f;
    public Unit Shooter;

    public float explodeRadius = 1f;
    public bool Exploded { get; private set; }
    /// <summary>
    /// Set in Start only when a target unit was given.
    /// </summary>
    private bool targetingUnit = false;

    public void Start() {
        FGSoundManager.instance.Play("Shot");
        if (Target != null) {
            targetingUnit = true;
        } else {
            // color trail line here
            GetComponent<TrailRenderer>().startColor = GameConstants.GetSplashColor(GameManager.Instance.GetPlayer(Shooter.Team).SplashColor);
            GetComponent<TrailRenderer>().endColor = GameConstants.GetSplashColor(GameManager.Instance.GetPlayer(Shooter.Team).SplashColor);
        }
    }

    public void Update() {
        if (Target != null) {
            Velocity = Target.Body.position - transform.position;
            targetPosition = Target.Body.position;
        } else {
            Velocity = targetPosition - transform.position;
            // Reaching within 0.1 units of the fixed point counts as arrival.
            if (Velocity.sqrMagnitude <= 0.1f * 0.1f) {
                Explode();
                return;
            }
        }

        // Horizontal step per frame is Speed scaled by frame time, whatever the distance left.
        Velocity = Velocity.normalized * Speed * Time.deltaTime;

        transform.position += Velocity;

        // Vertical lift is applied per frame without frame-time scaling. Example: starting at 0.01
        // and losing 0.0001 each frame, the ball rises for 100 frames and then falls.
        transform.position += new Vector3(0, InitialYVelocity, 0);
        InitialYVelocity -= GravityY;

        if (transform.position.y < GameManager.Instance.map.transform.position.y) {
            Explode();
        }
    }

    public void OnTriggerEnter(Collider other) {
        if (Target != null && other.gameObject.Equals(Target.gameObject) && !Exploded) {
            Explode();
        }
    }

    public void Explode() {
        // Checked here and again in the routine, so both trigger and arrival can call Explode
        // safely.
        if (Exploded) return;

        // The routine contains no yield before it ends, so it runs to completion inside this call,
        // hosted by GameManager.
        GameManager.Instance.StartCoroutine(RoutineExplode());
    }

    IEnumerator RoutineExplode() {
        if (this == null || Exploded) yield break;
        Exploded = true;
        SplatMakerExample.Splash(new Vector3(transform.position.x, 0,
                                             transform.position.z), Random.Range(0f, 360f), Shooter.SplashScale, GameManager.Instance.GetPlayer(Shooter.Team).SplashColor);
        // Radius grows with the shooter's splash scale; allies of the shooter take no damage.
        Collider[] cols = Physics.OverlapSphere(transform.position, explodeRadius * Shooter.SplashScale);
        foreach (Collider col in cols) {
            Unit unit = col.gameObject.GetComponent<Unit>();
            if (unit == null) {
                continue;
            }
            if (unit.Team != Shooter.Team) {
                unit.TakeDamage(Shooter.BaseDamage);
            }
        }
        GameManager.Instance.GetInkBalls().Remove(this);
        Destroy(this.gameObject);
    }
} }
