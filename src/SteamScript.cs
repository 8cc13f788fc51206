/*
 * At start, logs the Steam ID and persona name of the signed-in user when the Steam API is
 * initialized; otherwise it does nothing.
 */
using UnityEngine;
using Steamworks;
public class SteamScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    public void Init()
    {
        if (SteamManager.Initialized)
        {
            Debug.Log(SteamUser.GetSteamID().ToString() + " " + SteamFriends.GetPersonaName());
        }
    }
}
