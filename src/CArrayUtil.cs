using System;

public static class CArrayUtil
{
	/// <summary>
	/// Returns a new array holding the first array's items, then the second's.
	/// </summary>
	public static byte[] Concat(byte[] aryFirst, byte[] arySecond)
	{
		byte[] aryResult = new byte[ aryFirst.Length + arySecond.Length ];
		Buffer.BlockCopy( aryFirst, 0, aryResult, 0, aryFirst.Length );
		Buffer.BlockCopy( arySecond, 0, aryResult, aryFirst.Length, arySecond.Length );
		return aryResult;
	}
}
