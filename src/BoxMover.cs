/*
 * Lets the player push a resting box one grid cell left or right. Input picks a direction, the
 * nearest resting box on that side is chosen, the grid manager approves the move, and the grid is
 * updated at once before the box slides to its target over several frames. While a push animates,
 * input is ignored; when the box arrives it may start falling if the cell below is empty, and then
 * grid gravity and line checks run. A push into a cell where a falling box is arriving destroys
 * the pushed box with an explosion instead.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class BoxMover : MonoBehaviour
{
    [Header("Настройки")]
    public float cellSize = 0.7f;
    public float pushSpeed = 6f;

    /// <summary>
    /// True from the start of a push until the box reaches its target; while it is set, Update only
    /// animates.
    /// </summary>
    private bool isPushing = false;
    private GameObject boxToPush;
    private FallingBox boxToPushScript;
    private Vector3 targetPosition;
    /// <summary>
    /// Grid column the pushed box moves into: its current column plus the direction.
    /// </summary>
    private int targetGridX;

    void Update()
    {
        if (isPushing)
        {
            MoveBoxAnimate();
            return;
        }

        if (Keyboard.current == null) return;

        int push = 0;

        // Right takes priority, so holding both directions pushes right. A held key starts a new
        // push as soon as the previous one ends.
        if (Keyboard.current.dKey.isPressed || Keyboard.current.rightArrowKey.isPressed)
            push = 1;
        else if (Keyboard.current.aKey.isPressed || Keyboard.current.leftArrowKey.isPressed)
            push = -1;

        if (push != 0)
        {
            TryPushBox(push);
        }
    }

    void TryPushBox(int directionX)
    {
        // The search centre sits 0.3 above the player's pivot; the sphere radius is 0.8 of a cell,
        // which is 0.56 at the default 0.7.
        Vector3 playerCenter = transform.position + Vector3.up * 0.3f;
        Collider[] colliders = Physics.OverlapSphere(playerCenter, cellSize * 0.8f);

        GameObject foundBox = null;
        FallingBox foundFallingBox = null;
        float closestDist = float.MaxValue;

        foreach (var col in colliders)
        {
            if (col.gameObject == gameObject || col.isTrigger) continue;

            FallingBox fb = col.GetComponent<FallingBox>();
            if (fb != null && !fb.isFalling)
            {
                Vector3 diff = col.transform.position - playerCenter;
                // Boxes whose centre is more than 0.2 below the search centre are skipped, so
                // boxes under the player are not pushed.
                if (diff.y < -0.2f) continue;
                // Unity's Mathf.Sign returns 1 for zero, so a box exactly level with the player on
                // x counts as being on the right.
                float sideDiff = Mathf.Sign(diff.x);
                if (Mathf.Sign(directionX) == sideDiff)
                {
                    float dist = Mathf.Abs(diff.x);
                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        foundBox = col.gameObject;
                        foundFallingBox = fb;
                    }
                }
            }
        }

        if (foundBox != null && foundFallingBox != null)
        {
            int gridX = foundFallingBox.GetGridX();
            int gridY = foundFallingBox.GetGridY();
            targetGridX = gridX + directionX;

            // Grid bookkeeping uses the box's stored column and row, not its transform; the move
            // goes ahead only if the grid manager allows it.
            if (GridManager.Instance != null && GridManager.Instance.CanPushBox(gridX, gridY, directionX))
            {
                Vector3 nextPos = foundBox.transform.position + new Vector3(directionX * cellSize, 0, 0);

                bool isTargetOccupiedByFalling = false;
                // The probe is a cube 0.9 of a cell wide, raised half a cell into the target cell,
                // so it catches a falling box entering that cell without reaching into
                // neighbouring cells.
                Vector3 checkCenter = nextPos + Vector3.up * (cellSize * 0.5f);
                Vector3 halfExtents = new Vector3(cellSize * 0.45f, cellSize * 0.45f, cellSize * 0.45f);
                Collider[] targetColliders = Physics.OverlapBox(checkCenter, halfExtents, Quaternion.identity);
                
                foreach (var col in targetColliders)
                {
                    FallingBox otherFB = col.GetComponent<FallingBox>();
                    if (otherFB != null && otherFB.isFalling)
                    {
                        isTargetOccupiedByFalling = true;
                        break;
                    }
                }

                if (isTargetOccupiedByFalling)
                {
                    // Crushed case: the pushed box is cleared from the grid and destroyed, and no
                    // push animation starts.
                    if (ExplosionTrigger.Instance != null)
                    {
                        ExplosionTrigger.Instance.SpawnSingleExplosion(foundBox.transform.position);
                    }
                    
                    GridManager.Instance.SetBoxAt(gridX, gridY, null);
                    Destroy(foundBox);
                    return;
                }

                boxToPush = foundBox;
                boxToPushScript = foundFallingBox;
                targetPosition = nextPos;

                // The grid is updated to the target cell before the slide, so grid queries during
                // the animation already see the box in its new column.
                GridManager.Instance.SetBoxAt(gridX, gridY, null);
                GridManager.Instance.SetBoxAt(targetGridX, gridY, boxToPush);
                boxToPushScript.SetGridX(targetGridX);

                if (boxToPush != null)
                {
                    BoxImpact impact = boxToPush.GetComponent<BoxImpact>();
                    if (impact != null) impact.PlayMoveSound();
                }

                isPushing = true;
            }
        }
    }

    void MoveBoxAnimate()
    {
        // Moves at pushSpeed units per second; at the defaults a 0.7 cell takes about 0.12
        // seconds.
        boxToPush.transform.position = Vector3.MoveTowards(
            boxToPush.transform.position,
            targetPosition,
            pushSpeed * Time.deltaTime
        );

        // Only x is compared because a push changes only x; the exact target is then set to remove
        // float drift.
        if (Mathf.Approximately(boxToPush.transform.position.x, targetPosition.x))
        {
            boxToPush.transform.position = targetPosition;

            int gridX = boxToPushScript.GetGridX();
            int currentGridY = boxToPushScript.GetGridY();

            // Row 0 has nothing below it. On higher rows, an empty cell beneath frees this cell in
            // the grid and hands the box to its falling logic.
            if (currentGridY > 0)
            {
                if (GridManager.Instance.GetBoxAt(gridX, currentGridY - 1) == null)
                {
                    GridManager.Instance.SetBoxAt(gridX, currentGridY, null);
                    boxToPushScript.StartFallingToRow(gridX, currentGridY);
                }
            }

            // After every finished push, the grid's gravity step runs and then its line check;
            // both are skipped if no grid manager exists.
            if (GridManager.Instance != null)
            {
                GridManager.Instance.ApplyGridGravity();
                GridManager.Instance.CheckLines();
            }

            // Clearing the state lets the next Update read input again.
            isPushing = false;
            boxToPush = null;
            boxToPushScript = null;
        }
    }
}
