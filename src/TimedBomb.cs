/*
 * Explodes when its inherited timer ends. The model is hidden, and a copy of a splash effect found
 * in the scene plays and destroys itself when it finishes. Each collider within explosionRadius
 * gets an impulse explosion force if it has a Rigidbody, and an OnCrash call if it has an
 * ICrashable. The bomb is destroyed three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimedBomb : TimedItem
{
    [SerializeField] private float explosionRadius;
    [SerializeField] private float explosionForce;
    [SerializeField] ParticleSystem bombFX;
    [SerializeField] AudioSource bombSource;

    protected override void Start()
    {
        base.Start();
        bombSource.Play();
    }

    protected override void OnTimerEnd()
    {
        Splash();
    }

    protected void Splash()
    {
        transform.GetChild(0).gameObject.SetActive(false); // turn off model

        GameObject vfx = Instantiate(GameObject.Find("/SUIMONO_Module/_particle_effects/ExplosionSplash(Clone)"));
        vfx.transform.position = transform.position;

        var particle = vfx.GetComponent<ParticleSystem>();
        var mainModule = particle.main;
        mainModule.stopAction = ParticleSystemStopAction.Destroy;
        particle.Play();

        bombFX.Play();
        
        //Create an array of objects hit by the Explosion.
        Collider[] objectsHit = Physics.OverlapSphere(transform.position, explosionRadius);

        foreach(Collider hit in objectsHit)
        {
            
            //Check if the object has the Rigidbody components attached,
            Rigidbody rb = hit.GetComponent<Rigidbody>();
            if (rb != null)
            {
                //If it does, add the explosion force to make the objects move.
                rb.AddExplosionForce(explosionForce, transform.position, explosionRadius, 0, ForceMode.Impulse);
            }

            ICrashable crash;
            if (hit.TryGetComponent(out crash))
            {
                crash.OnCrash();
            }
        }

        StartCoroutine(DestroyWithDelay());
    }

    protected IEnumerator DestroyWithDelay()
    {
        yield return new WaitForSeconds(3f);
        Destroy(gameObject);
    }
}
