using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace AbUpdate.Model.Models
{
    /// <summary>
    /// The data part of the update server's answer.
    /// </summary>
    public class RemoteDataObject
    {
        [JsonPropertyName("updates")]
        public List<ProductUpdate> Updates { get; set; }
    }
}
