/*
 * JSON-mapped product entry; the keys "name" and "productId" bind to Name and a numeric ProductId.
 */
using System.Text.Json.Serialization;

namespace AbUpdate.Model.Models
{
    public class Product
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("productId")]
        public double ProductId { get; set; }
    }
}
