/*
 * Moves and turns the first-person player from touch input. In controlling mode 0, Update reads a
 * split-screen virtual stick and look finger. In mode 1, it reads RaftJoystick plus a drag delta
 * from UIGamePlayMain. It accumulates yaw and pitch in rotX/rotY and eases the body and camera
 * toward them. It then moves the CharacterController using the stick direction scaled by a water-
 * or item-dependent speed, plus gravity and jump velocity. OnControllerColliderHit records the
 * ground type under the player, which Update uses for landing and footstep sounds. LateUpdate
 * keeps pozition at the last camera position seen out of water. enablePlayerMovement assigns the
 * controller that Update and isInWater use, so it has to run before them.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMovement : MonoBehaviour
{
    public static PlayerMovement Singleton;
    CharacterController ch;

    bool doubleJump;
    public Camera c;
    float camOfsUp = 0;
    public Vector3 pozition;
    public bool jump = false;

    Vector3 moveDir;
    Vector3 velocityJ;

    float walkSpeed_withItem = 2.8f;
    float walkSpeed_withoutItem = 3.5f;

    float swimSpeed = 0.75f;

    bool doubleJumpingEnabled;
    bool jumpingEnabled = true;
    float jumpSpeed = 13f;

    public Image jumpButton;
    public Image moveOutline;
    public Image movePad;

    /// <summary>
    /// Finger ids of the current stick touch and look touch. -1 means none.
    /// </summary>
    int lFingerID;
    int rFingerID;
    Vector2 lFingerCenter;
    Vector2 mDiff;
    Vector2 lFingerInput;
    Vector2 rFingerInput;

    /// <summary>
    /// Drag distance in pixels that gives full stick deflection.
    /// </summary>
    float moveStickDiff = 100f;
    float movementOriginX;
    float movementOriginY;

    float slerpSpeed = 0.1f;

    private void Awake()
    {
        Singleton = this;
    }

    GroundType groundType;
    float timeNotGrounded;

    /// <summary>
    /// Returns the camera's world height.
    /// </summary>
    public float GetDistToWater()
    {
        return c.transform.position.y;
    }

    /// <summary>
    /// Below y 0.5 is always water. Above that, a grounded player is never in water, and an
    /// airborne player is in water when the 1-unit downward ray hits nothing on the masked layers.
    /// </summary>
    public bool isInWater()
    {
        Vector3 position = this.transform.position;
        if (position.y < 0.5f)
        {
            return true;
        }
        if (ch.isGrounded)
        {
            return false;
        }
        Ray ray = new Ray(this.transform.position, Vector3.down);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, 1f, 3072))
        {
        }
        // hitInfo keeps a null collider when the ray hits nothing.
        if (hitInfo.collider == null)
        {
            return true;
        }
        return false;
    }

    public void enablePlayerMovement()
    {
        this.gameObject.active = true;
        c.gameObject.active = true;

        ch = GetComponent<CharacterController>();
        this.movePad.enabled = false;
        this.moveOutline.enabled = false;
    }

    private void Start()
    {
        UIGamePlayMain.GlobalSensivity = DataSystem.GetPlayerSensivity();
    }

    public void setPlayerPosition(Vector3 v)
    {
        this.transform.position = v;
        pozition = v;
    }
    /// <summary>
    /// Flips y so the rect is measured from the top of the screen.
    /// </summary>
    public Rect RectTransformToScreenSpace(RectTransform transform)
    {
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        return new Rect(transform.position.x,
                        Screen.height - transform.position.y,
                        size.x, size.y);
    }

    float rotX;
    float rotY;

    public float pushPower = 2.0f;

    public void setRotY(float f)
    {
        this.rotY = f;
    }

    public void setRotX(float f)
    {
        this.rotX = f;
    }

    public float getRotX()
    {
        return this.rotX;
    }
    public float getRotY()
    {
        return this.rotY;
    }

    float minimumY = -80f;
    float maximumY = 80f;

    /// <summary>
    /// Maps the global sensitivity s to (s + 0.1) / 1.1. A value of 1 stays 1 and 0 gives about
    /// 0.09, so look input never stops entirely.
    /// </summary>
    float getFixedSens()
    {
        float anker = 0.1f;
        float ns = UIGamePlayMain.GlobalSensivity + anker;

        return ns / (1 + anker);
    }


    void OnCollisionEnter(Collision collision)
    {
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Only surfaces within about 26° of flat set the ground type. Walls and steep slopes leave
        // it unchanged.
        if(Vector3.Dot(hit.normal,Vector3.up) > 0.9f)
        {
            if(hit.gameObject.GetComponent<Buildable>())
            {
                groundType = GroundType.WoodRaft;
            }
            else
            {
                // Among non-buildable surfaces, only the object named GroundCollisionPlane counts
                // as water.
                if (hit.gameObject.name.CompareTo("GroundCollisionPlane") == 0)
                {
                    groundType = GroundType.Water;
                }
                else
                {
                    groundType = GroundType.WoodRaft;
                }
            }
        }

        Rigidbody body = hit.collider.attachedRigidbody;

        // Only non-kinematic rigidbodies are pushed.
        if (body == null || body.isKinematic)
            return;

        Vector3 md = hit.moveDirection;
        // Downward moves, such as standing on a body, do not push it.
        if (md.y < -0.3f) return;

        Vector3 pushDir = new Vector3(hit.moveDirection.x, 0f, hit.moveDirection.z);
        body.velocity = pushDir * pushPower;
    }

    void Update()
    {
        // Mode 0 uses the on-screen stick and look finger. Mode 1 uses RaftJoystick and the drag
        // delta.
        int cm = UIGamePlayMain.Singleton.GetControllingMode();

        c.transform.position = transform.position + transform.up * camOfsUp;

        Vector2 totalMoveVector = Vector2.zero;
        moveDir = Vector3.zero;

        if (cm == 0)
        {
            if (UIGamePlayMain.IsInfMouseDownSafe)
            {
                // Cleared each frame so looking stops while the look finger is still.
                rFingerInput = Vector2.zero;
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch touch = Input.touches[i];
                    if (touch.phase == TouchPhase.Began)
                    {
                        // The jump button takes priority. Otherwise the left half of the screen
                        // starts the stick at the touch point, and the right half becomes the look
                        // finger.
                        if (RectTransformUtility.RectangleContainsScreenPoint(jumpButton.rectTransform, touch.position))
                        {
                            jump = true;
                        }
                        else
                        if (touch.position.x < Screen.width / 2)
                        {
                            lFingerID = touch.fingerId;
                            lFingerCenter = touch.position;
                            movePad.enabled = true;
                            moveOutline.enabled = true;
                            movePad.transform.position = new Vector3(touch.position.x, touch.position.y);
                            moveOutline.transform.position = new Vector3(touch.position.x, touch.position.y);
                        }
                        else
                        {
                            rFingerID = touch.fingerId;
                        }
                    }
                    else
                    if (touch.phase == TouchPhase.Moved)
                    {
                        if (touch.position.x < Screen.width / 2)
                        {
                            if (lFingerID == touch.fingerId)
                            {
                                mDiff = touch.position - lFingerCenter;
                                // Deflection is distance over moveStickDiff, capped at 100 %. A 50
                                // px drag gives 0.5, and 150 px gives 1.
                                float percentage = (mDiff.magnitude) * 100 / moveStickDiff;
                                if (percentage > 100) percentage = 100;
                                lFingerInput = mDiff.normalized * percentage / 100;

                                // The pad is drawn up to 100 px from the outline centre in the
                                // stick direction.
                                movePad.transform.position = new Vector3(moveOutline.transform.position.x + (lFingerInput.x * 100), moveOutline.transform.position.y + (lFingerInput.y * 100));
                            }
                        }
                        else
                        {
                            if (rFingerID == touch.fingerId)
                            {
                                // Look speed is the finger's movement this frame scaled by
                                // smoothDeltaTime.
                                rFingerInput = touch.deltaPosition * Time.smoothDeltaTime;
                            }
                        }
                    }
                    else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        //end, cancel ...
                        if (touch.fingerId == lFingerID)
                        {
                            movePad.transform.position = moveOutline.transform.position;
                            movePad.enabled = false;
                            moveOutline.enabled = false;
                            lFingerID = -1;
                            lFingerInput = new Vector2(0, 0);
                        }
                        if (touch.fingerId == rFingerID)
                        {
                            rFingerID = -1;
                            rFingerInput = new Vector2(0, 0);
                        }
                    }
                }

                rotX += rFingerInput.x * 50 * getFixedSens();
                rotY += rFingerInput.y * 50 * getFixedSens();

                moveDir = transform.TransformDirection(new Vector3(lFingerInput.x, 0, lFingerInput.y));
            }
            else
            {
                // While input is blocked, both fingers are released and the stick is hidden.
                movePad.transform.position = moveOutline.transform.position;
                movePad.enabled = false;
                moveOutline.enabled = false;
                lFingerID = -1;
                lFingerInput = new Vector2(0, 0);
                rFingerID = -1;
                rFingerInput = new Vector2(0, 0);
            }
        }
        else if (cm == 1)
        {
            if (Input.touchCount >= 1)
            {
                // The drag delta is zeroed after use so each drag is applied only once.
                rFingerInput = UIGamePlayMain.dragDeltaTapDet * Time.smoothDeltaTime;
                UIGamePlayMain.dragDeltaTapDet = Vector2.zero;

                rotX += rFingerInput.x * 50 * getFixedSens();
                rotY += rFingerInput.y * 50 * getFixedSens();
            }
            else
            {
                RaftJoystick.Singleton.ResetJoystick();
            }
        }

        if (cm == 1)
            moveDir = transform.TransformDirection(new Vector3(RaftJoystick.inputDir.x, 0, RaftJoystick.inputDir.z));

        Transform cameraTransform = Camera.main.transform;

        // Pitch is kept within ±80°.
        rotY = Mathf.Clamp(rotY, minimumY, maximumY);
        // At 60 fps t is 0.1, so each frame covers a tenth of the remaining turn. The 60 ×
        // deltaTime factor keeps a similar pace at other frame rates.
        float t = slerpSpeed * 60 * Time.deltaTime;
     
        this.transform.rotation = Quaternion.Slerp(this.transform.rotation, Quaternion.Euler(rotY, rotX, 0f), t);
        // The camera uses the opposite pitch sign from the body.
        cameraTransform.localRotation = Quaternion.Slerp(cameraTransform.localRotation, Quaternion.Euler(-rotY, rotX, 0f), t);

        float moveSpeed;

        // Stick input shorter than 0.1 counts as no movement and gives moveSpeed 0.
        if (moveDir.sqrMagnitude > 0.01f)
        {
            if (isInWater())
            {
                moveSpeed = swimSpeed;
            }
            else
            {
                // The faster walk applies only with no item in hand. If PlayerSystem does not
                // exist, the slower speed is used.
                if (PlayerSystem.Singleton != null && PlayerSystem.Singleton.getActiveItem() == ItemType.None)
                {
                    moveSpeed = walkSpeed_withoutItem;
                }
                else
                {
                    moveSpeed = walkSpeed_withItem;
                }
            }

            moveDir *= moveSpeed;
        }
        else
        {
            moveSpeed = 0;
        }

        // Gravity is added fresh each frame, not accumulated. Falling speed builds up in
        // velocityJ.y instead.
        moveDir += Physics.gravity;

        if (ch.isGrounded)
        {
            doubleJump = false;
            if (jump && jumpingEnabled)
            {
                // A jump keeps a third of the current velocity and sets the upward speed to
                // jumpSpeed.
                velocityJ = ch.velocity / 3;
                velocityJ.y = jumpSpeed;
            }
            else
            {
                velocityJ = new Vector3(0, 0, 0);
            }
        }
        else
        {
            // Allows one extra jump per airborne spell, only when double jumping is enabled.
            // Touching the ground clears doubleJump.
            if (!doubleJump && jump && doubleJumpingEnabled)
            {
                velocityJ = ch.velocity / 3;
                velocityJ.y = jumpSpeed;
                doubleJump = true;
            }

            velocityJ.y += Physics.gravity.y * Time.smoothDeltaTime;
        }
        moveDir += velocityJ;
        ch.Move(moveDir * Time.smoothDeltaTime);

        if (ch.isGrounded)
        {
            // More than 0.05 s in the air counts as a landing. Otherwise, walking faster than 0.5
            // plays footsteps.
            if (timeNotGrounded > 0.05f)
            {
                Debug.Log("LANDING - " + groundType.ToString());
                SoundSystem.Singleton.OnPlayerLanded(groundType);
            }
            else
            {
                if (moveSpeed > 0.5f)
                {
                    SoundSystem.Singleton.OnPlayerWalking(groundType);
                }
            }
            timeNotGrounded = 0;
        }
        else
        {
            timeNotGrounded += Time.deltaTime;
        }

        // Cleared after use so a single press triggers one jump.
        jump = false;
    }

    private void LateUpdate()
    {
        UpdatePozition();
    }

    void UpdatePozition()
    {
        // While in water, pozition stays at the last position seen out of it.
        if (!isInWater())
        {
            pozition = c.transform.position;
        }
    }
}
