// Stand-in for the maker's update server: the update check of AbUpdate
// (GET /products/{id}/programversions/{version}/updates) and the update files that DraneRia
// downloads. It answers from the catalogue Data/updates.json, which holds the newest version of each
// product, its update type and its file in Data/Updates.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Servers
{
    /// <summary>
    /// The update check and the download of the update files.
    /// </summary>
    public static class UpdateService
    {
        private static readonly string _dataFolder = Path.Combine(AppContext.BaseDirectory, "Data");

        public static void Map(WebApplication app)
        {
            // An entry only when the catalogue holds a newer version of the product than the asked one.
            app.MapGet("/products/{id:int}/programversions/{version}/updates", (int id, string version, HttpRequest request) =>
            {
                var updates = new List<object>();
                var product = LoadCatalogue().FirstOrDefault(p => p.ProductId == id);
                if (product != null
                    && double.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out var askedVersion)
                    && product.Version > askedVersion)
                {
                    updates.Add(new
                    {
                        product = new { productId = product.ProductId, name = product.Name },
                        version = product.Version,
                        type = product.Type,
                        url = $"{request.Scheme}://{request.Host}/updates/{product.File}"
                    });
                }

                return Results.Json(new { meta = new { status = true, count = updates.Count }, data = new { updates } });
            });

            // HEAD and byte ranges, so that a download can be taken up again.
            app.MapMethods("/updates/{file}", new[] { HttpMethods.Get, HttpMethods.Head }, (string file) =>
            {
                var product = LoadCatalogue().FirstOrDefault(p => p.File == file);
                if (product == null)
                    return Results.NotFound();

                return Results.File(Path.Combine(_dataFolder, "Updates", product.File), "application/zip", enableRangeProcessing: true);
            });
        }

        private static List<CatalogueProduct> LoadCatalogue()
        {
            var json = File.ReadAllText(Path.Combine(_dataFolder, "updates.json"));
            return JsonSerializer.Deserialize<Catalogue>(json, new JsonSerializerOptions(JsonSerializerDefaults.Web)).Products;
        }

        private class Catalogue
        {
            public List<CatalogueProduct> Products { get; set; }
        }

        private class CatalogueProduct
        {
            public int ProductId { get; set; }

            public string Name { get; set; }

            public double Version { get; set; }

            public string Type { get; set; }

            public string File { get; set; }
        }
    }
}
