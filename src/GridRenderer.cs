/*
 * Draws white grid lines over the parent's BoxCollider2D once, from Start, using the parent
 * GridSystem's cell counts and start corner. CreateLayout works out each cell's size from the
 * collider and passes every line's end points to DrawLine, which creates one child LineRenderer
 * object per line.
 */
using UnityEngine;

public class GridRenderer : MonoBehaviour
{   
    private GridSystem gridSystem;
    public Sprite bgSprite;
    public Material lineMaterial;
    private GameObject trajectoryLine;
    public float borderWidth = 0.1f;



    #region Private Methods
    void Awake()
    {      
    }

    void Start()
    {         
        CreateLayout();
    }

    public void CreateLayout()
    {
        gridSystem = transform.parent.GetComponent<GridSystem>();

        BoxCollider2D gridCollider = transform.parent.GetComponent<BoxCollider2D>();
        // The cell size is the collider size divided by the cell count. For example, a width of
        // 300 over 10 cells gives 30.
        float cellSizeX = (gridCollider.size.x / gridSystem.numCellsX);
        float cellSizeY = (gridCollider.size.y / gridSystem.numCellsY);

        // Cells times cell size cancels back to half the collider size. For example, 10 * 0.5 * 30
        // gives 150.
        float hw = gridSystem.numCellsX * 0.5f * cellSizeX;
        float hh = gridSystem.numCellsY * 0.5f * cellSizeY;

        float fixHorizontalPos = gridCollider.size.x * 0.5f + gridSystem.StartCorner.x ;
        float fixVerticalPos = gridCollider.size.y * 0.5f + gridSystem.StartCorner.y ;

        // Starting at 1 skips the top edge but reaches the bottom edge. With hh = 60, cell height
        // 30 and 4 rows, lines fall at 30, 0, -30 and -60.
        for (int i = 1; i <= gridSystem.numCellsY; ++i)
        {
            float ii = hw;
            float val = hh - i * cellSizeY ;
            DrawLine(new Vector3(-ii + fixHorizontalPos, val + fixVerticalPos), new Vector3(ii + fixHorizontalPos, val + fixVerticalPos), Color.white);
        }
        
        // Both outer edges get a line, so there are numCellsX + 1 vertical lines. Each one stops
        // 30 units short of the top.
        for (int j = 0; j <= gridSystem.numCellsX; ++j)
        {
            float jj = -hw + j * cellSizeX;
            float vall = hh;
            DrawLine(new Vector3(jj + fixHorizontalPos, -vall + fixVerticalPos), new Vector3(jj + fixHorizontalPos, vall + fixVerticalPos - 30), Color.white);
        }
    }

    /// <summary>
    /// Every call creates a new GameObject parented to this renderer. trajectoryLine only ever
    /// holds the most recent one.
    /// </summary>
    private void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0.2f)
    {
        trajectoryLine = new GameObject();
        trajectoryLine.transform.localPosition = start;
        trajectoryLine.AddComponent<LineRenderer>();

        LineRenderer lineRenderer = trajectoryLine.GetComponent<LineRenderer>();
        lineRenderer.material = lineMaterial;
        lineRenderer.sortingLayerName = "UI";
        lineRenderer.SetColors(color, color);
        lineRenderer.SetWidth(borderWidth, borderWidth);
        lineRenderer.transform.SetParent(transform, false);
        lineRenderer.SetPosition(0, start);
        lineRenderer.SetPosition(1, end);
    }
    #endregion
}
