/*
 * Plays a splash sequence that fades each logo texture in, holds it, fades it out, and then
 * switches scene. Start either jumps straight to the scene change or fades in the first logo, and
 * Update runs a three-state timer that calls FadeIn and FadeOut in turn. Every fade adds a new
 * TweenAlpha to its logo, and the fade-out of the last logo carries the ChangeScene callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LogoPlayer : MonoBehaviour 
{
    public List<UITexture> LogoList;

    public float During;
    public float FadeTime;

    public string NextSceneController;
    public string NextSceneName;
    public string LoadingSceneName;

    private float _currentTime;
    private int _currentIndex;
    private int _state;
    private EventDelegate _onfinishDelegate;

    void Start()
    {
        // With the "ReStart" preference at 1 the logos are hidden and the scene changes at once,
        // without any fade.
        if(PlayerPrefs.GetInt("ReStart", 0) == 1)
        {
            GetComponentInParent<UIRoot>().gameObject.SetActive(false);
            ChangeScene();
            return;
        }

        GetComponentInParent<UIRoot>().gameObject.SetActive(true);
        
        _currentTime = 0.0f;
        _currentIndex = 0;
        _state = 0;

        ChangeTo(0);
    }

    void Update()
    {
        _currentTime += Time.deltaTime;

        switch(_state)
        {
            // State 0 runs only on the first frame, and resetting the timer here makes the hold
            // count from this fade-in.
            case 0:
                FadeIn(_currentIndex);
                _currentTime = 0;
                _state = 1;
                break;
            case 1:
                // A logo holds until its fade-in plus During have elapsed: with During 2 and
                // FadeTime 0.5, its fade-out starts 2.5 seconds after its fade-in.
                if(_currentTime >= During + FadeTime)
                {
                    _currentTime = 0;
                    _state = 2;
                    FadeOut(_currentIndex);
                }
                break;
            case 2:
                if(_currentTime >= FadeTime)
                {
                    _currentTime = 0;
                    // After the last logo the index passes the list's end, so FadeIn and FadeOut
                    // do nothing and only the last fade-out's callback changes the scene.
                    FadeIn(++_currentIndex);
                    _state = 1;
                }
                break;
        }
    }

    void FadeOut(int i)
    {
        if (i < LogoList.Count)
        {
            TweenAlpha tw = LogoList[i].gameObject.AddComponent<TweenAlpha>();
            tw.from = 1;
            tw.to = 0;
            tw.duration = FadeTime;
            tw.PlayForward();

            if (i == LogoList.Count - 1)
            {
                _onfinishDelegate = new EventDelegate(ChangeScene);
                tw.AddOnFinished(_onfinishDelegate);
            }
        }
    }

    void FadeIn(int i)
    {
        if (i < LogoList.Count)
        {
            TweenAlpha tw = LogoList[i].gameObject.AddComponent<TweenAlpha>();
            tw.from = 0;
            tw.to = 1;
            tw.duration = FadeTime;
            tw.PlayForward();
        }
    }

    void ChangeTo(int i)
    {
        if (i > 0)
        {
            TweenAlpha twOut = LogoList[i - 1].gameObject.AddComponent<TweenAlpha>();
            twOut.from = 1;
            twOut.to = 0;
            twOut.duration = FadeTime;
            twOut.PlayForward();

            if (i == LogoList.Count)
            {
                _onfinishDelegate = new EventDelegate(ChangeScene);
                twOut.AddOnFinished(_onfinishDelegate);
            }
        }

        if (i < LogoList.Count)
        {
            TweenAlpha twIn = LogoList[i].gameObject.AddComponent<TweenAlpha>();
            twIn.from = 0;
            twIn.to = 1;
            twIn.duration = FadeTime;
            twIn.PlayForward();
        }
    }

    void ChangeScene()
    {
        SceneSwitcher.CheckPreloadedAndChangeScene(NextSceneController, NextSceneName, LoadingSceneName);
    }
}
