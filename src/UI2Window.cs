using UnityEngine;


/// <summary>
/// Empty window with the same empty constructor and Unity hooks as UI1Window.
/// </summary>
public class UI2Window : GarmeVio.Core.UIWindowBase
{
  public UI2Window ()
  {

  }

  // Use this for initialization
  void Start () {
	
  }
	
  // Update is called once per frame
  void Update () {
	
  }
}
