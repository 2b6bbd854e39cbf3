/*
 * Lays out child rectangles in a grid whose cell width divides the parent's padded width evenly.
 * It can also centre a partial last row and grow the parent's height to fit. All of the computing
 * and placing happens in CalculateLayoutInputVertical; the two SetLayout overrides are empty.
 * Fields such as rows, columns, cellSize and the lastRow values are overwritten on each pass, so
 * they hold the latest result.
 */
using UnityEngine;
using UnityEngine.UI;
public class FlexibleGridLayout : LayoutGroup
{
    public FitType fitType;
    public int rows = 4;
    public int columns;
    public Vector2 cellSize;
    public Vector2 spacing;
    public float ratio;
    public bool fixX;
    public bool fixY;
    public bool parentContentFit;
    public bool lastRowBetween;
    public float parentFitHeight;
    public Vector2 sizeDelta;
    public int lastRow;
    public int lastRowColumnsCount;
    public float lastRowStartxPos;
    public float parentWidth;
    public float lastRowWidth;
    public enum FitType
    {
        Uniform,
        Width,
        Height,
        FixedRows,
        FixedColumns
    }
   

    public override void CalculateLayoutInputVertical()
    {
        // The base horizontal pass refills rectChildren, which the placement loop below reads.
        base.CalculateLayoutInputHorizontal();

        if (fitType == FitType.Width || fitType == FitType.Height || fitType == FitType.Uniform)
        {
            fixX = true;
            fixY = true;
            // Square modes take the ceiling of the square root, so 10 children give 4 by 4; Width
            // then trims rows to ceil(10/4)=3, and Height trims columns to 3.
            float sqrRt = Mathf.Sqrt(transform.childCount);
            rows = Mathf.CeilToInt(sqrRt);
            columns = Mathf.CeilToInt(sqrRt);
        }
        if(fitType == FitType.Width || fitType == FitType.FixedColumns)
        {
            rows =Mathf.CeilToInt(transform.childCount / (float)columns);
        }
        if(fitType == FitType.Height || fitType == FitType.FixedRows)
        {
            columns = Mathf.CeilToInt(transform.childCount / (float)rows);
        }

        // With no children in a square mode, columns is 0 and the pass stops here before dividing
        // by it.
        if (columns <= 0)
        {
            return;
        }

        parentWidth = rectTransform.rect.width;
        float width = (parentWidth - padding.left - padding.right - (columns - 1) * spacing.x) / (float)columns;
        float height = width;

        if(fitType == FitType.FixedColumns)
        {
            height = width * ratio;
        }

        cellSize.x = fixX ? width : cellSize.x;
        cellSize.y = fixY ? height : cellSize.y;

        // With 10 children and 4 columns, lastRow is 2 and holds 2 cells; that row's width of
        // 2*cell + spacing is centred on the parent width and added to the padded x. When the rows
        // fill exactly, lastRow points past the grid and no row is shifted.
        lastRow = rectChildren.Count / columns;
        lastRowColumnsCount = rectChildren.Count % columns;
        lastRowWidth = cellSize.x * lastRowColumnsCount + spacing.x * lastRowColumnsCount - spacing.x;
        lastRowStartxPos = parentWidth / 2 - lastRowWidth / 2;

        int rowCount=0;
        int columnCount=0;

        for (int i=0; i<rectChildren.Count; i++)
        {
            rowCount = i / columns;
            columnCount = i % columns;

            var item = rectChildren[i];

            var xPos = (cellSize.x * columnCount) + (spacing.x * columnCount) + padding.left;
           
            if(lastRowBetween)
            {
                if (rowCount == lastRow)
                {
                    xPos += lastRowStartxPos;
                }
            }
           

            var yPos = (cellSize.y * rowCount) + (spacing.y * rowCount) + padding.top;
            
            SetChildAlongAxis(item, 0, xPos, cellSize.x);
            SetChildAlongAxis(item, 1, yPos, cellSize.y);

        }
        if (parentContentFit)
        {
            parentFitHeight = cellSize.y * rows + spacing.y * (rows) + padding.top + padding.bottom;
            sizeDelta = rectTransform.sizeDelta;
            sizeDelta.y = parentFitHeight;
            rectTransform.sizeDelta = sizeDelta;
        }
        
    }

    public override void SetLayoutHorizontal()
    {
    }

    public override void SetLayoutVertical()
    {
    }
}
