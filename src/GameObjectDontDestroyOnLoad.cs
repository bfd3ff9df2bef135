/*
 * Keeps this object alive across scene loads by flagging it in Awake.
 */
using UnityEngine;

public class GameObjectDontDestroyOnLoad : MonoBehaviour {

    void Awake()
    {
        GameObject.DontDestroyOnLoad(this);
    }
}
