using UnityEngine;
using System.Collections;

/// <summary>
/// Controls the behaviors of an enemy within the game. 
/// </summary>
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(CapsuleCollider))]
public class EnemyController2D : MonoBehaviour
{
	/// <summary>
	/// Possible behaviors for this enemy when the player is not within the viewable area.  These states determine how the enemy moves around the level when not chasing the target. 
	/// </summary>
	public enum AITypes {
		wander,	//	the ai will route around for the level until it sees the player
		guard,	//	the ai will stay in a general area and won't leave until it sees the player
		patrol	//	the ai will follow a set path until it sees the player
	}
	
	public AITypes AIType;
	
	/// <summary>
	/// A list of sound effects the ai will randomly pull from while wandering around the level. 
	/// </summary>
	public AudioClip[] WanderingSounds;
	
	/// <summary>
	/// A list of sound effects the ai will randomly pull from when it kills the player.
	/// </summary>
	public AudioClip[] DeathSounds;
	
	/// <summary>
	/// A list of sound effects the ai will randomly pull from when it senses the player, right before it it starts chasing. 
	/// </summary>
	public AudioClip[] ChaseAnticipationSounds;
	
	/// <summary>
	/// A list of sound effects the ai will randomly pull from when it idling around the the level. 
	/// </summary>
	public AudioClip[] IdlingSounds;

	/// <summary>
	/// A list of sound effects the ai will randomly pull from when it chases after the player. 
	/// </summary>
	public AudioClip[] ChasingSounds;
	
	/// <summary>
	/// Enabling this will cause the AI to increase/decrease the pitch of all sound being played by a random value each time a sound is played.  This can effectively hide that the sounds are being reused.  
	/// </summary>
	public bool usePitchRandomizer = false;

	public float soundEffectPitchRandomness = 0.2f;

	/// <summary>
	/// The rate the AI will turn while moving or changing direction.
	/// </summary>
	public float rotationSmoothing = 5f;

	/// <summary>
	/// A multiplier used to control how much influence the AI has over its movement when it is in the air.  If this value is 1, the AI will have complete control over its movement.  If it is 0, the AI will have no control of its movement while in the air.
	/// </summary>
	public float inAirMultiplier = 0.25f;
	
	/// <summary>
	/// Toggles whether or not the character controller moves the AI or not.  This is useful if you want complete control over the way the character moves.  For instance, you may need control when on a moving platform. 
	/// </summary>
	public bool useMove = true;

	//##########################     SPEEDS     #################################################################
	
	/// <summary>
	/// The base speed the AI will move when wandering around the level.  This value changes depending on the Movement type selected.
	/// </summary>
	public float wanderSpeed = 4f;
 
	/// <summary>
	/// The speed the AI will move when chasing the player.  This value changes depending on the Movement type selected.
	/// </summary>
	public float chaseSpeed = 8f;

	/// <summary>
	/// The rate the AI will adjust its current speed toward the speed of its current behavior.
	/// </summary>
	float speedSmoothing = 0.05f;
	
	/// <summary>
	/// This value controlls how high this AI can jump.  The higher the value, the higher the AI can jump.
	/// </summary>
	public float jumpSpeed = 16f;
	
	/// <summary>
	/// The distance off the ground that the AI will attempt to maintain.  This value only has an affect on AI's who's Movement is set to fly.
	/// </summary>
	public float elevationHeight = 1.8f;

	/// <summary>
	/// The rate the AI will change its elevation.  This value only has an affect on AI's who's Movement is set to fly.
	/// </summary>
	public float elevationSpeed = 3f;
	
	/// <summary>
	/// The rate the AI will elevate or de-elevate from its current elevation to match a change in the void's elevation.  The lower this value, the longer it will take the ED to adjust its height.
	/// This value only has an affect on AI's who's Movement is set to fly.
	/// </summary>
	public float elevationSpeedSmoothing = 0.8f;
	
	/// <summary>
	/// Toggles whether or not the AI will utilize a sinusoidal wave path to add variation to its flight paths.  If not enabled, the AI will take the most direct path possible.
	/// This value only has an affect on AI's who's Movement is set to fly.
	/// </summary>
	public bool flyInSineWave = true;
	
	/// <summary>
	/// The size of the "bump" that gets added into the AI's flight path.  Large values will create a bumpy, streaky flight path.
	/// This value only has an affect on AI's who's Movement is set to fly.
	/// </summary>
	public float waveAmplitude = 6f;
	
	/// <summary>
	/// The frequency that the "bump" in the AI's flight path gets repeated.
	/// This value only has an affect on AI's who's Movement is set to fly.
	/// </summary>
	public float wavePeriod = 0.2f;
	
	/// <summary>
	/// Toggles whether the AI should think on its own when determining whether or not to turn around or stop when near the edge of the platform while wandering around the level.  If applied, the AI will not fall off walkways in favor of an on-board A.I. pathway system. 
	/// </summary>
	public bool isEdgeAware_Wandering = true;	//	right now the fly movement type ignores platform edges
	
	//##########################GUARD AI#################################################################
	/// <summary>
	/// An optional spawn point for this ED.  If you wish to have all EDs spawn from the same point when creating a game, drag a position object from Unity play the ED in the "Spawn Point" slot in the inspector.
	/// </summary>
	public GameObject spawnPoint;
	
	/// <summary>
	/// The movement method this AI will use to get around the level. 
	/// </summary>
	public Movements movementType;
	
    public enum Movements {
		walk, 
		fly, 
		jump,
		roll
	}
	
	/// <summary>
	/// The direction the ED will move left or right when first placed in the game.  (not fully tested)
	/// </summary>
	public LinearDirections intitialLinearDirection;

	/// <summary>
	/// If enabled, the AI faces its target instead of the direction it is moving.
	/// </summary>
	public bool faceTarget;
	
    /// <summary>
	/// This option affects only AI's who's type is set to Guard.  If set to true, the AI will go back to it's place that it spawned at after the player leaves its view.
	/// </summary>
	public bool returnToGuardPost = true;

	//##########################CHASE AI#################################################################
	
	/// <summary>
	/// Toggles whether the AI should think on its own when determining whether or not to chase the player.  If applied, the AI will not fall off walkways in favor of an on-board A.I. pathway system.  Only walking AI's can utilize this option right now.
	/// </summary>
	public bool isEdgeAware_Chasing = true;	//	right now the fly movement type ignores platform edges

	/// <summary>
	/// Determines the amount of time the ED will chase the player before it stops and changes its behavior.  No affect if left at -1.
	/// </summary>
	public float maxChaseDuration = -1f;
	
	/// <summary>
	/// Determines whether or not the ED will keep chasing after the target if lost from view or continue chasing for the duration of chasePerceveranceDuration.
	/// </summary>
	public bool canLooseUnisghtedTarget = true;

	/// <summary>
	/// If the ED loses target, this determines how long the ED will continue to chase after it loses its target.
	/// </summary>
	public float chasePerceveranceDuration = 1.0f;
	
	/// <summary>
	/// If enabled, after the ED ceases chasing after the player, it will reset it's facing direction to the last direction it faced.
	/// </summary>
	public bool faceTargetAfterChase = true;

	/// <summary>
	/// Toggles whether the ED will play a chasingAnticipation animation every time before it starts chasing.
	/// </summary>
	public bool useChaseAnticipation = true;

	//##########################RANDOM IDLE AI#################################################################
	
	/// <summary>
	/// Toggles whether the ED will execute a random idling at random times.  If true, and the ED is walking or running, it will at random times stand still for a short duration to take a pause.
	/// </summary>
	public bool isRandomIdleEnabled;

	/// <summary>
	/// The shortest amount of time that the ED will have to wait before taking a random break. 
	/// </summary>
	public float randomIdleMinTrigerTime = 2;
	
	/// <summary>
	/// the longest amount of time that the ED will have to wait before taking a random break. 
	/// </summary>
	public float randomIdleMaxTrigerTime = 8;
	
	//##########################IDLE AI#################################################################	
	/// <summary>
	/// The amount of time that the ED will remain idling before it continues on its route.
	/// </summary>
	public float idleDuration = 1.0f;
	
	/// <summary>
	/// Toggles whether the ED will stop and take a break when changing directions.
	/// </summary>
	public bool idleWhenChangingDirection = true;
	
	/// <summary>
	/// If the idling during changing direction feature is off, this setting determines whether the ED will temporarily idle while facing the camera when turning around.
	/// </summary>
	public bool faceCameraWhenChangingDirection = true;
	
	//##########################WAYPOINTS AI#################################################################
	
	public GameObject[] waypoints;
    GameObject currentPatrolPoint;
	int patrolPointIndex = 0;
    bool isPatrolingForward = true;
	
	//##########################PRIVATE SETTINGS#################################################################
	
	Vector3 movement = Vector3.zero;
    Vector3 velocity = Vector3.zero;
	bool canJump = true;
	
	/// <summary>
	/// Determines the current state of the ED.
	/// </summary>
	States currentState;
	
	/// <summary>
	/// Determines which direction the ED is facing.
	/// </summary>
    LinearDirections currentLinearDirection;

    public enum LinearDirections {
        left,
        right
    }
	
	/// <summary>
	/// A list of behaviours the ED can follow.
	/// </summary>
	public enum States {
        none,
        wandering,
        chasing,
        anticipatingChase,
        idling,
        guarding,
        returningToGuardPost,
        patroling,
        returningToPatrol,
        changeDirectionPatroling,
        changeDirectionWandering,
        angry,
        exitingScene
    }
	
	/// <summary>
	/// A list of detection methods the ED can use to sense the player.
	/// </summary>
    public enum ViewTypes {
        linear,
        radial
    }
	
	/// <summary>
	/// The detection method the ED will use to sense the player.  
	/// -Linear : This method uses raycasting and specialized collider objects to determine if the player is in its viewable area.
	/// -Radial : This method uses raycasting and a sightDistance to determine if the player is in its viewable area.
	/// </summary>
	public ViewTypes viewType;

	float currentElevationSpeed = 0.0f;
	
	Vector3 groundSlopeDir = new Vector3(0,-1f,0);
	float groundSlopeAngle = 0;
	bool isJumping = false;
	
	Transform thisTransform;
	CharacterController character;
	
	float currentSpeed = 0.0f;					//	The current movement speed
	CollisionFlags collisionFlags; 			//	Collision Flags storage 

	//	Patrol, Guard
	Vector3 currentGuardPost;				//	Where the ED awaits if this ED prefers to guard a post
	
	//	Chase
	float chaseTargetDistance;
	bool chaseTargetInSight = false;
	float chaseTargetInSightTime = 0.0f;
	float timeChasing = 0.0f;
	float chaseTargetOutOfSightTime = 0.0f;
	Vector3 chaseTargetDirection;
	
	//	Animations
	Animation myAnimation;
	
	//	visual dimensions
	Bounds bounds;
	Mesh mesh;
	
	//	target the AI is currently chasing (the player in most cases)
	GameObject target;
	
	//	Edge Marker that device is currently near
	EdgeMarker currentEdgeMarker = null;

	//	the dimensions that this AI resides within
	Rect activeBounds;
	
	//	rect (width by height) for the surrounding spawn area and if enemy leaves area to deactivate
	Rect aiRect;
	
	//	used for turing off movement
	bool isPaused = false;
	
	//	allows AI to be reset	(used mainly for reset)
	Vector3 startPos;
	Quaternion startRot;
	
	/// <summary>
	/// Determines the radius that the AI will be able to see.  (Note: Only works with a Linear view type.)
	/// </summary>
	public float viewDistance = 15f;
	
	/// <summary>
	///Determines the radius that the AI will be able to see behind itself.  (Note: Only works with a Linear view type.)
	/// </summary>
	public float rearViewDistance = 15f;
	
	/// <summary>
	/// The amount of time the ED must see the player before it begins to start chasing the player.
	/// </summary>
	public float chaseReactionDelay = 1.0f;
	
	/// <summary>
	/// Preventer of delays on close range chase reactions and turn arounds
	/// </summary>
	public float instantChaseDistance = 3f;

	/// <summary>
	/// A particle effect to appear when this AI dies.
	/// </summary>
	public ParticleEmitter deathEffect;
	
	/// <summary>
	/// duration of death effect and fade away of AI when killed
	/// </summary>
	public float deathEffectDuration = 0.2f;

	/// <summary>
	/// amount of time a fade occurs when the AI changes animations.
	/// </summary>
	public float crossFadeLength = 1.0f;
	
	void Awake(){
		//store start position
        startPos = transform.position;
        startRot = transform.rotation;
		
		thisTransform = GetComponent<Transform>();
		character = GetComponent<CharacterController>();
		// The legacy Animation component on this object is used if there is one; otherwise the
		// first one found in the children is used. The animation calls below assume one of them
		// exists.
		myAnimation = (animation!=null) ? animation : gameObject.GetComponentInChildren<Animation>();

		CapsuleCollider collider = GetComponent<CapsuleCollider>();
		// The capsule is forced to be a trigger here, so touch kills go through OnTriggerEnter,
		// and the CharacterController alone does the physical blocking.
		collider.isTrigger = true;	//	this makes the AI kill the player on contact
		
		SetLinearDirection(intitialLinearDirection);
		
		if(spawnPoint){
			thisTransform.position = spawnPoint.transform.position;
		}
		
		// SetAIType runs after the spawn point move, so a guard AI records its post at the spawn
		// position.
		SetAIType(AIType); //-> AIType set in Inspector and default to wander
		
		// Only direct children are searched. If no child is named "rootJoint", bounds stays at its
		// default size of zero, and the linear sight check then sweeps spheres of radius zero.
		foreach (Transform child in transform) {
			GameObject bone = child.gameObject;
			if (bone.name=="rootJoint"){
				SkinnedMeshRenderer skin = bone.GetComponent<SkinnedMeshRenderer>();
				bounds = skin.bounds;
			}
		}
		
		// The target is looked up once by object name. If no object with that name exists, target
		// stays null and every sight check, facing check and touch check that reads it will throw.
		target = GameObject.Find("HRO");
		
		DeathVolumeAI[] deathZones = gameObject.GetComponentsInChildren<DeathVolumeAI>();
		// Each death volume under this enemy gets a back reference to this controller, so contacts
		// reported by the volume can reach it.
		for(int i = deathZones.Length-1; i > -1; i--){
			deathZones[i].ec = this;
		}
	}
	
	void Start(){ }
	
	void Update(){
		if (!isPaused){
			
			// Movement is rebuilt from zero every frame. Any value added through AddToMovement
			// before this point is lost, so outside code has to add after this line in the same
			// frame.
			movement = movement * 0;   

			switch(currentState){
			case States.chasing:
				DoChasing(); break;
			case States.returningToGuardPost:
				DoReturnToGuardPost(); break;
			case States.guarding:
				DoGuarding(); break;
			case States.idling:
				DoIdling(); break;			
			case States.wandering:
				DoWandering(); break;
			case States.patroling:
				DoPatroling(); break;
			case States.anticipatingChase:
				DoChaseAnticipation(); break;
			case States.changeDirectionPatroling:
				DoChangeDirectionPatroling(); break;
			case States.changeDirectionWandering:
				DoChangeDirectionWandering(); break;
			case States.angry:
				DoAngry(); break;
			}
			
			// face target	
			if(movement.sqrMagnitude > 0.01 || currentState == States.changeDirectionWandering || currentState == States.changeDirectionPatroling){
				thisTransform.rotation = GetFacingDirection();
			}

			
			// Gravity builds up in velocity every frame, but velocity only goes into movement
			// while isJumping is true.
			velocity.y += Physics.gravity.y * Time.deltaTime;
			
			if (movementType == Movements.fly && flyInSineWave) {
				// Sin(Time.time / wavePeriod) with wavePeriod 0.2 repeats every 2π·0.2 ≈ 1.26
				// seconds. The offset swings between -waveAmplitude and +waveAmplitude units per
				// second, so with the default of 6 it goes from -6 to 6.
				float waveAmount = (waveAmplitude * Mathf.Sin(Time.time / wavePeriod));
				Vector3 cross = Vector3.Cross(thisTransform.forward, thisTransform.forward + movement);
				// The wave offset is perpendicular to both the position vector and the turn axis.
				// A zero cross product normalizes to zero, so in that case no wave is added.
				cross = Vector3.Cross(thisTransform.position, cross).normalized * waveAmount;
				
				movement += cross;
			}
			//move the AI by the specified speed & current movement
			if(isJumping){
				movement += velocity;	
			}			
			// Gravity is added to the per-second movement on top of the velocity. Fly states
			// cancel it earlier in the frame by subtracting it.
			movement += Physics.gravity;
			// Everything up to here is in units per second. This line turns it into a per-frame
			// displacement before Move is called.
			movement *= Time.deltaTime;
				
			// When the CharacterController is disabled, the AI does not move at all, even when
			// useMove is false.
			if(character.enabled){
				//	use CharacterController to move
				if(useMove){
					collisionFlags = character.Move(movement);
				}else{
					//	we want this AI to move without directing it with the character controller if there is a problem with using characterController.Move -> like on moving obstacles. 
					transform.position += movement;
				}
				
			}
			
			//	reset velocity when touching ground so that AI doesn't try to climb when running into small steps and such
			if(character.isGrounded){
				velocity = Vector3.zero;
			}
		}	
	}
	
	/// <summary>
	/// Gets the amount of movement that the AI will implement at the end of its Update.
	/// </summary>
	/// <returns>
	/// The movement.
	/// </returns>
	public Vector3 getMovement(){
		// This returns a copy, so callers cannot change the pending movement through it. After
		// Update runs, the value is already scaled by deltaTime.
		return new Vector3(movement.x, movement.y, movement.z);
	}
	
	/*******************************************************************************************************************************************/
	//	FIXED UPDATE -> checking for Update to look for player is too demanding and multiple enemies lag the frame rates. Primarily checking if the target is within sight or distance to start chasing...
	public void FixedUpdate(){
		// A paused AI looks for nothing, even when a turn or anticipation coroutine set a state.
		if(isPaused){
			return;
		}
		// Sight checks run on the physics step. States that are waiting for an animation, and the
		// guard and angry states, do not scan here. The guard state scans from its own Update
		// logic instead.
		switch(currentState){
		case States.chasing:
			CheckForChase();
			break;
		case States.returningToGuardPost:
			CheckForChase();
			break;
		case States.guarding:
			break;
		case States.idling:
			break;		
		case States.wandering:
			CheckForChase();
			break;
		case States.patroling:
			CheckForChase();
			break;
		case States.anticipatingChase:
			break;
		case States.changeDirectionPatroling:
			CheckForChase();
			break;
		case States.changeDirectionWandering:
			CheckForChase();
			break;
		case States.angry:
			break;
		}
	}
/*******************************************************************************************************************************************/
	public void OnPause(){
		isPaused = true;
		// Setting the state to none also leaves every Do method idle. Update already skips
		// everything while the AI is paused.
		SetState(States.none);
	}
	
	/// <summary>
	/// This does not stop running coroutines, clear chase timers or reset velocity. A turn or
	/// anticipation coroutine can still finish and change the state after a reset.
	/// </summary>
	public void OnReset(){
		transform.position = startPos;
		transform.rotation = startRot;
		
		patrolPointIndex = 0;
		isPatrolingForward = true;
		
		// This re-enters the AI type's starting state. For a guard, it records the post at the
		// reset position.
		SetAIType(AIType);

		isPaused = false;
	}
	
	public void AddToMovement(Vector3 value){
		movement += value;
	}
	
	public States GetState(){
		return this.currentState;
	}
	
	public void SetAIType(AITypes newType){
		AIType = newType;
		switch(newType){
		case AITypes.wander:
			SetState(States.wandering);
			break;
		case AITypes.guard:
			// The guard post is copied from the current position when the type is set.
			// InitGuarding may move it again when returnToGuardPost is false.
			currentGuardPost = new Vector3(thisTransform.position.x, thisTransform.position.y, thisTransform.position.z);
			SetState(States.guarding);
			break;
		case AITypes.patrol:
			// With no waypoints, the state still becomes patroling. DoPatroling then does nothing,
			// so the AI stands still under gravity.
			if(waypoints != null && waypoints.Length > 0){
				NextPatrolPoint();
			}
			SetState(States.patroling);
			break;
		}
	}
	
	/// <summary>
	/// currentState is assigned before the Init call, so an Init that calls SetState again (like
	/// InitGuarding) decides the final state. The sound chosen for the outer state still plays
	/// after that.
	/// </summary>
	public void SetState(States newState){
		
		currentState = newState;
		AudioClip[] stateSounds = null;
		
		switch(newState){
		case States.chasing:
			InitChasing();
			stateSounds = ChasingSounds;
			break;
		case States.guarding:
			InitGuarding();
			break;
		case States.returningToGuardPost:
			InitReturnToGuardPost();
			break;
		case States.idling:
			InitIdling();
			stateSounds = IdlingSounds;
			break;
		case States.wandering:
			InitWandering();
			stateSounds = WanderingSounds;
			break;
		case States.patroling:
			InitPatroling();
			break;
		case States.anticipatingChase:
				// Each of these states is entered through a coroutine started by name. Entering
				// the state again while it is running starts a second copy, and both copies will
				// call SetState when they finish.
				StartCoroutine("InitChaseAnticipation");
				stateSounds = ChaseAnticipationSounds;
				break;
		case States.changeDirectionPatroling:
				StartCoroutine("InitChangeDirectionPatroling");
				break;
		case States.changeDirectionWandering:
				StartCoroutine("InitChangeDirectionWandering");
				break;
		case States.angry:
			InitAngry();
			break;
		}
		
		PlayStateInitSound(stateSounds);
	}
	
	protected void PlayStateInitSound(AudioClip[] stateSounds){
		if (stateSounds != null && stateSounds.Length > 0){
			// The integer form of Random.Range excludes its upper bound, so every index in the
			// array can be picked and the index never goes past the end.
			AudioClip sndComponent = stateSounds[Random.Range(0, stateSounds.Length)];
			float pitchRandomizer = 1.0f;
			if(usePitchRandomizer){
				// With the default randomness of 0.2, the pitch is picked between 0.8 and 1.2.
				pitchRandomizer = Random.Range(1.0f - soundEffectPitchRandomness, 1.0f + soundEffectPitchRandomness);
			}
			
			// This uses the AudioSource on this object, so the AI needs one for any non-empty
			// sound list.
			audio.pitch = pitchRandomizer;
			audio.PlayOneShot(sndComponent);
		}	
	}
	
	protected void SetLinearDirection(LinearDirections value){
		currentLinearDirection = value;
	}
	
	//	Used to change direction AI is facing (this.thisTransform is the Transform component attached to the object)
	protected Quaternion GetFacingDirection(){
		Vector3 directionToRenderer = Vector3.zero;
		if(currentState != States.changeDirectionWandering && currentState != States.changeDirectionPatroling){
			if(!faceTarget){
                // -- direction facing is based on current movement vector
                directionToRenderer = new Vector3(movement.x, movement.y, movement.z);
				switch(movementType){
				case Movements.walk:
					// Walkers look only along x, so slope and depth movement never tilt them.
					directionToRenderer.y = 0;
					directionToRenderer.z = 0;
					break;
				}

				
			}else{
				//--direction facing is based target wants AI to face

				directionToRenderer = DirectionToTarget(target.transform.position);
			}
			// normalize direction to avoid inconsistent rotation
			directionToRenderer.Normalize();
		}else if(faceCameraWhenChangingDirection){
			// During a turn with faceCameraWhenChangingDirection enabled, the AI looks toward
			// negative z. When that option is off, it turns toward Vector3.zero, which
			// LookRotation treats as the identity rotation.
			directionToRenderer = Vector3.back;
		}
		
		
		// The slerp fraction is deltaTime·rotationSmoothing. At 60 fps with a smoothing of 5,
		// about 8% of the remaining angle is covered each frame.
		Quaternion rotation = Quaternion.Slerp(thisTransform.rotation, Quaternion.LookRotation(directionToRenderer), (Time.deltaTime * rotationSmoothing));
		return rotation;
	}
	
	
	
	protected void InitChasing(){
		timeChasing = 0;
		LinearDirections dir = LinearDirections.left;
		// chaseTargetDirection comes from the last sight hit in CheckForChase, so the chase starts
		// out facing the side where the target was last seen.
		if(chaseTargetDirection.x > 0){
			dir = LinearDirections.right;
		}
		SetLinearDirection(dir);
		
		
		switch(movementType){
			case Movements.walk:
                myAnimation.CrossFade("run", crossFadeLength);
				break;
			case Movements.jump:
				
				break;
			case Movements.fly:
				
				break;
		}
	}
	
	protected void InitIdling(){

	}
	
	/// <summary>
	/// Initializes the wandering state of the ED.
	/// Note: Very useful for all actions that need to be initialized once when entering the wandering state.
	/// </summary>
	protected void InitWandering(){

		
		switch(movementType){
			case Movements.walk:
                myAnimation.CrossFade("walk", crossFadeLength);
				break;
			case Movements.jump:
                myAnimation.CrossFade("idle", crossFadeLength);
				AnimationState idleAnim = myAnimation["idle"];
				// WrapMode.Once lets isPlaying become false, which WaitForAnimation needs in order
				// to finish. A looping clip would keep the turn coroutines waiting forever.
				idleAnim.wrapMode = WrapMode.Once;
				break;
		}
	}
	
	protected IEnumerator InitChangeDirectionWandering(){

		
		//	play turn around animation
        myAnimation.CrossFade("idle", crossFadeLength);
		AnimationState idleAnim = myAnimation["idle"];
		idleAnim.wrapMode = WrapMode.Once;
		//	wait for animation to end
		yield return StartCoroutine("WaitForAnimation", myAnimation);
		
		
		// This flips the facing that is current when the wait ends, not the facing from when the
		// turn started.
		LinearDirections dir = LinearDirections.left;
		if(currentLinearDirection == dir){
			dir = LinearDirections.right;
		}
		
		SetLinearDirection(dir);
		// A guard that turned during a chase goes back to guarding.
		SetState(AIType == AITypes.guard ? States.guarding : States.wandering);
	}
	
	protected void DoChangeDirectionWandering(){
		
	}
	
	/// <summary>
	/// Initializes the turn around state of the ED.
	/// Note: Very useful for all actions that need to be initialized once when changing direction between Patrol Points. 
	/// </summary>
	protected IEnumerator InitChangeDirectionPatroling(){
		
		//	play turn around anims
        myAnimation.CrossFade("idle", crossFadeLength);
		AnimationState idleAnim = myAnimation["idle"];
		idleAnim.wrapMode = WrapMode.Once;
		
		//	wait for animation to end
		yield return StartCoroutine("WaitForAnimation", myAnimation);
		
		//	face new patrol point
		LinearDirections dir = (currentPatrolPoint.transform.position.x > thisTransform.position.x) ? LinearDirections.right : LinearDirections.left;
		SetLinearDirection(dir);
		
		//	go back to patrolling
		SetState(States.patroling);
	}
	
	protected void InitAngry(){
        myAnimation.CrossFade("chaseAnticipation", crossFadeLength);
		AnimationState chaseAnim = myAnimation["chaseAnticipation"];
		chaseAnim.wrapMode = WrapMode.Loop;
	}
	
	protected void DoAngry(){
		// Only the current facing is checked. As soon as the target drops out of that view, the AI
		// goes back to its type's default state. While the target stays in view, the AI stays
		// angry in place.
		if(!CheckForChaseTarget(currentLinearDirection, target)){
	        switch(AIType){
	        case AITypes.guard: 
	            SetState(States.returningToGuardPost);
	            break;
			case AITypes.patrol:
				SetState(States.patroling);
				break;
			case AITypes.wander:
				SetState(States.wandering);
				break;
	        }
		}
	}
	
	protected void DoChangeDirectionPatroling(){
		
	}
	
	/// <summary>
	/// InitAnticipation before event.
	/// Used for customizing this particular method.
	/// </summary>
	protected IEnumerator InitChaseAnticipation(){
		
		//	play aniticipating chase animation
        myAnimation.CrossFade("chaseAnticipation", crossFadeLength);
		AnimationState idleAnim = myAnimation["chaseAnticipation"];
		idleAnim.wrapMode = WrapMode.Once;
		
		//	wait for animation to end
		yield return StartCoroutine("WaitForAnimation", myAnimation);
		
		//	Start Chasing
		SetState(States.chasing);
	}
	
	/// <summary>
	/// What the AI does while is anticipating chasing after the target.
	/// </summary>
	protected void DoChaseAnticipation(){
		switch(movementType){
		case Movements.fly:
			//	don't allow fall when fly ->not the best place to have this code but it works
			movement -= Physics.gravity;
			Elevate();
			break;	
		}
	}
	
	/// <summary>
	/// Contains any customization to the DoChasing method.
	/// </summary>
	protected void DoChasing(){
		
		// Lerp with a factor of 0.05 per frame depends on frame rate. Starting from 0 toward 8,
		// the speed is about 0.4 after one frame and about 3.2 after ten frames.
		currentSpeed = Mathf.Lerp(currentSpeed, chaseSpeed, speedSmoothing); 
		float calcSpeed = currentSpeed;
		timeChasing += Time.deltaTime;
		if(maxChaseDuration > 0 && timeChasing > maxChaseDuration){
			EndChasing();
			return;
		}
		switch(movementType){
			case Movements.walk:
                if (currentLinearDirection == LinearDirections.right)
                {
                    movement = Vector3.right * calcSpeed;
                }
                else
                {
                    movement = Vector3.left * calcSpeed;
                }

                break;
			case Movements.jump:
				if(character.isGrounded){
					canJump = true;
					isJumping = false;
				}else{
					canJump = false;
				}
				if(canJump){

					velocity = Vector3.zero;
					// Adding |g| cancels one second's worth of the gravity that Update adds
					// separately. With the default -9.81, the upward speed becomes 16 + 9.81 =
					// 25.81 while jumping.
					velocity.y = jumpSpeed + Mathf.Abs(Physics.gravity.y);  //	- current elevation speed)
					isJumping = true;
				}else if (currentLinearDirection == LinearDirections.right){
					
					movement = Vector3.right * calcSpeed;
				}else{
					movement = Vector3.left * calcSpeed;
				}
				break;
			case Movements.fly:
				//	toward
				movement = DirectionToTarget(target.transform.position) * calcSpeed;
				//	don't allow fall when fly ->not the best place to have this code but it works
				movement -= Physics.gravity;
				//	elevate
				Elevate();
				break;
		}
		
		//	stop chasing if target outside boundaries.. no need to stay chasing
		if(!chaseTargetInSight){
			// With perseverance at zero or below, the AI never leaves the chase through this path.
			// canLooseUnisghtedTarget is not read here.
			if(chasePerceveranceDuration > 0){
				if(chaseTargetOutOfSightTime > chasePerceveranceDuration){
					
					//	check if we last saw target
					LinearDirections lastDir = (currentLinearDirection == LinearDirections.right) ? LinearDirections.left : LinearDirections.right;
					if(CheckForChaseTarget(lastDir, target)){
						SetLinearDirection(lastDir);
					}else{
						EndChasing();
					}
				}
			}
		}
		
	}
	
	protected void EndChasing(){
        switch(AIType){
        case AITypes.wander:
            SetState(States.wandering);
            if(faceTargetAfterChase){
                // The facing is set after SetState, so it overrides any facing the new state's
                // Init chose.
                SetLinearDirection(target.transform.position.x > thisTransform.position.x? LinearDirections.right : LinearDirections.left);
            }
            break;
		case AITypes.patrol:
			SetState(States.patroling);
			break;
		case AITypes.guard:
			SetState(States.guarding);
			break;
        }
	}
	
	protected void InitReturnToGuardPost(){
		switch(movementType){
		case Movements.walk:
            myAnimation.CrossFade("walk", crossFadeLength);
			break;
		}
	}
	
	protected void DoReturnToGuardPost(){
        bool reachedGuardPost = false;
        float distanceFromGuardPost = 0;
        currentSpeed = Mathf.Lerp(currentSpeed, wanderSpeed, speedSmoothing);
        float calcSpeed = currentSpeed;
        switch(movementType){
        case Movements.walk:
        case Movements.jump:
        case Movements.fly:
            distanceFromGuardPost = Mathf.Abs(currentGuardPost.x - thisTransform.position.x);
            // The last step is clamped so the walk lands on the post's x instead of passing it.
            // For example, at 4 units/s and 60 fps the step is about 0.067, so a remaining
            // distance of 0.05 gives a speed of 3 for that frame.
            if((calcSpeed * Time.deltaTime) > distanceFromGuardPost){
                calcSpeed = distanceFromGuardPost / Time.deltaTime;
                reachedGuardPost = true;
            }
            SetLinearDirection(currentGuardPost.x > thisTransform.position.x? LinearDirections.right : LinearDirections.left);
            if(currentLinearDirection == LinearDirections.right){
                movement = Vector3.right * calcSpeed;
            }else{
                movement = Vector3.left * calcSpeed;
            }
            if(reachedGuardPost){
                SetState(States.guarding);
            }
            break;
		}
	}
	
	
	protected void InitGuarding(){
		//	if ai should stay at spawn place, don't allow change of position
		if(returnToGuardPost){
			float distance = Mathf.Abs(currentGuardPost.x - thisTransform.position.x);
			// Being within 0.5 units on x counts as being at the post. Farther than that, the
			// guard walks back first. This call changes the state while SetState is still running
			// for guarding.
			if(distance > 0.5f){
				SetState(States.returningToGuardPost);
				return;
			}else{
                myAnimation.CrossFade("idle", crossFadeLength);
				return;
			}
		}
		
		//	Make current place guard post
		currentGuardPost = new Vector3(thisTransform.position.x, thisTransform.position.y, thisTransform.position.z);
        myAnimation.CrossFade("idle", crossFadeLength);
		
	}
	
	protected void DoGuarding(){
		// set rotation to the current direction		
		if(CheckForChaseTarget(LinearDirections.left, target)){
			SetLinearDirection(LinearDirections.left);
			
			//	check for target
			CheckForChase();
		}else{
			SetLinearDirection(LinearDirections.right);
			
			//	check for target
			CheckForChase();
		}
	}
	
	protected void DoIdling(){
		
	}
	
	/// <summary>
	/// Contains any customization to the DoWandering method.
	/// </summary>
	protected void DoWandering(){
        
		currentSpeed = Mathf.Lerp(currentSpeed, wanderSpeed, speedSmoothing);
        float calcSpeed = currentSpeed;

		switch(movementType){
			case Movements.walk:
                if (currentLinearDirection == LinearDirections.right)
                {
                    movement = Vector3.right * calcSpeed;
                }
                else
                {
                    movement = Vector3.left * calcSpeed;
                }

                break;
			case Movements.jump:
				if(character.isGrounded){
					canJump = true;
				}else{
					canJump = false;
				}
				if(canJump){
					

					velocity = Vector3.zero;
					// Grounded frames produce no horizontal movement; the AI moves while in the
					// air.
					velocity.y = jumpSpeed + Mathf.Abs(Physics.gravity.y);  //	- current elevation speed)
					isJumping = true;
					
				}else if (currentLinearDirection == LinearDirections.right){
					
					movement = Vector3.right * calcSpeed;
				}else{
					movement = Vector3.left * calcSpeed;
				}
				break;
		}
	}
	
	protected void InitPatroling(){
		switch(movementType){
			case Movements.walk:
                myAnimation.CrossFade("walk", crossFadeLength);
				break;
			case Movements.jump:
                myAnimation.CrossFade("idle", crossFadeLength);
				break;
		}
	}
	
	protected void NextPatrolPoint(){
        if(isPatrolingForward){
            // The index ping-pongs through the waypoints: 0,1,2,1,0,1 and so on. A single waypoint
            // keeps index 0.
            if(patrolPointIndex < waypoints.Length-1){
                SetPatrolPoint(patrolPointIndex + 1);
            }else{
                isPatrolingForward = false;
                SetPatrolPoint(Mathf.Max(patrolPointIndex - 1, 0));
            }
        }else{
            if(patrolPointIndex  > 0){
                SetPatrolPoint(patrolPointIndex - 1);
            }else{
                isPatrolingForward = true;
                SetPatrolPoint(Mathf.Min(patrolPointIndex + 1, waypoints.Length-1));
            }
        }
	}        
    protected void SetPatrolPoint(int index){
		// An unassigned slot is skipped, and the index does not move forward.
		if(waypoints[index]){
        	// The point is read from the old index before the index is updated, so
        	// currentPatrolPoint stays one step behind patrolPointIndex.
        	currentPatrolPoint = waypoints[patrolPointIndex];
        	patrolPointIndex = index;
		}
    }
	
	protected void DoPatroling(){
		
		if(waypoints != null && waypoints.Length > 0){
			
			currentSpeed = Mathf.Lerp(currentSpeed, wanderSpeed, speedSmoothing);
			float calcSpeed = currentSpeed;
			float distance = 0;
			switch(movementType){
			case Movements.walk:
				distance = Mathf.Abs(currentPatrolPoint.transform.position.x - thisTransform.position.x);


				SetLinearDirection(currentPatrolPoint.transform.position.x > thisTransform.position.x? LinearDirections.right : LinearDirections.left);
				if(currentLinearDirection == LinearDirections.right){
					movement = Vector3.right * calcSpeed;
				}else{
					movement = Vector3.left * calcSpeed;
				}
				// A waypoint counts as reached when one frame's step would cover the remaining x
				// distance. The position is not clamped, so the AI may pass the point slightly.
				if((calcSpeed * Time.deltaTime) > distance){
					NextPatrolPoint();
					
					//	if patrol point changes direction, execute changling direction
					bool changingDirection = false;
					if((currentPatrolPoint.transform.position.x > thisTransform.position.x) && currentLinearDirection == LinearDirections.left){
						changingDirection = true;
					}else if((currentPatrolPoint.transform.position.x < thisTransform.position.x) && currentLinearDirection == LinearDirections.right){
						changingDirection = true;
					}
					// A turn is reported only when the next point lies behind the facing that was
					// just set. Without idleWhenChangingDirection, the next frame faces the new
					// point directly.
					if(changingDirection && idleWhenChangingDirection){
						SetState(States.changeDirectionPatroling);
					}
				}
				break;
			case Movements.jump:
				distance = Mathf.Abs(currentPatrolPoint.transform.position.x - thisTransform.position.x);
				if(character.isGrounded){
					canJump = true;
				}else{
					canJump = false;
				}
				if(canJump){
					
					velocity = Vector3.zero;
					velocity.y = jumpSpeed + Mathf.Abs(Physics.gravity.y);  //	- current elevation speed)
					isJumping = true;
					//	change directions while jumping mid air
					
					//	if past next point,, change direction
					if(currentPatrolPoint.transform.position.x <= thisTransform.position.x && currentLinearDirection == LinearDirections.right
						|| currentPatrolPoint.transform.position.x >= thisTransform.position.x && currentLinearDirection == LinearDirections.left){
						NextPatrolPoint();
						SetLinearDirection(currentPatrolPoint.transform.position.x < thisTransform.position.x ? LinearDirections.left : LinearDirections.right);
					}
					
				}else if (currentLinearDirection == LinearDirections.right){
					
					movement = Vector3.right * calcSpeed;
				}else{
					movement = Vector3.left * calcSpeed;
				}
				break;
			}
		
		}
		
	}
		
	
	protected void CheckForChase(){	
		chaseTargetInSight = CheckForChaseTarget(currentLinearDirection, target);
		if(chaseTargetInSight){
			
			//	reset target out of sight timer
			chaseTargetOutOfSightTime = 0;
			// Time in sight is counted up to chaseReactionDelay before a chase starts. Anything
			// within instantChaseDistance skips the wait.
			chaseTargetInSightTime = chaseTargetInSightTime + Time.deltaTime;
			// Vector3.Distance is never negative, so Abs does not change the result.
			chaseTargetDistance = Mathf.Abs(Vector3.Distance(target.transform.position, thisTransform.position));
			chaseTargetDirection = (target.transform.position - thisTransform.position).normalized;
			
			if((currentState != States.chasing) && (currentState != States.anticipatingChase)){
				
				//	wait for player to get closer if we are not already close to the target
				if(chaseTargetInSightTime > chaseReactionDelay || chaseTargetDistance < instantChaseDistance){
					
					// Near an edge marker, the chase only starts when the target lies away from
					// that marker's side. A target toward the marked side makes the AI wait in the
					// angry state.
					if(!currentEdgeMarker || (currentEdgeMarker.side == EdgeMarker.Sides.left && chaseTargetDirection.x > 0) || (currentEdgeMarker.side == EdgeMarker.Sides.right && chaseTargetDirection.x < 0)){
						if(useChaseAnticipation){
							//	play chase ready animation if AI has anticipation animation
							SetState(States.anticipatingChase);
						}else{
							//	start chasing right away!
							SetState(States.chasing);
						}
					}else if((currentEdgeMarker.side == EdgeMarker.Sides.left && chaseTargetDirection.x < 0) || (currentEdgeMarker.side == EdgeMarker.Sides.right && currentEdgeMarker.side == EdgeMarker.Sides.right && chaseTargetDirection.x > 0)){
						// at edge of platform -> can't attack so we have to wait for target to come closer before we attack by continually updating position
						SetState(States.angry);
					}
					
				}
			}
		}else{
			chaseTargetInSightTime = 0;
			chaseTargetOutOfSightTime = chaseTargetOutOfSightTime + Time.deltaTime;
		}
	}
	
	protected bool CheckForChaseTarget(LinearDirections dirToCheck, GameObject target){
		bool inSight = false;
		
		Vector3 rayOrigin = (dirToCheck == LinearDirections.right) ? Vector3.right : Vector3.left;
		
		Vector3 dirToCheckWith = rayOrigin;
		switch(viewType){	
			case ViewTypes.linear:				
				// get slope of surface below character
				if(Mathf.Abs(groundSlopeDir.x) > 0){
					dirToCheckWith = groundSlopeDir;
					if((dirToCheckWith.x > 0 && rayOrigin.x < 0) || (dirToCheckWith.x < 0 && rayOrigin.x > 0)){
						dirToCheckWith *= -1;
					}
				}
				// The sphere radius is half the skinned mesh height, and the sphere center is
				// lifted by that same radius. With a height of 2, the sphere has radius 1 and is
				// centered 1 unit above the feet.
				float radius = bounds.size.y*0.5f;

				Vector3 center = new Vector3(thisTransform.position.x, thisTransform.position.y + radius, thisTransform.position.z);
				RaycastHit hit;
				RaycastHit[] hits = Physics.SphereCastAll(center, radius, dirToCheckWith, viewDistance);
				for(int i = 0; i < hits.Length; i++){
					hit = hits[i];
					//	facing
					if(hit.collider.gameObject == target){	//	don't use tags because a target can be a "DeathZone" or a stupid marker thing!
						inSight = true;					
						break;
					}
				}
				
				if(!inSight){
					// This flips the direction for the rear check, which uses rearViewDistance. A
					// target right behind the AI is therefore seen too.
					dirToCheckWith *= -1;
					//	Behind AI
					hits = Physics.SphereCastAll(center, radius, dirToCheckWith, rearViewDistance);
					for(int i = 0; i < hits.Length; i++){
						hit = hits[i];
						if(hit.collider.gameObject == target){	//	don't use tags because a target can be a "DeathZone"
							inSight = true;					
							break;
						}
					}
				}
				
				break;	
			case ViewTypes.radial:			
				// The radial view looks in all directions within viewDistance. The direction
				// argument is ignored here.
				if(HasLineOfSightToTarget(target, viewDistance)){
					inSight = true;
				}
				break;
		}
		
		return inSight;
	}
	
	//	If I land directly on the target's head OR I touch the target (with DeathVolume on AI Parent object)
	public void OnTriggerEnter(Collider collision){
		// This includes the target object itself. A trigger of this AI that overlaps any collider
		// under the target starts the kill messages.
		if(collision.gameObject.transform.IsChildOf(target.transform)){
			//	notify target of death
			target.SendMessage("OnDeath", this.name, SendMessageOptions.DontRequireReceiver);
			//	notify AI of target encounter (AI might want to head back to spawn position
			gameObject.SendMessage("OnKilledPlayer", SendMessageOptions.DontRequireReceiver);
		}
	}
	//	if I hit my head on the target's body
	void OnControllerColliderHit (ControllerColliderHit hit)
	{
		//	Ignore jumping over an enemy from above just like it doesn't matter when the player jumps over an enemy from above
		if(hit.moveDirection.y > 0.01){
			return;
		}
		
		if(!hit.collider.isTrigger && IsTouchingWall()){
			OnHitObstacle();
		}
		
		if (!IsTouchingCeiling ())
		{	
			//	ground slope code
			Vector3 frontFacingCross = Vector3.Cross(hit.normal,Vector3.down);
			// The two cross products give the downhill direction along the surface. On flat ground
			// both come out as zero, so the stored slope shrinks toward zero.
			Vector3 newSlopeDir = Vector3.Cross(frontFacingCross, hit.normal);
			
			// Blending 40% toward each new normal smooths out jitter between contacts. Normalizing
			// a zero vector returns zero.
			groundSlopeDir = Vector3.Slerp(groundSlopeDir, newSlopeDir, 0.4f);
			groundSlopeDir.Normalize();
			groundSlopeAngle = Vector3.Angle(hit.normal, Vector3.up);
			
		}
	}
	
	/**********************FIND LEDGE*******************************************/
	//	Responds if Anticipation plane touches a collider
	public void OnEdgeMarkerHit(EdgeMarker edgeMarker){
		currentEdgeMarker = edgeMarker;
		switch(currentState){
		case States.chasing:
			if(isEdgeAware_Chasing){
				//	execute on hit method
				//	bump into restricted or undiscovered area
				OnHitObstacle();
			}
			break;
		case States.wandering:
			if(isEdgeAware_Wandering){
				//	execute on hit method
				//	bump into restricted or undiscovered area	
				OnHitObstacle();
			}
			break;
		case States.patroling:
            // Patrolling and returning AIs always turn at markers. The edge-aware flags only
            // affect wandering and chasing.
            OnHitObstacle();
			break;
		case States.returningToGuardPost:
			OnHitObstacle();
			break;
		case States.returningToPatrol:
			OnHitObstacle();
			break;
		}
	}

	public void OnEdgeMarkerExit(EdgeMarker edgeMarker){
		// Exiting a marker only clears it if it is the one stored, so overlapping markers do not
		// clear each other.
		if(currentEdgeMarker == edgeMarker){
			currentEdgeMarker = null;
		}

	}
	
	protected void OnHitObstacle(){
		currentSpeed = 0;
		switch(AIType){
        case AITypes.guard: 
            // A returning guard that hits something adopts that spot as its new post and stops
            // trying to reach the old one.
            if(currentState == States.returningToGuardPost){
                currentGuardPost = new Vector3(thisTransform.position.x, thisTransform.position.y, thisTransform.position.z);
                SetState(States.guarding);
            }
            break;
		case AITypes.patrol:
            // This re-enters patroling before the turn check below, so a patroller always gets the
            // patrol turn when idling is enabled.
            SetState(States.patroling);
            break;
		}
		
        switch (movementType)
        {
            case Movements.walk:
            case Movements.jump:
            case Movements.roll:
                LinearDirections dir = LinearDirections.left;

				// This flips the current facing. When idling is enabled, the flip happens in the
				// turn coroutine instead.
				if(currentLinearDirection == dir){
					dir = LinearDirections.right;	
				}

                if(idleWhenChangingDirection){
					// A chasing AI that hits an obstacle turns and then wanders, or guards if it
					// is a guard.
					if(currentState == States.wandering || currentState == States.chasing){
                    	SetState(States.changeDirectionWandering);
					}else if(currentState == States.patroling){
						SetState(States.changeDirectionPatroling);
					}
                }else{
                    SetLinearDirection(dir);
                }

                break;
        }
	}
	
	public IEnumerator OnDeath(string cause){
		// The death is reported before the effect plays, so the game data sees it even if the
		// object is destroyed early.
		GameDataManager.Instance.OnEnemyDeath(cause, this.name);
		if(deathEffect != null){
			ParticleEmitter pe = (ParticleEmitter)Instantiate(deathEffect, thisTransform.position, thisTransform.rotation);
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			foreach(Renderer targetRenderer in renderers){
				// Renderers and colliders are hidden first, so the dead AI can neither be seen nor
				// kill the player while the effect plays.
				targetRenderer.enabled = false;
			}
			Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
			foreach(Collider targetCollider in colliders){
				targetCollider.enabled = false;
			}
			
			pe.emit = true;
			yield return new WaitForSeconds(deathEffectDuration);
			pe.emit = false;
			
			Destroy(pe.gameObject);
			Destroy(gameObject);
		}else{
			Destroy(gameObject);
		}
		
	}
	
	//	used for a state to return to if required ... unused so far
	private bool CheckLedge(){
		bool onLedge = false;
		
		return onLedge;
	}
	
	//	Check if touching an obstacle in the level that acts as a wall
	private bool IsTouchingWall(){
		bool touchingWall = false;
		// The raycast only runs when the last Move reported a side contact. The ray starts 1 unit
		// up and reaches 1 unit in the facing direction.
		if((character.collisionFlags & CollisionFlags.Sides) != 0){	//	make sure AI is near a wall
			RaycastHit hit;
			
			Vector3 dirToCheckWith = (currentLinearDirection == LinearDirections.right) ? Vector3.right : Vector3.left;
			
			if(Physics.Raycast((thisTransform.position + (Vector3.up*1)), dirToCheckWith, out hit, 1f)){
				//check if hitting some wall or if it's only sensing deathzones
				touchingWall = true;
				// Triggers such as death volumes, and colliders tagged Player, do not count as
				// walls, so the player does not make the AI turn around.
				if(hit.collider.isTrigger){
					touchingWall = false;
				}else if(hit.collider.gameObject.tag == "Player"){
					touchingWall = false;
				}
			}
		}

		return touchingWall;
	}
	
	//	Check if touching ceiling
	private bool IsTouchingCeiling(){	
		return (character.collisionFlags & CollisionFlags.CollidedAbove) != 0;
	}
	
	/// <summary>
	/// The AI is waiting for an animation to finish.
	/// </summary>
	private IEnumerator WaitForAnimation(Animation animation) {
		// At least one frame is always waited, so a CrossFade that has not started yet is not
		// taken as already finished.
		do {
			yield return null;
		} while (animation.isPlaying);
	}
	
	/// <summary>
	/// Finds the direction to a target.
	/// </summary>
	/// <returns>
	/// The direction to target.
	/// </returns>
	/// <param name='targetPosition'>
	/// Target position.
	/// </param>
	private Vector3 DirectionToTarget(Vector3 targetPosition){
		Vector3 dir = Vector3.zero;
		dir.x = targetPosition.x - thisTransform.position.x;
		dir.y = targetPosition.y - thisTransform.position.y;
		dir.z = targetPosition.z - thisTransform.position.z;
		return dir.normalized;
	}
	
	/// <summary>
	/// This AI shoots a ray toward target to see if it can see target.
	/// </summary>
	/// <returns>
	/// <c>true</c>, if has an unobstructed view of the target, <c>false</c> otherwise.
	/// </returns>
	/// <param name='target'>
	/// Target.
	/// </param>
	/// <param name='sightDistance'>
	/// Sight distance.
	/// </param>
	private bool HasLineOfSightToTarget(GameObject target, float sightDistance){
		bool inSight = false;
		float dist = Vector3.Distance(target.transform.position, thisTransform.position);
		if(dist <= sightDistance){
			// This starts as true, so a target within range counts as seen unless something
			// actually blocks the ray.
			inSight = true; //	set this to true in case we are touching the target and don't actually need to raycast for an obstacle
			Vector3 dir = DirectionToTarget(target.transform.position);
			
			RaycastHit hit;
			RaycastHit[] hits;
			// RaycastAll returns hits in no guaranteed order, so any solid hit between the AI and
			// the target blocks the view. Hits on this AI's own root object are skipped.
			hits = Physics.RaycastAll((thisTransform.position + (Vector3.up*1)), dir, dist);
			GameObject hitted;
			for(int i = 0; i < hits.Length; i++){
				
				hit = hits[i];
				hitted = hit.collider.gameObject;
				if(hitted != gameObject && hitted.tag != "Player" && !hit.collider.isTrigger){
					inSight = false; 
					break;
				}
			}
		}
		
		return inSight;
	}
	
	private void Elevate(){
		//	start elevating AI
		if(Physics.Raycast(thisTransform.position, Vector3.down, elevationHeight)){
			// A lerp factor of 0.8 reaches about 96% of elevationSpeed within two frames. The lift
			// stops as soon as the ground is more than elevationHeight below, so the flyer bobs
			// near that height.
			currentElevationSpeed = Mathf.Lerp(currentElevationSpeed, elevationSpeed, elevationSpeedSmoothing);
			movement += Vector3.up * currentElevationSpeed;
			
		//	start deelevating AI
		}else{
			currentElevationSpeed = 0;
		}
	}
	
	protected bool IsChildOf(GameObject child, GameObject parent){
		bool isChild = false;
		
		Transform transform = child.transform;
		// Walks up the parents from the child. An object does not count as its own child.
		while(!isChild && transform.parent != null)
		{
			transform = transform.parent;
			if(transform.gameObject == parent){
				isChild = true;
			}
		}
		
		return isChild;
	}

}
