using System.Text.Json.Serialization;

namespace AbUpdate.Model.Models
{
    /// <summary>
    /// One update offered by the update server: the product and where its file is.
    /// </summary>
    public class ProductUpdate
    {
        [JsonPropertyName("product")]
        public Product Product { get; set; }

        [JsonPropertyName("url")]
        public string Url { get; set; }
    }
}
