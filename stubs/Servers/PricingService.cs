// Stand-in for the maker's pricing server that MinoDor's RemotePricingService calls: the prices of a
// product (GET /products/{id}) from the price file Data/prices.json, and its discount offer
// (GET /offers/inappadbuydiscount{id}), which is never active.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
    /// <summary>
    /// The prices and the offer of a product; a product the price file doesn't hold is answered 404.
    /// </summary>
    public static class PricingService
    {
        private static readonly string _priceFile = Path.Combine(AppContext.BaseDirectory, "Data", "prices.json");

        public static void Map(WebApplication app)
        {
            app.MapGet("/products/{id:int}", (int id) =>
            {
                var product = FindProduct(id);
                if (product == null)
                    return NotFound();

                return Results.Json(new { meta = new { status = true }, data = new { product } });
            });

            app.MapGet("/offers/inappadbuydiscount{id:int}", (int id) =>
            {
                var product = FindProduct(id);
                if (product == null)
                    return NotFound();

                var offer = new
                {
                    active = false,
                    key = $"inappadbuydiscount{id}",
                    licenseTypePriceInfo = product["licenseTypePriceInfo"],
                    products = new[] { new { productId = id, displayPercentageDiscount = 0 } },
                    validity = new { dateFrom = DateTime.UtcNow.Date, dateTill = DateTime.UtcNow.Date.AddDays(1) }
                };
                return Results.Json(new { meta = new { status = true }, data = new { offer } });
            });
        }

        private static JsonNode FindProduct(int id)
        {
            var prices = JsonNode.Parse(File.ReadAllText(_priceFile));
            return prices["products"].AsArray().FirstOrDefault(p => (int)p["productId"] == id);
        }

        private static IResult NotFound()
        {
            return Results.Json(new { meta = new { status = false }, data = (object)null }, statusCode: StatusCodes.Status404NotFound);
        }
    }
}
