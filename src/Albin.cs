/*
 * Drives the player character: PlayerControls input callbacks set the horizontal input and start
 * coroutines for jump, dash, attack and interaction, FixedUpdate applies movement, and Update sets
 * the fall and land animator flags. Most movement flags written to the main animator are copied to
 * each kossuAnimator so the companion sprites animate in step. Damage arrives through the Health
 * component's onPlayerHurt event, and the invulnerability window counted in timeSinceHit ends the
 * knockback, flashing and collision coroutines. Layer collision masks built in Awake are narrowed
 * during dashes, hits and death, then set back to the full mask.
 */
using System;
using System.Collections;
using Extension;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using Animator = UnityEngine.Animator;

[Serializable]
public sealed class Albin : DamageableBehaviour, PlayerControls.IPlayerActions
{
	/// <summary>
	/// Parameter hashes shared by the main animator and every kossuAnimator, so each parameter name
	/// is hashed once.
	/// </summary>
	private static readonly int Jumping = Animator.StringToHash("Jumping");
	private static readonly int Dashing = Animator.StringToHash("Dashing");
	private static readonly int Moving = Animator.StringToHash("Moving");
	private static readonly int Bashing = Animator.StringToHash("Bashing");
	private static readonly int Falling = Animator.StringToHash("Falling");
	private static readonly int Landed = Animator.StringToHash("Landed");
	private static readonly int Win = Animator.StringToHash("Win");
	#pragma warning disable CS0108
	[SerializeField] private Rigidbody2D rb;
	#pragma warning restore CS0108
	/// <summary>
	/// Gravity put back on the body after an attack or a dash, both of which set rb.gravityScale to
	/// zero while they run.
	/// </summary>
	[SerializeField] private float gravityScale;
	[SerializeField] private Transform groundCheck;
	[SerializeField] private Transform pAttack;
	public SpriteRenderer pAttackRender;
	public SpriteRenderer albinRender;
	[SerializeField] private GameObject albinRepresentation;
	[SerializeField] private LayerMask enemyLayer;

	/// <summary>
	/// Layer indices looked up by name in Awake; NameToLayer gives -1 for a name that does not
	/// exist.
	/// </summary>
	private int _albinLIdx;
	private int _enemyLIdx;
	private int _waterIdx;
	private int _groundIdx;

	// Animation layer
	[SerializeField] private Animator animator;
	[SerializeField] private Animator[] kossuAnimator;
	// Movement
	public bool isDashing;
	[FormerlySerializedAs("_isAttacking")] public bool isAttacking;
	[FormerlySerializedAs("_isMoving")] public bool isMoving;
	private bool _isFacingRight = true;
	public bool canJumpAgain;
	private float _horizontal;
	public bool canDash = true;
	public bool canAttack = true;

	// Abilities
	public float atkTime = 1.0f;
	public float atkCd = 0.5f;
	public float dashTime = 0.15f;
	public float dashCd = 1f;

	// Collision filters
	private PlayerControls _playerControls;
	/// <summary>
	/// _all is the mask restored after each temporary change, _excludeInteractables is what
	/// IsGrounded treats as something to stand on, and _excludeGround is used in Die so the body
	/// falls through ground.
	/// </summary>
	private LayerMask _all;
	private LayerMask _excludeInteractables;
	private LayerMask _excludeGround;

	[SerializeField] private AudioSource jumpSoundEffect;
	[SerializeField] private AudioSource deathSoundEffect;
	[SerializeField] private AudioSource walkSoundEffect;
	[SerializeField] private AudioSource dashSoundEffect;
	[SerializeField] private AudioSource bashSoundEffect;
	[SerializeField] private AudioSource healSoundEffect;
	[SerializeField] private AudioSource damageSoundEffect;
	public AudioMixerGroup mixer;
	[FormerlySerializedAs("Snapshots")] public AudioMixerSnapshot[] snapshots;

	[FormerlySerializedAs("Kontainer")] public AlbinBehaviour.KossuKontainer kontainer;

	private void Awake()
	{
		timeSinceHit = 0;
		_albinLIdx = LayerMask.NameToLayer("Albin");
		_enemyLIdx = LayerMask.NameToLayer("Enemy");
		_waterIdx = LayerMask.NameToLayer("Water");
		_groundIdx = LayerMask.NameToLayer("Ground");
		// Created in Awake because Unity calls Awake before OnEnable, which enables these controls
		// and would otherwise find them null.
		_playerControls = new PlayerControls();
		_playerControls.Player.SetCallbacks(this);
		health = GetComponent<Health>();
		health.onPlayerHurt.AddListener(ApplyDamage);
		pAttackRender.enabled = false;

		// Replaces any Animator set in the inspector with the one on albinRepresentation.
		animator = albinRepresentation.GetComponent<Animator>();
		_all = LayerMask.GetMask("Ground", "Enemy", "Abyss", "Interactable", "Water");
		_excludeInteractables = LayerMask.GetMask("Ground", "Enemy", "Abyss");
		_excludeGround = LayerMask.GetMask("Enemy", "Abyss", "Interactable", "Water");
		Physics2D.SetLayerCollisionMask(_albinLIdx, _all);
		// A transition time of zero switches to the first snapshot at once.
		snapshots[0].TransitionTo(0f);
	}

	public string SaveToJson()
	{
		// JsonUtility writes this component's public and SerializeField fields, pretty-printed.
		return JsonUtility.ToJson(this, true);
	}

	public void ResetAbilityCooldowns()
	{
		// Re-arms the air jump and the dash at once; the attack cooldown is left running.
		canJumpAgain = true;
		isDashing = false;
		canDash = true;
	}

	private void FixedUpdate()
	{
		// Inside FixedUpdate, Time.deltaTime is the fixed step, so timeSinceHit counts seconds
		// since the last hit.
		timeSinceHit += Time.deltaTime;
		// Runs before the early return so facing follows input even while dashing; Flip itself
		// refuses while attacking.
		if ((!_isFacingRight && _horizontal > 0f) || (_isFacingRight && _horizontal < 0f))
		{
			Flip();
		}

		// Dash and attack set the velocity themselves, and skipping Move keeps its clamp and force
		// from overriding them.
		if (isDashing || isAttacking)
		{
			return;
		}

		Move();
	}
	
	/// <summary>
	/// Set when a fall is seen, so the landing flags are written once per fall rather than on every
	/// grounded frame.
	/// </summary>
	private bool _updateAnimations;
	private void Update()
	{
		// Left the ground from a jump
		if (rb.velocity.y < -0.1f)
		{
			animator.SetBool(Landed, false);
			animator.SetBool(Falling, true);
			animator.SetBool(Jumping, false);
			foreach (var a in kossuAnimator)
			{
				a.SetBool(Landed, false);
				a.SetBool(Falling, true);
				a.SetBool(Jumping, false);
			}
			_updateAnimations = true;
		}

		// Landing is reported only after a fall has been seen and the ground check finds a
		// surface.
		if (!IsGrounded() || !_updateAnimations)
		{
			return;
		}
		
		// Landed on the ground
		animator.SetBool(Landed, true);
		animator.SetBool(Falling, false);
		foreach (var a in kossuAnimator)
		{
			a.SetBool(Landed, true);
			a.SetBool(Falling, false);
		}
		_updateAnimations = false;
	}

	/// <summary>
	/// Plays the win animation, turns off input and enemy collisions, and after 2 seconds passes
	/// the collected item to the container; this method restores neither input nor collisions.
	/// </summary>
	public IEnumerator AddKossuToAlbin(DateVatten vatten)
	{
		animator.SetBool(Win, true);
		_playerControls.Disable();
		Physics2D.IgnoreLayerCollision(_albinLIdx, _enemyLIdx);
		yield return new WaitForSeconds(2);
		kontainer.OnKossuAdded(vatten);
	}

	private IEnumerator DisableControls()
	{
		_playerControls.Disable();
		yield return new WaitForSeconds(0.7f);
		_playerControls.Enable();
	}

	/// <summary>
	/// Turns off contact with enemies and water until the predicate holds, then restores the full
	/// mask, which also undoes any other ignored layer pair.
	/// </summary>
	private IEnumerator DisableCollisionWithEnemy(Func<bool> predicate)
	{
		Physics2D.IgnoreLayerCollision(_albinLIdx, _enemyLIdx);
		Physics2D.IgnoreLayerCollision(_albinLIdx, _waterIdx);
		yield return new WaitUntil(predicate);
		Physics2D.SetLayerCollisionMask(_albinLIdx, _all);
	}

	public void Heal()
	{
		// The transition takes as many seconds as there are missing hitpoints; with a maximum of 5
		// and 3 left, the mix returns to the first snapshot over 2 seconds.
		snapshots[0].TransitionTo(health._hpMax - health.hitpoints);
		healSoundEffect.HandleSoundEffectPlay();
	}
	
	protected override IEnumerator OnDamageTaken(Func<bool> predicate, Vector2 hitFrom)
	{
		var pos = (Vector2) transform.position;
		// Unit vector from the player toward the hit source; the impulse pushes along the opposite
		// x and always 30 upward.
		var d = (hitFrom - pos).normalized;
		rb.AddRelativeForce(new Vector2(-d.x * knockbackMultiplier, 30f), ForceMode2D.Impulse);
		Physics2D.IgnoreLayerCollision(_albinLIdx, _enemyLIdx);
		Physics2D.IgnoreLayerCollision(_albinLIdx, _waterIdx);
		yield return new WaitUntil(predicate);
		Physics2D.SetLayerCollisionMask(_albinLIdx, _all);
	}

	protected override void ApplyDamage(Vector2 hitFrom)
	{
		// A dash makes the player immune, so a hit during one is dropped entirely.
		if (isDashing)
		{
			return;
		}

		// Resetting the counter starts the invulnerability window; every coroutine started below
		// runs until IsDamageable turns true again.
		timeSinceHit = 0;
		rb.velocity = Vector2.zero;
		StartCoroutine(DisableControls());
		StartCoroutine(OnDamageTaken(IsDamageable, hitFrom));
		StartCoroutine(Flash(IsDamageable, 0.05f, albinRender));
		StartCoroutine(DistortAndReset());
		damageSoundEffect.HandleSoundEffectPlay();
	}

	public override IEnumerator Die()
	{
		// Ground is left out of the mask so the body falls through the level while the death
		// plays.
		Physics2D.SetLayerCollisionMask(_albinLIdx, _excludeGround);
		timeSinceHit = 0;
		health.Disable();
		StartCoroutine(DisableControls());
		StartCoroutine(Flash(IsDamageable, 0.05f, albinRender));
		yield return new WaitUntil(IsDamageable);
		Physics2D.SetLayerCollisionMask(_albinLIdx, _all);
		// Weights of 1000 and 0.1 blend the mixer almost entirely to the first snapshot over 1
		// second.
		mixer.audioMixer.TransitionToSnapshots(snapshots, new[] {1000, 0.1f}, 1f);
		deathSoundEffect.HandleSoundEffectPlay();
	}

	public void Respawn()
	{
		rb.velocity = Vector2.zero;
		// Flashing lasts only while the invulnerability started in Die is still running.
		StartCoroutine(Flash(IsDamageable, 0.05f, albinRender));
		health.Reset();
	}

	private bool IsGrounded()
	{
		// Zero height makes the area a flat strip 0.54 units wide centred on groundCheck; ground,
		// enemies and the abyss layer all count as footing.
		var boxSize = new Vector2(0.27f, 0f);
		var pos = (Vector2) groundCheck.position;
		return Physics2D.OverlapArea(pos - boxSize, pos + boxSize, _excludeInteractables);
	}

	private void Flip()
	{
		if (isAttacking)
		{
			return;
		}

		_isFacingRight = !_isFacingRight;
		// Negating the x scale also mirrors child transforms such as pAttack, and Dash reads this
		// sign to choose its direction.
		var localScale = transform.localScale;
		localScale.x *= -1f;
		transform.localScale = localScale;
	}

	private void OnEnable()
	{
		_playerControls.Enable();
	}

	private IEnumerator DistortAndReset()
	{
		mixer.audioMixer.TransitionToSnapshots(snapshots, new float[] {health.hitpoints, 50f * health._hpMax / health.hitpoints}, 0.4f);
		yield return new WaitForSeconds(2);
		mixer.audioMixer.TransitionToSnapshots(snapshots, new[] {1000, 0.1f }, 1f);
	}
	
	private void OnDisable()
	{
		_playerControls.Disable();
	}

	public void OnJump(InputAction.CallbackContext context)
	{
		// Only the started phase acts, so holding the button gives a single jump.
		if (context.started)
		{
			StartCoroutine(Jump());
		}
	}

	public void OnInteract(InputAction.CallbackContext context)
	{
		if (context.started)
		{
			CheckInteractables();
		}
	}

	private void CheckInteractables()
	{
		// Only the first Interactable collider inside a 0.5-unit radius is used.
		var overlap = Physics2D.OverlapCircle(transform.position, 0.5f, LayerMask.GetMask("Interactable"));

		if (overlap != null)
		{
			if (overlap.gameObject.TryGetComponent(out InteractableBase interactable))
			{
				interactable.Interact();
			}
		}
	}

	public void OnDash(InputAction.CallbackContext context)
	{
		// Any of the three phases passes, but Dash sets canDash to false before its first yield,
		// so later phases of the same press return here.
		if (!context.started && !context.performed && !context.canceled || !canDash)
		{
			return;
		}

		animator.SetBool(Moving, false);
		animator.SetBool(Dashing, true);
		StartCoroutine(Dash());
		// Enemy and water contact stays off until the dash coroutine clears isDashing.
		StartCoroutine(DisableCollisionWithEnemy(() => { return !isDashing; }));
	}

	public void OnMove(InputAction.CallbackContext context)
	{
		_horizontal = context.ReadValue<Vector2>().x;
		// A canceled phase reads a zero vector and sets isMoving to false, stopping both force and
		// the Moving flag.
		isMoving = context.started || context.performed;
	}

	protected override void Move()
	{
		if (disableMovement)
		{
			return;
		}

		var velocity = rb.velocity;
		// Speed is clamped before the force is added, so a frame can exceed moveSpeed by one force
		// step until the next clamp.
		velocity.x = Mathf.Clamp(velocity.x, -moveSpeed, moveSpeed);
		rb.velocity = velocity;
		// The flag passed is true while idle, airborne or dashing, the cases in which the walking
		// loop should not play.
		walkSoundEffect.HandlePlayContinousSound(!isMoving || !IsGrounded() || isDashing);

		if (isMoving)
		{
			rb.AddRelativeForce(new Vector2(acceleration * _horizontal, 0f), ForceMode2D.Force);
			animator.SetBool(Moving, true);
			foreach (var a in kossuAnimator) a.SetBool(Moving, true);
		}
		else
		{
			animator.SetBool(Moving, false);
			foreach (var a in kossuAnimator) a.SetBool(Moving, false);
		}
	}

	protected override IEnumerator Jump()
	{
		if (IsGrounded())
		{
			// A jump from the ground grants exactly one air jump; the else branch spends it.
			canJumpAgain = true;
			animator.SetBool(Jumping, true);
			foreach (var a in kossuAnimator) a.SetBool(Jumping, true);
			rb.AddForce(new Vector2(0f, jumpForce), ForceMode2D.Impulse);
			jumpSoundEffect.HandleSoundEffectPlay();
			// Waits until vertical speed is near zero, which happens at the top of the arc or on
			// landing, then clears Jumping.
			yield return new WaitUntil(() => { return Mathf.Approximately(rb.velocity.y, 0f); });
			animator.SetBool(Jumping, false);
			foreach (var a in kossuAnimator) a.SetBool(Jumping, false);
		}
		else if (canJumpAgain)
		{
			canJumpAgain = false;
			var velocity = rb.velocity;
			// Vertical speed is zeroed first so the 1.1 times impulse gives the same lift whether
			// the player is rising or already falling.
			velocity.y = 0;
			rb.velocity = velocity;
			animator.SetBool(Jumping, true);
			foreach (var a in kossuAnimator) a.SetBool(Jumping, true);
			rb.AddForce(new Vector2(0f, jumpForce * 1.1f), ForceMode2D.Impulse);
			jumpSoundEffect.HandleSoundEffectPlay();
			yield return new WaitUntil(() => { return Mathf.Approximately(rb.velocity.y, 0f); });
			animator.SetBool(Jumping, false);
			foreach (var a in kossuAnimator) a.SetBool(Jumping, false);
		}
	}

	public void OnPAtk(InputAction.CallbackContext context)
	{
		if (context.started && canAttack)
		{
			StartCoroutine(PrimaryAttack());
		}
	}

	public void ApplyDamageCollision2D()
	{
		// Holds at most 5 hits; further enemies in range are not seen.
		var results = new Collider2D[5];
		if (Physics2D.OverlapCircleNonAlloc(pAttack.position, 0.5f, results, enemyLayer) == 0)
		{
			return;
		}

		// The first empty slot ends the scan, and the first collider with Health takes the damage
		// before returning, so each call damages at most one enemy.
		for (var i = 0; i < results.Length; i++)
		{
			var col = results[i];
			if (col == null)
			{
				return;
			}

			Debug.Log(col.name);
			if (col.TryGetComponent(out Health h))
			{
				h.TakeDamage(damage, transform.position);
				return;
			}
		}
	}

	protected override IEnumerator PrimaryAttack()
	{
		canAttack = false;
		isAttacking = true;
		disableMovement = true;
		// Velocity and gravity are zeroed so the player hangs in place for atkTime; with the
		// defaults, another attack can start 1.5 seconds after this one.
		rb.velocity = Vector2.zero;
		rb.gravityScale = 0f;
		animator.SetBool(Bashing, true);
		bashSoundEffect.HandleSoundEffectPlay();
		yield return new WaitForSeconds(atkTime);
		animator.SetBool(Bashing, false);
		isAttacking = false;
		disableMovement = false;
		rb.gravityScale = gravityScale;
		yield return new WaitForSeconds(atkCd);
		canAttack = true;
	}

	private IEnumerator Dash()
	{
		animator.SetBool(Dashing, true);
		foreach (var a in kossuAnimator) a.SetBool(Dashing, true);
		rb.velocity = Vector2.zero;
		canDash = false;
		isDashing = true;
		rb.gravityScale = 0f;
		// Facing comes from the scale sign, so with a scale of 1 the dash moves right at 15 units
		// per second.
		var horizontalMove = transform.localScale.x;
		rb.velocity = new Vector2(horizontalMove * 15.0f, 0.0f);
		dashSoundEffect.HandleSoundEffectPlay();
		yield return new WaitForSeconds(dashTime);
		rb.velocity = Vector2.zero;
		// The body holds still without gravity for a tenth of the cooldown; with the defaults,
		// 0.15 s of motion plus 0.1 s of hold, then 0.9 s more before canDash returns, about 1.15
		// s in total.
		yield return new WaitForSeconds(dashCd * 0.1f);
		rb.gravityScale = gravityScale;
		isDashing = false;
		animator.SetBool(Dashing, false);
		foreach (var a in kossuAnimator) a.SetBool(Dashing, false);
		yield return new WaitForSeconds(dashCd * 0.9f);
		canDash = true;
	}
}
