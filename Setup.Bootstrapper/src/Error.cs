namespace Setup.Bootstrapper
{
    /// <summary>
    /// This enum represent the codes for errors which the installer can return.
    /// </summary>
    public enum Error
    {
        // 
        // Summary:
        //     The action was canceled by the user.
        UserCancelled = 1223,
        // 
        // Summary:
        //     The setup could not go on, such as in a state that it can't plan.
        InstallFailure = 1603
    }
}
