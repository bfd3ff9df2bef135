using UnityEngine;


/// <summary>
/// Empty window; Start and Update below are Unity message methods with no body.
/// </summary>
public class UI1Window : GarmeVio.Core.UIWindowBase
{
  public UI1Window()
  {

  }
  
  // Use this for initialization
  void Start () {
	
  }
	
  // Update is called once per frame
  void Update () {
	
  }
}
