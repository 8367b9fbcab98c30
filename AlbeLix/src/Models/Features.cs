namespace AlbeLix.Models
{
    /// <summary>
    /// Switches that decide which registration, licence and trial screens the program uses.
    /// </summary>
    public class Features
    {
        public bool LiteRegistration { get; set; }

        public bool UseLicense { get; set; }

        public bool UseOptionalRegistration { get; set; }

        public bool LanvenexRegistration { get; set; }

        public bool Expires { get; set; }

        public bool TipScreen { get; set; }
    }
}
