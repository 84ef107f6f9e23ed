/*
 * Drives a grid-aligned ball from mouse, touch and arrow-key input through a numbered state
 * machine held in `mode`. Update reads input and picks the next mode, and FixedUpdate advances the
 * current mode one tick at a time. Most motions end in mode -2, which snaps the ball to whole
 * coordinates and returns it to idle. `position` holds the target cell that motion moves toward,
 * and `rotation` holds the target turn applied while the ball is parented to the `axis` helper.
 * Raycasts against blockLayerMask, and the tags of the blocks they hit, decide between walking,
 * turning, rolling over edges, jumping, sliding on ice and falling.
 */
using UnityEngine;

public class BallControl : MonoBehaviour {
  public GameObject avatar;
  public AvatarScript avatarScript;
  /// <summary>
  /// Pivot that the avatar is parented to while rolling, jumping, sliding or falling, so RotateBall
  /// can spin it.
  /// </summary>
  private GameObject avatarAxis;
  [System.NonSerialized]
  public GameObject axis;
  /// <summary>
  /// Placed at the ball's bottom face by SquashDown and used as the origin for scaling the avatar.
  /// </summary>
  private GameObject avatarScaler;
  public IngameMenuScript ig;
  public GameObject mainCamera, yAxis;
  public AudioSource[] audioSource;
  public AudioClip[] audioClips;
  bool playedSound;
  bool soundEnabled;
  /// <summary>
  /// -1 means no gesture, 0 a press that hasn't passed the deadzone, 1 to 4 swipes up, down, left
  /// and right, and 5 a release after such a press, which acts as a jump.
  /// </summary>
  private int touchDirection = -1;
  public float movementSpeed, turnSpeed, jumpSpeed, gravitySpeed;
  Vector2 touchStart;
  int deadzone, counter;
  bool jumpForwards, spinWhileSliding, jumpWhileSliding;
  int doubleTapLimit, doubleTapTimer, fallTimer;
  bool inverted;
  Transform jumpParent;
  Quaternion originalRotation;
  /// <summary>
  /// Starts at -2 so the first FixedUpdate snaps the ball onto the grid and enters idle.
  /// </summary>
  [System.NonSerialized]
  public int mode = -2;
  
  /*
  -1: Idle
   0: Forward
   1: Backwards
   2: Rotating
   3: Squash down
   4: Spring up
   5: Jumping
   6: EMPTY
   7: Landing
   8: Hit the wall
   9: Falling
   10: Tweaking local rotation towards mouse
   11: Resetting local rotation
   12: Sliding
 -2: Checking for unevenness due to physics engine weirdness
 -3: Checking for unevenness while sliding due to physics engine weirdness
   */
  
  [System.NonSerialized]
  public Vector3 position = new Vector3(0, 1, 0);
  /// <summary>
  /// Start point, forward and down saved by InitiateRollOver, so the roll-over curve uses fixed
  /// directions while the ball itself rotates.
  /// </summary>
  Vector3[] tempPosition = new Vector3[3];
  Quaternion rotation = Quaternion.identity;
  int blockLayerMask = 512;
  
	/// <summary>
	/// Must run before the first FixedUpdate, since every mode uses the three helper objects
	/// created here.
	/// </summary>
	void Start () {
	  axis = new GameObject();
	  avatarAxis = new GameObject();
	  avatarScaler = new GameObject();
	  axis.name = "Axis"; avatarAxis.name = "Avatar Axis"; avatarScaler.name = "Avatar Scaler";
	  avatarScript.SetAvatarPosition(avatar.transform, transform.position, transform.rotation);
	  doubleTapLimit = PlayerPrefs.GetInt("MaxJumpTimeout");
	  inverted = PlayerPrefs.GetInt("Inverted") == 1;
	  soundEnabled = PlayerPrefs.GetInt("SFX") == 1;
	  if (PlayerPrefs.GetInt("BirdseyeView") == 2) {
	    mainCamera.transform.localRotation = Quaternion.Euler(80, 90, 0);
	    mainCamera.transform.localPosition = new Vector3(0.5f, 2, 0);
	  }
	}
	void AttachToAxis() {
	  axis.transform.position = transform.position;
	  axis.transform.rotation = transform.rotation;
	  transform.parent = axis.transform;
	}
	void Turn(Vector3 dir) {
	  AttachToAxis();
	  rotation = Quaternion.Euler(dir);
	  mode = 1;
	}
	void PlaySound() {
	  if (soundEnabled) {
	    audioSource[0].clip = audioClips[Random.Range(0, audioClips.Length)];
	    audioSource[0].Play();
	  }
	}
	public void Disable() {
	  for (int i = 0; i < audioSource.Length; i++)
		audioSource[i].Stop();
	  enabled = false;
	}
	public void Enable() {
	  enabled = true;
	}
	
  void ReadInput() {
    // Input.mousePosition counts y from the bottom, while the menu rect counts from the top, so y
    // is flipped before the test. Presses over the menu button are ignored.
    if (!ig.menuButtonRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y))) {
      // Two fingers or the right mouse button start free look (mode 10), but only from idle.
      if (Input.touchCount >= 2 || Input.GetMouseButton(1)) {
        if (mode == -1) {
          AttachToAxis();
          touchStart = Input.mousePosition;
          mode = 10;
        }
      } else {
        if (mode == 10) mode = 11;
        if (Input.GetMouseButton(0)) {
          if (Input.GetMouseButtonDown(0))
            touchStart = Input.mousePosition;
          // Drag from the press point. On a 1920×1080 screen the deadzone is 76 pixels, so a drag
          // of (100, -20) is mostly horizontal, passes 76 and gives 4 (right).
          Vector2 touchMove = new Vector2(Input.mousePosition.x - touchStart.x, Input.mousePosition.y - touchStart.y);
          if (Mathf.Abs(touchMove.x) > Mathf.Abs(touchMove.y)) {           //Horizontaalisessa liikkeessä
            if (touchMove.x < -deadzone)     //Vasemmalle
              touchDirection = 3;
            if (touchMove.x > deadzone)      //Oikealle
              touchDirection = 4;
          } else {                               //Vertikaalisessa liikkeessä
            if (touchMove.y < -deadzone)     //Alas
              touchDirection = 2;
            if (touchMove.y > deadzone)      //Ylös
              touchDirection = 1;
          }
          // A direction set by a swipe stays while the finger is held, so only a press that never
          // passed the deadzone becomes 0. Releasing from 0 gives 5 (a jump), and releasing after
          // a swipe resets to -1.
          if (touchDirection == -1)  //Jos jostain syystä liikettä ei tunneta...
            touchDirection = 0;  //...on se vertikaalinen.
        } else if (touchDirection == 0) { //Jos sormi nostetaan vertikaalisen liikkeen jälkeen...
          touchDirection = 5;         //...niin ollaan hyppäämässä.
        } else {
          touchDirection = -1;
        }
      }
      // Sliding and falling spin the avatar only while up is held.
      spinWhileSliding = Input.GetKey(KeyCode.UpArrow) || touchDirection == 1;
      // Up during a squash jumps. A block straight above or directly ahead turns it into a wall
      // bump (mode 8). The jump only goes forward if nothing lies diagonally ahead and up within
      // 1.5 units.
      if (mode == 3) {
        if (Input.GetKey(KeyCode.UpArrow) || touchDirection == 1) {
          if (Physics.Raycast(position, -TrueDown(), 1, blockLayerMask)) {
            mode = 8;
          } else if (Physics.Raycast(position, TrueForward(), 1, blockLayerMask)) {
            mode = 8;
          } else {
            StartJump(!Physics.Raycast(position, TrueForward() - TrueDown(), 1.5f, blockLayerMask));
          }
        }
      }
      // A jump during a roll-over is only remembered here. It is used when the roll ends on ice.
      if (mode == 2) {
        if (Input.GetKeyDown(KeyCode.Space) || touchDirection == 5)
          jumpWhileSliding = true;
      }
      if (mode == -1 || mode == 3) {
        if (Input.GetKey(KeyCode.LeftArrow) || touchDirection == 3) {
          if (!inverted)
            Turn(new Vector3(0, -90, 0));
          else
            Turn(new Vector3(0, 90, 0));
        } else if (Input.GetKey(KeyCode.RightArrow) || touchDirection == 4) {
          if (!inverted)
            Turn(new Vector3(0, 90, 0));
          else
            Turn(new Vector3(0, -90, 0));
        } else if (Input.GetKey(KeyCode.DownArrow) || touchDirection == 2) {
          Turn(new Vector3(0, 180, 0));
        }
      }
      // A first press squashes and resets the double-tap timer, a second press during the squash
      // jumps straight up unless a block is overhead, and on ice it starts a sliding jump.
      if (Input.GetKeyDown(KeyCode.Space) || touchDirection == 5) {
        switch (mode) {
          case 3:
            if (Physics.Raycast(position, -TrueDown(), 1, blockLayerMask)) {
              mode = 8;
            } else {
              StartJump(false);
            }
            break;
          case 4:
          case 7:
          case -1:
            doubleTapTimer = 0;
            mode = 3;
            break;
          case 12:
            if (!Physics.Raycast(transform.position, -TrueDown(), 1, blockLayerMask)) {
              StartSlidingJump();
            }
            break;
        }
      }
      if (mode == -1) {
        if (Input.GetKey(KeyCode.UpArrow) || touchDirection == 1) {
          // A block ahead pitches the ball up onto it with a 90° turn about z.
          if (Physics.Raycast(position, transform.right, 1, blockLayerMask)) {
            Turn(new Vector3(0, 0, 90));
          } else {
            RaycastHit hit;
            // No floor under the cell ahead: roll over the edge only if neither side cell has
            // floor (transform.forward is sideways here) and the current floor isn't breakable.
            // With floor ahead, the ball walks one cell with the avatar on avatarAxis so it spins.
            if (!Physics.Raycast(position + transform.right, -transform.up, out hit, 1, blockLayerMask)) {
              if (!Physics.Raycast(position + transform.forward, -transform.up, 1, blockLayerMask) && !Physics.Raycast(position - transform.forward, -transform.up, 1, blockLayerMask)) {
                if (Physics.Raycast(position, -transform.up, out hit, 1, blockLayerMask)) {
                  if (hit.transform.tag != "blockbreakable") {
                    InitiateRollOver();
                  }
                }
              }
            } else {
              avatarAxis.transform.position = avatar.transform.position;
              avatarAxis.transform.rotation = transform.rotation;
              avatar.transform.parent = avatarAxis.transform;
              position += transform.right;
              mode = 0;
            }
          }
        }
      }
    }
  }
  /// <summary>
  /// Re-bases `position` on the actual transform, so the jump arc starts from where the sliding
  /// ball really is.
  /// </summary>
  void StartSlidingJump() {
    position = transform.position;
    StartJump(!Physics.Raycast(transform.position, TrueForward() - TrueDown(), 1, blockLayerMask));
  }
  void Update() {
    ReadInput();
    // Computed after ReadInput, so it takes effect from the next frame, and it is 0 on the first
    // one.
    deadzone = (int) (Mathf.Max(Screen.width, Screen.height) * 0.04f);
  }
  void FixedUpdate () {
    if (mode == -2) {
      // Snapping first means the idle fall check in SimulatePhysics runs in the same tick.
      CleanPhysicsInaccuracies();
    }
    SimulatePhysics();
  }
  /// <summary>
  /// Lets the ball roll down over an edge, ending one cell forward and one down with a 90° turn
  /// about z.
  /// </summary>
  void InitiateRollOver() {
    if (avatar.transform.parent == null) {
      avatarAxis.transform.position = avatar.transform.position;
      avatarAxis.transform.rotation = transform.rotation;
      avatar.transform.parent = avatarAxis.transform;
    }
    tempPosition[0] = position;
    tempPosition[1] = TrueForward();
    tempPosition[2] = TrueDown();
    counter = 0;
    // For example, facing +x with up +y, a ball at (3,1,0) targets (4,0,0).
    position = position + transform.right - transform.up;
    rotation = Quaternion.Euler(new Vector3(0, 0, -90));
    AttachToAxis();
    mode = 2;
  }
  void StartJump(bool forwards) {
    // jumpParent supplies the up and right of the arc: the axis when attached, or the ball itself
    // otherwise.
    if (transform.parent == null) {
      jumpParent = transform;
    } else {
      jumpParent = transform.parent;
    }
    if (avatar.transform.parent != avatarAxis.transform) {
      avatarScript.SetAvatarPosition(avatarAxis.transform, transform.position, transform.rotation);
	  avatarAxis.transform.rotation = transform.rotation;
    }
    jumpForwards = forwards;
    counter = 0;
    mode = 5;
  }
  /// <summary>
  /// Rounds the ball to whole coordinates, for example (2.9996, 1.0002, 4.0001) becomes (3,1,4). It
  /// moves the avatar to match, clears any remembered slide jump and returns to idle.
  /// </summary>
  void CleanPhysicsInaccuracies() {
    if (avatar.transform.parent != null) {
      avatar.transform.parent = null;
    }
    position = transform.position = SnapVector3(position);
	avatarScript.SetAvatarPosition(avatar.transform, position, transform.rotation);
    jumpWhileSliding = false;
    if (transform.parent != null) {
      // The target turn, rounded to whole degrees, is set as the local rotation before
      // unparenting, so the ball keeps an exact orientation instead of a partial step.
      transform.localRotation = Quaternion.Euler(SnapVector3(rotation.eulerAngles));
      transform.parent = null;
    }
    mode = -1;
  }
  /// <summary>
  /// Scales the avatar back to 1 by `speed` per call and reports true once it is there. Callers
  /// repeat it each tick until it does.
  /// </summary>
  bool SpringUp(float speed) {
    if (!ApproxVector3(avatarScaler.transform.localScale, new Vector3(1, 1, 1))) {
      avatarScaler.transform.localScale = Vector3.MoveTowards(avatarScaler.transform.localScale, new Vector3(1, 1, 1), speed);
      return false;
    } else {
      avatar.transform.parent = null;
      return true;
    }
  }
  /// <summary>
  /// Because scaling happens about the ball's bottom face, the avatar stays on the floor while it
  /// is flattened or narrowed.
  /// </summary>
  bool SquashDown(Vector3 lowerLimit, float speed) {
    avatarScaler.transform.rotation = transform.rotation;
    avatarScaler.transform.position = transform.position - transform.up * 0.5f;
    if (avatar.transform.parent == null)
      avatar.transform.parent = avatarScaler.transform;
    if (!ApproxVector3(avatarScaler.transform.localScale, lowerLimit)) {
      avatarScaler.transform.localScale = Vector3.MoveTowards(avatarScaler.transform.localScale, lowerLimit, speed);
      return false;
    } else {
      return true;
    }
  }
  bool CorrectLook(Quaternion to, float speed) {
    if (!ApproxQuaternion(transform.localRotation, to)) {
      transform.localRotation = Quaternion.RotateTowards(transform.localRotation, to, speed);
      return false;
    }
    return true;
  }
  /// <summary>
  /// True only if a block within one unit along `direction` is tagged "blockice".
  /// </summary>
  bool CheckForIce(Vector3 start, Vector3 direction) {
    RaycastHit hit;
    if (Physics.Raycast(start, direction, out hit, 1, blockLayerMask)) {
      if (hit.transform.tag == "blockice") {
        return true;
      }
    }
    return false;
  }
  /// <summary>
  /// While parented, the ball's own axes rotate during turns, so the directions come from the still
  /// axis. Local right is the travel direction and local forward is sideways.
  /// </summary>
  Vector3 TrueDown() {
    if (transform.parent == null) {
      return -transform.up;
    } else {
      return -axis.transform.up;
    }
  }
  Vector3 TrueForward() {
    if (transform.parent == null) {
      return transform.right;
    } else {
      return axis.transform.right;
    }
  }
  Vector3 TrueRight() {
    if (transform.parent == null) {
      return transform.forward;
    } else {
      return axis.transform.forward;
    }
  }
  void RotateBall() {
    // Degrees per tick = 360/π × movementSpeed, which matches a radius-0.5 ball rolling
    // movementSpeed units without slipping. For example, 0.1 gives about 11.46°.
    avatarAxis.transform.Rotate(new Vector3(0, 0, - (360f/ Mathf.PI) / (1 / movementSpeed)));
  }
  void SimulatePhysics () {
    // In idle, squash and after a slide runs out of floor, having no block within one unit below
    // starts a fall. The rays start from snapped points.
    if (mode == -3 || mode == -1 || mode == 3) {
      Vector3 fallingDirection;
      if (transform.parent == null) {
        fallingDirection = -transform.up;
      } else {
        fallingDirection = -transform.parent.up;
      }
      if (!Physics.Raycast(SnapVector3(transform.position), SnapVector3(fallingDirection), 1, blockLayerMask)) {
        mode = 9;
      }
    }
    if (mode == 9) {
      yAxis.transform.localRotation = Quaternion.Lerp(yAxis.transform.localRotation, Quaternion.Euler(0, 0, -75), 0.05f);
    } else {
      yAxis.transform.localRotation = Quaternion.RotateTowards(yAxis.transform.localRotation, Quaternion.identity, turnSpeed / 2);
    }
    //Korjataan ns. "iceslip" kun liikutaan ja ollaan joko jumissa tai pysähtymässä.
    if (mode == 4 || mode == 7) {
      // Landing and springing up ease the ball onto whole coordinates, 0.075 units per tick.
      if (SnapVector3(transform.position) != transform.position) {
        transform.position = Vector3.MoveTowards(transform.position, SnapVector3(transform.position), 0.075f);
      }
    }
	//Soitetaan ns. ice sound kun ollaan jäällä mutta ei missään suunnanmuutoksessa.
	if (mode == 12 && PlayerPrefs.GetInt("SFX") == 1) {
		if (!audioSource[1].isPlaying)
          audioSource[1].Play();
	} else if (mode != 1 && mode != 2 && audioSource[1].isPlaying) {
		audioSource[1].Stop();
	}
	RaycastHit hit;
    switch (mode) {
    case 0:
      if (!ApproxVector3(transform.position, position)) {
        transform.position = Vector3.MoveTowards(transform.position, position, movementSpeed);
        avatarScript.SetAvatarPosition(avatarAxis.transform, transform.position, transform.rotation);
        RotateBall();
      } else if (CheckForIce(position, TrueDown())) {
        mode = 12;
      } else {
        mode = -2;
      }
      break;
    case 1:
      // Turning also springs a squashed avatar back to full size.
      SpringUp(jumpSpeed);
      if (!ApproxQuaternion(transform.localRotation, rotation)) {
        transform.localRotation = Quaternion.RotateTowards(transform.localRotation, rotation, turnSpeed);
        avatarScript.SetAvatarPosition(avatar.transform, transform.position, transform.rotation);
      } else {
        CleanPhysicsInaccuracies();
        if (CheckForIce(position, TrueDown())) {
          mode = 12;
        } else {
          mode = -1;
        }
      }
      break;
    case 2:
      // With movementSpeed 0.1, ticks = 20 and the curve runs for counters 0 to 18. The forward
      // part is 1 − (0.05×(18−counter))⁴, going from 0.3439 to 1, while down grows to 0.9.
      // CleanPhysicsInaccuracies then finishes the last step and the rest of the 90°.
      float ticks = Mathf.Ceil(1 / movementSpeed) * 2;
      if (counter < ticks - 1) {
        axis.transform.position = tempPosition[0] + tempPosition[2] * movementSpeed/2 * counter + tempPosition[1] * (1 - Mathf.Pow(movementSpeed/2 * (ticks - counter - 2), 4));
        avatarScript.SetAvatarPosition(avatarAxis.transform, transform.position, transform.rotation);
        avatarAxis.transform.Rotate(new Vector3(0, 0, - (360f/ Mathf.PI) / (1 / movementSpeed)));
        counter++;
        transform.localRotation = Quaternion.RotateTowards(transform.localRotation, rotation, 90 / ticks);
      } else {
        // Read before CleanPhysicsInaccuracies clears it.
        bool jump = jumpWhileSliding;
        CleanPhysicsInaccuracies();
        if (CheckForIce(position, -transform.up)) {
          if (jump) {
            StartSlidingJump();
          } else {
            mode = 12;
          }
        } else {
          mode = -1;
        }
      }
      break;
    case 3:
      SquashDown(new Vector3(1.25f, .75f, 1.25f), jumpSpeed);
      // Without a second press within doubleTapLimit ticks, the squash springs back without
      // jumping.
      if (doubleTapTimer != doubleTapLimit) {
        doubleTapTimer++;
      } else {
        mode = 4;
      }
      break;
    case 4:
      if (SpringUp(jumpSpeed))
        mode = -2;
      break;
    case 5:
      // With movementSpeed 0.1, ticks2 = 30, and the arc runs for 31 ticks once the avatar has
      // fully sprung back.
      float ticks2 = Mathf.Ceil(1f / movementSpeed) * 3f;
      if (SpringUp(0.25f)) {
        if (counter <= ticks2) {
          // At the top of the arc, if either probe ahead hits a block, a forward jump is cut to
          // one cell and finishes straight down from there.
          if (counter == (int) (ticks2 / 2)) {
            if (Physics.Raycast(position + jumpParent.transform.up + jumpParent.transform.right, jumpParent.transform.right, 1f, blockLayerMask) || Physics.Raycast(position + jumpParent.transform.right, jumpParent.transform.right, 1, blockLayerMask)) {
              PlaySound();
              if (jumpForwards) {
                jumpForwards = false;
                position += jumpParent.transform.right;
              }
            }
          }
          // A parabola that is 0 at counter 0, peaks at 1 at ticks2/2 and returns to 0 at ticks2.
          // For example, with ticks2 30, counter 15 gives 1.
          float deltaY = -Mathf.Pow((counter - ticks2/2) / (ticks2 / 2), 2) + 1;
          transform.position = position + jumpParent.transform.up * deltaY;
          avatar.transform.parent = avatarAxis.transform;
          if (jumpForwards) {
            // The forward offset grows linearly to 2 cells by the last tick, matching the 2 cells
            // added to `position` on landing.
            transform.position += jumpParent.transform.right * (counter / ticks2) * 2;
            avatarAxis.transform.Rotate(new Vector3(0, 0, - (360f/ Mathf.PI) / (1 / movementSpeed)));
          }
          avatarScript.SetAvatarPosition(avatarAxis.transform, transform.position, transform.rotation);
          counter++;
        } else {
          avatar.transform.parent = null;
          if (jumpForwards) {
            position += jumpParent.transform.right * 2;
          }
          // No floor means fall, ice means slide, and any other block means a landing squash.
          if (!Physics.Raycast(position, -jumpParent.transform.up, out hit, 1, blockLayerMask)) {
            mode = 9;
          } else if (hit.transform.tag == "blockice") {
            avatar.transform.parent = null;
            mode = 12;
            PlaySound();
          } else {
            mode = 7;
          }
        }
      }
      break;
    case 7:
      // The landing sound plays once, and the flag is reset only when the squash completes.
      if (!playedSound) {
        PlaySound();
        playedSound = true;
      }
      if (SquashDown(new Vector3(1.15f, 0.85f, 1.15f), jumpSpeed)) {
        mode = 4;
        playedSound = false;
      }
      break;
    case 8:
      // Narrows the avatar along its travel axis, like a bump against a wall.
      if (SquashDown(new Vector3(0.85f, 1.15f, 1.15f), jumpSpeed)) {
        mode = 4;
      }
      break;
    case 9:
      // Gravity grows 5% per fall tick, capped after 100 ticks at 6× gravitySpeed. For example,
      // fallTimer 40 gives 3×.
      float gravity = gravitySpeed * (Mathf.Clamp(fallTimer, 0, 100) * 0.05f + 1);
      avatar.transform.parent = avatarAxis.transform;
      RaycastHit hit2;
      // The ray reaches 0.5 + gravity so a fast step can't pass through the floor.
      if (Physics.Raycast(SnapVector3(transform.position), TrueDown(), out hit2, 0.5f + gravity, blockLayerMask)) {
        fallTimer = 0;
        position = transform.position = SnapVector3(transform.position);
        avatarScript.SetAvatarPosition(avatarAxis.transform, position, transform.rotation);
        rotation = Quaternion.identity;
        if (hit2.transform.tag == "blockice") {
          PlaySound();
          mode = 12;
        } else {
          avatar.transform.parent = null;
          mode = 7;
        }
      } else if (fallTimer == 210) {
        GameObject.Find("Main Camera").GetComponent<IngameMenuScript>().EndGame(false, 52);
      } else {
        transform.position += TrueDown() * gravity;
        avatarScript.SetAvatarPosition(avatarAxis.transform, transform.position, transform.rotation);
        if (spinWhileSliding) RotateBall();
        fallTimer++;
      }
      break;
    case 10:
      // The drag offset in pixels is used directly as Euler degrees and eased toward at 5% per
      // tick.
      transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(0f, Input.mousePosition.x - touchStart.x, Input.mousePosition.y - touchStart.y), 0.05f);
      break;
    case 11:
      if (CorrectLook(Quaternion.identity, turnSpeed / 2)) {
        rotation = Quaternion.identity;
        mode = -2;
      }
      break;
    case 12:
      if (avatar.transform.parent == null) {
         avatar.transform.parent = avatarAxis.transform;
         avatar.transform.localPosition = Vector3.zero;
      }
      if (!ApproxVector3(transform.position, position)) {
        transform.position = Vector3.MoveTowards(transform.position, position, movementSpeed);
        avatarScript.SetAvatarPosition(avatarAxis.transform, transform.position, transform.rotation);
        if (spinWhileSliding) RotateBall();
      } else {
        // When the slide reaches its target: a block ahead pitches the ball up, no floor sets -3
        // so the next tick's check starts a fall, ice keeps sliding, and other floor stops.
        if (Physics.Raycast(SnapVector3(transform.position), TrueForward(), 1, blockLayerMask)) {
          Turn(new Vector3(0, 0, 90));
        } else if (!Physics.Raycast(SnapVector3(transform.position), TrueDown(), out hit, 1, blockLayerMask)) {
          mode = -3;
        } else if (hit.transform.tag == "blockice") {
		  Vector3 x = TrueForward(), y = TrueDown(), z = TrueRight();
          // Slide one more cell if there is floor ahead or to either side. Otherwise, roll over
          // the edge.
          if (Physics.Raycast(SnapVector3(transform.position + x), y, 1, blockLayerMask) ||
			  Physics.Raycast(SnapVector3(transform.position + z), y, 1, blockLayerMask) || 
			  Physics.Raycast(SnapVector3(transform.position - z), y, 1, blockLayerMask)) {
			position = SnapVector3(position + x);
		  } else {
            InitiateRollOver();
		  }
        } else {
          mode = -2;
        }
      }
      break;
	}
  }
  /// <summary>
  /// Each component must lie strictly within 0.001 of the other.
  /// </summary>
  public bool ApproxVector3(Vector3 a, Vector3 b) {
    float delta = 0.001f;
    return (WideApprox(a.x, b.x, delta) && WideApprox(a.y, b.y, delta) && WideApprox(a.z, b.z, delta));
  }
  public bool WideApprox(float a, float b, float margin) {
    return (a > b - margin && a < b + margin);
  }
  public bool ApproxQuaternion(Quaternion a, Quaternion b) {
    // Compares Euler angles rounded to whole degrees.
    return (Mathf.Round(a.eulerAngles.x) == Mathf.Round(b.eulerAngles.x) && Mathf.Round(a.eulerAngles.y) == Mathf.Round(b.eulerAngles.y) && Mathf.Round(a.eulerAngles.z) == Mathf.Round(b.eulerAngles.z));
  }
  public Vector3 SnapVector3(Vector3 i) {
    return new Vector3(Mathf.Round(i.x), Mathf.Round(i.y), Mathf.Round(i.z));
  }
}
