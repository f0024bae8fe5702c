/*
 * Copies another transform's position every LateUpdate while following is on. Teleport does a
 * single copy on demand and does nothing without a target.
 */
using UnityEngine;

namespace SplashRoyale
{
    /// <summary>
    /// Keeps this transform on the position of another one
    /// </summary>
    public class TransformFollower : MonoBehaviour
    {
        public Transform transformToFollow;
        /// <summary>
        /// Turning this off stops the per-frame copy, but Teleport still works.
        /// </summary>
        [SerializeField] bool follow = true;

        public void SetFollow(bool follow)
        {
            this.follow = follow;
        }

        public void Teleport()
        {
            if (transformToFollow != null)
            {
                transform.position = transformToFollow.position;
            }
        }

        void LateUpdate()
        {
            if (follow)
            {
                Teleport();
            }
        }
    }
}
