/*
 * A procedure state whose entry only runs the base class entry.
 */
using UnityEngine;

public class ProcedureUtageStart : GarmeVio.Core.ProcedureBase
{
    protected internal override void OnEnter(GarmeVio.Core.IFsm<GarmeVio.Core.IProcedure> procedureOwner)
    {
        base.OnEnter(procedureOwner);
    }
}
