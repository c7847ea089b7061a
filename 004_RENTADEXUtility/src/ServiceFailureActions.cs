/*
 * Mirrors the Win32 SERVICE_FAILURE_ACTIONS layout in a sequential struct whose string fields
 * marshal as ANSI pointers.
 */
namespace RENTADEX.Utility
{
	internal struct ServiceFailureActions
	{
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
		public uint resetPeriod;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
		public string rebootMsg;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
		public string command;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
		public uint actions;
		/// <summary>
		/// Marshaled as a raw pointer, so the memory it points to is owned outside the marshaler.
		/// </summary>
		public System.IntPtr lpsaActions;
	}
}
