/*
 * Loading-screen script: shows DogDatabase's loading text, unloads unused assets, then loads the
 * scene named in DogDatabase.LoadingScene asynchronously.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingScript : MonoBehaviour {

    /// <summary>
    /// 进度条
    /// </summary>
    public UITexture loading;
    /// <summary>
    /// 进度显示
    /// </summary>
    public UILabel LabPro;
    public int i;

    float StateStartTime; //进入当前状态的时间

    float progress = 0;
    AsyncOperation async;

    void Awake()
    {
        SetRunTime();
        LabPro.text = DogDatabase.Instance().getLoadingText();
        Resources.UnloadUnusedAssets();
    }

    IEnumerator Start()
    {
        // Start waits as a coroutine until the load finishes, then clears LoadingScene.
        async = Application.LoadLevelAsync(DogDatabase.Instance().LoadingScene);
        yield return async;
        DogDatabase.Instance().LoadingScene = string.Empty;
    }

    void Update()
    {
    }

    float GetRunTime()
    {
        return Time.time - StateStartTime;
    }

    void SetRunTime()
    {
        StateStartTime = Time.time;
    }
}
