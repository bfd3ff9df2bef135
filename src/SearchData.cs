/*
 * One search result row: its id, its texts and its measured cell height.
 */
using UnityEngine;

public class SearchData {
    public int id;
    public string title;
    public string preview;
    public float cellSize;
}
