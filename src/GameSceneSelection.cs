/*
 * Button handlers that each replace the current scene with a fixed scene, loaded by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class GameSceneSelection : MonoBehaviour {


    public void OnClickNormal()
    {
        SceneManager.LoadScene("Yinhun");
    }

    public void OnClickCustom()
    {
        SceneManager.LoadScene("YinhunCustom");
    }

    public void OnClickGameSelection()
    {
        SceneManager.LoadScene("Game");
    }



}
