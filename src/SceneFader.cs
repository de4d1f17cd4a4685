using System.Collections;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.SceneManagement;

/// <summary>
/// Fades the full-screen overlay of its UIDocument in, in unscaled time, then loads the scene.
/// </summary>
public class SceneFader : MonoBehaviour
{
    [Header("Настройки затемнения")]
    public float fadeDuration = 0.5f;

    private VisualElement fadeOverlay;

    void Awake()
    {
        UIDocument doc = GetComponent<UIDocument>();
        if (doc != null) fadeOverlay = doc.rootVisualElement.Q<VisualElement>("fade-overlay");
    }

    public void FadeToScene(string sceneName)
    {
        StartCoroutine(FadeRoutine(sceneName));
    }

    private IEnumerator FadeRoutine(string sceneName)
    {
        if (fadeOverlay != null)
        {
            fadeOverlay.style.opacity = 0f;
            fadeOverlay.style.display = DisplayStyle.Flex;
        }

        // Unscaled time, so the fade also runs while the game is paused at game over.
        float timer = 0f;
        while (timer < fadeDuration)
        {
            timer += Time.unscaledDeltaTime;
            if (fadeOverlay != null) fadeOverlay.style.opacity = Mathf.Clamp01(timer / fadeDuration);
            yield return null;
        }

        SceneManager.LoadScene(sceneName);
    }
}
