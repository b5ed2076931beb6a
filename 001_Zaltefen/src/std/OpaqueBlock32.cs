/*
 * A 32-byte native-layout value type; InitializeBlock passes the block to TidyString with true and
 * 0.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct OpaqueBlock32
	{
		private long _data;

		[SpecialName]
		public static unsafe void InitializeBlock(OpaqueBlock32* block)
		{
			Module1.TidyString(block, true, 0UL);
		}
	}
}
