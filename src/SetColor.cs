/*
 * Recolors the Graphic on this object from either a Color or a string parsed by Utage's ColorUtil.
 * It does nothing when no Graphic is found.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetColor : MonoBehaviour
{
    private Graphic graphic;

    void Awake()
    {
        graphic = GetComponent<Graphic>();
    }
    
    void OnEnable()
    {
    }
    void OnDisable()
    {
    }
 
    void OnDestroy()
    {
    }

    public void SetGraphicColor(string color)
    {
        SetGraphicColor(Utage.ColorUtil.ParseColor(color));
    }
 
    public void SetGraphicColor(Color color)
    {
        if(graphic != null)
        {
            this.graphic.color = color;
        }
    }
}
