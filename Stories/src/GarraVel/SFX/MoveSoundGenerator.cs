/*
 * Plays a looped sound on the GameObject's SoundSource while it moves, and a one-shot sound when
 * it collides. Movement is measured as the position change between physics steps, and the
 * collision check reads the Rigidbody's velocity.
 */
namespace GarraVel.SFX
{
    using UnityEngine;

    public class MoveSoundGenerator : MonoBehaviour
    {
        [SoundIDEnum]
        public string sound;
        [SoundIDEnum]
        public string collisionSound;
        protected Vector3 lastPosition;
        protected SoundSource source;
        protected bool isPlaying;
        protected Rigidbody rigid;

        private void Start()
        {
            lastPosition = transform.position;
            source = GetComponent<SoundSource>();
            rigid = GetComponent<Rigidbody>();
        }

        private void FixedUpdate()
        {
            Vector3 delta = transform.position - lastPosition;
            // Starts above 0.003 units per step but stops only at or below 0.001. A step between
            // the two keeps the current state, so the sound does not toggle on every step.
            if (delta.magnitude > 0.003f)
            {
                if (isPlaying == false)
                {
                    source.PlayLoopedSound(sound);
                    isPlaying = true;
                }
            }
            else if (delta.magnitude <= 0.001f && isPlaying == true)
            {
                source.StopSound(sound);
                isPlaying = false;
            }
            lastPosition = transform.position;
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (rigid == null || collisionSound == SFXUtils.EnumToString(SoundID.NONE) || source == null)
            {
                return;
            }

            foreach (ContactPoint contact in collision.contacts)
            {
                Vector3 normal = contact.normal;
                // Contacts facing mostly up, such as landing on a floor, are ignored unless the
                // body is moving steeply down. A velocity direction with y of -0.8 plays the
                // sound; -0.3 does not.
                if (normal.y >= 0.9f)
                {
                    Vector3 normalVelocity = rigid.velocity;
                    if (normalVelocity.normalized.y > -0.6f)
                    {
                        continue;
                    }
                }

                // Plays once for each contact point that passes, so one collision with several
                // contacts can play the sound several times.
                source.PlaySound(collisionSound, true);
            }
        }
    }
}
