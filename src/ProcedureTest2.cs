/*
 * Procedure deriving from ProcedureBase, with an empty constructor and no members.
 */
using UnityEngine;


public class ProcedureTest2 : GarmeVio.Core.ProcedureBase
{
  public ProcedureTest2()
  {

  }
}
