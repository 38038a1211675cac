using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class CenterGrid : MonoBehaviour
{
    private UIGrid _myGrid;
    public float startCenter;
	
	void Start ()
	{
	    _myGrid = gameObject.GetComponent<UIGrid>();
        _myGrid.onReposition -= this.Repositioned;
        _myGrid.onReposition += this.Repositioned;
        Repositioned(_myGrid.gameObject);
	}

    private void Repositioned(GameObject grid)
    {
        if (_myGrid.arrangement == UIGrid.Arrangement.Horizontal)
        {
            // The row width counts only up to maxPerLine cells, so 7 children with maxPerLine 5
            // and cell width 100 give 500, shifting the grid left by 250.
            float width = (Mathf.Min(_myGrid.ActiveDirectChildrenCount(), _myGrid.maxPerLine) * _myGrid.cellWidth);
            grid.transform.localPosition = new Vector3(startCenter - width * .5f, grid.transform.localPosition.y, grid.transform.localPosition.z);
        }
        else
        {
            float height = (Mathf.Min(_myGrid.ActiveDirectChildrenCount(), _myGrid.maxPerLine) * _myGrid.cellHeight);
            // The vertical case shifts y up by half the height, since the column grows downward,
            // so the grid is centred vertically on its column height.
            grid.transform.localPosition = new Vector3(grid.transform.localPosition.x, startCenter + height * .5f, grid.transform.localPosition.z);
        }
    }
}
