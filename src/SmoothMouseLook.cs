using UnityEngine;

/// <summary>
/// Mouse look of the camera rig. The mouse turns the rig within the current view's limits, measured
/// from the rotation last given to ForceRotation; the wheel zooms the camera (camTarget's field of
/// view) between zoomMin and zoomMax. After IdleTimeToAutoCamera seconds without mouse input the
/// cinematic camera turns the rig slowly and moves through views and ducks by itself; any mouse
/// input ends it and goes back to the ducks.
/// </summary>
public class SmoothMouseLook : MonoBehaviour
{
    /// <summary>
    /// The camera, a child of the rig. Its field of view is the zoom.
    /// </summary>
    public GameObject camTarget;

    [Header("Limits")]
    public float minimumX = -360f;
    public float maximumX = 360f;
    public float minimumY = -50f;
    public float maximumY = 0f;

    /// <summary>
    /// The view's distance range, set with the limits. The zoom itself is bounded by zoomMin and
    /// zoomMax.
    /// </summary>
    public float MinDistance = -16f;
    public float MaxDistance = -50f;

    public float zoomMin = 10f;
    public float zoomMax = 80f;

    /// <summary>
    /// Set while the camera rides a duck: the mouse no longer turns the rig.
    /// </summary>
    public bool Fixed;

    [Header("Cinematic camera")]
    public bool AutoCameraEnabled;
    public float IdleTimeToAutoCamera = 30f;
    [SerializeField] private float autoCameraTurnSpeed = 4f;
    [SerializeField] private Vector2 autoCameraSwitchTime = new Vector2(6f, 12f);

    [Header("Input")]
    [SerializeField] private float sensitivityX = 3f;
    [SerializeField] private float sensitivityY = 3f;
    [SerializeField] private float smoothing = 10f;
    [SerializeField] private float zoomSpeed = 50f;

    private Quaternion originalRotation;
    private float rotationX;
    private float rotationY;
    private float smoothX;
    private float smoothY;

    private float idleTimer;
    private float autoTimer;
    private float nextAutoSwitch;
    private float autoTurn = 1f;

    private PauseManager pauseManager;

    private void Start()
    {
        originalRotation = transform.localRotation;
        nextAutoSwitch = Random.Range(autoCameraSwitchTime.x, autoCameraSwitchTime.y);
        if (GeneralManager.Instance)
            pauseManager = GeneralManager.Instance.GetComponent<PauseManager>();
    }

    private void OnEnable()
    {
        idleTimer = 0;
    }

    /// <summary>
    /// GeneralManager disables the mouse look in selection mode, which ends the cinematic camera.
    /// </summary>
    private void OnDisable()
    {
        AutoCameraEnabled = false;
    }

    private void Update()
    {
        if (pauseManager != null && pauseManager.IsPaused)
            return;

        float mouseX = Input.GetAxis("Mouse X");
        float mouseY = Input.GetAxis("Mouse Y");
        float scroll = Input.GetAxis("Mouse ScrollWheel");

        if (mouseX != 0 || mouseY != 0 || scroll != 0)
        {
            idleTimer = 0;
            if (AutoCameraEnabled)
            {
                AutoCameraEnabled = false;
                GeneralManager.Instance.SwitchOnDucks();
            }
        }
        else if (!AutoCameraEnabled)
        {
            idleTimer += Time.deltaTime;
            if (idleTimer >= IdleTimeToAutoCamera && GeneralManager.Instance.CanStartAutocamera && GeneralManager.Instance.CanSwitchHotSpotWithButton && Saves.instance.GetSettings().cinematicCamera)
            {
                AutoCameraEnabled = true;
            }
        }

        if (AutoCameraEnabled)
        {
            AutoCameraUpdate();
        }
        else
        {
            autoTimer = 0;
        }

        if (scroll != 0)
        {
            // Scrolling up narrows the view.
            SetZoom(camTarget.GetComponent<Camera>().fieldOfView - scroll * zoomSpeed);
        }

        if (Fixed)
            return;

        // The mouse speed is smoothed, so a turn eases in and out over a few frames.
        smoothX = Mathf.Lerp(smoothX, mouseX * sensitivityX, Time.deltaTime * smoothing);
        smoothY = Mathf.Lerp(smoothY, mouseY * sensitivityY, Time.deltaTime * smoothing);
        rotationX = ClampAngle(rotationX + smoothX, minimumX, maximumX);
        rotationY = ClampAngle(rotationY + smoothY, minimumY, maximumY);

        // Yaw around the rig's up, then pitch: a positive rotationY looks up.
        transform.localRotation = originalRotation * Quaternion.Euler(-rotationY, rotationX, 0);
    }

    /// <summary>
    /// Turns the rig slowly, back and forth between the yaw limits, and every few seconds moves to
    /// a random view or, while there are ducks, a random duck.
    /// </summary>
    private void AutoCameraUpdate()
    {
        rotationX += autoTurn * autoCameraTurnSpeed * Time.deltaTime;
        if (rotationX > maximumX || rotationX < minimumX)
            autoTurn = -autoTurn;

        autoTimer += Time.deltaTime;
        if (autoTimer < nextAutoSwitch)
            return;

        autoTimer = 0;
        nextAutoSwitch = Random.Range(autoCameraSwitchTime.x, autoCameraSwitchTime.y);

        if (Random.value < 0.5f)
            GeneralManager.Instance.SwitchOnRandomHotSpot();
        else if (GeneralManager.Instance.Ducks.Count > 0)
            GeneralManager.Instance.SelectRandomDuck();
    }

    /// <summary>
    /// Makes rotation the rig's rest rotation: the limits count from it and the mouse turn starts
    /// again from zero.
    /// </summary>
    public void ForceRotation(Quaternion rotation)
    {
        originalRotation = rotation;
        rotationX = 0;
        rotationY = 0;
        smoothX = 0;
        smoothY = 0;
        transform.localRotation = rotation;
    }

    /// <summary>
    /// Sets the camera's field of view, clamped between zoomMin and zoomMax.
    /// </summary>
    public void SetZoom(float zoom)
    {
        camTarget.GetComponent<Camera>().fieldOfView = Mathf.Clamp(zoom, zoomMin, zoomMax);
    }

    private static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360f)
            angle += 360f;
        if (angle > 360f)
            angle -= 360f;
        return Mathf.Clamp(angle, min, max);
    }
}
