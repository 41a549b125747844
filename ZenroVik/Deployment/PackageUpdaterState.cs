namespace ZenroVik.Deployment
{
    /// <summary>
    /// What the package updater is doing. NonBusy is the default, so a new updater starts idle.
    /// </summary>
    public enum PackageUpdaterState
    {
        NonBusy,
        IsLoadingItself,
        IsCheckingForUpdates,
        IsUpdatingPackages
    }
}
