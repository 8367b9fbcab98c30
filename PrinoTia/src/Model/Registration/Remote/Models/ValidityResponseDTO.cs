namespace PrinoTia.Model.Registration.Remote.Models
{
    /// <summary>
    /// Body of the licence server's answer. RemainingRunTime is given in seconds; zero means the
    /// licence does not end.
    /// </summary>
    public class ValidityResponseDTO
    {
        public long RemainingRunTime { get; set; }

        public string Message { get; set; }
    }
}
