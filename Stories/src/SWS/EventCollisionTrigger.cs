/*
 * Raises a UnityEvent on trigger or collision entry, each gated by its own flag, and offers
 * ApplyForce for an explosion around this object.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SWS
{
    public class EventCollisionTrigger : MonoBehaviour
    {

        public UnityEvent myEvent;

        public bool onTrigger = true;
        public bool onCollision = true;

        void OnTriggerEnter(Collider other)
        {
            if (!onTrigger)
                return;

            myEvent.Invoke();
        }

        void OnCollisionEnter(Collision other)
        {
            if (!onCollision)
                return;

            myEvent.Invoke();            
        }

        /// <summary>
        /// Every collider within 5 units that has a navMove gets it stopped, its NavMeshAgent
        /// disabled and its collider made solid before the force is applied. Any Rigidbody found,
        /// this object's included if it has one, then gets an explosion force with an upwards
        /// modifier of 100.
        /// </summary>
        public void ApplyForce(int power)
        {
            Vector3 pos = transform.position;
            float radius = 5.0F;

            Collider[] hitColliders = Physics.OverlapSphere(pos, radius);
            foreach (Collider hit in hitColliders)
            {
                navMove move = hit.GetComponent<navMove>();
                if (move != null)
                {
                    move.Stop();
                    hit.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
                    hit.isTrigger = false;
                }

                Rigidbody rb = hit.GetComponent<Rigidbody>();
                if (rb != null)
                    rb.AddExplosionForce(power, pos, radius, 100);
            }
        }

    }

}
