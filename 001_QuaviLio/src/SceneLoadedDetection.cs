/*
 * After the frame in which the scene starts has finished rendering, reports that loading is
 * complete to GCLoadTestHandlerAndroid; shut_down quits the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneLoadedDetection : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(loading_coroutine());
    }

    IEnumerator loading_coroutine()
    {
        yield return new WaitForEndOfFrame();
        GCLoadTestHandlerAndroid.finished_loading();
    }

    public void shut_down()
    {
        Application.Quit();
    }
}
