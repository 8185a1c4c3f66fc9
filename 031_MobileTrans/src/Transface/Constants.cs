/*
 * Declares the namespace's enumerations, which are plain integer codes with no behavior of their
 * own. Several of them reserve -1 for None so that 0 can be a real first value, and each enum
 * follows its own numbering scheme.
 */
namespace Transface
{
	public enum SelectionKind
	{
		/// <summary>
		/// -1 keeps None apart from Value0, but default(SelectionKind) is still 0, which is Value0
		/// and not None.
		/// </summary>
		None = -1,
		Value0 = 0,
		Value1,
		Value2,
		Value3,
		Value4,
		Value5,
	}

	public enum CategoryKind
	{
		None = -1,
		Value0 = 0,
		Value1,
		Value2,
		Value3,
		Value4,
		Value5,
		Value6,
		Value7,
	}

	public enum ModeKind
	{
		None = -1,
		Value0 = 0,
		Value1,
		Value2,
		Value3,
		Value4,
		Value5,
		Value6,
	}

	public enum MessageCode
	{
		/// <summary>
		/// Numbering starts at 1, so 0, the default for an unset field, has no name here and Code37
		/// equals 37.
		/// </summary>
		Code1 = 1,
		Code2,
		Code3,
		Code4,
		Code5,
		Code6,
		Code7,
		Code8,
		Code9,
		Code10,
		Code11,
		Code12,
		Code13,
		Code14,
		Code15,
		Code16,
		Code17,
		Code18,
		Code19,
		Code20,
		Code21,
		Code22,
		Code23,
		Code24,
		Code25,
		Code26,
		Code27,
		Code28,
		Code29,
		Code30,
		Code31,
		Code32,
		Code33,
		Code34,
		Code35,
		Code36,
		Code37,
	}

	public enum DirectionKind
	{
		Value0 = 0,
		Value1,
		Value2,
	}

	public enum ResultCode
	{
		None = 0,
		/// <summary>
		/// Codes are grouped by thousands: Code1001 through Code1013 follow by auto-increment,
		/// while Code2000 and Code3000 restart the count explicitly.
		/// </summary>
		Code1000 = 1000,
		Code1001,
		Code1002,
		Code1003,
		Code1004,
		Code1005,
		Code1006,
		Code1007,
		Code1008,
		Code1009,
		Code1010,
		Code1011,
		Code1012,
		Code1013,
		Code2000 = 2000,
		Code2001,
		Code3000 = 3000,
	}

	public enum ActionKind
	{
		Value0 = 0,
		Value1,
		Value2,
	}

	public enum SourceKind
	{
		Value0 = 0,
		Value1,
		Value2,
		Value3,
		Value4,
	}

	public enum OrderKind
	{
		None = -1,
		Value0 = 0,
		Value1,
		Value2,
		Value3,
	}

	public enum ColumnKind
	{
		None = -1,
		Value0 = 0,
		Value1,
		Value2,
		Value3,
		Value4,
		Value5,
	}

	public enum StatusKind
	{
		Value0 = 0,
		Value1,
		Value2,
		Value3,
		Value4,
	}

	public enum LevelKind
	{
		Value0 = 0,
		Value1,
		Value2,
	}

	public enum PhaseKind
	{
		Value0 = 0,
		Value1,
		Value2,
	}

	public enum TargetKind
	{
		Value0 = 0,
		Value1,
		Value2,
	}

	public enum SwitchState
	{
		Value0 = 0,
		Value1,
	}

	public enum FeatureFlags
	{
		None = 0,
		/// <summary>
		/// Flag1 gets 1 and Flag2 gets 2 by counting on from None, and the rest are set explicitly
		/// as powers of two, so members can be OR-ed, e.g. Flag4 | Flag16 = 20. Without a [Flags]
		/// attribute, ToString on such a combined value returns the number.
		/// </summary>
		Flag1,
		Flag2,
		Flag4 = 4,
		Flag8 = 8,
		Flag16 = 16,
		Flag32 = 32,
		Flag64 = 64,
		Flag128 = 128,
	}

	public enum StepKind
	{
		Value0 = 0,
		Value1,
		Value2,
		Value3,
		Value4,
	}

	public enum StageKind
	{
		Value0 = 0,
		Value1,
		Value2,
		Value3,
		Value4,
	}
}
