namespace DalbeTro.XDataService
{
    /// <summary>
    /// The registration service's answer to a delete-profile check or request, read from JSON.
    /// </summary>
    public class DeleteProfileResponse
    {
        public bool WasUserFound { get; set; }
        public bool CanDelete { get; set; }
        public bool WasDeletionSuccessful { get; set; }
    }
}
