/*
 * Drives a first-person player once AwakenPlayer has run: input callbacks registered in Awake set
 * movement, sprint and crouch state or fire shots and jumps, FixedUpdate turns that state into
 * Rigidbody velocity, and LateUpdate turns mouse or gamepad deltas into camera pitch and body yaw.
 * Update checks the ground with a raycast and loads another scene when health reaches zero or the
 * player falls below y -100. Health is shared through HealthDamage, which both damage and
 * collectable pickups (negative damage) go through, and UpdateSignal lets other code write the HUD
 * texts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.Audio;
using TMPro;

public class PlayerController : MonoBehaviour
{
    private PlayerInput playerInput;
    private Vector2 movementInput;
    public float speed;
    public float sprintModifier;
    public float jumpForce;
    private Rigidbody rb;
    public Transform player;
    public Transform cam;
    public Transform groundDetector;
    private Camera normalCam;
    /// <summary>
    /// Target field of view while sprinting is the base value times this, e.g. a base of 60 gives
    /// 63.
    /// </summary>
    private float sprintFOVModifier = 1.05f;
    private float baseFOV;
    private int layerMask;
    public float xSensitivity;
    public float ySensitivity;
    public float maxAngle;
    private Quaternion camCenter;
    public ObjectPool objectPool; // pooled objects
    public Transform bulletSpawn; // empty object
    public Transform bulletSpawnDir; // empty object uded for ray
    private int score = 0;
    public TextMeshProUGUI textSignal; // 5g signal
    public TextMeshProUGUI textSpawners; // amount of spawners clear
    public float mouseSensitivity = 100;
    private bool isGrounded; // collision
    private bool isSprinting; // sprint?
    private bool isCrouching; // crouch?
    public Transform playerBody; // look at controller
    private float xRotation; // player look horizontal
    /// <summary>
    /// Stays false until AwakenPlayer runs, so Update, FixedUpdate, LateUpdate and the collision
    /// handlers do nothing before rb, normalCam and layerMask are set up.
    /// </summary>
    private bool isAwake;
    public Slider playerHealthSlider;
    private float playerHealth = 100f; // player health
    /// <summary>
    /// Flipped on each shot so the two shot sources alternate.
    /// </summary>
    private bool shotSound; // randomise the sound each shot

    public AudioSource audioSourceSoundShot1; // sound the player eamits when shooting first bullet
    public AudioSource audioSourceSoundShot2;
    public AudioSource audioSourceSoundJump;
    public AudioSource audioSourceSoundPain;
    public AudioSource audioSourceSoundHeal;
    public AudioSource audioSourceMove;
    public AudioClip soundWalk;
    public AudioClip soundRun;
    public AudioSource audioSourceMusic;

    public Animator weaponAnimator; // animator component for the gun in hand

    public ParticleSystem muzzleParticles; // muzzle flash on each fire

    private void Awake()
    {
        isAwake = false;
        // The null check keeps the callbacks from being registered twice; input stays disabled
        // until AwakenPlayer calls Enable.
        if (playerInput == null)
        {
            playerInput = new PlayerInput();
            playerInput.PlayerMovement.Shoot.started += _s => Shoot();
            playerInput.PlayerMovement.Jump.started += _j => Jump();
            playerInput.PlayerMovement.Sprint.started += _r1 => Sprint(true);
            playerInput.PlayerMovement.Sprint.canceled += _r2 => Sprint(false);
            // Crouch state is only recorded here; nothing else in this class reads it.
            playerInput.PlayerMovement.Crouch.started += _c1 => isCrouching = true;
            playerInput.PlayerMovement.Crouch.canceled += _c2 => isCrouching = false;
            playerInput.PlayerMovement.Move.performed += _m => movementInput = _m.ReadValue<Vector2>();
            playerInput.PlayerMovement.Quit.performed += _e => Quit();
        }
    }
    private void OnDisable()
    {
        playerInput.Disable();
    }

    private void Quit()
    {
        Cursor.lockState = CursorLockMode.None;
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
    }

    private void Sprint(bool sprint)
    {
        isSprinting = sprint;
        // The move source is stopped and restarted so the new walk or run clip takes effect at
        // once.
        audioSourceMove.Stop();
        if (isSprinting)
        {
            audioSourceMove.clip = soundRun;
            weaponAnimator.SetBool("swing", true);
        }
        else
        {
            audioSourceMove.clip = soundWalk;
            weaponAnimator.SetBool("swing", false);
        }
        audioSourceMove.Play();
    }
    private void Shoot()
    {
        GameObject pooledGo = objectPool.GetPooledObject();
        // When the pool hands back null, nothing is fired and no sound, animation or particles
        // play.
        if (pooledGo != null)
        {
            // Position and velocity are set before SetActive so the bullet appears already at the
            // spawn point.
            pooledGo.transform.position = bulletSpawn.position;
            pooledGo.GetComponent<Bullet>().Shoot(cam.forward * 5f); // fire bullet
            pooledGo.SetActive(true);
            shotSound = !shotSound;
            if (shotSound)
                audioSourceSoundShot1.Play();
            else
                audioSourceSoundShot2.Play();
            weaponAnimator.Play("WeaponAnimation"); // play animation for weapon
            muzzleParticles.Play(); // play particle burst for bullet
        }
    }

    private void Jump()
    {
        // Relies on isGrounded from the last Update raycast, so jumping in mid-air is ignored.
        if (isGrounded)
        {
            audioSourceSoundJump.Play();
            rb.AddForce(Vector3.up * jumpForce);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Must be called before the player reacts to anything; it resets health and score, caches
    /// components and the base field of view, locks the cursor and enables input.
    /// </summary>
    public void AwakenPlayer()
    {
        playerHealth = 100;
        playerHealthSlider.value = playerHealth;
        rb = GetComponent<Rigidbody>();
        camCenter = cam.localRotation;
        normalCam = cam.gameObject.GetComponent<Camera>();
        baseFOV = normalCam.fieldOfView;
        // 1 << 10 is then inverted, so the ground raycast hits every layer except layer 10.
        layerMask = 1 << 10;
        layerMask = ~layerMask;
        Cursor.lockState = CursorLockMode.Locked;
        score = 0;
        playerInput.Enable();
        isAwake = true;
    }
    // Update is called once per frame
    void Update()
    {
        if (isAwake == false)
            return;
        // Grounded means something lies within 0.8 units straight below the ground detector.
        isGrounded = Physics.Raycast(groundDetector.position, Vector3.down, 0.8f, layerMask);
        if (transform.position.y < -100)
            playerHealth = 0;
        if (playerHealth <= 0)
        {
            playerHealth = 0;
            playerHealthSlider.value = playerHealth;
            UnityEngine.SceneManagement.SceneManager.LoadScene("DarkTest");
        }

    }
    void FixedUpdate()
    {
        if (isAwake == false)
            return;
        Move();
    }

    void LateUpdate()
    {
        Look();
    }
    private void Move()
    {
        if (isAwake == false)
            return;
        // Normalizing stops diagonal input from being faster; a zero input stays zero, so the
        // player stops.
        Vector3 moveHorizontal = new Vector3(movementInput.x, 0, movementInput.y);
        moveHorizontal.Normalize();
        float spd = speed;
        if (isSprinting)
        {
            spd *= sprintModifier;
            // With a fixed step of 0.02 the factor is 0.16, so each physics step moves the field
            // of view 16% of the way toward its target.
            normalCam.fieldOfView = Mathf.Lerp(normalCam.fieldOfView, baseFOV * sprintFOVModifier, Time.fixedDeltaTime * 8f);
        }
        else
            normalCam.fieldOfView = Mathf.Lerp(normalCam.fieldOfView, baseFOV, Time.fixedDeltaTime * 8f);

        Vector3 moveDirection = playerBody.transform.TransformDirection(moveHorizontal) * spd * Time.fixedDeltaTime;
        // Keeps the vertical velocity from physics so gravity and jumps are not overwritten by
        // horizontal movement.
        moveDirection.y = rb.velocity.y;
        rb.velocity = moveDirection;
        // Below 0.5 units per second, or while airborne, the footstep loop is muted rather than
        // stopped.
        if (rb.velocity.magnitude < 0.5f)
        {
            audioSourceMove.volume = 0f;
            return;
        }
        if (isGrounded)
            audioSourceMove.volume = 0.5f;
        else
            audioSourceMove.volume = 0f;

    }

    private void Look()
    {
        if (isAwake == false)
            return;
        float mouseX = 0;
        float mouseY = 0;
        if (Mouse.current != null)
        {
            // Mouse delta is scaled down by 15 and the right stick up by 2 so both devices feed
            // comparable values, and both add together when both exist.
            Vector2 mouseDelta = Mouse.current.delta.ReadValue() / 15;
            mouseX += mouseDelta.x;
            mouseY += mouseDelta.y;
        }
        if (Gamepad.current != null)
        {
            Vector2 mouseGamepad = Gamepad.current.rightStick.ReadValue() * 2;
            mouseX += mouseGamepad.x;
            mouseY += mouseGamepad.y;
        }
        mouseX *= mouseSensitivity * Time.deltaTime;
        mouseY *= mouseSensitivity * Time.deltaTime;
        // Subtracting makes moving up tilt the camera up; the clamp keeps pitch within straight up
        // and straight down.
        xRotation -= mouseY;
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);
        cam.transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
        // Yaw turns the body, so Move's TransformDirection follows where the player looks.
        playerBody.Rotate(Vector3.up * mouseX);
    }

    /// <summary>
    /// Negative damage heals and plays the heal sound, positive plays the pain sound, and zero
    /// changes nothing and plays no sound.
    /// </summary>
    public void HealthDamage(float damage)
    {
        playerHealth -= damage;
        playerHealthSlider.value = playerHealth;
        if (damage < 0)
            audioSourceSoundHeal.Play();
        else if (damage > 0)
            audioSourceSoundPain.Play();
    }

    public void UpdateSignal(float signal, int towers)
    {
        // The shown value falls by 15 for each unit of signal, e.g. signal 2 gives 9060.
        textSignal.text = "5G Signal: " + (9090 - (signal * 15));
        textSpawners.text = "5G Towers: " + towers;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (isAwake == false)
            return;
        // The same pickup rule is in OnCollisionEnter, so collectables work whether their collider
        // is a trigger or not.
        if (other.gameObject.CompareTag("Collectable"))
        {
            Destroy(other.gameObject);
            HealthDamage(-20);
        }
    }
    private void OnCollisionEnter(Collision other)
    {
        if (isAwake == false)
            return;
        if (other.gameObject.CompareTag("Collectable"))
        {
            Destroy(other.gameObject);
            HealthDamage(-20);
        }
    }
}
