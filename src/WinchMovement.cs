using UnityEngine;

/// <summary>
/// Carries the winch, and the crane hook under it, back and forth across the grid's width.
/// </summary>
public class WinchMovement : MonoBehaviour
{
    [Header("Настройки движения")]
    public float speed = 2f;

    private float leftX;
    private float rightX;
    private int direction = 1;

    void Start()
    {
        // From the centre of the first column to the centre of the last one.
        if (GridManager.Instance != null)
        {
            float cell = GridManager.Instance.cellSize;
            leftX = GridManager.Instance.startX + cell / 2f;
            rightX = GridManager.Instance.startX + GridManager.Instance.gridWidth * cell - cell / 2f;
        }
    }

    void Update()
    {
        Vector3 pos = transform.position;
        pos.x = Mathf.MoveTowards(pos.x, direction > 0 ? rightX : leftX, speed * Time.deltaTime);
        transform.position = pos;

        // На краю сетки разворачиваемся
        if (Mathf.Approximately(pos.x, rightX)) direction = -1;
        else if (Mathf.Approximately(pos.x, leftX)) direction = 1;
    }
}
