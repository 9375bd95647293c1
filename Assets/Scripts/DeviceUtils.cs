/*
 * Returns a per-install identifier: a random GUID made on first call and stored in PlayerPrefs, so
 * later calls return it.
 */
using System;
using UnityEngine;

internal class DeviceUtils
{
    public static string GetIFA()
    {
        string key = "IFA";
        string ifa;

        if (PlayerPrefs.HasKey(key))
        {
            ifa = PlayerPrefs.GetString(key);
        }
        else
        {
            ifa = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(key, ifa);
            // Writing to disk now means a crash before quit doesn't lose the ID and generate a new
            // one.
            PlayerPrefs.Save();
        }

        return ifa;
    }
}
