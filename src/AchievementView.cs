/*
 * Holds one achievement record (id, title, content and cell size) and a view component that keeps
 * the record and shows its title in a Text.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class AchievementView : MonoBehaviour
{
    protected AchievementData data;

    public Text title;

    public RectTransform rectTransform;

    public Toggle toggle;

    public virtual void SetData(AchievementData data)
    {
        this.data = data;
        title.text = data.title;
    }
}

public class AchievementData
{
    public int id;
    public string title;
    public string content;
    public float cellSize;
}
