/*
 * Shows one pet model in a showcase scene. Start takes an int key from the scene arguments, maps
 * it through the host's held pets to a role ID, spawns that role's model at the Spawner object and
 * writes the role's tips to the Signs name text. OnDestroy removes the spawned model, and OnClose
 * returns to the Pigpen scene.
 */
using UnityEngine;
using GCore;
using Common;

public class LgShowcase : MonoBehaviour
{
    private Transform petObject;

    void Start()
    {
        int key = 0;
        // Without scene args, key stays 0 and only an error is logged.
        if(Game.CurrentScene != null && Game.CurrentScene.args != null)
        {
            key = (int)Game.CurrentScene.args[0];  

        }
        else
        {
            Debug.LogError("current scene is null");
        }
		// When IndexOfHoldPet returns a non-negative index, the key becomes that held pet's
		// roleID; otherwise the key is used as the role ID directly.
		int index = Global.Host.IndexOfHoldPet(key);
        if(index >= 0)
        {
            key = Global.Host.holdPets[index].roleID;
        }

		if(AssetLoader.Instance.roles.ContainsKey(key))
        {
            // The model is loaded from Resources using the role's model path.
            GameObject go = Instantiate(Resources.Load(AssetLoader.Instance.roles[key].model)) as GameObject;

            petObject = go.transform;
            
            GameObject sceneObject = GameObject.Find("Spawner");

            petObject.position = sceneObject.transform.position;
            petObject.rotation = sceneObject.transform.rotation;

            sceneObject = GameObject.Find("Signs");

            TextMesh tips = sceneObject.transform.FindChild("Name").GetComponent<TextMesh>();
			tips.text = AssetLoader.Instance.roles[key].tips;
        }
        else
        {
            Debug.LogError("no find role " + key);
        }
    }

    void OnDestroy()
    {
        if(petObject != null)
        {
            DestroyImmediate(petObject.gameObject);
        }
    }

    private void OnClose()
    {
        Game.ChangeScene("Pigpen", 0f, true, new object[0]);
    }

    private void OnFeeding()
    {

    }

    private void OnTickling() 
    {

    }
}
