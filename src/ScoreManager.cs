using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Keeps the score and the combo multiplier of cleared rows, and shows the score in the HUD label.
/// </summary>
public class ScoreManager : MonoBehaviour
{
    public static ScoreManager Instance;

    [Header("Настройки комбо")]
    [Tooltip("Сколько секунд после прошлой линии следующая считается комбо")]
    public float comboWindow = 2.0f;

    private int currentScore = 0;
    private int comboMultiplier = 0;
    private float lastLineTime = -1000f;

    private Label scoreLabel;
    private string scorePrefix = "Счет: ";

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Счет рисуется в Label документа HUD на этом же объекте
        UIDocument hud = GetComponent<UIDocument>();
        if (hud != null) scoreLabel = hud.rootVisualElement.Q<Label>("score-label");
    }

    void Start()
    {
        // The prefix follows the language chosen earlier, for example in the main menu.
        if (LocalizationManager.Instance != null)
        {
            scorePrefix = LocalizationManager.Instance.GetText("game_score");
        }
        UpdateScoreText();
    }

    public int GetCurrentScore()
    {
        return currentScore;
    }

    /// <summary>
    /// Adds 100 times the multiplier for one cleared row and returns that multiplier. Rows cleared
    /// together, or within comboWindow seconds of the last one, raise it by one; a pause resets it
    /// to 1.
    /// </summary>
    public int RegisterLineDestruction()
    {
        if (Time.time - lastLineTime <= comboWindow)
        {
            comboMultiplier++;
        }
        else
        {
            comboMultiplier = 1;
        }
        lastLineTime = Time.time;

        currentScore += 100 * comboMultiplier;
        UpdateScoreText();
        return comboMultiplier;
    }

    // Вызывается при смене языка, чтобы перерисовать счет с новым префиксом
    public void ChangeLanguagePrefix(string prefix)
    {
        scorePrefix = prefix;
        UpdateScoreText();
    }

    private void UpdateScoreText()
    {
        if (scoreLabel != null)
        {
            scoreLabel.text = scorePrefix + currentScore.ToString();
        }
    }
}
