/*
 * Drives an enemy bird as a state machine that advances once per frame. Update asks GetState for
 * the high-level state. GetState keeps any state other than None, so each behaviour runs until it
 * calls ResetState, and on the next frame a new state is chosen from whether the princess took the
 * seed and whether she uses the thread. Each behaviour is a closure built by the Init methods,
 * with its own phase and timer in captured locals. Those timers advance by Time.deltaTime and are
 * normalised with InverseLerp, so a phase ends on the frame its t reaches exactly 1. The OnScream,
 * OnScreamEnd, OnPeck and OnCry events let the sprite and sound components react, and a hit from
 * BirdDamageZone forces the HurtedByTooth state.
 */
using System;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using AssemblyCSharp;


public class Bird : MonoBehaviour {
	public enum BirdState {
		None,
		EatingTheSeed,
		WaitingSomewhere,
		Attack,
		HurtedByTooth,
        SearchingForThreadedPrincess,
    }

    /// <summary>
    /// Set in Awake, so other components can read it from their Start methods, which run after
    /// every Awake.
    /// </summary>
    public static Bird Instance { get; private set; }

    /// <summary>
    /// Seconds spent in the current high-level state; Update sets it back to 0 on the frame the
    /// state changes.
    /// </summary>
    private float stateTimer;
    public BirdState state = BirdState.EatingTheSeed;

    private Collider2D beakCollider;

    public Action OnScream;
    public Action OnScreamEnd;
    public Action OnPeck;
    public BirdInputs Inputs = new BirdInputs();

    void Awake()
    {
        StartZone.OnBirdStart += p => this.transform.position = p; // position can be altered, but NEVER rotation in this case!
        
        Instance = this;
        beakCollider = GetComponent<Collider2D>();
        // The beak collider starts off. It is switched on only near the end of a peck or a dive,
        // and ResetState switches it off again.
        beakCollider.enabled = false;
        InitMovements();
    }

    void Start() {
		// Damage interrupts any sequence. The state is set directly, bypassing GetState, which
		// keeps any state other than None. The interrupted closures are built again, so they
		// start afresh afterwards.
		BirdDamageZone.Instance.Damaged += () => {
			ResetState ();
			InitSeedEating ();
			InitSearchThreadPrincess ();
			InitWaiting ();
			state = BirdState.HurtedByTooth;
		};
	}

	private Action<BirdState> DoAttack;
	private Action EatTheSeed;
	private Action WaitSomewhere;
	private Action Cry;

    private Action SearchingForThreadedPrincess;

    public Action OnCry;

    void Update() {
        // The constants passed here mean 1 second of walking and no other obstacles. So, once the
        // seed is taken, the bird attacks or searches only if WaitPlayerOutsideTime is below 1.
        // For example, a value of 0.5 gives 1 > 0.5 and an attack or search; a value of 2 gives
        // WaitingSomewhere every time.
        var newState = GetState(state, stateTimer, 1f, Inputs.WaitPlayerOutsideTime, 
            Gameplay.Instance.PrincessTookSeed, 0f, true, Gameplay.Instance.PrincessUsesThread);

		stateTimer = (state != newState) ? 0f : stateTimer + Time.deltaTime;
        BirdState prevState = state;
		state = newState;

		if (state == BirdState.EatingTheSeed) {
			EatTheSeed();
		} else if (state == BirdState.WaitingSomewhere) {
			WaitSomewhere ();
		} else if (state == BirdState.Attack) {
			// The previous state is passed so that DoAttack restarts at its Spot phase on the
			// first frame of a new attack.
			DoAttack (prevState);
		} else if (state == BirdState.HurtedByTooth) {
			Cry ();
		} else if (state == BirdState.SearchingForThreadedPrincess) {
            SearchingForThreadedPrincess();
        }
    }

    /// <summary>
    /// Setting None lets GetState choose a new state on the next frame. The beak collider is
    /// switched off so the bird cannot hit while it is idle.
    /// </summary>
    private void ResetState() {
		state = BirdState.None;
        beakCollider.enabled = false;
    }

	/// <summary>
	/// Only the first argument, the two times compared with each other and the three flags are
	/// used; timeFromCurrentState is ignored. The result is a pure function of these inputs.
	/// </summary>
	private static BirdState GetState(BirdState currentState,
		float timeFromCurrentState, 
		float timePrincessWalkingSomewhere,
		float waitingForAppearTimer, 
		bool playerTookSeeds, 
		float timePrevObstacleAppears, 
		bool noOtherObstacles,
        bool princessUsesThread) {

		// A running behaviour is never interrupted here; only ResetState, or the damage handler,
		// ends it.
		if (currentState != BirdState.None) {
			return currentState;
		}

		// simple state => just need a wait before shift to another state
		if (playerTookSeeds) {
			if (timePrincessWalkingSomewhere > waitingForAppearTimer) {
				if (noOtherObstacles || timePrevObstacleAppears > 10f /* 10s*/) {
                    if (princessUsesThread) {
                        return BirdState.SearchingForThreadedPrincess;
                    } else {
                        return BirdState.Attack;
                    }
				}
			}
			return BirdState.WaitingSomewhere;
		} else {
			return BirdState.EatingTheSeed;
		}
	}

    /// <summary>
    /// Must run in Awake, before the first Update, because Update calls these delegates without a
    /// null check.
    /// </summary>
    private void InitMovements() {
		InitSeedEating ();
		InitAttack ();
		InitCrying ();
        InitSearchThreadPrincess();
        InitWaiting();
    }

	private void InitSeedEating() {
		SeedEatingState s = SeedEatingState.Spot;
		// A value of -1 means the sequence has not started. On the next call the bird is placed 10
		// units above the seed.
		float s_timer = -1f;
		float beforeSpotShiftY = 10f;
		float beforePeckShiftY = 4f;
		Vector3 initialPosition = Vector3.zero;

		EatTheSeed = () => {
			if (s_timer == -1f) {
				s = SeedEatingState.Spot;
				s_timer = 0f;
				transform.position = Seed.Instance.transform.position + new Vector3 (0f, beforeSpotShiftY, 0f);
				initialPosition = transform.position;
			}

			if (s == SeedEatingState.Spot) {
				s_timer += Time.deltaTime;
				var t = Mathf.InverseLerp (0f, Inputs.EatSpotTime, s_timer);
				// Spot descends 10 - 4 = 6 units, ending 4 above the seed. Peck measures from
				// there, so it ends on the seed itself.
				transform.position = initialPosition - new Vector3 (0f, (beforeSpotShiftY - beforePeckShiftY) * t, 0f);

				// InverseLerp clamps its result, so t lands exactly on 1 once the timer reaches
				// the duration. When both ends are 0 it returns 0, so each duration must be
				// positive for its phase to end.
				if (t == 1f) {
                    s_timer = 0f;
                    initialPosition = transform.position;
                    s = SeedEatingState.WaitBeforePeck;                    
                }
			} else if (s == SeedEatingState.WaitBeforePeck) {
				s_timer += Time.deltaTime;
				var t = Mathf.InverseLerp (0f, Inputs.EatBeforePeckWaitTime, s_timer);

				if (t == 1f) {
					s_timer = 0f;
                    // The draw is 0 to 99. With p < EatScreamRandomness, a value of 30 screams 30
                    // times in 100, and 0 never screams.
                    var p = UnityEngine.Random.Range(0, 100);
					if (p < Inputs.EatScreamRandomness) {
                        s = SeedEatingState.Scream;
                        OnScream();
					} else {
						s = SeedEatingState.Peck;
					}
				}
			} else if (s == SeedEatingState.Scream) {
				s_timer += Time.deltaTime;
				var t = Mathf.InverseLerp (0f, Inputs.EatScreamTime, s_timer);
				if (t == 1f) {
                    OnScreamEnd();
					s_timer = 0f;
					s = SeedEatingState.Peck;
				}
			} else if (s == SeedEatingState.Peck) {
				s_timer += Time.deltaTime;
				var t = Mathf.InverseLerp (0f, Inputs.EatPeckTime, s_timer);
                transform.position = initialPosition - new Vector3(0f, beforePeckShiftY * t, 0f);

                if (t == 1f) {
                    OnPeck?.Invoke();
                    // The collider is switched on only when the beak reaches the seed; ResetState
                    // switches it off at the end of the retreat.
                    beakCollider.enabled = true;
                    initialPosition = transform.position;
                    s_timer = 0f;
                    s = SeedEatingState.Retreat;
                }
			} else if (s == SeedEatingState.Retreat) {
				s_timer += Time.deltaTime;
				var t = Mathf.InverseLerp (0f, Inputs.EatRetreatTime, s_timer);
				// The retreat rises 10 units from the seed, back to the height where the Spot
				// phase began.
				transform.position = initialPosition + new Vector3 (0f, beforeSpotShiftY * t, 0f);

                if (t == 1f) {
                    // Restoring the -1 marker makes the next entry into this state start again
                    // from above the seed.
                    s_timer = -1f;
                    ResetState();
                }
            }
		};
	}

    /// <summary>
    /// The Spot phase places the bird 10 units above the princess and records where she stands at
    /// that moment as the dive target. The dive then goes to that recorded point even if she has
    /// moved.
    /// </summary>
    void InitAttack() {
		AttackState s = AttackState.Spot;
		float s_timer = 0f;
        Vector3 attackStartPosition = Vector3.zero;
        Vector3 attackTargetPosition = Vector3.zero;

        Action<AttackState> setAttackPhase = (newState) => {
            s = newState;
            s_timer = 0f;
            if (s == AttackState.Spot) {
                transform.position = Princess.Instance.transform.position + new Vector3 (0f, 10f, 0f);
                attackStartPosition = transform.position;
                attackTargetPosition = Princess.Instance.transform.position;
            }
        };

        DoAttack = (prevState) => {
            if (prevState != BirdState.Attack) {
                setAttackPhase(AttackState.Spot);
			}

			if (s == AttackState.Spot) {
				s_timer += Time.deltaTime;
				if (s_timer >= Inputs.AttackSpotTime) {
                    setAttackPhase(AttackState.Attack);
                    // This draw makes the dive start with a scream 60 times in 100.
                    if (UnityEngine.Random.Range(0f, 100f) < 60f) {
                        OnScream();
                    }
                }
			} else if (s == AttackState.Attack) {
				s_timer += Time.deltaTime;
				var t = Mathf.InverseLerp (0f, Inputs.AttackTime, s_timer);
                transform.position = Vector3.Lerp(attackStartPosition, attackTargetPosition, t); 
                // The beak can hit only during the last 9% of the dive, for example in the last
                // 0.09 s of a 1 s AttackTime.
                if (t >= 0.91f && !beakCollider.enabled) {
					beakCollider.enabled = true;
				}

                if (t == 1f) {
                    OnPeck?.Invoke();                 
                    setAttackPhase(AttackState.BeforeReatreat);
                }
			} else if (s == AttackState.BeforeReatreat) {
				// Switched off on every frame of this pause, so the hit window is limited to the
				// end of the dive.
				beakCollider.enabled = false;
				s_timer += Time.deltaTime;
				if (s_timer >= Inputs.AttackBeforeRetreatTime) {
					setAttackPhase(AttackState.Retreat);
				}
			} else if (s == AttackState.Retreat) {
				s_timer += Time.deltaTime;
				var t = Mathf.InverseLerp (0f, Inputs.AttackRetreatTime, s_timer);

                transform.position = Vector3.Lerp(attackTargetPosition, attackStartPosition, t);

                if (t == 1f) {
					ResetState();
				}
                // Raised on every frame of the retreat, including the frame that calls ResetState.
                OnScreamEnd();
            }
		};
	}

    /// <summary>
    /// The bird rises 14 units over CryingRetreatTime, screaming until the rise ends, then stays
    /// still for CryingWaitTime before it resets. OnCry is raised once on each entry and starts the
    /// sprite's colour flash.
    /// </summary>
    void InitCrying() {
		CryingState s = CryingState.Retreat;
		float s_timer = -1f;
        Vector3 startPosition = Vector3.zero;
        float offset = 14f;

        Cry = () => {
			if (s_timer == -1f) {
				s_timer = 0f;
				s = CryingState.Retreat;
				startPosition = transform.position;
				OnCry();
			}

			if (s == CryingState.Retreat) {
                // The timer is 0 only on the first frame after entry, because it is incremented
                // just below; that frame is where the scream starts.
                if (s_timer == 0f) {
                    OnScream();
                }
                s_timer += Time.deltaTime;
				var t = Mathf.InverseLerp (0f, Inputs.CryingRetreatTime, s_timer);
                transform.position = new Vector3(
                    startPosition.x,
                    startPosition.y + offset * t,
                    startPosition.z
                );				
                if (t == 1f) {
					s_timer = 0f;
                    s = CryingState.Wait;
                    OnScreamEnd();
                }
			} else if (s == CryingState.Wait) {
				s_timer += Time.deltaTime;
				var t = Mathf.InverseLerp (0f, Inputs.CryingWaitTime, s_timer);
				if (t == 1f) {
					s_timer = -1f;
					ResetState();
				}
			}
		};
	}

    /// <summary>
    /// Each call to this state makes one glide toward a random point near the princess and then
    /// resets. If she still uses the thread, GetState picks the search again, and the next step
    /// starts from wherever the last one ended.
    /// </summary>
    void InitSearchThreadPrincess() {
        float s_timer = -1f;
        Vector3 startPosition = Vector3.zero;
        Vector3 searchTarget = Vector3.zero;

        SearchingForThreadedPrincess = () => {
            if (s_timer == -1f) {
                s_timer = 0f;
                startPosition = transform.position;
                // onUnitSphere is a 3D unit direction, so scaling it by 5 moves the target by at
                // most 5 units in x and y.
                searchTarget = Princess.Instance.transform.position + UnityEngine.Random.onUnitSphere * 5f;
            }
            s_timer += Time.deltaTime;
            var t = Mathf.InverseLerp(0f, Inputs.SearchStepTime, s_timer);
            transform.position = Vector3.Lerp(startPosition, searchTarget, t);
            if (t == 1f) {
                s_timer = -1f;
                ResetState();
            }
        };
    }
    
    /// <summary>
    /// The bird stays where it is for WaitPlayerOutsideTime, then a new state is chosen.
    /// </summary>
    void InitWaiting() {
        // Shared by every visit to this state; it is cleared only when the wait completes or when
        // the damage handler rebuilds the closure.
        float s_timer = 0f;

        WaitSomewhere = () => {
            s_timer += Time.deltaTime;
            if (s_timer >= Inputs.WaitPlayerOutsideTime) {
                s_timer = 0f;
                ResetState();
            }
        };
    }

    private enum AttackState {
        Spot,
        Attack,
        BeforeReatreat,
        Retreat,
        Scream
    }

    private enum SeedEatingState {
        Spot,
		Scream,
		WaitBeforePeck,
        Peck,
        Retreat
    }

    private enum CryingState {
        Retreat,
        Wait
    }

    /// <summary>
    /// Serialized so these values can be set in the Unity inspector. The times are in seconds,
    /// because they are compared with sums of Time.deltaTime.
    /// </summary>
    [Serializable]
    public class BirdInputs {
		public float WaitPlayerOutsideTime;

        [Header("Attack")]
        public float AttackSpotTime;
        public float AttackTime;
        public float AttackBeforeRetreatTime;
        public float AttackRetreatTime;
        public float HurtedByToothTime;

		[Header("Eat the seed")]
        public float EatSpotTime;
        public float EatScreamTime;
        public float EatPeckTime;
		public float EatBeforePeckWaitTime;
        public float EatRetreatTime;
		/// <summary>
		/// Chance of a scream before a peck, in percent: 0 never screams and 100 always does.
		/// </summary>
		public float EatScreamRandomness;

		[Header("Crying")]
        public float CryingRetreatTime;
        public float CryingWaitTime;

        [Header("Search")]
        public float SearchStepTime;
    }
}
