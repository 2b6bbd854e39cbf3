/*
 * On each physics step, moves this object to the world position of the scene object named
 * MenuPoint, staying put while no such object exists.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Unity.Services.Core;
using Unity.Services.Authentication;
using Unity.Services.CloudSave;
using Unity.Services.CloudSave.Models;

public class MenuPointImportantFollower : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        if(GameObject.Find("MenuPoint") != null){
            this.transform.position = GameObject.Find("MenuPoint").transform.position;
        }
    }
}
