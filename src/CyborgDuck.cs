/*
 * When the duck is clicked, it switches the camera to its point of view and swaps the standard
 * post-processing volume for the cyborg one. It also reveals the cyborg UI children one at a time
 * and sets the highlight manager to targeting. While in that view, FixedUpdate casts a ray from
 * the camera, and OnTargetAcquired fills the scanning grid for a hit duck or flamingo. A hit holds
 * the display for seven seconds; a miss clears it and retries every 0.1 s. OnDuckSelectionEnd
 * reverses each of these changes, and separately the mesh wears an emissive material whenever the
 * environment reports night.
 */
using System.Collections;
using UnityEngine;
using Enviro;

public class CyborgDuck : DuckManager
{
    /// <summary>
    /// Added to the camera position so the detection ray starts two units below the eye.
    /// </summary>
    private Vector3 raycastOffset = new Vector3(0, -2, 0);
    [SerializeField]
    private Vector3 POVcamMultiplier = new Vector3(0, 1.5f, 3f);
    /// <summary>
    /// Seconds between raycasts while nothing is locked on.
    /// </summary>
    private const float DETECTION_RATE = 0.1f;
    /// <summary>
    /// Seconds a target stays on the grid before the next raycast is allowed.
    /// </summary>
    private const float WAIT_TIME_BETWEEN_ENEMY_DETECTION = 7f;

    private screenshot screenshot;

    private bool isPOV = false;

    /// <summary>
    /// Time.time after which FixedUpdate may cast the next ray.
    /// </summary>
    private float nextRaycastTime;

    private Camera mainCamera;

    /// <summary>
    /// Object currently shown on the grid; a repeated hit on it returns true without redrawing the
    /// text.
    /// </summary>
    private GameObject lastDetectedObject;

    private UnityEngine.Rendering.PostProcessing.PostProcessVolume standardPostVolume;
    private GameObject cyborgPost;
    private UnityEngine.Rendering.PostProcessing.PostProcessVolume cyborgPostVolume;

    private Transform cyborgUI;
    private CyborgScanningGrid scanningGrid;
    private HighlightPlus.HighlightManager highlightManager;

    [SerializeField]
    private LayerMask detectMask;

    public Material NormalMat;
    public Material EmissiveMat;
    /// <summary>
    /// Remembers which material the mesh wears, so the swap in FixedUpdate runs once per day/night
    /// change.
    /// </summary>
    public bool IsNight;

    [SerializeField]
    private MeshRenderer cyborgMesh;
    [SerializeField]
    private AudioSource cyborgSource;

    protected override void Awake()
    {
        base.Awake();
        mainCamera = Camera.main;
        screenshot = mainCamera.GetComponent<screenshot>();
    }

    public override void OnDuckClicked()
    {
        base.OnDuckClicked();
        // Scene objects are looked up on the first click and cached for later clicks;
        // OnDuckSelectionEnd uses them only after this has run, through the isPOV guard.
        if (cyborgPost == null)
        {
            cyborgPost = GameObject.Find("CyborgVisionVolume");
            cyborgPostVolume = cyborgPost.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();
            standardPostVolume = GameObject.Find("Post-process Volume").GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();
            cyborgUI = GameObject.Find("CyborgUI").transform;
            // The scanning grid is expected on child index 2 of the cyborg UI.
            scanningGrid = cyborgUI.GetChild(2).GetComponent<CyborgScanningGrid>();
            highlightManager = GeneralManager.HighlightManager;
        }

        GeneralManager.EnableDuckPOV(POVcamMultiplier);
        screenshot.SetDucksStatus(true);
        // Keeps ducks enabled after a screenshot while in this view; OnDuckSelectionEnd sets it
        // back to true.
        screenshot.DisableDucksAfterScreenShoot = false;
        isPOV = true;
        cyborgPostVolume.enabled = true;
        standardPostVolume.enabled = false;
        StartCoroutine(ShowUI());
        // The first scan waits two seconds, while ShowUI is still revealing the interface.
        nextRaycastTime = Time.time + 2f;
        highlightManager.ScanForTarget = false;
        highlightManager.ChangeOutLineColor(false);
        highlightManager.gameObject.SetActive(true);
    }

    /// <summary>
    /// Turns on each UI child after a 0.5 s pause, so with three children the last appears 1.5 s
    /// after the click. The sound starts together with the first child.
    /// </summary>
    private IEnumerator ShowUI()
    {
        for (int i = 0; i < cyborgUI.childCount; i++)
        {
            yield return new WaitForSeconds(0.5f);
            cyborgUI.GetChild(i).gameObject.SetActive(true);
            if (i == 0)
            {
                cyborgSource.Play();
            }
        }
    }

    public override void OnDuckSelectionEnd()
    {
        // Only undoes the setup if OnDuckClicked ran; before that the cached references are still
        // null.
        if (isPOV)
        {
            // Stops ShowUI so it cannot re-enable children after the loop below hides them.
            StopAllCoroutines();
            scanningGrid.TargetText.ClearText();
            scanningGrid.TargetInfoText.ClearText();
            scanningGrid.TargetSprite.transform.parent.gameObject.SetActive(false);
            isPOV = false;
            screenshot.DisableDucksAfterScreenShoot = true;
            screenshot.SetDucksStatus(false);
            GeneralManager.DisableDuckPOV();
            for (int i = 0; i < cyborgUI.childCount; i++)
            {
                cyborgUI.GetChild(i).gameObject.SetActive(false);
            }
            standardPostVolume.enabled = true;
            cyborgPostVolume.enabled = false;
            highlightManager.gameObject.SetActive(false);
            highlightManager.ScanForTarget = true;
            highlightManager.ChangeOutLineColor(true);
            cyborgSource.Stop();
        }
    }

    /// <summary>
    /// Returns true when the hit should lock the display. A duck with a DuckManager shows its
    /// custom name (UNKNOWN when empty), any scanned info, and highlights it. A flamingo shows its
    /// name and sprite. Any other tag, or a duck-tagged object without a DuckManager, returns false
    /// so the caller clears the grid.
    /// </summary>
    bool OnTargetAcquired(RaycastHit hit)
    {
        if (hit.transform.gameObject == lastDetectedObject)
        {
            return true;
        }

        switch (hit.transform.gameObject.tag)
        {
            case "duck":
                DuckManager duck = hit.transform.gameObject.GetComponent<DuckManager>();
                if (!duck)
                {
                    break;
                }
                lastDetectedObject = duck.gameObject;
                string customName = duck.CustomName;
                scanningGrid.TargetText.ClearText();
                scanningGrid.TargetText.TextToCompose = "TARGET ACQUIRED:\n" + (customName != "" ? customName : "UNKNOWN");
                scanningGrid.SetTargetSprite(TargetSpriteType.Duck);
                scanningGrid.TargetSprite.transform.parent.gameObject.SetActive(true);
                highlightManager.SwitchesCollider(hit.transform);
                scanningGrid.TargetInfoText.ClearText();
                if (duck.ScannedInfo != null && duck.ScannedInfo != "")
                {
                    scanningGrid.TargetInfoText.TextToCompose = "INFO:\n" + duck.ScannedInfo;
                }
                if (duck.duckID == "DLC3Duck4Ghost" && !AchievementsManager.IsDone(AchievementType.GhostDetected))
                {
                    AchievementsManager.UnlockAchievement(AchievementType.GhostDetected);
                }
                return true;
            case "flamingo":
                if (hit.transform.gameObject != lastDetectedObject)
                {
                    lastDetectedObject = hit.transform.gameObject;
                    scanningGrid.TargetText.ClearText();
                    scanningGrid.TargetText.TextToCompose = "TARGET ACQUIRED:\nFlamingo";
                    scanningGrid.SetTargetSprite(TargetSpriteType.Flamingo);
                    scanningGrid.TargetSprite.transform.parent.gameObject.SetActive(true);
                    highlightManager.SwitchesCollider(hit.transform);
                    scanningGrid.TargetInfoText.ClearText();
                    return true;
                }
                break;
        }
        return false;
    }

    private void FixedUpdate()
    {
        // Scans only in point-of-view mode and once the wait has passed.
        if (isPOV && Time.time > nextRaycastTime)
        {
            RaycastHit hit;
            // The ray runs 20 units along the camera's forward direction and only hits layers in
            // detectMask.
            Ray ray = new Ray(mainCamera.transform.position + raycastOffset, mainCamera.transform.forward);
            if (Physics.Raycast(ray, out hit, 20f, detectMask) && OnTargetAcquired(hit))
            {
                // Locked on: pause scanning for seven seconds and stop the grid's scanning state.
                nextRaycastTime = Time.time + WAIT_TIME_BETWEEN_ENEMY_DETECTION;
                scanningGrid.IsScanning = false;
                return;
            }
            else
            {
                // Miss or unrecognised hit: forget the target, clear the grid, and retry after 0.1
                // s.
                lastDetectedObject = null;
                scanningGrid.TargetSprite.transform.parent.gameObject.SetActive(false);
                scanningGrid.TargetText.ClearText();
                scanningGrid.TargetInfoText.ClearText();
                nextRaycastTime = Time.time + DETECTION_RATE;
                scanningGrid.IsScanning = true;
                highlightManager.SwitchesCollider(null);
            }

        }

        // The night check runs every physics step, whether or not the view is active.
        if (IsNight && !EnviroManager.instance.isNight)
        {
            cyborgMesh.material = NormalMat;
            IsNight = false;
        }
        else if (!IsNight && EnviroManager.instance.isNight)
        {
            cyborgMesh.material = EmissiveMat;
            IsNight = true;
        }

    }
}
