/*
 * Deactivates its GameObject three seconds after each enable, using a coroutine started in
 * OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaitToInactive : MonoBehaviour
{
    IEnumerator wait()
    {
        yield return new WaitForSeconds(3);
        this.gameObject.SetActive(false);
    }
    private void OnEnable()
    {
        StartCoroutine(wait());
    }
}
