/*
 * Plays a logo intro and then hands over to the next scene: the logo fades in while it scales, the
 * text fades in after that, and after a short delay the waiting scene is allowed to activate. The
 * next scene starts loading in Start but is held back, so it loads while the animation runs.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LogoSceneBehaviour : MonoBehaviour
{
    public Image logoImage;
    public Image textImage;

    public Color colorOff = new Color(1f,1f,1f,0f);
    public Color colorOn = new Color(1f,1f,1f,1f);
    public Vector3 finalScale = new Vector3(1f,1f,1f);

    public float fadeTime = 1f;
    public LeanTweenType easingType;

    public float sceneChangeDelay = 0.2f;

    public float logoSoundDelay = 0.45f;
    public float logoSoundVolume = 0.2f;
    public AudioSource logoSoundSource;

    AsyncOperation loadAsyncOperation;

    void Start()
    {
        logoImage.color = colorOff;
        textImage.color = colorOff;

        LeanTween.delayedCall(logoSoundDelay, PlayLogoSound);

        LeanTween.value(gameObject,colorOff,colorOn,fadeTime)
          .setOnUpdate(val => logoImage.color = val)
          .setEase(easingType);

        // This scale tween lasts as long as the logo fade, and its completion starts the text
        // fade.
        LeanTween.scale(logoImage.rectTransform, finalScale, fadeTime).setOnComplete(AnimationCompleted);

        loadAsyncOperation = SceneManager.LoadSceneAsync("SplashScene",LoadSceneMode.Single);
        // Without this, the loaded scene would replace this one as soon as it was ready, cutting
        // off the animation.
        loadAsyncOperation.allowSceneActivation = false;

        // A Single-mode load unloads this scene, so this keeps the sound playing through the
        // switch.
        DontDestroyOnLoad(logoSoundSource.gameObject);
    }

    void AnimationCompleted()
    {
        LeanTween.value(gameObject, colorOff, colorOn, fadeTime)
         .setOnUpdate(val => textImage.color = val)
         .setEase(easingType)
         .setOnComplete(TextAnimationCompleted);
    }

    void TextAnimationCompleted()
    {
        LeanTween.delayedCall(sceneChangeDelay,UnlockSceneChange);
    }

    void PlayLogoSound()
    {
        // Volume drops as loading advances. For example, progress 0.5 gives 0.2 × 0.5 = 0.1.
        logoSoundSource.volume = logoSoundVolume * (1f - loadAsyncOperation.progress);
        logoSoundSource.Play();
    }

    void UnlockSceneChange()
    {
        loadAsyncOperation.allowSceneActivation = true;
    }
}
