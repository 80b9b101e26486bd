namespace PelteMex.Native
{
	/// <summary>
	/// Special folders for NativeMethods.SHGetSpecialFolderPath.
	/// </summary>
	public enum CSIDL
	{
		COMMON_DOCUMENTS = 0x002E
	}
}
