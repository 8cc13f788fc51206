/*
 * Reveals a hidden child object once the player's total playtime passes a threshold that is kept
 * between sessions. At start it stores the first threshold if none exists yet, then reads the
 * player's lifetime minutes from a Steam web request without blocking. Each time the inherited
 * timer fires, those minutes plus the minutes played in this session are compared with the
 * threshold. A spawn pushes the threshold forward by minutesToSpawn.
 */
using System.Net.Http;
using UnityEngine;


public class DuckKingMgr : TimedItem
{
    bool duckKingIsEmerged;

    /// <summary>
    /// Gap in minutes between spawns; 1800 minutes is 30 hours of play.
    /// </summary>
    int minutesToSpawn = 1800;

    int totalMinutesPlayed;

    protected override void Start()
    {
        base.Start();

        if (!PlayerPrefs.HasKey("nextDKspawn"))
        {
            PlayerPrefs.SetInt("nextDKspawn", minutesToSpawn);
        }
        else
        {
            Debug.Log($"nextDKspawn Found: {PlayerPrefs.GetInt("nextDKspawn")}");
        }

        FetchMinutesPlayed();
    }

    protected override void OnTimerEnd()
    {
        // Once the child is shown, later timer ends do nothing.
        if (!duckKingIsEmerged)
        {
            CheckForDuckKing();
        }
    }

    async void FetchMinutesPlayed()
    {
        if (SteamManager.Initialized)
        {
            using (HttpClient client = new HttpClient())
            {
                string response = await client.GetStringAsync($"https://api.steampowered.com/IPlayerService/GetOwnedGames/v0001/?key=YOUR_STEAM_WEB_API_KEY&steamid={Steamworks.SteamUser.GetSteamID()}&appids_filter[0]=YOUR_STEAM_APP_ID&format=json");

                // The value is found by plain text search, taking the characters between
                // "playtime_forever": and the next comma.
                int playtimeIndex = response.IndexOf("playtime_forever\":");

                // Check if the substring is found and extract the playtime value
                if (playtimeIndex != -1)
                {
                    // Find the comma after the playtime value
                    int commaIndex = response.IndexOf(',', playtimeIndex);

                    if (commaIndex != -1)
                    {
                        // Extract the playtime value and convert it to an integer
                        int startIndex = playtimeIndex + "playtime_forever\":".Length;
                        string playtimeString = response.Substring(startIndex, commaIndex - startIndex);
                        totalMinutesPlayed = int.Parse(playtimeString);

                        Debug.Log(" minutesPlayed: " + totalMinutesPlayed.ToString());
                    }
                }
            }
        }
    }

    void CheckForDuckKing()
    {
        // Example: 1790 stored minutes plus a Time.time of 720 seconds gives 1790 + 12 = 1802
        // minutes.
        int timePlayedMinutes = totalMinutesPlayed + (int)(Time.time / 60f);

        if (timePlayedMinutes > PlayerPrefs.GetInt("nextDKspawn"))
        {
            activated = false;
            transform.GetChild(0).gameObject.SetActive(true);
            duckKingIsEmerged = true;
            PlayerPrefs.SetInt("nextDKspawn", timePlayedMinutes + minutesToSpawn);
            Debug.Log(" minutesPlayed: " + timePlayedMinutes.ToString() + " next spawn: " + (timePlayedMinutes + minutesToSpawn).ToString());
        }
    }
}
