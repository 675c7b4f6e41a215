/*
 * Parses a dash-separated product code into a category, a SKU, a subscription length in days and
 * an optional quantity, and holds them as read-only properties. The parsing rules apply only when
 * a code is built from a string. The ProtoBuf and JSON attributes map the four properties to tags
 * 1 to 4 and to matching JSON names, and with SkipConstructor, protobuf-net deserialization fills
 * the fields without running the constructor. ToString formats the values for display.
 */
#pragma warning disable CA1515 // Consider making public types internal

namespace Cymevik.Core
{
    /// <summary>
    /// Represents a product code.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://www.vendor.example/")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, SkipConstructor = true)]
    public sealed partial class CymevikProductCode
    {
        private const short DefaultQuantity = 1;
        /// <summary>
        /// The split uses RemoveEmptyEntries, so doubled or trailing dashes collapse:
        /// "Name--SKU1-30-" yields three parts.
        /// </summary>
        private static readonly string[] Separator = new[] { "-" };

        private CymevikProductCategory product;
        private string productSku;
        private int subscriptionLength;
        private short quantity;

        /// <summary>
        /// Initializes a new instance of the <see cref="CymevikProductCode"/> class.
        /// </summary>
        /// <param name="code">The product code string in the format "Product-ProductSku-SubscriptionLength-Quantity".</param>
        public CymevikProductCode(string code)
        {
            var components = code.Split(Separator, System.StringSplitOptions.RemoveEmptyEntries);
            // Three parts mean the quantity is left out. A dash inside the SKU shifts the later
            // fields, so "Name-AB-C-30" tries to parse "C" as the length and throws
            // FormatException.
            if (components.Length != 3 && components.Length != 4)
            {
                throw new System.ArgumentException(
                    "Invalid format of the product code. Valid format is \"Product-ProductSku-SubscriptionLength-Quantity\".",
                    nameof(code)
                );
            }

            // Category names match case-insensitively, and an unknown name throws
            // ArgumentException.
            Product = (CymevikProductCategory)System.Enum.Parse(typeof(CymevikProductCategory), components[0], true);
            ProductSku = components[1];
            SubscriptionLength = int.Parse(components[2]);
            // With a valid category first, "Name-SKU1-365" gives quantity 1 and "Name-SKU1-365-5"
            // gives 5.
            Quantity = components.Length == 4 ? short.Parse(components[3]) : DefaultQuantity;
        }

        /// <summary>
        /// Gets the product category.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)]
        [Newtonsoft.Json.JsonProperty("Product")]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        #pragma warning disable CA1065 // Do not raise exceptions in unexpected locations
        public CymevikProductCategory Product
        {
            get => product;
            private set => product = value;
        }

        /// <summary>
        /// Gets the product SKU.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ProductSku")]
        [ProtoBuf.ProtoMemberAttribute(2)]
        public string ProductSku
        {
            get => productSku;
            private set => productSku = value;
        }

        /// <summary>
        /// Gets the subscription length in days.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3)]
        [Newtonsoft.Json.JsonProperty("SubscriptionLength")]
        public int SubscriptionLength
        {
            get => subscriptionLength;
            private set => subscriptionLength = value;
        }

        /// <summary>
        /// Gets the quantity of the product.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Quantity")]
        [ProtoBuf.ProtoMemberAttribute(4)]
        public short Quantity
        {
            get => quantity;
            private set => quantity = value;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // The quantity text is dropped when the quantity equals the default of 1.
            var quantityString = Quantity == DefaultQuantity ? string.Empty : $" Quantity: {Quantity}";
            return $"Category: \"{Product}\", SKU: \"{ProductSku}\", Subscription: {SubscriptionLength} day(s){quantityString}.";
        }
    }
}
