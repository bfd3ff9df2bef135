using UnityEngine;


/// <summary>
/// Empty window; the constructor and Unity hooks do nothing yet.
/// </summary>
public class UI6Window : GarmeVio.Core.UIWindowBase
{
  public UI6Window()
  {

  }
  
  // Use this for initialization
  void Start () {
	
  }
	
  // Update is called once per frame
  void Update () {
	
  }
}
