namespace ProjectSys
{
    /// <summary>Reports the progress of MpsManager.CleanProjectFile: what it is doing and how far it is, in percent.</summary>
    public delegate void CleanProjectCallback(string status, int percentage);
}
