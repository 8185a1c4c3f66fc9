using System;

namespace A {
	/// <summary>
	/// Members count up from zero in declared order; inserting one shifts every later value read
	/// from native memory.
	/// </summary>
	public enum LYD {
		I,
		Z,
		AB,
		BB,
		CB,
		DB,
		EB,
		FB,
		GB,
		HB,
		IB,
		JB,
		KB,
		LB,
		MB,
		NB,
		OB,
		PB,
		QB,
		RB,
		SB,
		TB,
		UB,
		VB,
		WB,
		XB,
		YB,
		ZB,
		AC,
		CC,
		EC,
		FC,
		GC,
		HC,
		IC,
		JC,
		LC,
		MC,
		NC,
		OC,
		PC,
		QC,
		RC,
		SC,
		TC
	}
}
