/*
 * Drops a box cell by cell down one column of the GridManager grid and records it in the grid once
 * it lands. Start turns off Rigidbody physics, picks the column from the box's X position, snaps X
 * to that column's centre and makes the top row the current row. Update moves the box toward the
 * centre of the current row and then either steps one row lower or lands. Landing stores the box
 * in the grid, plays the impact sound and calls CheckLines.
 */
using UnityEngine;

public class FallingBox : MonoBehaviour
{
    [Header("Настройки")]
    public float fallSpeed = 5f;
    
    [HideInInspector]
    public bool isFalling = true;
    
    private int gridX;
    private int gridY;
    /// <summary>
    /// World Y of the centre of row gridY, recomputed by CalculateNextTargetY whenever gridY
    /// changes.
    /// </summary>
    private float targetWorldY;
    private float cellSize;
    private float startGridY;

    [Header("Звук приземления")]
    [Tooltip("Закинь сюда аудиофайл удара коробки (например, attud)")]
    public AudioClip landingSound;

    void Start()
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        if (GridManager.Instance != null)
        {
            cellSize = GridManager.Instance.cellSize;
            startGridY = GridManager.Instance.transform.position.y;

            // Вычисляем столбец сверху, исходя из положения коробки по X
            gridX = Mathf.FloorToInt((transform.position.x - GridManager.Instance.startX) / cellSize);
            // Example: startX 0, cellSize 1 and a box at x 2.7 give column 2; clamping puts a box
            // placed outside the field into the first or last column.
            gridX = Mathf.Clamp(gridX, 0, GridManager.Instance.gridWidth - 1);

            // Стартуем с самой верхней строки поля
            gridY = GridManager.Instance.gridHeight - 1;

            // Выравниваем позицию по центру клетки
            float snappedX = GridManager.Instance.startX + gridX * cellSize + cellSize / 2f;
            transform.position = new Vector3(snappedX, transform.position.y, GridManager.Instance.transform.position.z);

            CalculateNextTargetY();
        }
    }

    void Update()
    {
        // Проверяем: если попали в нижнюю ячейку, но под ней стоит другой ящик — мы приземлились
        if (isFalling && gridY - 1 >= 0)
        {
            // Lands at once on the current row when the cell beneath holds another box, even
            // before reaching the target Y, and snaps Y to that row's centre; the box's own grid
            // entry is ignored.
            GameObject boxBelow = GridManager.Instance.GetBoxAt(gridX, gridY - 1);
            if (boxBelow != null && boxBelow != this.gameObject)
            {
                isFalling = false;
                GridManager.Instance.SetBoxAt(gridX, gridY, this.gameObject);
                
                // Выравнивание по центру ячейки при столкновении
                float exactTargetY = startGridY + gridY * cellSize + cellSize / 2f;
                transform.position = new Vector3(transform.position.x, exactTargetY, transform.position.z);
                
                PlayImpactSound();
                GridManager.Instance.CheckLines();
                return;
            }
        }

        if (isFalling)
        {
            Vector3 pos = transform.position;
            // MoveTowards returns exactly targetWorldY once the remaining distance fits in one
            // frame's step, so the Approximately check below then succeeds.
            pos.y = Mathf.MoveTowards(pos.y, targetWorldY, fallSpeed * Time.deltaTime);
            transform.position = pos;

            if (Mathf.Approximately(pos.y, targetWorldY))
            {
                int nextRow = gridY - 1;

                // Дошли до самого дна или упремся на следующей строке
                if (nextRow < 0 || GridManager.Instance.GetBoxAt(gridX, nextRow) != null)
                {
                    isFalling = false;
                    GridManager.Instance.SetBoxAt(gridX, gridY, this.gameObject);
                    
                    PlayImpactSound(); // Проигрываем звук удара

                    // Сообщаем менеджеру проверить заполненные строки
                    GridManager.Instance.CheckLines();
                }
                else
                {
                    // Двигаемся глубже на одну строку
                    gridY = nextRow;
                    // Example: startGridY 0, cellSize 1 and gridY 3 give target 3.5; if row 2 is
                    // empty, gridY becomes 2 and the next target is 2.5.
                    CalculateNextTargetY();
                }
            }
        }
    }

    // Вспомогательный метод для проигрывания звука
    private void PlayImpactSound()
    {
        if (landingSound != null)
        {
            AudioSource localSource = GetComponent<AudioSource>();
            if (localSource != null && landingSound != null)
            {
                localSource.PlayOneShot(landingSound, 1.0f);
            }
        }
    }

    private void CalculateNextTargetY()
    {
        targetWorldY = startGridY + gridY * cellSize + cellSize / 2f;
    }

    /// <summary>
    /// Resumes falling toward the centre of the given row from the current position; the column is
    /// changed only for grid lookups, and X stays where it is.
    /// </summary>
    public void StartFallingToRow(int col, int row)
    {
        gridX = col;
        gridY = row;
        isFalling = true;
        CalculateNextTargetY();
    }

    // --- МЕТОДЫ ДЛЯ ПОЛЯ ---
    public int GetGridX() => gridX;
    public int GetGridY() => gridY;
    public void SetGridX(int newX) => gridX = newX;

    void OnTriggerEnter(Collider other)
    {
        // Only a falling box reacts to the player; a player whose position is more than 0.2 units
        // above the box's centre counts as standing on it, and any other contact calls GameOver.
        if (other.CompareTag("Player") && isFalling)
        {
            // Если высота игрока больше высоты ящика (игрок находится сверху)
            if (other.transform.position.y > (transform.position.y + 0.2f))
            {
                Debug.Log("Игрок запрыгнул на ящик сверху. Геймовер отменён.");
                return;
            }

            Debug.Log("Ящик раздавил игрока! GAME OVER!");

            if (GridManager.Instance != null)
            {
                GridManager.Instance.GameOver();
            }
        }
    }
}
