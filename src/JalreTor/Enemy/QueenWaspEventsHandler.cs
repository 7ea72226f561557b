using TMPro;
using UnityEngine;

namespace JalreTor.Enemy
{
    public class QueenWaspEventsHandler : MonoBehaviour
    {
        [SerializeField] private QueenWaspBehavior queenWasp;
        
        /// <summary>
        /// Relays the call to the queenWasp reference set in the Inspector.
        /// </summary>
        public void Shoot()
        {
            queenWasp.Shoot();
        }
    }
}
