/*
 * Copies the saved sound, music, chat-block and vibrate settings into Consts, then creates the API
 * data, sound manager and network manager objects from their prefabs, each one only when no object
 * with its name exists yet.
 */
using UnityEngine;

public class ApiDataInstantiation : MonoBehaviour
{
    public GameObject apiDataObj;
    public GameObject soundMangerObj;
    public GameObject networkManagerPrefab;

    void Awake()
    {
        Consts.isSoundEnabled = DataManagerScript.getSoundEnableOrNot();
        Consts.ismusicEnabled = DataManagerScript.getMusicEnableOrNot();
        Consts.isChatBlocked = DataManagerScript.getChatBlockedOrNot();
        Consts.isVibrateEnabled = DataManagerScript.getVibrateEnableOrNot();

        if (!GameObject.Find("API_DATA"))
        {
            GameObject go = Instantiate(apiDataObj) as GameObject;
            // Naming the copy is what lets the Find check above match it later, so no second copy
            // is made while this one exists.
            go.name = "API_DATA";
        }

        if (!GameObject.Find("SOUND_MANAGER"))
        {
            GameObject go = Instantiate(soundMangerObj) as GameObject;
            go.name = "SOUND_MANAGER";
        }

        if (!GameObject.Find("NETWORK_MANAGER"))
        {
            GameObject go = Instantiate(networkManagerPrefab) as GameObject;
            go.name = "NETWORK_MANAGER";
        }
    }
}
