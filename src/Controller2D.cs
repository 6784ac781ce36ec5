/*
 * Drives a 2D platformer character through a CharacterController. Each Update turns input into a
 * smoothed horizontal speed, applies gravity and double-jump rules, and then applies a buffered
 * ground jump. It then carries the character along the platform it stood on last frame, moves it,
 * and resolves landing. All state lives in the movement and jump objects, and the steps read and
 * write them in that order within a frame. Jump, apex and landing events go out through
 * SendMessage, and the DidJump handler on this object records where the jump started.
 */
using UnityEngine;

/*
 * Controller moves the character
 */
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("2D Platformer/Controller2D")]
public class Controller2D : MonoBehaviour
{
	// Spawn
	public Transform spawnPoint;
	
	// Movement
	public PlatformerControllerMovement movement;
	
	// Jumping
	public PlatformerControllerJumping jump;
	
	// CharacterController
	private CharacterController controller;
	
	// Platform
	private Transform activePlatform;
	/// <summary>
	/// These hold the contact point stored after the last move, in the platform's local space and
	/// in world space. Next frame the local point is re-projected to world space and compared with
	/// the stored world point, which gives how far the platform moved.
	/// </summary>
	private Vector3 activeLocalPlatformPoint;
	private Vector3 activeGlobalPlatformPoint;
	/// <summary>
	/// Platform velocity from the previous frame. A jump copies it into inAirVelocity, so the jump
	/// keeps the platform's motion.
	/// </summary>
	private Vector3 lastPlatformVelocity;
	
	// Emitters
	private bool areEmittersOn;
	
	// Control
	public bool canControl = true;

	// Init
	private void Awake()
	{
		// Settings
		movement = new PlatformerControllerMovement();
		// Creating fresh instances here means the field initializer defaults apply at runtime,
		// replacing whatever was assigned to these fields before Awake.
		jump = new PlatformerControllerJumping();
		
		movement.direction = transform.TransformDirection(Vector3.forward);
		
		// The controller must be fetched before Spawn runs. spawnPoint must also be assigned,
		// because Spawn reads its position.
		controller = GetComponent<CharacterController>();
		Spawn();
	}
	
	private void Spawn()
	{
		// Zeroing both speeds stops a respawned character from keeping its old fall or run
		// momentum.
		movement.verticalSpeed = 0.0f;
		movement.speed = 0.0f;
		
		// Respawn at a specific location
		transform.position = spawnPoint.position;
	}
	
	void OnDeath()
	{
		Spawn();
	}
	
	private void UpdateSmoothedMovementDirection()
	{
		// Get input direction
		float h = Input.GetAxisRaw("Horizontal");
		// Without control the input counts as released, so speed eases back to zero instead of
		// stopping at once.
		if(!canControl)
			h = 0.0f;
		
		// Update moving state
		movement.isMoving = Mathf.Abs(h) > 0.1;
		
		// Update movement direction
		if(movement.isMoving)
			movement.direction = new Vector3(h, 0, 0);
		
		// Interpolate speed
		float speedLerp = movement.speedSmoothing * Time.deltaTime;
		
		// The raw axis lies within -1..1, so this is its magnitude. A full press gives runSpeed,
		// which is 10 by default.
		float targetSpeed = Mathf.Min(Mathf.Abs(h), 1.0f);
		targetSpeed *= movement.runSpeed;
		
		// Mathf.Lerp clamps its factor to 1. With speedSmoothing 20 and a 0.02 s frame the factor
		// is 0.4, so a character starting from rest toward 10 reaches 4 after one frame.
		movement.speed = Mathf.Lerp(movement.speed, targetSpeed, speedLerp);

		movement.hangTime = 0.0f;
	}
	
	void FixedUpdate()
	{
		// Pins the character to the z = 0 plane after each physics step.
		transform.position = new Vector3(transform.position.x ,transform.position.y, 0);	
	}
	
	private void ApplyJumping()
	{
		// Prevent jumping too fast after each other
		if(jump.lastTime + jump.repeatTime > Time.time)
			return;
		
		// A press counts if it happened within timeout (0.15 s) before the character is grounded,
		// so pressing just before landing still jumps.
		if(controller.isGrounded && jump.enabled)
		{
			// Only jump AFTER jump button is first pressed
			if(Time.time < jump.lastButtonTime + jump.timeout)
			{
				// With height 1 and gravity 60, the launch speed is sqrt(120), about 10.95 units
				// per second.
				movement.verticalSpeed = CalculateJumpVerticalSpeed(jump.height);
		
				movement.inAirVelocity = lastPlatformVelocity;
			
				// This reaches DidJump below, which marks the jump and clears lastButtonTime, so
				// the same press cannot trigger a second jump.
				SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	private void ApplyGravity()
	{
		bool continueJumping = Input.GetButton("Jump");
		if(!canControl)
			continueJumping = false;
		
		// Set reach apex boolean
		if(jump.jumping && !jump.reachedApex && movement.verticalSpeed <= 0.0)
		{
			// Because reachedApex is set here, DidJumpReachApex is sent once per jump.
			jump.reachedApex = true;
			SendMessage("DidJumpReachApex", SendMessageOptions.DontRequireReceiver);
		}
		
		// Set double jumping boolean
		if ((jump.jumping && Input.GetButtonUp("Jump") && jump.doubleJumping == false) || (!controller.isGrounded &&
			!jump.jumping && !jump.doubleJumping && movement.verticalSpeed < -12))
			jump.canDoubleJump = true;
	
		// canDoubleJump is armed above in two cases: the button is released during a jump, or the
		// character falls off a ledge faster than 12 units per second. A new press then relaunches
		// toward doubleJumpHeight (2.1 gives about 15.9 units per second), unless the last move
		// hit a ceiling.
		if (jump.canDoubleJump && Input.GetButtonDown("Jump") && !IsTouchingCeiling())
		{
			jump.doubleJumping = true;
			movement.verticalSpeed = CalculateJumpVerticalSpeed(jump.doubleJumpHeight);
			jump.canDoubleJump = false;
		}
		
		// When jumping up we don't apply gravity for some time when the user is holding the jump button
		// This gives more control over jump height by pressing the button longer
		bool extendingJump = jump.jumping && !jump.doubleJumping && movement.verticalSpeed > 0.0 && continueJumping && transform.position.y < jump.lastStartHeight + jump.extraHeight && !IsTouchingCeiling();
		
		// While extendingJump holds, gravity is skipped and the launch speed is kept. This lasts
		// until the character is extraHeight (4.1) above its start height, hits a ceiling, or the
		// button is released.
		if(extendingJump)
		{
			return;
		}
		else
		{
			if(controller.isGrounded)
			{
				// On the ground a small downward speed is set rather than zero, so each Move still
				// presses into the ground and isGrounded stays true. Touching ground also drops
				// any armed double jump.
				movement.verticalSpeed = -movement.gravity * Time.deltaTime;
				jump.canDoubleJump = false;
			}
			else
				movement.verticalSpeed -= movement.gravity * Time.deltaTime;
			
			// Make sure we don't fall any faster than maxFallSpeed. This gives our character a terminal velocity.
			movement.verticalSpeed = Mathf.Max(movement.verticalSpeed, -movement.maxFallSpeed);
		}
	}
	
	private float CalculateJumpVerticalSpeed(float targetJumpHeight)
	{
		// Solves v² = 2gh for v, the speed whose peak is exactly targetJumpHeight.
		return Mathf.Sqrt(2.0f * targetJumpHeight * movement.gravity);
	}
	
	private void DidJump()
	{
		jump.jumping = true;
		jump.reachedApex = false;
		jump.lastTime = Time.time;
		jump.lastStartHeight = transform.position.y;
		// Setting -10 puts the press far outside the timeout window, which consumes it.
		jump.lastButtonTime = -10;
	}
	
	private void UpdateEffects()
	{
		bool emittersWereOn = areEmittersOn;
		// Emitters run only while the character is rising from a jump.
		areEmittersOn = jump.jumping && movement.verticalSpeed > 0.0;
		
		// The children are searched and toggled only when that state flips, not every frame.
		if(areEmittersOn != emittersWereOn)
		{
			foreach (ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>()) 
				emitter.emit = areEmittersOn;
		}
	}
	
	// Main update is called once per frame
	private void Update()
	{
		// The press time is recorded before ApplyJumping runs, so a press on the frame of landing
		// can jump at once.
		if(Input.GetButtonDown("Jump") && canControl)
			jump.lastButtonTime = Time.time;
		
		UpdateSmoothedMovementDirection();
		// ApplyGravity runs before ApplyJumping, so a launch speed overwrites the grounded
		// push-down in the same frame.
		ApplyGravity();
		ApplyJumping();
		
		// Moving platforms support
		if(activePlatform != null)
		{
			Vector3 newGlobalPlatformPoint = activePlatform.TransformPoint(activeLocalPlatformPoint);
			// This is how far the stored contact point moved since last frame. If no platform was
			// hit last frame, this block is skipped and platform velocity is zero.
			Vector3 moveDistance = (newGlobalPlatformPoint - activeGlobalPlatformPoint);
			transform.position = transform.position + moveDistance;
			lastPlatformVelocity = (newGlobalPlatformPoint - activeGlobalPlatformPoint) / Time.deltaTime;
		}
		else
		{
			lastPlatformVelocity = Vector3.zero;
		}
	
		// Cleared before Move, so the character stays attached only if OnControllerColliderHit
		// finds a platform during this frame's move.
		activePlatform = null;
		
		// Save lastPosition for velocity calculation.
		Vector3 lastPosition = transform.position;
		
		// Calculate actual motion
		Vector3 currentMovementOffset = 
			movement.direction * movement.speed + 
			new Vector3(0, movement.verticalSpeed, 0) + movement.inAirVelocity;
		
		// The speeds are per second, and scaling by the frame time turns them into this frame's
		// displacement.
		currentMovementOffset *= Time.deltaTime;
		
		// Move the controller
		movement.collisionFlags = controller.Move(currentMovementOffset);
		
		// Calculate the velocity based on the current and previous position. 
		// This means our velocity will only be the amount the character actually moved as a result of collisions.
		movement.velocity = (transform.position - lastPosition) / Time.deltaTime;
	
		// Moving platforms support
		if(activePlatform != null)
		{
			// Recorded after the move, so next frame measures platform motion from where the
			// character now stands.
			activeGlobalPlatformPoint = transform.position;
			activeLocalPlatformPoint = activePlatform.InverseTransformPoint(transform.position);
		}
	
		// In the other case (Shoot held, or direction nearly zero) the turn uses rate 100, which
		// is close to snapping.
		if(movement.direction.sqrMagnitude > 0.01 && !Input.GetButton("Shoot"))
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(movement.direction), 
				Time.deltaTime * movement.rotationSmoothing);
		else
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(movement.direction), 
				Time.deltaTime * 100);

		if(controller.isGrounded)
		{
			// Platform and jump momentum only last while the character is airborne.
			movement.inAirVelocity = Vector3.zero;
			
			// Reset states
			if(jump.jumping || jump.doubleJumping)
			{
				jump.jumping = false;
				jump.doubleJumping = false;
				jump.canDoubleJump = false;
				
				SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
				
				// Update movement direction
				Vector3 relativeDirection = movement.direction * movement.speed + movement.inAirVelocity;
				// inAirVelocity was zeroed above, so this is direction times speed. Normalizing
				// keeps direction a unit vector while the character is moving.
				if(relativeDirection.sqrMagnitude > 0.01f)
					movement.direction = relativeDirection.normalized;
			}
		}
		
		UpdateEffects();
	}
	
	// Collision detection for moving platforms
	private void OnControllerColliderHit(ControllerColliderHit hit)
	{
		// Ignore collisions on the top of the player
		if(hit.moveDirection.y > 0.01f)
			return;
		
		// Only a downward move onto a near-flat surface, with its normal within about 26 degrees
		// of up, counts as standing on a platform.
		if(hit.moveDirection.y < -0.9f && hit.normal.y > 0.9f)
			activePlatform = hit.collider.transform;
	}
	
	// Getters
	private float GetSpeed()
	{
		return movement.speed;
	}
	private Vector3 GetVelocity()
	{
		return movement.velocity;
	}
	private bool IsMoving()
	{
		return movement.isMoving;
	}
	private bool IsJumping()
	{
		return jump.jumping;
	}
	private bool IsDoubleJumping()
	{
		return jump.doubleJumping;
	}
	private bool canDoubleJump()
	{
		return jump.canDoubleJump;
	}
	private bool IsTouchingCeiling()
	{
		// The flags come from the most recent Move. When ApplyGravity reads them, they describe
		// the previous frame's collision.
		return (movement.collisionFlags & CollisionFlags.Above) != 0;
	}
	private Vector3 GetDirection() {
		return movement.direction;
	}
	
	private float GetHangTime() {
		return movement.hangTime;
	}
	
	void Reset() {
		// The editor calls Reset when the component is added or reset, so the object gets tagged
		// Player.
		gameObject.tag = "Player";
	}
	
	void SetControllable(bool controllable) {
		canControl = controllable;
	}
	
	// Classes - Movement and jumping properties
	[System.Serializable]
	public class PlatformerControllerMovement
	{
		/// <summary>
		/// NonSerialized fields are runtime state and are not saved with the object; the plain
		/// fields are tuning values.
		/// </summary>
		[System.NonSerialized] public float verticalSpeed;
		[System.NonSerialized] public float speed;
		[System.NonSerialized] public bool isMoving;
		[System.NonSerialized] public CollisionFlags collisionFlags;
		[System.NonSerialized] public Vector3 velocity;
		[System.NonSerialized] public float hangTime;
		
		public float walkSpeed = 3.0f;
		public float runSpeed = 10.0f;
		public float inAirControlAcceleration = 1.0f;
		public float gravity = 60.0f;
		public float maxFallSpeed = 20.0f;
		public float speedSmoothing = 20.0f;
		public float rotationSmoothing = 10.0f;
		
		[System.NonSerialized] public Vector3 direction = Vector3.zero;
		[System.NonSerialized] public Vector3 inAirVelocity = Vector3.zero;
	}
	
	[System.Serializable]
	public class PlatformerControllerJumping
	{
		[System.NonSerialized] public bool jumping;
		[System.NonSerialized] public bool doubleJumping;
		[System.NonSerialized] public bool canDoubleJump;
		[System.NonSerialized] public bool reachedApex;
		[System.NonSerialized] public float lastStartHeight;
		
		public bool enabled = true;
		
		public float height = 1.0f;
		public float extraHeight = 4.1f;
		public float doubleJumpHeight = 2.1f;
		
		[System.NonSerialized] public float repeatTime = 0.05f;
		[System.NonSerialized] public float timeout = 0.15f;
		/// <summary>
		/// Starting far in the past keeps a jump from firing on the first grounded frame. lastTime
		/// at -1 lets the repeat check pass at once.
		/// </summary>
		[System.NonSerialized] public float lastButtonTime = -10.0f;
		[System.NonSerialized] public float lastTime = -1.0f;
	}
}
