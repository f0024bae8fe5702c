/*
 * Drives a loading bar and percentage label that animate toward a fraction of loadingSteps. Init
 * shows and resets the screen. Each IncrementCurrentProgression animates toward currentStep /
 * loadingSteps, and FillUpProgressBar animates to the full bar. Animations run as coroutines on
 * GameLogicManager.Instance, one at a time: starting a new one stops the previous, and the new one
 * continues from the bar's current fill.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    // 1 Step per finished things in load
    [Header("Loading Screen")]
    public Image loadingBarFiller;
    public Text loadingText;
    public short loadingSteps;

    private float currentStep = 0;
    private IEnumerator currentProgressToRoutine;

    public void Init()
    {
        gameObject.SetActive(true);
        currentStep = 0;
        loadingBarFiller.fillAmount = 0;
        loadingText.text = "0%";
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public void FillUpProgressBar(float timeToProgress = 1)
    {
        // Stopping the running tween keeps two coroutines from writing fillAmount at once.
        if (currentProgressToRoutine != null)
            GameLogicManager.Instance.StopCoroutine(currentProgressToRoutine);
        GameLogicManager.Instance.StartCoroutine(currentProgressToRoutine = ProgressTo(loadingSteps, timeToProgress));
    }

    // 1 loadingStep = Finished an action in asynchronous action in loading, loadingSteps steps equal 100%
    public void IncrementCurrentProgression()
    {
        currentStep++;
        if (currentStep > 0)
        {
            if (currentProgressToRoutine != null)
                GameLogicManager.Instance.StopCoroutine(currentProgressToRoutine);
            // With loadingSteps 4, the third call tweens to 0.75 over the default one second and
            // ends showing 75%.
            GameLogicManager.Instance.StartCoroutine(currentProgressToRoutine = ProgressTo(currentStep));
        }
    }

    private IEnumerator ProgressTo(float targetStep, float timeToProgress = 1f)
    {
        float elapsedTime = 0;
        // Starting from the current fill rather than the previous target keeps the bar from
        // jumping back when a tween is interrupted.
        float startProgression = loadingBarFiller.fillAmount;
        float targetProgress = targetStep / loadingSteps;
        
        while (elapsedTime < timeToProgress)
        {
            // Progression
            loadingBarFiller.fillAmount = Mathf.Lerp(startProgression, targetProgress, elapsedTime / timeToProgress);
            // Affiche number in %
            loadingText.text = Mathf.RoundToInt(Mathf.Lerp(startProgression, targetProgress, elapsedTime/ timeToProgress) * 100) + "%";
            // Time.deltaTime makes the duration follow scaled game time.
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // The loop can stop short of the target, so the exact value is written at the end.
        loadingBarFiller.fillAmount = targetProgress;
        loadingText.text = Mathf.RoundToInt(targetProgress * 100) + "%";
        // Clearing the handle lets the next call skip StopCoroutine.
        currentProgressToRoutine = null;
    }
}
