/*
 * Each frame, moves this object to the static player's position plus an Inspector offset, but only
 * while a player exists.
 */
using UnityEngine;

namespace JalreTor
{
    public class FollowPlayerBehavior : MonoBehaviour
    {
        [SerializeField] Vector3 offset;

        private void Update()
        {
            if (PlayerBehavior.Player != null)
            {
                transform.position = PlayerBehavior.Player.transform.position + offset;
            }
        }
    }
}
