/*
 * Spins the duck by overriding its ConstantForce torque, then restores the torque captured in
 * Awake when dancing stops. Starting a dance is skipped while IsNoAction is true.
 */
using UnityEngine;

public class DancerDuck : MonoBehaviour
{
    DuckManager dm;
    ConstantForce constantForce;
    Vector3 oldTorque;

    private void Awake()
    {
        constantForce = GetComponent<ConstantForce>();
        oldTorque = constantForce.relativeTorque;
        dm = GetComponent<DuckManager>();
    }

    public void Dance(bool status = true)
    {
        if (status)
        {
            if (!dm.IsNoAction)
            {
                constantForce.relativeTorque = new Vector3(0, 20, 0);
            }
        }
        else
        {
            constantForce.relativeTorque = oldTorque;
        }
    }
}
