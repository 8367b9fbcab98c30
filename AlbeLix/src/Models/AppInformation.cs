namespace AlbeLix.Models
{
    /// <summary>
    /// Identity and configuration of the running program, created once by the application.
    /// </summary>
    public class AppInformation
    {
        public int AppId { get; set; }

        public string AppName { get; set; }

        public string Title { get; set; }

        public string CompanyName { get; set; }

        public double Version { get; set; }

        public int Year { get; set; }

        public Purpose Purpose { get; set; }

        public string PromoTag { get; set; }

        public bool DebugMode { get; set; }

        public bool XamlDebugMode { get; set; }

        public Features Features { get; set; } = new Features();
    }
}
