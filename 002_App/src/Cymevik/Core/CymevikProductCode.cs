using Newtonsoft.Json;
using ProtoBuf;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Cymevik.Core
{
  /// <summary>
  /// Encapsulates the product of a Cymevik product code.
  /// </summary>
  [ProtoContract( UseProtoMembersOnly = true, SkipConstructor = true )]
  [DataContract( Namespace = "http://www.vendor.example/" )]
  public sealed class CymevikProductCode
  {
    /// <summary>
    /// Codes are split on this one separator. RemoveEmptyEntries drops leading, trailing or doubled
    /// separators, so those never count as fields.
    /// </summary>
    private readonly static string[] Separator = new string[] { StringResolver.GetString( 1913267688 ) };

    /// <summary>
    /// This applies when the fourth field is absent. ToString omits a quantity of 1, so three-field
    /// codes round-trip.
    /// </summary>
    private const short DefaultQuantity = 1;

    /// <summary>
    /// The <see cref="CymevikProductCategory"/> of this product code.
    /// </summary>
    [ProtoMember( 1 ), JsonProperty( "Product" )]
    [JsonConverter( typeof(StringEnumConverter) )]
    public CymevikProductCategory Product { get; private set; }
    /// <summary>
    /// The SKU of the product code.
    /// </summary>
    [ProtoMember( 2 ), JsonProperty( "ProductSku" )]
    public string ProductSku { get; private set; }
    /// <summary>
    /// The subscription length in days of this Cymevik product.
    /// </summary>
    [ProtoMember( 3 ), JsonProperty( "SubscriptionLength" )]
    public int SubscriptionLength { get; private set; }
    /// <summary>
    /// The amount (in instances of this Cymevik product's subscription length) to add onto this Cymevik product.
    /// </summary>
    [ProtoMember( 4 ), JsonProperty( "Quantity" )]
    public short Quantity { get; private set; }

    
    /// <summary>
    /// Instantiates a Cymevik product from a string description of a Cymevik product code.
    /// </summary>
    /// <param name="code">The Cymevik Product code, made of Product, ProductSku, SubscriptionLength and an optional Int16 Quantity.</param>
    public CymevikProductCode( string code )
    {
      // A null code throws NullReferenceException here. Protobuf-net never runs this constructor
      // because of SkipConstructor and fills fields 1 to 4 directly.
      var rawCodeValues = code.Split( CymevikProductCode.Separator, System.StringSplitOptions.RemoveEmptyEntries );

      // Only 3 or 4 non-empty fields are accepted.
      if(rawCodeValues.Length != 3 && rawCodeValues.Length != 4)
        throw new System.ArgumentException( StringResolver.GetString( 1913267655 ), StringResolver.GetString( 1913267683 ) );

      // Matching ignores case. Enum.Parse also accepts numeric text and throws ArgumentException
      // for unknown names.
      this.Product = (CymevikProductCategory) System.Enum.Parse( typeof( CymevikProductCategory ), rawCodeValues[ 0 ], true );
      this.ProductSku = rawCodeValues[ 1 ];
      // int.Parse and short.Parse use the current culture and throw on bad text. A quantity
      // outside -32768 to 32767 throws OverflowException.
      this.SubscriptionLength = int.Parse( rawCodeValues[ 2 ] );
      this.Quantity = rawCodeValues.Length == 4 ? short.Parse( rawCodeValues[ 3 ] ) : CymevikProductCode.DefaultQuantity;
    }

    public override string ToString()
    {
      // A quantity of 1 yields an empty piece. Quantity 3, for example, is formatted and passed as
      // the fourth argument.
      var quantity = this.Quantity == 1 ? string.Empty : string.Format( StringResolver.GetString( 1913267696 ), this.Quantity );

      return string.Format( StringResolver.GetString( 1913267586 ), this.Product, this.ProductSku, this.SubscriptionLength, quantity );
    }
  }
}
