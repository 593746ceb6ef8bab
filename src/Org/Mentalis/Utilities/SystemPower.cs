using System.Runtime.InteropServices;

namespace Org.Mentalis.Utilities
{
	#region Dll structs
	/// <summary>
	/// Pack = 1 keeps the fields in declared order with no padding, so each struct must match its
	/// native layout field for field.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct TOKEN_PRIVILEGES 
	{
		/// <summary>
		/// Only one privilege entry is embedded, so this count is expected to be 1.
		/// </summary>
		public int PrivilegeCount;
		public LUID_AND_ATTRIBUTES Privileges;
	}
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct LUID_AND_ATTRIBUTES 
	{
		public LUID pLuid;
		public int Attributes;
	}
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct LUID 
	{
		/// <summary>
		/// The two halves together form one 64-bit identifier.
		/// </summary>
		public int LowPart;
		public int HighPart;
	}
	#endregion

	/// <summary>
	/// Contains the options used when restarting the system
	/// </summary>
	public enum RestartOptions:int
	{
		/// <summary>
		/// Ends applications in an orderly manner
		/// </summary>
		LogOff = 0,
		/// <summary>
		/// Powers off the system
		/// </summary>
		PowerOff = 8,
		/// <summary>
		/// Restarts the system
		/// </summary>
		Reboot = 2,
		/// <summary>
		/// Ends applications in an orderly manner and shuts the system down
		/// </summary>
		ShutDown = 1,
		/// <summary>
		/// Suspends the system
		/// </summary>
		Suspend = -1,
		/// <summary>
		/// Hibernates the system
		/// </summary>
		Hibernate = -2
	}
}
