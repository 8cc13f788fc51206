/*
 * Serializable settings for one camera hotspot: the camera transform, pitch and yaw limits, orbit
 * distance and zoom ranges, a hotspot number used on Esc, behaviour flags, and enter and exit
 * events. It holds data only and exposes the limits through getters.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class Hotspot
{
    [SerializeField] private Transform position; //La posizione della camera	
    [SerializeField] private float minimumY = -50; //Il minimo angolo di pitch della telecamera
    /// <summary>
    /// This has no default, so it is 0; with the minimum of -50, pitch ranges from -50 to 0 unless
    /// set in the inspector.
    /// </summary>
    [SerializeField] private float maximumY;

    /// <summary>
    /// The yaw defaults of -360 and 360 allow a full turn either way.
    /// </summary>
    [SerializeField] private float minimumX = -360; //Il minimo angolo di yaw della telecamera
    [SerializeField] private float maximumX = 360;
    [SerializeField] private float zDistance; //Distanza di aggiranemento

    /// <summary>
    /// Both distance defaults are negative: -16 for the minimum and -50 for the maximum.
    /// </summary>
    [SerializeField] private float minDistance = -16;
    [SerializeField] private float maxDistance = -50;

    [SerializeField] private float zoomMax = 80;
    [SerializeField] private float zoomMin = 10;

    public int HotspotToGoOnEsc = -1;

    public bool IsClickable = true;
    public bool ExcludeFromAutoCamera;
    public bool ShowCursorAfterClicked;

    /// <summary>
    /// These UnityEvents can be wired in the inspector.
    /// </summary>
    public UnityEvent OnEnter;
    public UnityEvent OnExit;

    public Transform GetPosition()
    {
        return position;
    }

    public float ZDistance()
    {
        return zDistance;
    }

    public float GetMinY()
    {
        return minimumY;
    }

    public float GetMaxY()
    {
        return maximumY;
    }

    public float GetMinX()
    {
        return minimumX;
    }

    public float GetMaxX()
    {
        return maximumX;
    }

    public float GetZoomMin()
    {
        return zoomMin;
    }

    public float GetZoomMax()
    {
        return zoomMax;
    }

    public float GetMaxDistance()
    {
        return maxDistance;
    }

    public float GetMinDistance()
    {
        return minDistance;
    }
}
