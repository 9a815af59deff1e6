/*
 * Builds placeholder GameObjects from prefabs in Resources when a named asset cannot be loaded.
 * createDefault picks the prefab by the text before the first '_'. Each call loads the prefab
 * again and returns a fresh, active instance named after the requested asset.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CResourceDefault : MonoBehaviour
{
    private static CResourceDefault g_instance;
    public GameObject deafult_object;
    public GameObject deafult_effect;
    public GameObject deafult_avatar;

    public static CResourceDefault getInstance()
    {
        if (CResourceDefault.g_instance == null)
        {
            GameObject go = new GameObject("CResourceDefault");
            g_instance = go.AddComponent<CResourceDefault>();
        }
        return g_instance;
    }

    /// <summary>
    /// "ava_hero" gives an avatar and "efx_fire" an effect. A name with no '_' gives the generic
    /// object. Any other prefix, or a null or empty name, gives null.
    /// </summary>
    public GameObject createDefault(string strName)
    {
        if (strName == null || strName == string.Empty)
            return null;

        int underscore = strName.IndexOf('_');
        if (underscore > -1)
        {
            string prefix = strName.Substring(0, underscore);
            switch (prefix)
            {
                case "ava":
                    return createAvatar(strName);
                case "efx":
                    return createEffect(strName);
                default:
                    break;
            }
        }
        else
            return createObject(strName);
        return null;
    }

    static Dictionary<string, int> bn;

    public GameObject createObject(string strName)
    {
        if ((deafult_effect = Resources.Load<GameObject>("default_obj")) != null)
        {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(deafult_effect);
            go.name = strName;
            // Activated here in case the prefab is stored inactive.
            go.SetActive(true);
            return go;
        }
        else
            return null;
    }
    public GameObject createEffect(string strName)
    {
        if ((deafult_effect = Resources.Load<GameObject>("default_efx")) != null)
        {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(deafult_effect);
            go.name = strName;
            go.SetActive(true);
            return go;
        }
        else
            return null;
    }
    public GameObject createAvatar(string strName)
    {
        if ((deafult_object = Resources.Load<GameObject>("default_ava")) != null)
        {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(deafult_object);
            CAvatar ava = go.GetComponent<CAvatar>();
            // The avatar's config name is set to the literal string shown, not to a null
            // reference.
            ava.cfg_name = "null";
            go.name = strName;
            go.SetActive(true);
            return go;
        }
        else
            return null;
    }
}
