/*
 * When the object is selected in the editor, draws a green grid of square cells on the world XZ
 * plane from the origin, plus a unit cube there.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GizmosGrid:MonoBehaviour
{
    public float size_grid = 2;
    public int count_width = 9;
    public int count_lenght = 9;

	void Start () {
	}
	

	void Update () {
	
	}
    
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // Draws count_width + 1 lines along X; for example, 9 cells of size 2 give lines at z = 0,
        // 2, … 18, each 18 long.
        for (int z = 0; z < count_width + 1; z++)
        {
            Gizmos.DrawLine(new Vector3(0, 0, z * size_grid), new Vector3(count_lenght * size_grid, 0, z * size_grid));
        }
        for (int x = 0; x < count_lenght + 1; x++)
        {
            Gizmos.DrawLine(new Vector3(x * size_grid, 0, 0), new Vector3(x * size_grid, 0, count_width * size_grid));
        }
        Gizmos.DrawCube(Vector3.zero, new Vector3(1, 1, 1));
    }
}
