/*
 * Each frame copies this object's Text into unifiedText, assigning only when the two strings
 * differ.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetUnifiedText : MonoBehaviour
{
    public  Text unifiedText;
    private Text curText;

    void Awake()
    {
        curText = GetComponent<Text>();
    }

    void OnEnable()
    {

    }
 
    void OnDisable()
    {
        
    }

    void Update()
    {
        ChangeText();
    }
 
    private void ChangeText()
    {
        if(!curText.text.Equals(unifiedText.text))
        {
            unifiedText.text = curText.text;
        }
    }
}
