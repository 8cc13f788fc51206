// Stand-in for the Camera Filter Pack's FX_Glitch1 camera effect: a behaviour switched on and off; it draws nothing here.
using UnityEngine;

public class CameraFilterPack_FX_Glitch1 : MonoBehaviour { }
