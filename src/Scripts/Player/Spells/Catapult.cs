/*
 * Launches a missile from a fixed origin that depends on the team, along a ballistic arc that
 * peaks at height h. On its first collision it damages enemy units within Range, paints a splash
 * in the team colour and destroys itself. Summon places the object and sets its Rigidbody
 * velocity, and physics carries it from there.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SplashRoyale
{
    internal class Catapult : Spell
    {
        /// <summary>
        /// Peak height above the launch point; it must be positive for the square roots in
        /// CalculateVelocity.
        /// </summary>
        public float h;
        public float Range;
        public float Damage; 

        public Vector3 bottomTeamOrigin = new Vector3(-100, 2, -6); 
        public Vector3 topTeamOrigin = new Vector3(-100, 2, 6);

        public Transform childMissile;

        [Header("Editor")]
        public bool DisplayRange;

        void Start()
        {


            FGSoundManager.instance.Play("Bomb");
        }

        void Update()
        {
        }
        
        public override void SetLevel(int level)
        {
            base.SetLevel(level);
            // Scales the current Damage, so each call compounds on the last; levels count from 1,
            // and level 1 reads entry 0.
            Damage = Damage * EntityManager.Instance.CardsLevelInfo[level-1].DamageMultiplier;
        }
        

        public override void Summon(Vector3 pTarget)
        {
            pTarget.y = 0;

            Vector3 initialVelocity = CalculateVelocity(pTarget, Team == GameConstants.ENTITY_TEAM.BOTTOM_TEAM ? bottomTeamOrigin : topTeamOrigin, 0.75f);
            transform.position = Team == GameConstants.ENTITY_TEAM.BOTTOM_TEAM ? bottomTeamOrigin : topTeamOrigin;
            transform.rotation = Quaternion.identity;

            if(Team == GameConstants.ENTITY_TEAM.TOP_TEAM)
            {
                // Negates the x component of the missile's local rotation when it belongs to the
                // top team.
                childMissile.localRotation = new Quaternion(-childMissile.localRotation.x, childMissile.localRotation.y, childMissile.localRotation.z, childMissile.localRotation.w);
            } 

            GetComponent<Rigidbody>().velocity = initialVelocity;
        }

        public Vector3 CalculateVelocity(Vector3 pTarget, Vector3 origin, float time)
        {
            float gravity = Physics.gravity.y;
            float displacementY = pTarget.y - origin.y;
            Vector3 displacementXZ = new Vector3(pTarget.x - origin.x, 0, pTarget.z - origin.z);
            // The vertical speed sqrt(-2gh) is exactly enough to rise h before gravity stops it.
            Vector3 velocityY = Vector3.up * Mathf.Sqrt(-2*gravity*h);
            // Horizontal speed is distance divided by total flight time: the rising time
            // sqrt(-2h/g) plus the falling time sqrt(2(dy-h)/g). With g of -9.81, h of 5 and a
            // drop of 2, that is about 1.01 s plus 1.19 s.
            Vector3 velocityXZ = displacementXZ / (Mathf.Sqrt(-2*h/gravity) + Mathf.Sqrt(2*(displacementY - h)/gravity));

            return velocityXZ + velocityY;
        }

        private void OnCollisionEnter(Collision collision)
        {
            List<Unit> units = GameManager.Instance.GetUnits();

            // Missile effect
            foreach (Unit unit in new List<Unit>(units))
            {
                if(unit.Team != Team )
                {
           
                    // Compares the squared horizontal distance with Range squared, which avoids a
                    // square root and ignores height.
                    if (Utils.SqrDistance(transform.position.x, transform.position.z, unit.transform.position.x, unit.transform.position.z) <= Range * Range)
                        unit.TakeDamage(Damage);
                }
            }

            SplatMakerExample.Splash(transform.position, UnityEngine.Random.Range(0.0f, 360f), 3, GameManager.Instance.GetPlayer(Team).SplashColor);
            Destroy(gameObject);
        }
    }
}
