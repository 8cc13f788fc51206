/*
 * Moves a flamingo across the water at a constant local velocity until Pierce is called. Pierce
 * plays its animation and sound, then removes it in stages. Children with fx_buoyancy are gathered
 * at start and switched off one by one so that the model loses its floats. After that, the event
 * manager destroys the object.
 */
using Suimono.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlamingoManager : MonoBehaviour
{
    EnvEventsManager GestEvent;

    List<GameObject> buoyancies;
    public Vector3 Translation;

    public bool Pierced;

    public float distance;
    Vector3 startPos;

    AudioSource aux;
    Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
        aux = GetComponent<AudioSource>();
        GestEvent = GameObject.Find("GeneralManager").GetComponent<EnvEventsManager>();

        buoyancies = new List<GameObject>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);

            if (child.GetComponent<fx_buoyancy>())
            {
                buoyancies.Add(child.gameObject);
            }
        }

        startPos = transform.position;
    }

    public void Pierce()
    {
        if (!Pierced)
        {
            anim.SetTrigger("pierce");
            aux.Play();
            StartCoroutine(RemoveFlamingo());
            Pierced = true;

            if (!AchievementsManager.IsDone(AchievementType.Flamingo))
            {
                AchievementsManager.UnlockAchievement(AchievementType.Flamingo);
            }
        }
    }

    public IEnumerator RemoveFlamingo()
    {
        for (int i = 0; i < buoyancies.Count; i++)
        {
            // The first float goes after 10 s and each later one 3 s after that. With three
            // floats, the last goes at 16 s and the object is destroyed at 66 s.
            yield return new WaitForSeconds(i > 0 ? 3f : 10f);

            buoyancies[i].SetActive(false);
        }

        yield return new WaitForSeconds(50f);
        GestEvent.DeactivateFlamingo(gameObject);
    }

    void Update()
    {
        if (!Pierced)
        {
            transform.Translate(Translation * Time.deltaTime);
        }

        distance = (transform.position - startPos).magnitude;
    }
}
