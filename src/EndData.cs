/*
 * Cell data that keeps the AdvEngine passed to its constructor.
 */
using Utage;
using UnityEngine;

	public class EndData : CellData
	{
		public AdvEngine engine;
		public EndData(AdvEngine engine)
		{
			this.engine = engine;
		}
	}
