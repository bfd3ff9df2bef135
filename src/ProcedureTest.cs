/*
 * Procedure deriving from ProcedureBase, with an empty constructor and no members.
 */
using UnityEngine;


public class ProcedureTest : GarmeVio.Core.ProcedureBase
{
  public ProcedureTest()
  {

  }
}
