/*
 * The duck starts frozen: kinematic with buoyancy disabled. While melting, Update advances melt
 * time and drives two blend shapes on the ice cube, hiding it once meltTime is reached. Fall
 * releases the duck, re-enables buoyancy, registers it with GeneralManager under duckID and
 * unlocks the ice achievement.
 */
using Suimono.Core;
using UnityEngine;

public class IcedDuck : MonoBehaviour
{
    [SerializeField]
    private string duckID = "DuckWinter1Iced";
    public bool IsMelting;
    [SerializeField]
    private SkinnedMeshRenderer iceCube;
    [SerializeField]
    private float meltTime = 300f;

    private fx_buoyancy[] buoyancies;
    private float currentMelting;

    public void StartMelting()
    {
        IsMelting = true;
    }
    public void StopMelting()
    {
        IsMelting = false;
    }

    void Start()
    {
        buoyancies = GetComponentsInChildren<fx_buoyancy>();
        foreach (var buoyancy in buoyancies)
        {
            buoyancy.enabled = false;
        }
        GetComponent<Rigidbody>().isKinematic = true;
    }

    void Update()
    {
        if (!IsMelting)
            return;

        // Progress is kept across StopMelting and StartMelting, so melting resumes rather than
        // restarting.
        if (currentMelting >= meltTime)
        {
            iceCube.gameObject.SetActive(false);
            IsMelting = false;
        }
        else
        {
            currentMelting += Time.deltaTime;
            // Shape 0 runs at half rate: with meltTime 300, at 150 s shape 0 is 25 and shape 1 is
            // 50; at 300 s they reach 50 and 100.
            iceCube.SetBlendShapeWeight(0, 100 * ((currentMelting * 0.5f) / meltTime));
            iceCube.SetBlendShapeWeight(1, 100 * ((currentMelting) / meltTime));
        }


    }

    public void Fall()
    {
        GetComponent<Rigidbody>().isKinematic = false;

        foreach (var buoyancy in buoyancies)
        {
            buoyancy.enabled = true;
        }
        var manager = GetComponent<DuckManager>();
        FindObjectOfType<GeneralManager>().AddDuck(manager, duckID, true, true);
        if (!AchievementsManager.IsDone(AchievementType.IceDuck))
            AchievementsManager.UnlockAchievement(AchievementType.IceDuck);

        manager.NoAction = false;
    }

}
