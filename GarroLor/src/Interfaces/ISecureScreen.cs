namespace GarroLor.Interfaces
{
    /// <summary>
    /// Screen-capture flag of the platform window (Android FLAG_SECURE), set by the platform head.
    /// </summary>
    public interface ISecureScreen
    {
        void SetSecure();

        void ClearSecure();
    }
}
