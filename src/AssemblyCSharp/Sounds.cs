/*
 * Plays sound effects by subscribing, in Start, to events on the bird, princess, rat and gameplay
 * singletons, and sending each event's clip to a pool of 32 audio sources. Awake fills the pool
 * with copies of referenceSource, so that field must be set before Awake runs. PlaySound takes the
 * sources in turn, so the 33rd sound reuses the first source and replaces whatever that source was
 * playing. The rat's dash keeps the index of the source it used, and its dash-end event stops that
 * source.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class Sounds : MonoBehaviour {

		public AudioClip BirdScreamPeaceful;
		public AudioClip BirdScreamHostile;
		public AudioClip BirdHit;
		public AudioClip CharacterHurt;
		public AudioClip RatHurt;
		public AudioClip RatDash;
        public AudioClip ItemPickup;
        public AudioClip PrinceFix;

        /// <summary>
        /// Cloned sources, reused in round-robin order by PlaySound.
        /// </summary>
        private AudioSource[] sourcePool = new AudioSource[SOURCE_COUNT];
        private int lastAudioSource;
        private const int SOURCE_COUNT = 32;

        public AudioSource referenceSource;

        public void Awake() {
			for (int i = 0; i < SOURCE_COUNT; ++i) {
				this.sourcePool[i] = Instantiate(referenceSource);
			}
        }

        /// <summary>
        /// Returns the index of the source it used, then moves the cursor on. For example, with the
        /// cursor at 31 it plays on source 31 and wraps the cursor to 0.
        /// </summary>
        private int PlaySound(AudioClip sound, Vector2 position) {
			var source = this.sourcePool[this.lastAudioSource];
			var lastAudioSource = this.lastAudioSource;
			this.lastAudioSource = (this.lastAudioSource + 1) % SOURCE_COUNT;
			source.clip = sound;
			source.transform.position = position;
			source.Play();
			return lastAudioSource;
        }

        public void Start() {
			Bird.Instance.OnScream += () => {
				// The bird's state at the moment of the scream decides the clip, so a scream
				// raised during an attack sounds hostile.
				if (Bird.Instance.state == Bird.BirdState.Attack) {
					PlaySound(BirdScreamHostile, Bird.Instance.transform.position);
				} else {
					PlaySound(BirdScreamPeaceful, Bird.Instance.transform.position);
				}
			};

			Bird.Instance.OnPeck += () => {
				PlaySound(BirdHit, Bird.Instance.transform.position);
			};

			Princess.Instance.OnHurted += (p) => {
				// Only the Bumping phase of a princess hurt plays a sound; other phases are
				// ignored.
				if (p == Princess.HurtPhase.Bumping) {
					PlaySound(CharacterHurt, Princess.Instance.transform.position);
				}
			};

            Rat.Instance.OnHurted += () => {
                PlaySound(RatHurt, Rat.Instance.transform.position);
            };

            // Keeps the index of the source playing the dash clip, so the matching OnDashEnd can
            // stop that same source.
            Rat.Instance.OnDash += () => ratDash = PlaySound(RatDash, Rat.Instance.transform.position);
            Rat.Instance.OnDashEnd += () => sourcePool[ratDash].Stop();


            Princess.Instance.OnTakeItem += t => {
                PlaySound(ItemPickup, Princess.Instance.transform.position);
            };

            Gameplay.Instance.OnPrinceFix += () => {
                PlaySound(PrinceFix, Princess.Instance.transform.position);
            };
        }

        /// <summary>
        /// Pool index of the source last used for the rat dash; set by OnDash and read by
        /// OnDashEnd.
        /// </summary>
        int ratDash;
    }

}
