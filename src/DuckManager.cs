/*
 * Holds the behaviour common to ducks: it collects the buoyancy children, plays splash and quack
 * sounds, and keeps the floating name label in step with the DuckUIManager name-change event. It
 * also nudges the duck with random ConstantForce pushes on start and when it seems stuck. Each
 * frame a duck that is too far from the origin is handed to GeneralManager.RemoveDuck; otherwise
 * it is kept upright and the stuck check runs. Other duck behaviours poll IsNoAction to pause
 * themselves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Suimono.Core;
using UnityEngine.SceneManagement;

public class DuckManager : MonoBehaviour, IForceStayUp
{
    public fx_buoyancy HeadBuoy { get; private set; }
    public bool CantBeSelected;
    public bool GiveTexture = true;
    public OnDuckClicked OnDuckClickedEvent;
    public string duckID;
    public DuckSet set;
    public TextMesh duckName;
    public GameObject SplashFX;
    public bool OutWater;
    public AudioClip[] DuckSounds;
    public GeneralManager GeneralManager;
    protected GameObject[] buoyancies;
    protected AudioSource Aux;
    protected AudioSource quackSource;
    public bool NoRandForceOnStart;
    public bool NoAction;
    protected bool isInWinterScene;
    protected float checkForStuckAt;
    protected Rigidbody rb;
    [SerializeField] private GameObject seasonContainer;

    public GameObject[] Buoyancies { get { return buoyancies; } }
    public bool ForceStayUp { get; set; }
    public bool IsNoAction { get { return NoAction || IsInSeasonContainer; } }
    public bool IsInSeasonContainer {get{ return seasonContainer != null && seasonContainer.activeSelf;}}
    public string CustomName { get { return duckName.text; } }

    public string ScannedInfo;

    /// <summary>
    /// Squared distance from the world origin, so 1,000,000 means 1000 units.
    /// </summary>
    protected float squareDistanceToDespawn = 1000000;

    protected virtual void Awake()
    {
        // Runs in Awake so HeadBuoy and Buoyancies are filled before any Start reads them.
        LoadBuoyancies();
        rb = GetComponent<Rigidbody>();
        Aux = GetComponent<AudioSource>();
    }

    void Start()
    {
        quackSource = transform.GetChild(0).GetComponent<AudioSource>();
        if (!Saves.instance.GetSettings().showNamed) duckName.gameObject.SetActive(false);
        // The handler is removed in UnubscribeFromNameChange and in the Update despawn path;
        // NameChanged tests this == null because Unity reports destroyed objects as null.
        DuckUIManager.instance.OnDuckNameChanged += NameChanged;
        if (!NoRandForceOnStart) StartCoroutine(AddRandForceOnStart());
        isInWinterScene = SceneManager.GetActiveScene().name == "dlc2Env"; 
        Aux.outputAudioMixerGroup = AudioMixers.instance.sfxMixer;
        quackSource.outputAudioMixerGroup = AudioMixers.instance.sfxMixer;
        // The first stuck check comes 10 to 30 seconds after start, and later ones every 10 to 20
        // seconds.
        checkForStuckAt = Time.time + Random.Range(10f, 30f);
    }

    IEnumerator AddRandForceOnStart()
    {
        ConstantForce cForce = GetComponent<ConstantForce>();
        yield return new WaitForSeconds(2f);
        Vector3 push = new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f));
        cForce.relativeForce = push;
        yield return new WaitForSeconds(2f);
        // The force is cleared only if it still holds this push, so a force set meanwhile by
        // another behaviour is not wiped.
        if (cForce.relativeForce == push) cForce.relativeForce = Vector3.zero;
    }

    /// <summary>
    /// Same random push as the start version, but it is applied at once and held for three seconds.
    /// </summary>
    IEnumerator AddRandForce()
    {
        ConstantForce cForce = GetComponent<ConstantForce>();
        Vector3 push = new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f));
        cForce.relativeForce = push;
        yield return new WaitForSeconds(3f);
        if (cForce.relativeForce == push) cForce.relativeForce = Vector3.zero;
    }

    void LoadBuoyancies()
    {
        buoyancies = new GameObject[5];
        // Children 2 to 6 become the five buoyancy points: with Length 5, i runs from 2 to 6 and
        // is stored at indices 0 to 4, so the child order matters.
        for (int i = 2; i <= buoyancies.Length + 1; i++)
            buoyancies[i - 2] = transform.GetChild(i).gameObject;

        HeadBuoy = buoyancies[buoyancies.Length - 1].GetComponent<fx_buoyancy>();
    }

    public void SetBuoyanciesStatus(bool status)
    {
            for(int i=0;i<buoyancies.Length;i++)
                buoyancies[i].SetActive(status);

          
    }

    IEnumerator DisableHeadWithDelay()
    {
        yield return new WaitForSeconds(2.5f);
        HeadBuoy.gameObject.SetActive(false);
    }

    public void Sink()
    {
        NoAction = true;
        // The head gets strength 1 and the other buoys switch off at once; the head itself
        // switches off 2.5 seconds later, and NoAction pauses behaviours that poll IsNoAction.
        HeadBuoy.buoyancyStrength = 1f;
        for (int i = 0; i < buoyancies.Length - 1; i++)
            buoyancies[i].SetActive(false);
        StartCoroutine(DisableHeadWithDelay());
    }

    /// <summary>
    /// duckID "CHANGE" means the show-names setting changed and only toggles the label's
    /// visibility. Any other ID renames just the matching duck and reruns the special-name checks.
    /// Ducks under an active season container ignore both.
    /// </summary>
    public void NameChanged(string duckID, string newName)
    {
        if (this == null || IsInSeasonContainer) return;
        if (duckID == "CHANGE")
        {
            if (duckName) duckName.gameObject.SetActive(Saves.instance.GetSettings().showNamed);
        }
        else if (this.duckID == duckID)
        {
            duckName.text = newName;
            CheckForSpecialNames();
        }
    }

    private void CheckForSpecialNames()
    {
        // Three ducks react to specific names. One toggles a poster, and two replace their label
        // with characters 0-1 or 2-3 of the saved code when the typed name matches.
        // Duck22Psichedelic also swaps its second quack and raises OnFirstClueDiscovered, and it
        // restores the old clip for any other name.
        switch (duckID)
        {
            case "DLC1Duck26Turbolento":
                GeneralManager.SetTurboPosterStatus(duckName.text.ToLower() == "turbolento");
                break;
            case "Duck22Psichedelic":
                if (duckName.text == "LSDina")
                {
                    string code = Saves.instance.GetDucks().GetDecryptedCode();
                    if (code != null && code != "")
                    {
                        Debug.Log("Code " + code);
                        duckName.text = code.Substring(0, 2);
                        DuckSounds[1] = GetComponent<QuackChanger>().EnableNewQuack(DuckSounds[1]);
                        GeneralManager.OnFirstClueDiscovered?.Invoke(this, System.EventArgs.Empty);
                    }
                }
                else
                {
                    // DisableNewQuack returns null until EnableNewQuack has run, and in that case
                    // the clip is left alone.
                    AudioClip quack = GetComponent<QuackChanger>().DisableNewQuack();
                    if (quack != null)
                        DuckSounds[1] = quack;

                }
                break;
            case "Duck26BW":
                if (duckName.text.ToLower() == "hedy")
                {
                    string code = Saves.instance.GetDucks().GetDecryptedCode();
                    if (code != null && code != "")
                    {
                        Debug.Log("Code " + code);
                        duckName.text = code.Substring(2, 2);
                    }
                }
                break;
        }
    }

    public void PlaySound()
    {
        // Index 0 is the splash clip, so quacks start at index 1. With three or more clips, one of
        // indices 1 to Length-1 plays at a pitch of 0.9 to 1.1; with two clips, index 1 plays;
        // with fewer, nothing plays. A quack that is still playing blocks a new one.
        if (DuckSounds.Length > 1 && !quackSource.isPlaying)
        {
            if (DuckSounds.Length > 2)
            {
                quackSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                quackSource.PlayOneShot(DuckSounds[UnityEngine.Random.Range(1, DuckSounds.Length)]);
            }
            else
                quackSource.PlayOneShot(DuckSounds[1]);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("water"))
        {
            SplashFX.GetComponent<ParticleSystem>().Play();

            Aux.clip = DuckSounds[0];
            Aux.pitch = UnityEngine.Random.Range(.85f, 1.2f);
            Aux.Play();
        }
    }

    public void UnubscribeFromNameChange()
    {
        DuckUIManager.instance.OnDuckNameChanged -= NameChanged;
    }

    void Update()
    {
        if (transform.position.sqrMagnitude > squareDistanceToDespawn)
        {
            // While this stays true the duck unsubscribes and is destroyed on removal. A rescued
            // duck keeps its name handler and stays, and the same flag goes to RemoveDuck.
            bool destroy = true;
            // In the winter scene, the hat duck brings the camp back, and any other duck except
            // the firework one can be handed to a cabin that can rescue it. In other scenes,
            // leaving the area unlocks OpenSea.
            if (isInWinterScene)
            {
                if (duckID == "Duck8HatProp")
                {   Camp curCamp = FindObjectOfType<Camp>();
                    curCamp.CampGO.SetActive(true);
                    curCamp.CampOFF.SetActive(false);
                }
                else
                {   CableCarCabin cabin = FindObjectOfType<CableCarCabin>();
                    if (duckID != "DLC1Duck4Firework" && cabin!= null && cabin.CanRescue)
                    {
                        cabin.SetRescuedDuck(this);
                        destroy = false;
                    }
                }
            }
            else if (!AchievementsManager.IsDone(AchievementType.OpenSea))
                AchievementsManager.UnlockAchievement(AchievementType.OpenSea);

            if(destroy)
                DuckUIManager.instance.OnDuckNameChanged -= NameChanged;

            GeneralManager.RemoveDuck(gameObject, destroy);
        }
        else
        {
            if (ForceStayUp || IsInSeasonContainer)
            {
                Quaternion targetRotation = Quaternion.Euler(new Vector3(0, transform.eulerAngles.y, 0));
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 3);
            }
            if(!IsNoAction)
            {
                if (Time.time > checkForStuckAt)
                {
                    if (rb)
                    {
                        // A squared speed under 0.5, about 0.7 units per second, counts as stuck
                        // and triggers a random push.
                        if (rb.velocity.sqrMagnitude < 0.5f)
                            StartCoroutine(AddRandForce());
                    }
                    checkForStuckAt = Time.time + Random.Range(10f, 20f);
                }   
            }
           
        }
    }

    public IEnumerator RemoveForceStayUpWithDelay(float delay = 1f)
    {
        yield return new WaitForSeconds(delay);
        ForceStayUp = false;
    }

    /// <summary>
    /// Hides the container first, because NameChanged ignores ducks still inside it. The CHANGE
    /// call then restores label visibility from the settings, and a saved name for this duck is
    /// applied if one exists.
    /// </summary>
    public void OnSeasonClick()
    {
        seasonContainer.SetActive(false);
        NameChanged("CHANGE", "");
        DuckNames duckName = DuckUIManager.instance.GetDuckName(duckID);
        if(duckName != null)
        {
            NameChanged(duckName.duckID, duckName.duckName);
        }
    }

    public virtual void OnDuckClicked()
    {
        if (OnDuckClickedEvent != null) OnDuckClickedEvent.Invoke();
    }

    public virtual void OnDuckSelectionEnd() { }
}
