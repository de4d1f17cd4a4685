/*
 * Keeps a column-by-row array of box objects, clears each row that is full, drops the boxes above
 * into the gaps, and ends the game when a box is stored in the top row. Boxes enter the grid
 * through RegisterBoxByIndices or SetBoxAt, and only RegisterBoxByIndices also runs the line
 * check. Clearing a row feeds ScoreManager, shows a combo popup and spawns explosions, and a
 * gravity pass then compacts the columns. After game over, time is frozen, pushes are refused,
 * line checks stop, and R or Space reloads the active scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class GridManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first GridManager to wake; a later one destroys its own GameObject.
    /// </summary>
    public static GridManager Instance;
    
    [Header("Настройки сетки")]
    public float cellSize = 0.7f;
    public int gridWidth = 12;
    public int gridHeight = 15;
    public float startX = -4.2f;

    /// <summary>
    /// Indexed [column, row], with row 0 at the bottom because gravity moves boxes toward lower
    /// rows; null marks an empty cell.
    /// </summary>
    private GameObject[,] grid;
    
    [Header("Настройки Комбо")]
    [Tooltip("Закинь сюда префаб текста ComboTextPopup")]
    public GameObject comboTextPrefab; 

    [Header("Экран окончания игры (UI Toolkit)")]
    [Tooltip("Сюда перетащите объект UIGameOver_Effects со сцены")]
    public GameOverMenuController newGameOverUI; // Ссылка на наш новый UI

    /// <summary>
    /// Only GameOver sets this; reloading the scene creates a fresh manager with it false.
    /// </summary>
    private bool isGameover = false;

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

        // Sized from gridWidth and gridHeight at wake-up; with the defaults that is 12 by 15
        // cells.
        grid = new GameObject[gridWidth, gridHeight];
    }

    public GameObject GetBoxAt(int col, int row)
    {
        // Out-of-range coordinates read as empty instead of throwing, so callers can probe past
        // the edges.
        if (col >= 0 && col < gridWidth && row >= 0 && row < gridHeight)
        {
            return grid[col, row];
        }
        return null;
    }

    public void RegisterBoxByIndices(GameObject box, int col, int row)
    {
        // A negative row is clamped to 0, so a box reported below the floor lands on the bottom
        // row; an out-of-range column is still ignored.
        if (row < 0) row = 0; 

        if (col >= 0 && col < gridWidth && row >= 0 && row < gridHeight)
        {
            grid[col, row] = box;

            // A box stored in the top row (row 14 with the default height of 15) ends the game,
            // and the CheckLines call that follows then returns at once because of the game-over
            // flag.
            if (box != null && row == gridHeight - 1)
            {
                GameOver(); 
            }

            CheckLines(); 
        }
    }

    public bool CanPushBox(int col, int row, int directionX)
    {
        if (isGameover) return false;
        
        int nextCol = col + directionX;
        // Pushing past either edge is refused; with directionX -1 the left neighbour in the same
        // row is tested, and with 1 the right one.
        if (nextCol < 0 || nextCol >= gridWidth) return false; 
        return grid[nextCol, row] == null;
    }

    /// <summary>
    /// Applies the same bounds and top-row rule as RegisterBoxByIndices, but it does not clamp the
    /// row or check lines.
    /// </summary>
    public void SetBoxAt(int col, int row, GameObject box)
    {
        if (col >= 0 && col < gridWidth && row >= 0 && row < gridHeight)
        {
            grid[col, row] = box;

            if (box != null && row == gridHeight - 1)
            {
                GameOver();
            }
        }
    }

    public void CheckLines()
    {
        if (isGameover) return;

        List<int> linesToClear = new List<int>();

        // A row counts as full only when all gridWidth cells are non-null; for example, 11 of 12
        // does not qualify.
        for (int r = 0; r < gridHeight; r++)
        {
            int filledCount = 0;
            for (int c = 0; c < gridWidth; c++)
            {
                if (grid[c, r] != null) filledCount++;
            }

            if (filledCount == gridWidth)
            {
                linesToClear.Add(r);
            }
        }

        // Every full row is cleared before gravity runs once, so the row indices collected above
        // stay valid while clearing.
        if (linesToClear.Count > 0)
        {
            foreach (int row in linesToClear)
            {
                ClearLine(row);
            }
            ApplyGridGravity();
        }
    }

    void ClearLine(int row)
    {
        // Defaults to 1 when there is no ScoreManager; otherwise the value returned by
        // RegisterLineDestruction is used, called once per cleared row.
        int comboMultiplier = 1;
        if (ScoreManager.Instance != null)
        {
            comboMultiplier = ScoreManager.Instance.RegisterLineDestruction();
        }
        
        if (comboTextPrefab != null)
        {
            // The popup appears at a fixed world position, not above the cleared row.
            Vector3 popupPosition = new Vector3(0, 7f, 0);
            GameObject comboObj = Instantiate(comboTextPrefab, popupPosition, Quaternion.identity);
            ComboText comboScript = comboObj.GetComponent<ComboText>();

            if (comboScript != null)
            {
                // A multiplier of 1 shows "+100" in white; 2 shows "COMBO x2!" in yellow, 3 uses
                // cyan, and 4 or more uses magenta.
                string comboStr = "+" + (100 * comboMultiplier);
                Color popupColor = Color.white;

                if (comboMultiplier >= 2)
                {
                    comboStr = "COMBO x" + comboMultiplier + "!";
                    if (comboMultiplier == 2) popupColor = Color.yellow;
                    if (comboMultiplier == 3) popupColor = Color.cyan;
                    if (comboMultiplier >= 4) popupColor = Color.magenta;
                }

                comboScript.Setup(comboStr, popupColor);
            }
        }

        for (int col = 0; col < gridWidth; col++)
        {
            if (grid[col, row] != null)
            {
                if (ExplosionTrigger.Instance != null)
                {
                    ExplosionTrigger.Instance.SpawnExplosion(grid[col, row].transform.position);
                }

                // Destroy takes effect at the end of the frame, so the cell is nulled at once for
                // the gravity pass that reads the array next.
                Destroy(grid[col, row]);
                grid[col, row] = null;
            }
        }
    }

    /// <summary>
    /// Scans rows from the bottom up, and each box with an empty cell beneath slides to the lowest
    /// empty cell in its column. For example, a box on row 5 with rows 2 to 4 empty above a filled
    /// row 1 lands on row 2. The outer loop repeats until a full pass moves nothing.
    /// </summary>
    public void ApplyGridGravity()
    {
        bool somethingMoved;

        do
        {
            somethingMoved = false;

            for (int r = 1; r < gridHeight; r++)
            {
                for (int c = 0; c < gridWidth; c++)
                {
                    if (grid[c, r] != null && grid[c, r - 1] == null)
                    {
                        int landingRow = r;
                        while (landingRow > 0 && grid[c, landingRow - 1] == null)
                        {
                            landingRow--;
                        }

                        grid[c, landingRow] = grid[c, r];
                        grid[c, r] = null; 

                        // The array is updated at once, and a FallingBox component, when present,
                        // receives the target column and row.
                        FallingBox fallingBoxScript = grid[c, landingRow].GetComponent<FallingBox>();
                        if (fallingBoxScript != null)
                        {
                            fallingBoxScript.StartFallingToRow(c, landingRow);
                        }

                        somethingMoved = true;
                    }
                }
            }

        } while (somethingMoved);
    }

    void Update()
    {
        if (isGameover)
        {
            // Keyboard.current is null when no keyboard is present.
            if (Keyboard.current != null)
            {
                if (Keyboard.current.rKey.wasPressedThisFrame || Keyboard.current.spaceKey.wasPressedThisFrame)
                {
                    Debug.Log("Клавиатура поймала нажатие! Перезапускаем уровень...");
                    // Time scale survives scene loads, so the zero that GameOver set must be
                    // undone before reloading.
                    Time.timeScale = 1f; 
                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 1, 0, 0.3f); 

        // Lines start at startX and at this object's own y; each loop runs to its size inclusive,
        // so 12 columns give 13 vertical lines.
        float zDepth = transform.position.z;
        float startY = transform.position.y; 

        for (int x = 0; x <= gridWidth; x++)
        {
            float gx = startX + x * cellSize;
            Gizmos.DrawLine(new Vector3(gx, startY, zDepth), new Vector3(gx, startY + gridHeight * cellSize, zDepth));
        }

        for (int y = 0; y <= gridHeight; y++)
        {
            float gy = startY + y * cellSize;
            Gizmos.DrawLine(new Vector3(startX, gy, zDepth), new Vector3(startX + gridWidth * cellSize, gy, zDepth));
        }
    }

    // Передает данные в UI Toolkit контроллер
    public void GameOver()
    {
        // The guard makes repeat calls, such as from several top-row placements, do nothing.
        if (isGameover) return;
        
        isGameover = true;
        // A zero time scale halts scaled-time updates, while Update still polls the keyboard for
        // restart.
        Time.timeScale = 0f; 

        if (newGameOverUI != null)
        {
            int finalScore = 0;
            if (ScoreManager.Instance != null)
            {
                // The score is read at the moment of game over and passed to the UI controller.
                finalScore = ScoreManager.Instance.GetCurrentScore();
            }

            // Вызываем метод из контроллера UI Toolkit
            newGameOverUI.SetupGameOver(finalScore);
        }

        // Разблокировка курсора для кликов мышью
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        Debug.Log("Новый экран GameOver из UI Toolkit успешно активирован!");
    }

    public void RestartGameButton()
    {
        Debug.Log("Перезапуск сцены...");
        // Does the same time reset and reload as the keyboard restart in Update.
        Time.timeScale = 1f; 
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
