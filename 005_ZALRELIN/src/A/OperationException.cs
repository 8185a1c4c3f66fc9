using System;

namespace A
{
	/// <summary>
	/// 操作异常，如果操作被取消则抛出此异常
	/// </summary>
	public class OperationException : System.Exception
	{
		/// <summary>
		/// 操作异常，如果操作被取消则抛出此异常
		/// </summary>
		public OperationException() : base(WOJ.I(39449))
		{
		}
	}
}
